/*
 * Checks that the registered and initialized telemetry manager writes a tracked event to the
 * console with only its non-null properties.
 */
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.IManagers;
using Miralio.Prime.Core.Managers;
using Miralio.Prime.Telemetry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

// The libraries keep their registrations, the API address and the console in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Miralio.Prime.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void FireEvent_TracksTheEventWithItsNonNullProperties()
        {
            var output = new StringWriter();
            // The event may be written from another thread, so the capture writer is synchronized
            // and the test polls for up to five seconds.
            Console.SetOut(TextWriter.Synchronized(output));
            TelemetryManager.RegisterDependencies();
            var telemetry = DIManager.Get<ITelemetryManager>();

            telemetry.Initialize("app-secret");
            telemetry.FireEvent(TelemetryEvent.Connected, new Dictionary<TelemetryProperty, object> { [TelemetryProperty.Country] = "US", [TelemetryProperty.ErrorCode] = null });

            Assert.True(SpinWait.SpinUntil(() => output.ToString().Contains("Analytics: "), 5000));
            // ErrorCode is null and so left out, leaving only Country after the event name.
            Assert.Contains("Analytics: Connected Country=US" + Environment.NewLine, output.ToString());
        }
    }
}
