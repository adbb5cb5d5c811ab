using System;
using System.Data;

using SYMETRO.Utilities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This class contains customer report's attributes.
	/// </summary>
	[DataDictionary("")]
	public class FeesCustomReport : IValidateable, IDocumentLinkedEntity
	{
		private IntegerAttribute	customReportId					= new IntegerAttribute(1, InformationDomainEnum.General);
		private StringAttribute		notes							= new StringAttribute(0, 2000, InformationDomainEnum.General);
		private StringAttribute		name							= new StringAttribute(1, 50, InformationDomainEnum.General);
		private StringAttribute		defaultName						= new StringAttribute(0, 50, InformationDomainEnum.General);
		private DateTimeAttribute	createDate						= new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.General);
		private BoolAttribute		isSystemTemplate				= new BoolAttribute(InformationDomainEnum.General);
        private BoolAttribute isDefault = new BoolAttribute(InformationDomainEnum.General);
		private EntityAttribute		customReportTypeAttrib			= new EntityAttribute(InformationDomainEnum.General, new AbstractCollectionReference(FeesCustomReport.GetReportTypes));
		private EntityAttribute		customReportStatioanryTypeAttrib= new EntityAttribute(InformationDomainEnum.General, new AbstractCollectionReference(FeesCache.GetParameterBillingStationarySettings));
		// validation error holder
		public ValidationErrors validationErrors = new ValidationErrors();
		private Document payerTemplate = new Document();
		/// <summary>
		/// Static, so it is shared by every instance: the template flag given to the most recent
		/// constructor that takes one decides which report types GetReportTypes offers everywhere.
		/// </summary>
		private static bool useTemplateV2;
		/// <summary>
		/// Used by the Custom Report Details page for hte V2 report type.
		/// </summary>
		public FeesCustomReport(bool templateV2)
		{
			// ClearChangeFlags runs last so the stationery default copied in commonInitialization
			// counts as the starting value rather than a user edit, and Changed() stays false on a
			// fresh form.
			commonInitialization();
			useTemplateV2 = templateV2;
			ClearChangeFlags();
		}

		/// <summary>
		/// This class is populated according to the passed data row. 
		/// </summary>
		/// <param name="dataRow">A SQL DataRow containing attributes of a customer report instance.</param>
		public FeesCustomReport(DataRow dataRow)
		{
			// This constructor does not run commonInitialization and leaves useTemplateV2 as it
			// was. Read-only flags, the required report type and the stationery default are
			// therefore not applied here.
			Populate(dataRow);
		}

		/// <summary>
		/// This class is populated according to the passed data row. 
		/// </summary>
		/// <param name="dataRow">A SQL DataRow containing attributes of a customer report instance.</param>
		public FeesCustomReport(DataRow dataRow, bool templateV2)
		{
			// The flag is set before Populate so that a report-type lookup made while binding
			// already sees the V2 filter.
			useTemplateV2 = templateV2;
			Populate(dataRow, true);
		}
		private void commonInitialization()
		{
            defaultName.ReadOnly = true;
            createDate.ReadOnly = true;
            isSystemTemplate.ReadOnly = true;
			notes.ReadOnly = false;
            isDefault.ReadOnly = false;
			customReportTypeAttrib.Required = true;
			// The stationery default is copied only when billing parameters are loaded and a bill
			// stationery is set. Otherwise the attribute stays null.
			if(FeesCache.ParameterBilling != null && !FeesCache.ParameterBilling.BillStationeryAttribute.IsNull)
			{
				CustomReportStationaryTypeAttribute.Value = FeesCache.ParameterBilling.BillStationeryAttribute.Value;
			}
		}
		/// <summary>
		/// This class is populated according to the passed data row. 
		/// </summary>
		/// <param name="dataRow">A SQL DataRow containing attributes of a customer report instance.</param>
		public void Populate(DataRow dataRow)
		{
			// Column names must match the result set of the V1 report query. Change flags are
			// cleared at the end so the loaded values are not treated as edits.
			SqlBinding.BindAttribute(dataRow, "fees_custom_report_id",				customReportId);
			SqlBinding.BindAttribute(dataRow, "notes",								notes);
			SqlBinding.BindAttribute(dataRow, "name",								name);
			SqlBinding.BindAttribute(dataRow, "create_date",						createDate);
			SqlBinding.BindAttribute(dataRow, "default_name",						defaultName);
			SqlBinding.BindAttribute(dataRow, "is_system_template",					isSystemTemplate);
			SqlBinding.BindAttribute(dataRow, "fees_report_type_id",				CustomReportTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "fees_report_stationary_type_id",		CustomReportStationaryTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "is_default", isDefault);
			ClearChangeFlags();
		}

		/// <summary>
		/// This class is populated according to the passed data row. 
		/// </summary>
		/// <param name="dataRow">A SQL DataRow containing attributes of a customer report instance.</param>
		public void Populate(DataRow dataRow, bool templateV2)
		{
			// V2 rows carry their key in rdl_template_id rather than fees_custom_report_id. Both
			// fill the same id attribute, so ID and CustomReportID mean the template id here. The
			// templateV2 argument is not read.
			SqlBinding.BindAttribute(dataRow, "rdl_template_id",					customReportId);
			SqlBinding.BindAttribute(dataRow, "notes",								notes);
			SqlBinding.BindAttribute(dataRow, "name",								name);
			SqlBinding.BindAttribute(dataRow, "create_date",						createDate);
			SqlBinding.BindAttribute(dataRow, "default_name",						defaultName);
			SqlBinding.BindAttribute(dataRow, "is_system_template",					isSystemTemplate);
			SqlBinding.BindAttribute(dataRow, "fees_report_type_id",				CustomReportTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "fees_report_stationary_type_id",		CustomReportStationaryTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "is_default", isDefault);
			ClearChangeFlags();
		}

		//used to filter custom reports based v1 or v2
		private static AbstractCollection GetReportTypes()
		{
			AbstractCollection res = new AbstractCollection();

			foreach (FeesCustomReportType frt in FeesCache.CustomReportTypes)
			{
				if (useTemplateV2)
				{
					// These are exact, case-sensitive matches on Code. Code is loaded from
					// report_type_name, so renaming a type in the database drops it from the V2
					// list.
					if (frt.Code == "Print Bills")
						res.Add(frt);
					else if (frt.Code == "Statement Details")
						res.Add(frt);
					else if (frt.Code == "Schedule Letter")
						res.Add(frt);
					else if (frt.Code == "DD Mandate")
						res.Add(frt);
					else if (frt.Code == "Receipt Details")
						res.Add(frt);
				}
					//v1 templates are shown only once
				else if (!res.Exists(frt))//if not found in type v1, add to list
					res.Add(frt);
			}
			return res;
		}
		/// <summary>
		/// This method clears the change flag of this entity.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// This method determines that if all of its attributes are valid.
		/// </summary>
		/// <returns>True or False.</returns>
		public bool Valid()
		{
			bool ret = true;
			// Errors are cleared on each call, so the list only holds the result of the latest
			// validation.
			this.validationErrors.Clear();
			ret = ret && AbstractAttribute.Valid(this, this.validationErrors);

			// Runs only after attribute validation has passed. It rejects a non-null name that is
			// only whitespace, for example "   ", which the length check alone accepts.
			if(ret && !NameAttribute.IsNull && NameAttribute.Value.Trim().Length == 0)
			{
				string fieldname = "Name is required.";
				this.validationErrors.Add(new ValidationError(fieldname, "", null));
				ret = false;
			}
			// DateTime.Today is midnight of the current day, so any CreateDate later than that
			// moment fails here.
			if (ret && DateTime.Today < this.CreateDate)
			{
                string mesg = "A newer version of the Custom Report cannot be modified with an older version";
                this.validationErrors.Add(new ValidationError(mesg, "", null));
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// This method determines that if its attributes are changed inside.
		/// </summary>
		/// <returns>True or False.</returns>
		public bool Changed()
		{
			bool changed = false;
			changed = changed || AbstractAttribute.Changed(this);
			return changed;
		}

		/// <summary>
		/// This method restores all its attributes to their original values.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// Overrides ToString.
		/// </summary>
		/// <returns>Description of this instance.</returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// This method builds XML content required in database.
		/// </summary>
		/// <param name="xmlParameter">Used to store the XML.</param>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
            // Only the first four slots are filled and the rest stay null. Slot order must match
            // GetSaveXMLColumnNames. IsDefault is sent as 1 or 0.
            object[] data = new object[10];
            data[0] = this.customReportId;
            data[1] = this.name;
            data[2] = this.notes;
            data[3] = this.IsDefault ? 1 : 0;
			xmlParameter.AppendData(data);
		}

		/// <summary>
		/// This method returns columns name of XML. See <see cref="BuildSaveXML"/>.
		/// </summary>
		/// <returns>An array of column names.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
            // Must list the same columns in the same order as the data array in BuildSaveXML.
            return new string[] { "customReportId", "name", "notes", "isDefault" };
		}

		/// <summary>
		/// This method gets XML content in string type.
		/// </summary>
		/// <returns>XML content that is required in database.</returns>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter p = new DatabaseXMLParameter();
			this.BuildSaveXML(p);
			return p.XMLContent(GetSaveXMLColumnNames());
		}

		/// <summary>
		/// CreateNewDocument.
		/// </summary>
		public Document CreateNewDocument()
		{
			// -1 stands for no payer yet. The document is linked to this report's id and takes the
			// ASSESSMENT document type.
			DocumentLinkedEntity payerDLE = new DocumentLinkedEntity(-1, "PERSON");
			DocumentLinkedEntity customReportTypeDLE = new DocumentLinkedEntity(this.customReportId.Value, "FEESCSTREP");
			DocumentLinkedEntitys des = new DocumentLinkedEntitys(payerDLE, this);
			des.SubEntity = customReportTypeDLE;
			Document document = new Document(des, InformationDomainEnum.DefaultValue);
			document.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("ASSESSMENT") as DocumentType;
			return document;
		}
		/// <summary>
		/// This method returns a new Document
		/// </summary>
		public Document CreateNewDocument(int payerId)
		{
			// Same as the overload without a payer, but the document is tied to the given payer
			// id.
			DocumentLinkedEntity payerDLE = new DocumentLinkedEntity(payerId, "PERSON");
			DocumentLinkedEntity customReportTypeDLE = new DocumentLinkedEntity(this.customReportId.Value, "FEESCSTREP");
			DocumentLinkedEntitys des = new DocumentLinkedEntitys(payerDLE, this);
			des.SubEntity = customReportTypeDLE;
			Document document = new Document(des, InformationDomainEnum.DefaultValue);
			document.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("ASSESSMENT") as DocumentType;
			return document;
		}
		/// <summary>
		/// CreateNewDocument
		/// </summary>
		public Document CreateNewDocument(bool isTemplate, int billNumber)
		{
            Document document;
            // For a bill, the sub-entity id is billNumber and the payer is -1. For a template, the
            // sub-entity id is this report's id. Both branches use the FeesDocuments domain and
            // the FEES document type.
            if (!isTemplate)
            {
                DocumentLinkedEntity payerDLE = new DocumentLinkedEntity(-1, "BILLPAYER");
                DocumentLinkedEntity customReportTypeDLE = new DocumentLinkedEntity(billNumber, "FEESBILL");
                DocumentLinkedEntitys des = new DocumentLinkedEntitys(payerDLE, this);
                des.SubEntity = customReportTypeDLE;
                des.MainEntity = new DocumentLinkedEntity(-1, "BILLPAYER");
                document = new Document(des, InformationDomainEnum.FeesDocuments);
                document.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("FEES") as DocumentType;
            }
            else
            {
                DocumentLinkedEntity payerDLE = new DocumentLinkedEntity(-1, "NOTSPEC");
                DocumentLinkedEntity customReportTypeDLE = new DocumentLinkedEntity(this.customReportId.Value, "FEESRDLTMP");
                DocumentLinkedEntitys des = new DocumentLinkedEntitys(payerDLE, this);
                des.SubEntity = customReportTypeDLE;
                des.MainEntity = new DocumentLinkedEntity(-1, "NOTSPEC");
                document = new Document(des, InformationDomainEnum.FeesDocuments);
                document.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("FEES") as DocumentType;
            }
			return document;
		}

		/// <summary>
		/// This method represents the Identifier of this Customer Report.
		/// </summary>
		/// <returns>The Identifier of this instance. </returns>
		public int ID
		{
			get
			{
				return customReportId.Value;
			}
			set
			{
				customReportId.Value = value;
			}
		}

		/// <summary>
		/// This method gets Documents.
		/// </summary>
		public Documents Documents
		{
			get
			{
				// Always returns null. Callers must not expect a document list from this entity.
				return null;
			}
		}
		/// <summary>
		/// This method Gets DocumentLinkedEntityType.
		/// </summary>
		/// <returns>A representation of DocumentLinkedEntityType.</returns>
		public DocumentLinkedEntityType EntityType
		{
            get
            {
                return DocManagementCache.DocumentLinkedEntityTypes.GetEntityType("FEESCSTREP");
            }
		}
        public string Description
		{
            // Requires a report type to be set, or dereferencing Value fails. The setter discards
            // whatever is assigned.
            get { return CustomReportTypeAttribute.Value.Description; }
            set { }
		}

		/// <summary>
		/// This property represents the Identifier of this Custom Report.
		/// </summary>
		public int CustomReportID
		{
			get
			{
				return customReportId.Value;
			}
			set
			{
				customReportId.Value = value;
			}
		}

		/// <summary>
		/// This property represents the notes of this Custom Report.
		/// </summary>
		public string Notes
		{
			get
			{
				return notes.Value;
			}
			set
			{
				notes.Value = value;
			}
		}

		/// <summary>
		/// This property represents the name of this Custom Report.
		/// </summary>
		public string Name
		{
			get
			{
				return name.Value;
			}
			set
			{
				name.Value = value;
			}
		}

		/// <summary>
		/// This property represents the default name of this Custom Report.
		/// </summary>
		public string DefaultName
		{
			get
			{
				return defaultName.Value;
			}
			set
			{
				defaultName.Value = value;
			}
		}

		/// <summary>
		/// This property represents the create date of this Custom Report.
		/// </summary>
		public DateTime CreateDate
		{
			get
			{
				return createDate.Value;
			}
			set
			{
				createDate.Value = value;
			}
		}

		/// <summary>
		/// This property represents whether this Custom Report is a system template.
		/// </summary>
		public bool IsSystemTemplate
		{
			get
			{
				return isSystemTemplate.Value;
			}
			set
			{
				isSystemTemplate.Value = value;
			}
		}

		/// <summary>
		/// This property represents whether this Custom Report is the default one.
		/// </summary>
		public bool IsDefault
		{
			get
			{
				return isDefault.Value;
			}
			set
			{
				isDefault.Value = value;
			}
		}

		/// <summary>
		/// This property represents the report type of this Custom Report.
		/// </summary>
		public FeesCustomReportType CustomReportTypeAttrib
		{
			get
			{
				return customReportTypeAttrib.Value as FeesCustomReportType;
			}
			set
			{
				customReportTypeAttrib.Value = value;
			}
		}

		/// <summary>
		/// This property represents the stationary type of this Custom Report.
		/// </summary>
		public FeesParameterBillingStationarySetting CustomReportStatioanryTypeAttrib
		{
			get
			{
				return customReportStatioanryTypeAttrib.Value as FeesParameterBillingStationarySetting;
			}
			set
			{
				customReportStatioanryTypeAttrib.Value = value;
			}
		}

		/// <summary>
		/// This property gets access to the IntegerAttribute CustomReportIDAttribute of this class.
		/// </summary>
		public IntegerAttribute CustomReportIDAttribute
		{
			get 
			{
				return customReportId;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute NameAttribute
		/// </summary>
		public StringAttribute NameAttribute
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute NotesAttribute
		/// </summary>
		public StringAttribute NotesAttribute
		{
			get
			{
				return notes;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute DefaultNameAttribute
		/// </summary>
		public StringAttribute DefaultNameAttribute
		{
			get
			{
				return defaultName;
			}
		}

		/// <summary>
		/// This property gets access to the DateTimeAttribute CreateDateAttribute
		/// </summary>
		public DateTimeAttribute CreateDateAttribute
		{
			get
			{
				return createDate;
			}
		}

		/// <summary>
		/// This property gets access to the BoolAttribute IsSystemTemplateAttribute
		/// </summary>
		public BoolAttribute IsSystemTemplateAttribute
		{
			get
			{
				return isSystemTemplate;
			}
		}

        /// <summary>
        /// This property gets access to the BoolAttribute IsDefaultAttribute
        /// </summary>
        public BoolAttribute IsDefaultAttribute
        {
            get
            {
                return isDefault;
            }
        }

		/// <summary>
		/// This property gets access to the EntityAttribute CustomReportTypeAttribute
		/// </summary>
		public EntityAttribute CustomReportTypeAttribute
		{
			get
			{
				return customReportTypeAttrib;
			}
		}

		/// <summary>
		/// This property gets access to the EntityAttribute CustomReportStationaryTypeAttribute
		/// </summary>
		public EntityAttribute CustomReportStationaryTypeAttribute
		{
			get
			{
				return customReportStatioanryTypeAttrib;
			}
		}

		/// <summary>
		/// Gets/sets Document.
		/// </summary>
		public Document PayerTemplate
		{
			get
			{
				return this.payerTemplate;
			}
			set
			{
				this.payerTemplate = value;
			}
		}
    }
}
