using System.Collections.Generic;
using System.Xml.Serialization;

namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// What the connection settings show the user
    /// </summary>
    [XmlRoot("ConnectionAppSettings")]
    public class DisplayOnlyDataModel
    {
        /// <summary>
        /// Get/Set the countries shown
        /// </summary>
        [XmlElement("Country")]
        public List<CountryModel> Countries { get; set; } = new List<CountryModel>();
    }
}
