namespace Miralio.Prime.Core.Helpers
{
    /// <summary>
    /// Addresses of the API
    /// </summary>
    public static class Links
    {
        /// <summary>
        /// Get/Set the API's base address, set by the host
        /// </summary>
        public static string BaseUri { get; set; }
    }
}
