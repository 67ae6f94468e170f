using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Log;
using Miralio.Prime.Core.Models;
using System.Runtime.CompilerServices;
using Miralio.Prime.Core.INetwork.NetworkOptions;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Miralio.Prime.Core.INetwork.NetworkOptions.Options;

[assembly: DependencyAssembly(typeof(Miralio.Prime.Network.NetworkManager))]

namespace Miralio.Prime.Network
{
    internal static class NetworkManager
    {
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        internal static void RegisterDependencies()
        {
        }       
    }
}
