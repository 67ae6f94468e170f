// Stand-in for the App Center SDK (Microsoft.AppCenter), which NuGet does not serve here: only the members that
// TelemetryManager uses. Once started with a key, Analytics writes each tracked event as one line to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Get the services started with a key
        /// </summary>
        internal static Type[] StartedServices { get; private set; } = new Type[0];

        /// <summary>
        /// Start the services with the app's key; without a key nothing starts
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            if (!string.IsNullOrEmpty(appSecret))
            {
                StartedServices = services;
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static bool _enabled = true;

        /// <summary>
        /// Set whether events are tracked
        /// </summary>
        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Track the event, once Analytics is started and enabled
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            if (_enabled && AppCenter.StartedServices.Contains(typeof(Analytics)))
            {
                Console.WriteLine("Analytics: " + name + " " + string.Join(", ", properties.Select(x => x.Key + "=" + x.Value)));
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Crash reports, a service started beside Analytics
    /// </summary>
    public static class Crashes
    {
    }
}
