using Miralio.Prime.Core.Models;

namespace Miralio.Prime.Core.VPN.Strategies
{
    /// <summary>
    /// Connects to a country over a protocol
    /// </summary>
    public class CountryStrategy : IStrategy
    {
        private readonly VpnProperties _properties;

        public CountryStrategy(CountryModel country, ProtocolModel protocol)
        {
            _properties = new VpnProperties { Country = country, Protocol = protocol };
        }

        /// <summary>
        /// Get the country and protocol to connect with
        /// </summary>
        public VpnProperties GetProperties()
        {
            return _properties;
        }
    }
}
