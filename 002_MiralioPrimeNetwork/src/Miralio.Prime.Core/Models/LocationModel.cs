namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// City and country of an address
    /// </summary>
    public class LocationModel
    {
        /// <summary>
        /// Get/Set the city
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Get/Set the country code
        /// </summary>
        public string CountryCode { get; set; }
    }
}
