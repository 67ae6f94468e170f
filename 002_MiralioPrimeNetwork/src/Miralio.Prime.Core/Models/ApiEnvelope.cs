namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// Wraps the data of a response
    /// </summary>
    public class ApiEnvelope<T>
    {
        /// <summary>
        /// Get/Set the data
        /// </summary>
        public T ResponseData { get; set; }
    }
}
