/*
 * Sends App Center analytics events, turning property maps keyed by TelemetryProperty into string
 * dictionaries. Initialize starts App Center and sets two flags that FireEvent reads on a
 * background task. The class is registered as a singleton, so all callers share those flags.
 */
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.IManagers;
using Miralio.Prime.Core.Managers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Miralio.Prime.Telemetry
{
    public class TelemetryManager : ITelemetryManager
    {
        public static void RegisterDependencies()
        {
            DIManager.RegisterSingleton<ITelemetryManager, TelemetryManager>();
        }

        #region Properties

        private bool IsInitialized { get; set; }

        private bool IsInitializing { get; set; }

        #endregion

        public void Initialize(string key)
        {
            IsInitializing = true;
            AppCenter.Start(key, typeof(Analytics), typeof(Crashes));
            IsInitializing = false;
            IsInitialized = true;
        }

        /// <summary>
        /// Being async void, this returns to the caller at its first await and cannot be awaited.
        /// </summary>
        public async void FireEvent(TelemetryEvent @event, IDictionary<TelemetryProperty, object> properties = null)
        {
            await Analytics.SetEnabledAsync(true);

            var props = new Dictionary<string, string>();

            await Task.Factory.StartNew(() =>
            {
                var StartWaiting = DateTime.Now;

                // Spins without sleeping while initialization runs, giving up after three seconds.
                while (IsInitializing)
                {
                    if ((DateTime.Now - StartWaiting).TotalSeconds > 3.0)
                        break;
                }

                if (!IsInitialized)
                    return;

                if (properties != null)
                    foreach (var pair in properties)
                    {
                        // Null values are dropped; each key becomes its enum member name.
                        if (pair.Value == null)
                            continue;

                        props[pair.Key.ToString()] = pair.Value.ToString();
                    }
            });

            // Runs even when the task returned early, sending the event with no properties.
            Analytics.TrackEvent(@event.ToString(), props);
        }
    }
}
