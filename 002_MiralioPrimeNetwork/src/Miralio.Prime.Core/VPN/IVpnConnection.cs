using Miralio.Prime.Core.VPN.Strategies;

namespace Miralio.Prime.Core.VPN
{
    public interface IVpnConnection
    {
        /// <summary>
        /// Start the VPN SDK
        /// </summary>
        void Initialize();

        /// <summary>
        /// Connect by the strategy's properties
        /// </summary>
        void Connect(IStrategy vpnStrategy);

        /// <summary>
        /// Cancel the connecting
        /// </summary>
        void Cancel();

        /// <summary>
        /// Disconnect
        /// </summary>
        void Disconnect();
    }
}
