using Miralio.Prime.Core.Enumerations;
using System.Collections.Generic;

namespace Miralio.Prime.Core.IManagers
{
    public interface ITelemetryManager
    {
        /// <summary>
        /// Start telemetry with the key
        /// </summary>
        void Initialize(string key);

        /// <summary>
        /// Send an event with its properties
        /// </summary>
        void FireEvent(TelemetryEvent @event, IDictionary<TelemetryProperty, object> properties = null);
    }
}
