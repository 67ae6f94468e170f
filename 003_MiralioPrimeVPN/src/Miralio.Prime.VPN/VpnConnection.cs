/*
 * Wraps the Atom SDK's AtomManager behind IVpnConnection. Initialize builds the manager from the
 * VpnConfiguration resolved through DIManager, subscribes to its events and makes sure
 * VpnManager's type maps exist. Connect waits for that initialization to finish, maps the
 * strategy's VpnProperties to the SDK's VPNProperties, sets credentials and dials. Each SDK event
 * is turned into a new VpnCallback carrying a VpnState and handed to Callback.Invoke. The
 * IsInitialized and IsInitializing flags are shared between Initialize, Connect and the
 * AtomInitialized handler.
 */
using Atom.Core.Models;
using Atom.SDK.Core;
using Atom.SDK.Core.CustomEventArgs;
using Atom.SDK.Core.Models;
using Atom.SDK.Net;
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.Helpers;
using Miralio.Prime.Core.Log;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Core.VPN;
using Miralio.Prime.Core.VPN.Strategies;
using System;
using System.Threading.Tasks;

namespace Miralio.Prime.VPN
{
    public class VpnConnection : IVpnConnection
    {
        #region Private Properties

        /// <summary>
        /// Resolved through DIManager on each read; nothing is cached here.
        /// </summary>
        private VpnConfiguration Configuration
        {
            get
            {
                return DIManager.Get<VpnConfiguration>();
            }
        }

        #endregion

        #region Public Properties

        public AtomManager AtomManager { get; set; }
        /// <summary>
        /// Every event handler goes through ?. on this, so a null Callback just drops the reports.
        /// </summary>
        public VpnCallback Callback { get; set; }

        #endregion

        #region Private Properties

        private bool IsInitialized { get; set; }
        /// <summary>
        /// Set by Initialize and cleared only by the AtomInitialized handler, on success or
        /// failure; Connect spins on it.
        /// </summary>
        private bool IsInitializing { get; set; }
        private DateTime InitStartTime { get; set; }

        #endregion

        public VpnConnection(VpnCallback callback)
        {
            Callback = callback;
        }

        public void Initialize()
        {
            // Stamped before the SDK call so the logged duration covers all of
            // AtomManager.Initialize.
            InitStartTime = DateTime.Now;
            IsInitializing = true;

            AtomManager = AtomManager.Initialize(new AtomConfiguration(Configuration.Key)
            {
                VpnInterfaceName = Configuration.VpnInterfaceName
            });

            AtomManager.LogPath = Configuration.LogPath;

            AtomManager.StateChanged += AtomManager_StateChanged;
            AtomManager.Connected += AtomManager_Connected;
            AtomManager.Disconnected += AtomManager_Disconnected;
            AtomManager.DialError += AtomManager_DialError;
            AtomManager.AtomInitialized += AtomManager_AtomInitialized;

            // The maps are static and shared, so the flag keeps a second VpnConnection or a
            // re-initialization from registering them again.
            if (!VpnManager.IsMappingInitialized)
            {
                VpnManager.InitMappings();
            }
        }

        private void AtomManager_AtomInitialized(object sender, AtomInitializedEventArgs e)
        {
            // Example: start at 10:00:00.0 and event at 10:00:02.5 gives 2.5 seconds.
            double seconds = (DateTime.Now - InitStartTime).TotalSeconds;
            // Null event args count as a failure.
            if (e?.IsInitializedSuccessfully == true)
            {
                IsInitialized = true;
                IsInitializing = false;

                Logger.Log($"Initialized Successfully in {seconds} seconds.");

                return;
            }

            // IsInitialized stays false, so the next Connect calls Initialize again.
            IsInitializing = false;
            Logger.Log(e?.Exception);
            Logger.Log($"Error occured in Initialization. Spent {seconds} seconds.");
        }

        public void Connect(IStrategy vpnStrategy)
        {
            // Skipped while an initialization is already running, so Connect never starts a second
            // one.
            if (!IsInitialized && !IsInitializing)
                Initialize();

            // Blocks the calling thread until the AtomInitialized handler clears the flag; returns
            // at once when already initialized.
            System.Threading.SpinWait.SpinUntil(() => !IsInitializing);

            if (vpnStrategy == null)
                throw new ArgumentException("Invalid VPN strategy used");

            VpnProperties strategyProperties = vpnStrategy.GetProperties();
            if (strategyProperties == null)
                throw new ArgumentException("Invalid VPN properties provided");

            // Depends on the VpnProperties to VPNProperties map registered by
            // VpnManager.InitMappings.
            VPNProperties vpnProperties = Mapper.Map<VpnProperties, VPNProperties>(strategyProperties);

            // Credentials are read from configuration again on every connect.
            AtomManager.Credentials = new Credentials(Configuration.Username, Configuration.Password);
            AtomManager.Connect(vpnProperties);
        }

        /// <summary>
        /// As an async void method it returns to the caller at the await; any exception from
        /// AtomManager.Cancel is discarded.
        /// </summary>
        public async void Cancel()
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    AtomManager.Cancel();
                });
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Same pattern as Cancel: runs on a task, returns to the caller at the await and discards
        /// exceptions.
        /// </summary>
        public async void Disconnect()
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    AtomManager.Disconnect();
                });
            }
            catch
            {
                // Ignore
            }
        }

        private void AtomManager_DialError(object sender, DialErrorEventArgs e)
        {
            // A dial failure is reported as Disconnected; ErrorCode falls back to 0 when there is
            // no exception.
            Callback?.Invoke(new VpnCallback()
            {
                State = VpnState.Disconnected,
                ConnectionDetails = GetConnectionDetails(e?.ConnectionDetails),
                Message = e?.Message,
                Error = e?.Exception,
                ErrorCode = e?.Exception?.ErrorCode ?? 0
            });
        }

        private void AtomManager_Disconnected(object sender, DisconnectedEventArgs e)
        {
            Callback?.Invoke(new VpnCallback()
            {
                State = VpnState.Disconnected,
                ConnectionDetails = GetConnectionDetails(e?.ConnectionDetails),
                Message = e?.Message,
                Error = e?.Exception,
                ErrorCode = e?.Exception?.ErrorCode ?? 0
            });
        }

        private void AtomManager_Connected(object sender, ConnectedEventArgs e)
        {
            Callback?.Invoke(new VpnCallback()
            {
                State = VpnState.Connected,
                ConnectionDetails = GetConnectionDetails(e?.ConnectionDetails)
            });
        }

        private void AtomManager_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Every SDK state change is reported as Connecting, with the SDK state's name as the
            // message.
            Callback?.Invoke(new VpnCallback()
            {
                State = VpnState.Connecting,
                Message = e?.State.ToString()
            });
        }

        /// <summary>
        /// If Map throws, the exception is logged and an empty VpnConnectionDetails is returned
        /// instead.
        /// </summary>
        private VpnConnectionDetails GetConnectionDetails(ConnectionDetails details)
        {
            try
            {
                return Mapper.Map<ConnectionDetails, VpnConnectionDetails>(details);
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return new VpnConnectionDetails();
        }
    }
}
