using Miralio.Prime.Core.Models;

namespace Miralio.Prime.Core.VPN
{
    /// <summary>
    /// What to connect with
    /// </summary>
    public class VpnProperties
    {
        /// <summary>
        /// Get/Set the country
        /// </summary>
        public CountryModel Country { get; set; }

        /// <summary>
        /// Get/Set the protocol
        /// </summary>
        public ProtocolModel Protocol { get; set; }
    }

    /// <summary>
    /// What the connection was made with
    /// </summary>
    public class VpnConnectionDetails
    {
        /// <summary>
        /// Get/Set the country
        /// </summary>
        public CountryModel Country { get; set; }

        /// <summary>
        /// Get/Set the protocol
        /// </summary>
        public ProtocolModel Protocol { get; set; }
    }
}
