/*
 * Holds one tidied address as a read-only record with the same eleven string columns as the merged
 * form, each bound from a DataRow into a StringAttribute. The values are exposed as attributes
 * and, except the house number, as strings. GenerateXml emits one element and uses reflection to
 * turn every attribute-typed property into an XML attribute whose text comes from XmlSupport. No
 * setters exist, so a loaded record cannot change.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Xml;
	using System.Reflection;
	using System.Data;
	using SYMETRO.XMLServices;

	public class TidyAddress
	{
		#region Attribute Properties
		
		/// <summary>
		/// Set only in the parameterless constructor; the DataRow constructor leaves it null.
		/// </summary>
		private AttributesCollection attributes;

		public StringAttribute Address_TypeAttribute
		{
			get { return address_Type; }
		}

		public StringAttribute ApartmentAttribute
		{
			get { return apartment; }
		}

		public StringAttribute House_NameAttribute
		{
			get { return house_Name; }
		}

		public StringAttribute House_NumberAttribute
		{
			get { return house_Number; }
		}

		public StringAttribute Street_DescriptionAttribute
		{
			get { return street_Description; }
		}

		public StringAttribute DistrictAttribute
		{
			get { return district; }
		}

		public StringAttribute TownAttribute
		{
			get { return town; }
		}

		public StringAttribute CountyAttribute
		{
			get { return county; }
		}

		public StringAttribute PostCodeAttribute
		{
			get { return postCode; }
		}

		public StringAttribute CountryAttribute
		{
			get { return country; }
		}

		public StringAttribute ResidentsAttribute
		{
			get { return residents; }
		}
		
		public string Address_Type
		{
			get { return address_Type.Value; }
		}

		public string Apartment
		{
			get { return apartment.Value; }
		}

		public string House_Name
		{
			get { return house_Name.Value; }
		}

		public string Street_Description
		{
			get { return street_Description.Value; }
		}

		public string District
		{
			get { return district.Value; }
		}

		public string Town
		{
			get { return town.Value; }
		}

		public string County
		{
			get { return county.Value; }
		}

		public string PostCode
		{
			get { return postCode.Value; }
		}

		public string Country
		{
			get { return country.Value; }
		}

		public string Residents
		{
			get { return residents.Value; }
		}
		#endregion

		#region Attributes

		/// <summary>
		/// These initializers have already run by the time a constructor calls Populate, so binding
		/// never meets a null field.
		/// </summary>
		protected StringAttribute address_Type = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute apartment = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute house_Name = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute house_Number = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute street_Description = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute district = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute town = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute county = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute postCode = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute country = new StringAttribute(InformationDomainEnum.INFORMATION);

		protected StringAttribute residents = new StringAttribute(InformationDomainEnum.INFORMATION);

		#endregion

		#region constructor
		
		
		public TidyAddress()
		{
			attributes = new AttributesCollection(this);
		}
		
		/// <summary>
		/// Builds the record from a result row in one step through Populate.
		/// </summary>
		public TidyAddress(DataRow row)
		{
			Populate(row);
		}
		#endregion
		
		#region Basic Properties and Methods

		/// <summary>
		/// Binds by fixed column names, one column per attribute; the residents column name is
		/// lower case, unlike the rest.
		/// </summary>
		protected void Populate(DataRow row)
		{	
			SqlBinding.BindAttribute(row, "Address_Type", address_Type);
			SqlBinding.BindAttribute(row, "Apartment", apartment);
			SqlBinding.BindAttribute(row, "House_Name", house_Name);
			SqlBinding.BindAttribute(row, "House_Number", house_Number);
			SqlBinding.BindAttribute(row, "Street_Description", street_Description);
			SqlBinding.BindAttribute(row, "District", district);
			SqlBinding.BindAttribute(row, "Town", town);
			SqlBinding.BindAttribute(row, "County", county);
			SqlBinding.BindAttribute(row, "PostCode", postCode);
			SqlBinding.BindAttribute(row, "Country", country);
			SqlBinding.BindAttribute(row, "residents", residents);
		}

		#endregion

		#region Generate XML

		/// <summary>
		/// The tag is the runtime type name, giving &lt;TidyAddress .../&gt; for this class.
		/// </summary>
		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			ConstructXmlElement(xmlWriter, this.GetType().Name);
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			ConstructXmlElement(xmlWriter, elementTag);
		}

		/// <summary>
		/// The start tag has to be open before SetXmlContents adds attributes to it, and is closed
		/// once they are all written.
		/// </summary>
		private void ConstructXmlElement(XmlTextWriter xmlWriter, string elementTag)
		{
			Type entityType = this.GetType();
			PropertyInfo[] properties = entityType.GetProperties();

			xmlWriter.WriteStartElement(elementTag);
			SetXmlContents(xmlWriter, properties);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Only properties typed as a subclass of AbstractAttribute pass. Strings such as PostCode
		/// are skipped, so the XML carries PostCodeAttribute="..." and no separate PostCode.
		/// Property order from reflection is not guaranteed.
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
		/// Nothing is written when the attribute is null or converts to null text.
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

		/// <summary>
		/// All value-to-text formatting goes through XmlSupport.
		/// </summary>
		private string XmlDatabaseParameter(object attribute)
		{
			return XmlSupport.XmlDatabaseParameter(attribute);
		}

		#endregion
	}
}
