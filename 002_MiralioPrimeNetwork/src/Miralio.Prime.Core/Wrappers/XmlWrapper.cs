using System.Xml;

namespace Miralio.Prime.Core.Wrappers
{
    /// <summary>
    /// Loads XML documents
    /// </summary>
    public static class XmlWrapper
    {
        /// <summary>
        /// Load the XML content into a document
        /// </summary>
        public static XmlDocument LoadContent(string content)
        {
            var doc = new XmlDocument();
            doc.LoadXml(content);
            return doc;
        }
    }
}
