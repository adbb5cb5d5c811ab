using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text;

namespace SYMETRO.XMLServices
{
	/// <summary>
	/// Provides services to generate XML from IXmlReport3 classes and generate HTML 
	/// reports using an XslCompiledTransform.
	/// </summary>
	public class XmlReporter3
	{
		/// <summary>
		/// This encoding is separate from XmlReporter's, so changing one does not affect the other.
		/// </summary>
		private static Encoding _xmlEncoding = Encoding.Unicode;

		///<summary>
		/// Constructor. 
		/// </summary>
		public XmlReporter3()
		{ }

		/// <summary>
		/// Generates a HTML representation of an IXmlReport3 class using the XslCompiledTransform passed in.
		/// XslCompiledTransform should already have had the style xml loaded in.
		/// </summary>
		public byte[] GenerateHtmlReport(IXmlReport3 source, System.Xml.Xsl.XslCompiledTransform xslCompiledTransform)
		{
			byte[] xmlByteArray = GenerateXmlBytes(source);

			XPathDocument doc = new XPathDocument(new MemoryStream(xmlByteArray, 0, xmlByteArray.Length));
			MemoryStream htmlStream = new MemoryStream();
			// With no argument list, output options come from the compiled stylesheet's own output
			// settings.
			xslCompiledTransform.Transform(doc, null, htmlStream);
			return htmlStream.ToArray();
		}

		/// <summary>
		/// Generates an XML document from an IXmlReport3 class.
		/// </summary>
		public byte[] GenerateXmlReport(IXmlReport3 source)
		{
			return GenerateXmlBytes(source);
		}

		private static byte[] GenerateXmlBytes(IXmlReport3 source)
		{
			byte[] xmlByteArray;
			// The using blocks dispose the writer and then the stream even when GenerateXml
			// throws.
			using (MemoryStream xmlStream = new MemoryStream())
			{
				using (XmlTextWriter xmlWriter = new XmlTextWriter(xmlStream, XmlEncoding))
				{
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("report");
					xmlWriter.WriteAttributeString("source", source.GetType().Name);
					source.GenerateXml(xmlWriter);
					xmlWriter.WriteEndDocument();

					xmlWriter.Flush();
					xmlStream.Flush();
					xmlStream.Position = 0;
					// The bytes are copied out before the stream is closed and disposed.
					xmlByteArray = xmlStream.ToArray();

					xmlStream.Close();
					xmlWriter.Close();
				}
			}
			return xmlByteArray;
		}

		/// <summary>
		/// Gets or sets the xml encoding used to produce the xml documents.
		/// </summary>
		public static Encoding XmlEncoding
		{
			get { return _xmlEncoding; }
			set { _xmlEncoding = value; }
		}
	}
}
