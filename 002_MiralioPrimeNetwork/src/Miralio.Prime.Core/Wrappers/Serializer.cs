using System.Xml;
using System.Xml.Serialization;

namespace Miralio.Prime.Core.Wrappers
{
    /// <summary>
    /// Reads objects from XML
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Read the document into an object of the type
        /// </summary>
        public static T DeserializeObjectToXml<T>(XmlDocument doc)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new XmlNodeReader(doc));
        }
    }
}
