using System.Xml.Serialization;

namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// A country to connect to
    /// </summary>
    public class CountryModel
    {
        /// <summary>
        /// Get/Set the name
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
    }

    /// <summary>
    /// A protocol to connect with
    /// </summary>
    public class ProtocolModel
    {
        /// <summary>
        /// Get/Set the name
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
    }
}
