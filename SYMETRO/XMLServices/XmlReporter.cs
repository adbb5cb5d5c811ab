using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text;

using SYMETRO.Entities;

namespace SYMETRO.XMLServices
{
	/// <summary>
	/// Provides services to generate XML from IXmlReport classes and generate HTML reports.
	/// </summary>
	public class XmlReporter
	{
		/// <summary>
		/// This is static, so setting XmlEncoding changes the output of every later report from any
		/// instance. The default is UTF-16.
		/// </summary>
		private static Encoding xmlEncoding = Encoding.Unicode;

		/// <summary>
		/// Constructor Function.
		/// </summary>
		public XmlReporter()
		{
		}

		/// <summary>
		/// Generates a HTML representation of an IXmlReport class using the XslTransform passed in.
		/// XslTransform should already have had the style xml loaded in.
		/// </summary>
		public byte[] GenerateHtmlReport(IXmlReport source, XslTransform xslTransform)
		{
			byte[] xmlByteArray = GenerateXmlBytes(source);

			// The bytes are read back here, so the encoding declared by the writer must match the
			// bytes it produced.
			XPathDocument doc = new XPathDocument(new MemoryStream(xmlByteArray, 0, xmlByteArray.Length));
			MemoryStream htmlStream = new MemoryStream();
			// A null argument list leaves stylesheet parameters at their defaults. A null resolver
			// leaves external resources unresolved.
			xslTransform.Transform(doc, null, htmlStream, null);
			// ToArray copies only the bytes written, not the stream's spare capacity.
			return htmlStream.ToArray();
		}

		/// <summary>
		/// Generates a HTML representation of an IXmlReport class using the XslTransform and 
		/// XsltArgumentList passed in.
		/// XslTransform should already have had the style xml loaded in.
		/// </summary>
		public byte[] GenerateHtmlReport(IXmlReport source, XslTransform xslTransform, XsltArgumentList xsltArgumentList)
		{
			byte[] xmlByteArray = GenerateXmlBytes(source);

			XPathDocument doc = new XPathDocument(new MemoryStream(xmlByteArray, 0, xmlByteArray.Length));
			MemoryStream htmlStream = new MemoryStream();
			xslTransform.Transform(doc, xsltArgumentList, htmlStream, null);
			return htmlStream.ToArray();
		}

		/// <summary>
		/// Generates an XML document from an IXmlReport class.
		/// </summary>
		public byte[] GenerateXmlReport(IXmlReport source)
		{
			return GenerateXmlBytes(source);
		}

		/// <summary>
		/// Every document gets the root "report" with a "source" attribute holding the runtime
		/// type's name without namespace. WriteEndDocument closes the root and anything GenerateXml
		/// left open.
		/// </summary>
		private byte[] GenerateXmlBytes(IXmlReport source)
		{
			MemoryStream xmlStream = new MemoryStream();
			XmlTextWriter xmlWriter = new XmlTextWriter(xmlStream, XmlEncoding);
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("report");
			xmlWriter.WriteAttributeString("source",source.GetType().Name);
			source.GenerateXml(xmlWriter);
			xmlWriter.WriteEndDocument();
			// The writer must be flushed before ToArray, or buffered output would be missing from
			// the returned bytes.
			xmlWriter.Flush();
			xmlStream.Flush();
			xmlStream.Position = 0;
			byte[] xmlByteArray = xmlStream.ToArray();
			xmlStream.Close();
			xmlWriter.Close();
			return xmlByteArray;
		}

		/// <summary>
		/// Writes an ExtendedDataLookup entity to the XML.
		/// </summary>
		/// <param name="xmlWriter">Xml Writer object to use to generate the XML.</param>
		/// <param name="strEnclosingTag">The tag to use to enclose the object.</param>
		/// <param name="strItemTag">The tag to use to enclose all the entries in the object.</param>
		/// <param name="collection">The object convert to XML.</param>
		public static void ExtendedDataLookupWriter(XmlTextWriter xmlWriter, string strEnclosingTag, string strItemTag, ExtendedDataLookups collection)
		{
			// An empty collection still produces the enclosing element, with no items inside.
			xmlWriter.WriteStartElement(strEnclosingTag);	// Open tag for entire data lookups			

			foreach (ExtendedDataLookup name in collection)
			{
				xmlWriter.WriteStartElement(strItemTag);		// Open item data lookup tag

				xmlWriter.WriteAttributeString("IDAttribute", name.IDAttribute.Value.ToString());
				xmlWriter.WriteAttributeString("DescriptionAttribute", name.DescriptionAttribute.Value);
				xmlWriter.WriteAttributeString("DisplayOrder", name.DisplayOrderAttribute.Value.ToString());

				xmlWriter.WriteEndElement();					// Close item data lookup tag
			}

			xmlWriter.WriteEndElement();			// Close tag for entire data lookups
		}

		/// <summary>
		/// Writes an generic object to the XML using the element names in the object's attribute entities.
		/// </summary>
		/// <param name="xmlWriter">Xml Writer object to use to generate the XML.</param>
		/// <param name="strEnclosingTag">The tag to use to enclose the object.</param>
		/// <param name="obj">The object to convert to XML.</param>
		public static void AttributeEntityWriter(XmlTextWriter xmlWriter, string strEnclosingTag, Object obj)
		{
			// This forwards unchanged to XmlSupport.AttributeEntityWriter.
			XmlSupport.AttributeEntityWriter(xmlWriter, strEnclosingTag, obj);
		}

		/// <summary>
		/// Gets or sets the XmlEncoding property for the type.
		/// </summary>
		public static Encoding XmlEncoding
		{
			get { return xmlEncoding; }
			set { xmlEncoding = value;}
		}
	}
}
