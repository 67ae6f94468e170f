// The host's part for the three libraries: registers them, gives them the API address, the VPN configuration and a
// callback, then runs their jobs and prints what comes back.
// Usage: Example API_URL APPCENTER_KEY ATOM_KEY USERNAME PASSWORD COUNTRY PROTOCOL [IP]
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.Helpers;
using Miralio.Prime.Core.IManagers;
using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Core.Models;
using Miralio.Prime.Core.VPN;
using Miralio.Prime.Core.VPN.Strategies;
using Miralio.Prime.Telemetry;
using Miralio.Prime.VPN;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Miralio.Prime.Example
{
    class Program
    {
        /// <summary>
        /// At least seven arguments are required. The eighth is optional, and without it
        /// GetLocation gets null.
        /// </summary>
        static void Main(string[] args)
        {
            // register the libraries, the Network through its DependencyAssembly
            TelemetryManager.RegisterDependencies();
            VpnManager.RegisterDependencies();
            // The Network assembly is loaded by name, so its DLL must be resolvable beside the
            // program.
            DIManager.RegisterDependencies(Assembly.Load("Miralio.Prime.Network"));

            // the API address, the telemetry key, the VPN configuration and the callback
            Links.BaseUri = args[0];
            // This is resolved before the callback is built so the callback can capture it.
            var telemetry = DIManager.Get<ITelemetryManager>();
            telemetry.Initialize(args[1]);
            // The configuration and the callback are registered before IVpnConnection is resolved
            // below.
            DIManager.RegisterInstance(new VpnConfiguration { Key = args[2], Username = args[3], Password = args[4] });
            var disconnected = new ManualResetEventSlim();
            DIManager.RegisterInstance(new VpnCallback(update =>
            {
                // print the update and fire its telemetry event
                Console.WriteLine($"VPN: {update.State} {update.Message} {update.ConnectionDetails?.Country?.Name} {update.ConnectionDetails?.Protocol?.Name}");
                var properties = new Dictionary<TelemetryProperty, object>
                {
                    [TelemetryProperty.Country] = update.ConnectionDetails?.Country?.Name,
                    [TelemetryProperty.Protocol] = update.ConnectionDetails?.Protocol?.Name,
                    [TelemetryProperty.ErrorCode] = update.ErrorCode == 0 ? null : (object)update.ErrorCode
                };
                if (update.State == VpnState.Connected)
                {
                    telemetry.FireEvent(TelemetryEvent.Connected, properties);
                }
                else if (update.State == VpnState.Disconnected)
                {
                    // A disconnect with a nonzero error code is reported as a failed connection.
                    // Either way the event is set, so Wait below returns.
                    telemetry.FireEvent(update.ErrorCode == 0 ? TelemetryEvent.Disconnected : TelemetryEvent.ConnectionFailed, properties);
                    disconnected.Set();
                }
            }));

            // the network jobs
            var network = DIManager.Get<IDataNetwork>();
            // .Result blocks until the request completes.
            var location = DIManager.Get<ILocationNetwork>().GetLocation(args.ElementAtOrDefault(7)).Result;
            Console.WriteLine($"Location: {location.City} {location.CountryCode}");
            // GetConnectionData can give null, so that case is printed separately.
            var data = network.GetConnectionData().Result;
            Console.WriteLine(data == null ? "Connection data: none" : $"Connection data: update={data.Update} countries={string.Join(",", data.Countries.Select(x => x.Name))} protocols={string.Join(",", data.Protocols.Select(x => x.Name))}");
            var display = network.GetDisplayOnlyData().Result.ResponseData;
            Console.WriteLine($"Display data: {string.Join(", ", display.Countries.Select(x => x.Name))}");

            // the VPN jobs
            var vpn = DIManager.Get<IVpnConnection>();
            vpn.Connect(new CountryStrategy(new CountryModel { Name = args[5] }, new ProtocolModel { Name = args[6] }));
            vpn.Disconnect();
            // Waits at most 10 s. On timeout Wait returns false without throwing, and the program
            // goes on.
            disconnected.Wait(TimeSpan.FromSeconds(10));

            // give the last telemetry event time to go out
            Thread.Sleep(1000);
        }
    }
}
