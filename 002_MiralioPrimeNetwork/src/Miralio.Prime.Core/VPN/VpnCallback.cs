using Miralio.Prime.Core.Enumerations;
using System;

namespace Miralio.Prime.Core.VPN
{
    /// <summary>
    /// An update of the connection, handed to the host's handler
    /// </summary>
    public class VpnCallback
    {
        private readonly Action<VpnCallback> _handler;

        #region Properties

        /// <summary>
        /// Get/Set the state
        /// </summary>
        public VpnState State { get; set; }

        /// <summary>
        /// Get/Set the connection details
        /// </summary>
        public VpnConnectionDetails ConnectionDetails { get; set; }

        /// <summary>
        /// Get/Set the message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Get/Set the error
        /// </summary>
        public Exception Error { get; set; }

        /// <summary>
        /// Get/Set the error code
        /// </summary>
        public int ErrorCode { get; set; }

        #endregion

        public VpnCallback(Action<VpnCallback> handler = null)
        {
            _handler = handler;
        }

        /// <summary>
        /// Hand the update to the host's handler
        /// </summary>
        public void Invoke(VpnCallback update)
        {
            _handler?.Invoke(update);
        }
    }
}
