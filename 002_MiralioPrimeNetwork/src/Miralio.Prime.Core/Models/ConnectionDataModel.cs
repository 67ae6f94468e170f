using System.Collections.Generic;
using System.Xml.Serialization;

namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// The countries and protocols to connect with
    /// </summary>
    [XmlRoot("ConnectionData")]
    public class ConnectionDataModel
    {
        /// <summary>
        /// Get/Set the update attribute
        /// </summary>
        [XmlAttribute("update")]
        public string Update { get; set; }

        /// <summary>
        /// Get/Set the countries
        /// </summary>
        [XmlElement("Country")]
        public List<CountryModel> Countries { get; set; } = new List<CountryModel>();

        /// <summary>
        /// Get/Set the protocols
        /// </summary>
        [XmlElement("Protocol")]
        public List<ProtocolModel> Protocols { get; set; } = new List<ProtocolModel>();
    }
}
