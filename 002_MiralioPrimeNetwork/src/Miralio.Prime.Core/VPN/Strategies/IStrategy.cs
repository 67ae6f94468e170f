namespace Miralio.Prime.Core.VPN.Strategies
{
    public interface IStrategy
    {
        /// <summary>
        /// Get the properties to connect with
        /// </summary>
        VpnProperties GetProperties();
    }
}
