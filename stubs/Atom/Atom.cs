// Stand-in for the Atom VPN SDK, the maker's own, with its VPN device and servers: only the members that
// VpnConnection and VpnManager use. No tunnel is made: Connect answers from the secret key, the request and
// the credentials.
using Atom.Core.Models;
using Atom.SDK.Core;
using Atom.SDK.Core.CustomEventArgs;
using Atom.SDK.Core.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Atom.Core.Models
{
    public class Country
    {
        public string Name { get; set; }
    }

    public class Protocol
    {
        public string Name { get; set; }
    }

    public class AtomConfiguration
    {
        public AtomConfiguration(string secretKey)
        {
            SecretKey = secretKey;
        }

        public string SecretKey { get; }

        public string VpnInterfaceName { get; set; }
    }
}

namespace Atom.SDK.Core
{
    public enum VPNState
    {
        Connecting,
        Authenticating
    }

    public class AtomException : Exception
    {
        public AtomException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}

namespace Atom.SDK.Core.Models
{
    public class Credentials
    {
        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }

        public string Password { get; }
    }

    public class VPNProperties
    {
        public Country Country { get; set; }

        public Protocol Protocol { get; set; }
    }

    public class ConnectionDetails
    {
        public Country Country { get; set; }

        public Protocol Protocol { get; set; }
    }
}

namespace Atom.SDK.Core.CustomEventArgs
{
    public class AtomInitializedEventArgs : EventArgs
    {
        public bool IsInitializedSuccessfully { get; set; }

        public AtomException Exception { get; set; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public VPNState State { get; set; }
    }

    public class ConnectedEventArgs : EventArgs
    {
        public ConnectionDetails ConnectionDetails { get; set; }
    }

    public class DisconnectedEventArgs : ConnectedEventArgs
    {
        public string Message { get; set; }

        public AtomException Exception { get; set; }
    }

    public class DialErrorEventArgs : DisconnectedEventArgs
    {
    }
}

namespace Atom.SDK.Net
{
    public class AtomManager
    {
        private ConnectionDetails _details;
        private bool _initialized;

        #region Properties

        public string LogPath { get; set; }

        public Credentials Credentials { get; set; }

        #endregion

        #region Events

        public event EventHandler<AtomInitializedEventArgs> AtomInitialized;
        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<DialErrorEventArgs> DialError;

        #endregion

        /// <summary>
        /// Create the manager; AtomInitialized is raised on another thread once it is ready, a failure without a secret key
        /// </summary>
        public static AtomManager Initialize(AtomConfiguration configuration)
        {
            var manager = new AtomManager { _initialized = !string.IsNullOrEmpty(configuration.SecretKey) };
            var error = manager._initialized ? null : new AtomException("Secret key is required", 5000);
            Task.Delay(500).ContinueWith(_ => manager.AtomInitialized?.Invoke(manager, new AtomInitializedEventArgs { IsInitializedSuccessfully = manager._initialized, Exception = error }));
            return manager;
        }

        /// <summary>
        /// Connect with the properties: a dial error when not initialized, or without a country, a protocol or credentials
        /// </summary>
        public void Connect(VPNProperties properties)
        {
            _details = new ConnectionDetails { Country = properties.Country, Protocol = properties.Protocol };

            // refuse a request that lacks what it needs
            var error = !_initialized ? new AtomException("Atom is not initialized", 5000)
                : properties.Country == null || properties.Protocol == null ? new AtomException("Country and protocol are required", 5001)
                : string.IsNullOrEmpty(Credentials?.Username) || string.IsNullOrEmpty(Credentials.Password) ? new AtomException("Credentials are required", 5002)
                : null;
            if (error != null)
            {
                Log("DialError: " + error.Message);
                DialError?.Invoke(this, new DialErrorEventArgs { ConnectionDetails = _details, Message = error.Message, Exception = error });
                return;
            }

            // go through the states to the connection
            foreach (VPNState state in Enum.GetValues(typeof(VPNState)))
            {
                Log(state.ToString());
                StateChanged?.Invoke(this, new StateChangedEventArgs { State = state });
            }
            Log("Connected");
            Connected?.Invoke(this, new ConnectedEventArgs { ConnectionDetails = _details });
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        public void Disconnect()
        {
            End("Disconnected");
        }

        /// <summary>
        /// Cancel the connecting
        /// </summary>
        public void Cancel()
        {
            End("Cancelled");
        }

        private void End(string message)
        {
            Log(message);
            Disconnected?.Invoke(this, new DisconnectedEventArgs { ConnectionDetails = _details, Message = message });
        }

        private void Log(string line)
        {
            if (LogPath != null)
            {
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
    }
}
