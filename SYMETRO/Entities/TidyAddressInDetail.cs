/*
 * Wraps one line of report text, bound from the detail_row column, and exposes it as ReportLine.
 * GenerateXml writes it as an element with a single ReportLineAttribute XML attribute, or with
 * none if the conversion yields null.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Xml;
	using System.Reflection;
	using System.Data;
	using SYMETRO.XMLServices;

	public class TidyAddressInDetail
	{
		#region Attribute Properties
		
		/// <summary>
		/// Only the parameterless constructor assigns it.
		/// </summary>
		private AttributesCollection attributes;

		public StringAttribute ReportLineAttribute
		{
			get { return reportLine; }
		}

		public string ReportLine
		{
			get { return reportLine.Value; }
		}

		#endregion

		#region Attributes

		protected StringAttribute reportLine = new StringAttribute(InformationDomainEnum.INFORMATION);

		#endregion

		#region constructor
		
		
		public TidyAddressInDetail()
		{
			attributes = new AttributesCollection(this);
		}

		public TidyAddressInDetail(DataRow row)
		{
			Populate(row);
		}
		#endregion
		
		#region Basic Properties and Methods

		/// <summary>
		/// The column name differs from the property: detail_row feeds reportLine.
		/// </summary>
		protected void Populate(DataRow row)
		{	
			SqlBinding.BindAttribute(row, "detail_row", reportLine);
		}

		#endregion

		#region Generate XML

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			// Tag defaults to the runtime type name, e.g. <TidyAddressInDetail
			// ReportLineAttribute="..."/>.
			ConstructXmlElement(xmlWriter, this.GetType().Name);
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			ConstructXmlElement(xmlWriter, elementTag);
		}

		private void ConstructXmlElement(XmlTextWriter xmlWriter, string elementTag)
		{
			Type entityType = this.GetType();
			PropertyInfo[] properties = entityType.GetProperties();

			xmlWriter.WriteStartElement(elementTag);
			SetXmlContents(xmlWriter, properties);
			xmlWriter.WriteEndElement();
		}

		protected virtual void SetXmlContents(XmlTextWriter xmlWriter, PropertyInfo[] properties)
		{
			Type abstractAttributeType = typeof(AbstractAttribute);
			foreach (PropertyInfo property in properties)
			{
				// ReportLine is a string and fails this test, so only ReportLineAttribute reaches
				// SetXmlContent.
				if (property.PropertyType.IsSubclassOf(abstractAttributeType))
				{
					SetXmlContent(xmlWriter, property);
				}
			}
		}

		protected virtual void SetXmlContent(XmlTextWriter xmlWriter, PropertyInfo property)
		{
			object attribute = property.GetValue(this, null);
			if (attribute != null) 
			{
				string xmlString =  XmlDatabaseParameter(attribute);
				if (xmlString != null)
				{
					xmlWriter.WriteAttributeString(property.Name, xmlString);
				}
			}
		}

		private string XmlDatabaseParameter(object attribute)
		{
			return XmlSupport.XmlDatabaseParameter(attribute);
		}

		#endregion
	}
}
