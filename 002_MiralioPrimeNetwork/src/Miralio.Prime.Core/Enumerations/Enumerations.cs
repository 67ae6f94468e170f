namespace Miralio.Prime.Core.Enumerations
{
    /// <summary>
    /// Events sent to telemetry
    /// </summary>
    public enum TelemetryEvent
    {
        Connected,
        Disconnected,
        ConnectionFailed
    }

    /// <summary>
    /// Properties sent with a telemetry event
    /// </summary>
    public enum TelemetryProperty
    {
        Country,
        Protocol,
        ErrorCode
    }

    /// <summary>
    /// Http methods of a web request
    /// </summary>
    public enum WebRequestMethod
    {
        GET,
        POST
    }

    /// <summary>
    /// States of the VPN connection
    /// </summary>
    public enum VpnState
    {
        Connecting,
        Connected,
        Disconnected
    }
}
