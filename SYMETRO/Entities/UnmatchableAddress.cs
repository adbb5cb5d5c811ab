/*
 * Holds a read-only record pairing an address text with its residents, bound from the
 * unmatchedAddress and residents columns of a DataRow. GenerateXml writes it as one element with
 * UnmatchedAddressAttribute and ResidentsAttribute XML attributes. Each value is converted by
 * XmlSupport and omitted when the conversion gives null.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Xml;
	using System.Reflection;
	using System.Data;
	using SYMETRO.XMLServices;

	public class UnmatchableAddress
	{
		#region Attribute Properties
		
		/// <summary>
		/// Assigned only by the parameterless constructor, not by the DataRow one.
		/// </summary>
		private AttributesCollection attributes;

		public StringAttribute UnmatchedAddressAttribute
		{
			get { return unmatchedAddress; }
		}

		public StringAttribute ResidentsAttribute
		{
			get { return residents; }
		}
		
		public string UnmatchedAddress
		{
			get { return unmatchedAddress.Value; }
		}

		public string Residents
		{
			get { return residents.Value; }
		}

		#endregion

		#region Attributes

		protected StringAttribute unmatchedAddress = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute residents = new StringAttribute(InformationDomainEnum.INFORMATION);

		#endregion

		#region constructor
		
		
		public UnmatchableAddress()
		{
			attributes = new AttributesCollection(this);
		}
		
		/// <summary>
		/// Field initializers have already created both attributes, so Populate only binds values
		/// into them.
		/// </summary>
		public UnmatchableAddress(DataRow row)
		{
			Populate(row);
		}
		#endregion
		
		#region Basic Properties and Methods

		/// <summary>
		/// Column names are used exactly as given: unmatchedAddress in mixed case and residents in
		/// lower case.
		/// </summary>
		protected void Populate(DataRow row)
		{	
			SqlBinding.BindAttribute(row, "unmatchedAddress", unmatchedAddress);
			SqlBinding.BindAttribute(row, "residents", residents);
		}

		#endregion

		#region Generate XML

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			// The tag is the runtime type name unless the overload below supplies one.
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

		/// <summary>
		/// Only properties whose type derives from AbstractAttribute pass. UnmatchedAddress and
		/// Residents are plain strings, so they are never written separately.
		/// </summary>
		protected virtual void SetXmlContents(XmlTextWriter xmlWriter, PropertyInfo[] properties)
		{
			Type abstractAttributeType = typeof(AbstractAttribute);
			foreach (PropertyInfo property in properties)
			{
				if (property.PropertyType.IsSubclassOf(abstractAttributeType))
				{
					SetXmlContent(xmlWriter, property);
				}
			}
		}

		/// <summary>
		/// A null attribute or null converted text leaves that XML attribute out.
		/// </summary>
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
