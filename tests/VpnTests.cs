/*
 * Drives the VPN connection through DIManager and watches the states it reports to the registered
 * VpnCallback. Each test instance registers a configuration and a callback that adds every update
 * to its own blocking queue. Next and Until read that queue in order with a five-second limit per
 * update, so a missing update fails the test instead of hanging it.
 */
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Core.Models;
using Miralio.Prime.Core.VPN;
using Miralio.Prime.Core.VPN.Strategies;
using Miralio.Prime.VPN;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Xunit;

namespace Miralio.Prime.Tests
{
    public class VpnTests
    {
        private readonly BlockingCollection<VpnCallback> _updates = new BlockingCollection<VpnCallback>();

        public VpnTests()
        {
            // the host's part: the configuration and the callback, then the VPN registered
            DIManager.RegisterInstance(new VpnConfiguration { Key = "atom-secret", Username = "user", Password = "password" });
            DIManager.RegisterInstance(new VpnCallback(_updates.Add));
            VpnManager.RegisterDependencies();
        }

        [Fact]
        public void Connect_ReportsConnectingThenConnected_DisconnectAndCancelEndDisconnected()
        {
            var vpn = DIManager.Get<IVpnConnection>();
            var strategy = new CountryStrategy(new CountryModel { Name = "US" }, new ProtocolModel { Name = "UDP" });

            vpn.Connect(strategy);
            Assert.Equal(VpnState.Connecting, Next().State);
            // Until skips any states reported between Connecting and Connected.
            var connected = Until(VpnState.Connected);
            Assert.Equal(("US", "UDP"), (connected.ConnectionDetails.Country.Name, connected.ConnectionDetails.Protocol.Name));

            vpn.Disconnect();
            Until(VpnState.Disconnected);

            vpn.Connect(strategy);
            vpn.Cancel();
            Until(VpnState.Disconnected);
        }

        [Fact]
        public void Connect_RefusesANullStrategyAndReportsTheSdksDialError()
        {
            var vpn = DIManager.Get<IVpnConnection>();

            // A null strategy throws at once, while a strategy with a null country is accepted and
            // then refused through the callback with error code 5001.
            Assert.Throws<ArgumentException>(() => vpn.Connect(null));

            vpn.Connect(new CountryStrategy(null, new ProtocolModel { Name = "UDP" }));
            var refused = Next();
            Assert.Equal((VpnState.Disconnected, "Country and protocol are required", 5001), (refused.State, refused.Message, refused.ErrorCode));
        }

        [Fact]
        public void Connect_ReturnsAndReportsTheDialErrorWhenTheSdkFailsToInitialize()
        {
            // Registered after the constructor's configuration, the empty Key is expected to make
            // the SDK's initialization fail.
            DIManager.RegisterInstance(new VpnConfiguration { Key = "", Username = "user", Password = "password" });
            var vpn = DIManager.Get<IVpnConnection>();

            // Connect runs on a task so that a call which never returns fails the test after five
            // seconds.
            Assert.True(Task.Run(() => vpn.Connect(new CountryStrategy(new CountryModel { Name = "US" }, new ProtocolModel { Name = "UDP" }))).Wait(5000));
            var refused = Next();
            Assert.Equal((VpnState.Disconnected, "Atom is not initialized"), (refused.State, refused.Message));
        }

        private VpnCallback Next()
        {
            Assert.True(_updates.TryTake(out var update, 5000));
            return update;
        }

        private VpnCallback Until(VpnState state)
        {
            var update = Next();
            // Updates that don't match are dropped, so a later Next sees only what came after the
            // wanted state.
            while (update.State != state)
            {
                update = Next();
            }
            return update;
        }
    }
}
