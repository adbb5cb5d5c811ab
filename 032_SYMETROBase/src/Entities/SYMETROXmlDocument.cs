using System.Xml;

namespace SYMETRO.Entities
{
    /// <summary>
    /// An XML document that resolves no external resources (DTDs, entities), so what it reads
    /// cannot reach outside the document.
    /// </summary>
    public class SYMETROXmlDocument : XmlDocument
    {
        public SYMETROXmlDocument()
        {
            XmlResolver = null;
        }
    }
}
