/*
 * Registers the location and data network implementations with DIManager, but only after
 * IntegrityVerifier.VerifyIntegrity returns; the assembly-level DependencyAssembly attribute
 * points at NetworkManager.
 */
using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Log;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Core.Models;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using AssemblyIntegrity;

[assembly: DependencyAssembly(typeof(Miralio.Prime.Network.NetworkManager))]

namespace Miralio.Prime.Network
{
    internal static class NetworkManager
    {
        /// <summary>
        /// NoOptimization and NoInlining stop the JIT from optimizing this method or inlining it
        /// into its caller, so it runs as its own method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        internal static void RegisterDependencies()
        {
            // verify the assembly before anything is registered
            IntegrityVerifier.VerifyIntegrity();

            // register the networks
            DIManager.RegisterSingleton<ILocationNetwork, LocationNetwork>();
            DIManager.RegisterSingleton<IDataNetwork, DataNetwork>();
        }       
    }
}
