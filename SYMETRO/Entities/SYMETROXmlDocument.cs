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

        /// <summary>
        /// An element of that name holding the attribute's value as the save procedures take it,
        /// or null when the attribute is null, so that a null value leaves no element.
        /// </summary>
        public XmlElement CreateElement(string name, AbstractAttribute attribute)
        {
            if (attribute == null || attribute.IsNull)
            {
                return null;
            }
            XmlElement element = CreateElement(name);
            element.InnerText = attribute.ToDatabaseXMLParameter();
            return element;
        }
    }
}
