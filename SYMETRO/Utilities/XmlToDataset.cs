using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data;
using System.IO;
using System.Collections;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// Builds a DataSet from XML metadata. The metadata supplies a schema, with one XSLT per table
	/// that fills that table from the source document.
	/// </summary>
	public class XmlToDataset
	{
		Hashtable m_TableNameToParameterCollection = new Hashtable();

		public XmlToDataset()
		{
		}

		/// <summary>
		/// Parameters are kept per table name. Setting the same name again overwrites its value.
		/// </summary>
		public void SetParameter(string strTablename, string strParamName, string strValue)
		{
			Hashtable paramCollection = null;

			object parameters = m_TableNameToParameterCollection[strTablename];

			if (parameters == null)
			{
				paramCollection = new Hashtable();
				m_TableNameToParameterCollection.Add(strTablename, paramCollection);
			}
			else
			{
				CESTrace.Assert(parameters is Hashtable);
				paramCollection = (Hashtable)parameters;
			}

			paramCollection[strParamName] = strValue;
		}

		public void ClearParameters()
		{
				m_TableNameToParameterCollection.Clear();
		}


		public DataSet CreateDataset(XmlDocument xmlMetadata, XmlDocument xmlSourceData)
		{
			return CreateDataset(xmlMetadata, new XPathDocument(new XmlNodeReader(xmlSourceData)));
		}

		public DataSet CreateDataset(XmlDocument xmlMetadata, XPathDocument xmlSourceData)
		{
			XmlNode nodeSchema = null;
			DataSet ds = new DataSet();

			// Namespace manager
			XmlNamespaceManager nsm = new	XmlNamespaceManager(xmlMetadata.NameTable);
			nsm.AddNamespace("xtd", "http://www.zensato.co.uk/schema/xmltodataset");
			nsm.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");

			// Template support:
            // Scan metadata for apply-template elements
            XmlNodeList appTemplates = xmlMetadata.SelectNodes("//xtd:apply-template", nsm);
			// Inserts each template's children in place of the apply-template element, keeping
			// their order. Templates are copied as they are, so an apply-template inside a
			// template is not expanded.
			foreach (XmlNode n in appTemplates)
			{
				XmlElement el = (XmlElement)n;
				// Find the template name
				string name = el.GetAttribute("name");

				// Find template
				XmlNode templateNode = xmlMetadata.SelectSingleNode("/xtd:metadata/xtd:template[@name='" + name + "']", nsm);

				if (templateNode == null)
				{
					throw new ETemplateNotFound(name);
				}

				// Copy the template
				XmlNode contentNode = el;
				
				foreach (XmlNode node in templateNode.ChildNodes)
				{
					XmlNode clone = node.CloneNode(true);
					// Inserting after the last clone keeps the template's children in their
					// original order.
					el.ParentNode.InsertAfter(clone, contentNode);
					// Set the content node to be this one
					// thus all elements will be inserted in to the template in order
					contentNode = clone;
				}  

				// Remove the template statement
				el.ParentNode.RemoveChild(el);
			}
			
			// Load the XSD
			nodeSchema = xmlMetadata.SelectSingleNode("/xtd:metadata/xtd:dataset", nsm);
			
			// Create the schema
			ds.ReadXmlSchema(new XmlNodeReader(nodeSchema));
			
			// Process a transform for each of the tables
			foreach (DataTable dt in ds.Tables)
			{
				// Select the transform
				XmlNode nodeXsl = xmlMetadata.SelectSingleNode("/xtd:metadata/xtd:transforms/xtd:transform[@tablename='"+dt.TableName+"']/xsl:stylesheet", nsm);
				// There should be something selected
				CESTrace.Assert(nodeXsl != null);
				
				// Load the XSLT
				XslTransform xslTransformer = new XslTransform();
				xslTransformer.Load(new XmlNodeReader(nodeXsl));

				// Create custom parameters
				Object customParameters = m_TableNameToParameterCollection[dt.TableName];

				XsltArgumentList customArgs = null;

				if (customParameters != null)
				{
					Hashtable paramCollection = (Hashtable)customParameters;

					if (paramCollection.Count>0)
					{
						customArgs = new XsltArgumentList();

						foreach (DictionaryEntry entry in paramCollection)
						{
							CESTrace.Assert(entry.Key is string);
							CESTrace.Assert(entry.Value is string);

							string key = (string) entry.Key;
							string val = (string) entry.Value;

							// Parameters are added with an empty namespace URI, so the stylesheet
							// must declare them without a namespace.
							customArgs.AddParam(key,"", val);
						}
					}
				}


				// Create a transformed XmlDocument
				MemoryStream ms = new MemoryStream();
				xslTransformer.Transform(xmlSourceData, customArgs, ms, null);
				ms.Flush();
				// The stream is rewound so the reader starts at the transform output.
				ms.Position = 0;
	
				XmlTextReader xr = new XmlTextReader(ms);

				// Create the table
				ds.ReadXml(xr);
			}

			return ds;
		}
	}
}
