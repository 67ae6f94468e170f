namespace Miralio.Prime.Core.VPN
{
    /// <summary>
    /// The VPN SDK's settings and the user's credentials, given by the host
    /// </summary>
    public class VpnConfiguration
    {
        /// <summary>
        /// Get/Set the SDK key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Get/Set the name of the VPN interface
        /// </summary>
        public string VpnInterfaceName { get; set; }

        /// <summary>
        /// Get/Set the SDK's log file
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// Get/Set the user name
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Get/Set the password
        /// </summary>
        public string Password { get; set; }
    }
}
