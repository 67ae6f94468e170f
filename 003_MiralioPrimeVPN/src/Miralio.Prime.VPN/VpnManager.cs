/*
 * Static entry point for the VPN module: RegisterDependencies binds IVpnConnection to
 * VpnConnection in DIManager, and InitMappings registers two-way Mapper maps between the app's
 * models and the Atom SDK models. VpnConnection.Initialize checks IsMappingInitialized and calls
 * InitMappings only while it is false.
 */
using Miralio.Prime.Core.Helpers;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Core.Models;
using Miralio.Prime.Core.VPN;
using Miralio.Prime.Core.VPN.Strategies;

namespace Miralio.Prime.VPN
{
    public static class VpnManager
    {
        #region Internal Properties

        /// <summary>
        /// False until InitMappings has registered every map.
        /// </summary>
        internal static bool IsMappingInitialized { get; set; }

        #endregion

        public static void RegisterDependencies()
        {
            // Registered as a singleton, so every resolver of IVpnConnection gets the same
            // VpnConnection and its AtomManager.
            DIManager.RegisterSingleton<IVpnConnection, VpnConnection>();
        }

        /// <summary>
        /// Each pair is mapped in both directions; VpnConnection uses VpnProperties to
        /// VPNProperties and ConnectionDetails to VpnConnectionDetails.
        /// </summary>
        internal static void InitMappings()
        {
            /**
             * Country
             **/
            Mapper.CreateMap<CountryModel, Atom.Core.Models.Country>();
            Mapper.CreateMap<Atom.Core.Models.Country, CountryModel>();

            /**
             * Protocol
             **/
            Mapper.CreateMap<ProtocolModel, Atom.Core.Models.Protocol>();
            Mapper.CreateMap<Atom.Core.Models.Protocol, ProtocolModel>();

            /**
             * VpnProperties
             **/
            Mapper.CreateMap<VpnProperties, Atom.SDK.Core.Models.VPNProperties>();
            Mapper.CreateMap<Atom.SDK.Core.Models.VPNProperties, VpnProperties>();

            /**
             * Configuration
             **/
            Mapper.CreateMap<VpnConfiguration, Atom.Core.Models.AtomConfiguration>();
            Mapper.CreateMap<Atom.Core.Models.AtomConfiguration, VpnConfiguration>();

            /**
             * ConnectionDetails
             **/
            Mapper.CreateMap<VpnConnectionDetails, Atom.SDK.Core.Models.ConnectionDetails>();
            Mapper.CreateMap<Atom.SDK.Core.Models.ConnectionDetails, VpnConnectionDetails>();

            // Set last, so the flag is true only after all ten maps exist.
            IsMappingInitialized = true;
        }
    }
}
