/*
 * Represents one email address of a person with its location, main and primary flags, notes and
 * fees-documents flag, each kept as an attribute in an attributes collection. The constructors and
 * Populate bind database columns into those attributes and then clear change flags, which also
 * sets the lifecycle state to Unchanged. A parameterless instance starts as New with Main and
 * Primary set to the "T" item. State combines that explicit lifecycle value with per-attribute
 * change tracking. StateToString turns it into the one-letter status written by ToXml and by
 * BuildEmailSaveXML, whose nine-slot rows line up with GetSaveXMLColumnNames.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Text.RegularExpressions;

	public class EMail : IBasicSingularEntity, IIDCodeDescriptionEntity, IEntity, IValidateable, EntityDataSetMapper.IGetAttributes
	{
		#region constants

		/// <summary>
		/// Column names for the save rows; their order is fixed by GetSaveXMLColumnNames.
		/// </summary>
		private static readonly string COLUMN_PERSON_ID = "person_id";
		private static readonly string COLUMN_EMAIL_ID = "email_id";
		private static readonly string COLUMN_EMAIL_ADDRESS = "email_address";
		private static readonly string COLUMN_LOCATION = "location";
		private static readonly string COLUMN_MAIN = "main";
		private static readonly string COLUMN_PRIMARY = "primary";
		private static readonly string COLUMN_NOTES = "notes";
		private static readonly string COLUMN_STATUS = "status";
		private static readonly string COLUMN_USE_FOR_FEES_DOCUMENTS = "use_for_fees_documents";
		
		#endregion constants

		#region private declarations

		private StringAttribute description = new StringAttribute(0, 100, 
			InformationDomainEnum.NotSpecified);
		private StringAttribute code = new StringAttribute(0, 100, 
			InformationDomainEnum.NotSpecified);
		private IntegerAttribute id = new IntegerAttribute(
			InformationDomainEnum.NotSpecified);
		private IntegerAttribute personID = new IntegerAttribute(0,
			InformationDomainEnum.NotSpecified);
		private EntityAttribute main = new EntityAttribute(
			InformationDomainEnum.NotSpecified,new AbstractCollectionReference(EMailMainCollection.GetValues));
		private EntityAttribute primary = new EntityAttribute(
			InformationDomainEnum.NotSpecified, new AbstractCollectionReference(EMailPrimaryCollection.GetValues));
		private StringAttribute address = new StringAttribute(1, 60, 
			InformationDomainEnum.NotSpecified);
		private StringAttribute notes = new StringAttribute(0, 60,
			InformationDomainEnum.NotSpecified);
		private EntityAttribute location = new EntityAttribute(
			InformationDomainEnum.NotSpecified,
			new AbstractCollectionReference(
			PersonCache.GetEmailLocations));
		private BoolAttribute useForFeesDocuments = new BoolAttribute(
			InformationDomainEnum.NotSpecified);
		/// <summary>
		/// Not bound from any column; callers set it to switch on the work-domain rule in
		/// AddressValid.
		/// </summary>
		private BoolAttribute validateDomain = new BoolAttribute(
			InformationDomainEnum.NotSpecified);

		#endregion private declarations
		
		/// <summary>
		/// The delegate hookup and Required flags are set only here, so every other constructor
		/// chains to this one before binding or copying values.
		/// </summary>
		public EMail()
		{
			attributes = new AttributesCollection(this);
			this.MainAttribute.Value = 
				EMailMainCollection.GetValues().ItemByCode("T");
			this.PrimaryAttribute.Value = 
				EMailPrimaryCollection.GetValues().ItemByCode("T");
			this.AddressAttribute.ValidationDelegate += 
				new Valid(this.AddressValid);
			this.state = EMailState.New;
			this.main.Required = true;
			this.primary.Required = true;
			this.location.Required = true;
			setAttributeDescriptions();
		}

		public EMail(DataRow row) : this()
		{
			SqlBinding.BindAttribute(row, "email_id", id);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "location", location, new CodeDescriptionEntity(-1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute(row, "main", main, new CodeDescriptionEntity(-1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute(row, "primary", primary, new CodeDescriptionEntity(-1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute(row, "email_address", address);
			SqlBinding.BindAttribute(row, "notes", notes);
			SqlBinding.BindAttribute(row, "use_for_fees_documents", useForFeesDocuments);
			// Clearing flags after binding makes the loaded row Unchanged, so BuildEmailSaveXML
			// skips it until it is edited.
			this.ClearChangeFlags();

			setAttributeDescriptions();
		}

		public EMail(EMail source) : this()
		{
			// Copies attribute values, then the source's computed State, so a source with edited
			// attributes yields a copy explicitly marked Updated.
			this.EAttributes.CloneValues(source.EAttributes);
			this.state = source.State;
			setAttributeDescriptions();
		}

		public void Populate(DataRow dataRow, System.Data.DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "email_id", id);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "location", location);
			SqlBinding.BindAttribute(dataRow, "main", main);
			SqlBinding.BindAttribute(dataRow, "primary", primary);
			SqlBinding.BindAttribute(dataRow, "email_address", address);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			SqlBinding.BindAttribute(dataRow, "use_for_fees_documents", useForFeesDocuments);
			this.ClearChangeFlags();
		}

		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "email_id", id);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "location", location);
			SqlBinding.BindAttribute(dataRow, "main", main);
			SqlBinding.BindAttribute(dataRow, "primary", primary);
			SqlBinding.BindAttribute(dataRow, "email_address", address);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			SqlBinding.BindAttribute(dataRow, "use_for_fees_documents", useForFeesDocuments);
			this.ClearChangeFlags();
		}
		

		#region define attributes
		
		/// <summary>
		/// Only the user-visible attributes get the domain; the ID and person ID keep NotSpecified.
		/// </summary>
		public void setInformationDomain(InformationDomainEnum informationDomainEnum)
		{
			address.InformationDomain = informationDomainEnum;
			location.InformationDomain = informationDomainEnum;
			main.InformationDomain = informationDomainEnum;
			primary.InformationDomain = informationDomainEnum;
			notes.InformationDomain = informationDomainEnum;
			useForFeesDocuments.InformationDomain = informationDomainEnum;
		}

		#region attributes accessors

		public IntegerAttribute IDAttribute
		{
			get
				{return this.id;}
		}
		public IntegerAttribute PersonIDAttribute
		{
			get
				{return this.personID;}
		}
		#endregion attributes accessors

		public EntityAttribute LocationAttribute
		{
			get{return this.location;}
		}
		public EntityAttribute MainAttribute
		{
			get{return this.main;}
		}
		public EntityAttribute PrimaryAttribute
		{
			get{return this.primary;}
		}
		public StringAttribute AddressAttribute
		{
			get{return this.address;}
		}
		public StringAttribute NotesAttribute
		{
			get{return this.notes;}
		}
		public BoolAttribute UseForFeesDocumentsAttribute
		{
			get{return this.useForFeesDocuments;}
		}

		#endregion define attributes

		#region attribute value access

		public string Description
		{
			get { return this.description.Value; }
			set { description.Value = value; }
		}
		public string Code
		{
			get { return this.code.Value; }
		}
		public int ID
		{
			get{ return this.id.Value;}
		}
		public int PersonID
		{
			get{ return this.personID.Value;}
			set { personID.Value = value;}
		}
		public EmailLocation Location
		{
			get { return this.location.Value as EmailLocation;}
		}
		public CodeDescriptionEntity Main
		{
			private set { this.main.Value = value;}
			get { return this.main.Value as CodeDescriptionEntity;}
		}
		public CodeDescriptionEntity Primary
		{
			set { this.primary.Value = value;}
			get { return this.primary.Value as CodeDescriptionEntity;}
		}

		public string Address
		{
			get { return this.address.Value;}
		}

		public string Domain
		{
			get { return this.address.Value.Substring(this.address.Value.IndexOf('@'));}
		}

		public string Notes
		{
			get { return this.notes.Value;}
		}
		public bool UseForFeesDocuments
		{
			set {this.useForFeesDocuments.Value = value;}
			get {return this.useForFeesDocuments.Value;}
		}
		public bool ValidateDomain
		{
			get{return this.validateDomain.Value;}
			set{this.validateDomain.Value = value;}
		}

		#endregion attribute value access

		#region attribute validations
		private bool AddressValid()
		{
			if (AddressAttribute.IsNull)
			{
				AddressAttribute.ValidationFailureDescription = "E-Mail address cannot be empty";
				return false;
			}
			if (System.Text.RegularExpressions.Regex.IsMatch(this.Address, 
				"^.+@.+\\..+$"))
			{
				if(( Main != null && Main.Code == "T") && Location != null && Location.Code == "W"
					&& Cache.EmailDomains.Keys.Count > 0 && !Cache.EmailDomains.ContainsKey(Domain.ToLower().Trim()) && this.ValidateDomain)
				{
					System.Collections.Generic.List<string> lstDomains = new System.Collections.Generic.List<string>();
					foreach(EmailDomain emailDomain in Cache.EmailDomains.Values)
						lstDomains.Add(emailDomain.DomainName);
					
					string domains = string.Join(",", lstDomains.ToArray());
					AddressAttribute.ValidationFailureDescription =
						"Main work email addresses for Staff members should be in the following domain(s): <" + domains + ">";
					return false;
				}
				else
					return true;
			}
			else
			{
				AddressAttribute.ValidationFailureDescription = 
					"Invalid E-Mail address";
				return false;
			}
		}


		#endregion

		#region implement IAttributesContainer
		
		private AttributesCollection attributes;
		public AttributesCollection EAttributes
		{
			get { return this.attributes; }
		}
		
		#endregion implement IAttributesContainer

		#region IEntity Members

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// Besides resetting each attribute, this forces the explicit state to Unchanged, so a New
		/// or Deleted email loses that status too.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			state = EMailState.Unchanged;
		}

		internal EMailState state;
		/// <summary>
		/// New, Updated and Deleted are returned as set. Only Unchanged is refined, turning into
		/// Updated when any attribute reports a change, so setting Unchanged does not hide
		/// attribute edits.
		/// </summary>
		public virtual EMailState State
		{
			get
			{
				if(EMailState.Unchanged != state)
				{
					return state;
				}
				foreach(AbstractAttribute attribute in this.EAttributes)
				{
					if(attribute.Changed())
					{
						return EMailState.Updated;
					}
				}
				return state;
			}
			set
			{
				state = value;
			}
		}

		/// <summary>
		/// Maps the state to the one-letter status: Deleted to D, New to I, Updated to U, Unchanged
		/// to N, and anything else to an empty string.
		/// </summary>
		protected string StateToString()
		{
			switch(this.State)
			{
				case EMailState.Deleted:
					return "D";
				case EMailState.New:
					return "I";
				case EMailState.Updated:
					return "U";
				case EMailState.Unchanged:
					return "N";
				default:
					return "";
			}
		}

		#endregion

		#region IBasicSingularEntity Members

		/// <summary>
		/// Only marks the email; EMailCollection.Delete removes New emails from the list instead.
		/// </summary>
		public void Delete()
		{
			this.state = EMailState.Deleted;
		}

		#endregion

		#region IValidateable Members

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// Each failing attribute's description is used as a format string, with the attribute's
		/// collection name as argument {0}; the other ValidationError arguments are an empty string
		/// and null.
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			foreach(AbstractAttribute attribute in this.EAttributes)
			{
				if (false == attribute.Valid())
				{
					errors.Add(new ValidationError(
						String.Format(attribute.ValidationFailureDescription,
						this.EAttributes.GetName(attribute)),
						"",null));

				}
			}
			return errors;
		}

		#endregion

		#region IDSPersistant Members

		/// <summary>
		/// Builds an email element. When the address's information domain may not be viewed, the
		/// element is returned with no children, so no field is written.
		/// </summary>
		public virtual System.Xml.XmlElement ToXml(System.Xml.XmlDocument document)
		{
			System.Xml.XmlElement xmlElement = document.CreateElement("email");
			if(! Cache.InformationDomains.ViewPermitted(this.AddressAttribute.InformationDomain))
			{
				return xmlElement;
			}
			System.Xml.XmlElement element = null;

			element = document.CreateElement("person_id");
			element.InnerText = this.PersonID.ToString();
			xmlElement.AppendChild(element);

			element = document.CreateElement("email_id");
			element.InnerText = this.ID.ToString();
			xmlElement.AppendChild(element);

			element = document.CreateElement("location");
			element.InnerText = this.Location.Code;
			xmlElement.AppendChild(element);

			element = document.CreateElement("main");
			element.InnerText = this.Main.Code;
			xmlElement.AppendChild(element);
			
			element = document.CreateElement("primary");
			// A null Primary is written as "F".
			element.InnerText = (this.Primary == null) ? "F" : this.Primary.Code;
			xmlElement.AppendChild(element);

			element = document.CreateElement("email_address");
			element.InnerText = this.Address;
			xmlElement.AppendChild(element);

			element = document.CreateElement("notes");
			element.InnerText = this.Notes;
			xmlElement.AppendChild(element);

			element = document.CreateElement("status");
			element.InnerText = this.StateToString();
			xmlElement.AppendChild(element);

			element = document.CreateElement("use_for_fees_documents");
			element.InnerText = this.UseForFeesDocuments.ToString();
			xmlElement.AppendChild(element);

			return xmlElement;
		}

		/// <summary>
		/// Appends nothing for Unchanged emails. Deleted emails send only the ID in slot 0 and the
		/// status in slot 8, leaving slots 1 to 7 null. Other states fill every slot in the order
		/// of GetSaveXMLColumnNames. Location, Main and Primary go in as entity objects, and notes
		/// go in as null when unset.
		/// </summary>
		public void BuildEmailSaveXML(DatabaseXMLParameter xmlParameter)
		{
			if (this.State != EMailState.Unchanged)
			{
				object[] emailRow = new object[9];
				emailRow[0] = this.ID;
				if (this.State != EMailState.Deleted)
				{
					emailRow[1] = this.PersonID;
					emailRow[2] = this.Location;
					emailRow[3] = this.Main;
					emailRow[4] = this.Primary;
					emailRow[5] = this.Address;
					emailRow[6] = (NotesAttribute.IsNull) ? null : this.Notes;
					emailRow[7] = this.UseForFeesDocuments;
				}
				emailRow[8] = this.StateToString();
				xmlParameter.AppendData(emailRow);
			}
		}

		/// <summary>
		/// This order must match the slot indexes used by BuildEmailSaveXML; changing one without
		/// the other shifts values into the wrong columns.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			string[] columnNames = new string[9];
			columnNames[0] = COLUMN_EMAIL_ID;
			columnNames[1] = COLUMN_PERSON_ID;
			columnNames[2] = COLUMN_LOCATION;
			columnNames[3] = COLUMN_MAIN;
			columnNames[4] = COLUMN_PRIMARY;
			columnNames[5] = COLUMN_EMAIL_ADDRESS;
			columnNames[6] = COLUMN_NOTES;
			columnNames[7] = COLUMN_USE_FOR_FEES_DOCUMENTS;
			columnNames[8] = COLUMN_STATUS;
			return columnNames;
		}

		#endregion


		public void SetReadOnly()
		{
			AttributesCollection attributes = new AttributesCollection(this);
			attributes.SetAllReadOnly(true);
		}

		public void SetPrimary()
		{
			this.Primary = (CodeDescriptionEntity)EMailPrimaryCollection.GetPrimary();
		}

		public void SetNonPrimary()
		{
			this.Primary = (CodeDescriptionEntity)EMailPrimaryCollection.GetNonPrimary();
		}

		/// <summary>
		/// SetMain and SetSecondary take index 0 and index 1 of the main lookup, which are the "T"
		/// and "F" items.
		/// </summary>
		internal void SetMain()
		{
			this.Main = (CodeDescriptionEntity)EMailMainCollection.GetMain();
		}

		public void SetSecondary()
		{
			this.Main = (CodeDescriptionEntity)EMailMainCollection.GetSecondary();
		}

		private void setAttributeDescriptions()
		{
			AddressAttribute.Description = "Address";
			LocationAttribute.Description = "Location";
			MainAttribute.Description = "Main";
			PrimaryAttribute.Description = "Primary";
			NotesAttribute.Description = "Notes";
		}

		/// <summary>
		/// Strips every "¬" and "£" from the given text and returns the result; the instance itself
		/// is not changed.
		/// </summary>
		public string ReplaceInvalidChar(string str)
		{
			str = str.Replace("¬", "");
			str = str.Replace("£", "");
			return str;
		}

		/// <summary>
		/// Lists the five attributes handed to the data-set mapper; the ID, person ID, fees flag
		/// and domain-check flag are left out.
		/// </summary>
		public Entities.AbstractAttribute[] Attributes()
		{
			return new Entities.AbstractAttribute[]{
				AddressAttribute,
				LocationAttribute,
				MainAttribute,
				PrimaryAttribute,
				NotesAttribute};
		}
	}
}
