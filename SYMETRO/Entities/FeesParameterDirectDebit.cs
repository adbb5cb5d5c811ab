/*
 * Holds one row of direct-debit settings as attribute objects, each with its own value, bounds,
 * required flag and change state. Populate fills them from a DataRow by column name and then
 * clears the change flags. Changed and initialiseAttributes reset which fields are required, based
 * on whether anything was edited, and only when the "FeesParameterDDEdit" process is available.
 * Valid adds a directory check to the attribute checks, and delegates attached in the constructor
 * check the BACS id, bureau and number. BuildSaveXML and GetSaveXMLColumnNames list the saved
 * attributes in matching order.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using System.IO;
using System.Text.RegularExpressions;

namespace SYMETRO.Entities
{
	public class FeesParameterDirectDebit : IIDEntity
	{
		/// <summary>
		/// Changed, Valid, UndoChanges and ClearChangeFlags each pass the whole object to
		/// AbstractAttribute, which works across these attribute fields.
		/// </summary>
		private IntegerAttribute directDebitSettingId = new IntegerAttribute(0, 999999, InformationDomainEnum.AllInformation);
		private IntegerAttribute bacsNo = new IntegerAttribute(0, 999999, InformationDomainEnum.AllInformation);
		/// <summary>
		/// The file number starts at 1, unlike the other counters here, which start at 0.
		/// </summary>
		private IntegerAttribute fileNumber = new IntegerAttribute(1, 999, InformationDomainEnum.AllInformation);
		private StringAttribute bacsId = new StringAttribute(0, 3, InformationDomainEnum.AllInformation);
		private EntityAttribute userReference = new EntityAttribute(InformationDomainEnum.AllInformation, new AbstractCollectionReference(FeesCache.GetUserReferenceSettings));
		private StringAttribute bacsReference = new StringAttribute(0, 15, InformationDomainEnum.AllInformation);
		private EntityAttribute bacsFileType = new EntityAttribute(InformationDomainEnum.AllInformation, new AbstractCollectionReference(FeesCache.GetDirectDebitAuddisFileTypes));
		private IntegerAttribute daysKept = new IntegerAttribute(0, 999, InformationDomainEnum.AllInformation);
		private StringAttribute bacsDirectory = new StringAttribute(0, 2000, InformationDomainEnum.AllInformation);
		private EntityAttribute ddMandateForm = new EntityAttribute(InformationDomainEnum.AllInformation, new AbstractCollectionReference(FeesCache.GetDDTemplates));
		private StringAttribute bacsBureau = new StringAttribute(0, 6, InformationDomainEnum.AllInformation);
		/// <summary>
		/// The choices come from GetHandlingChargeTypes below, which leaves out the "PER" setting.
		/// This field and handlingValue have no plain property and are reached only through their
		/// Attribute accessors.
		/// </summary>
		private EntityAttribute handlingChargeType = new EntityAttribute(InformationDomainEnum.AllInformation, new AbstractCollectionReference(GetHandlingChargeTypes));
		private IntegerAttribute billingTerms = new IntegerAttribute(1, 9, InformationDomainEnum.AllInformation);
		private DoubleAttribute handlingValue = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.AllInformation);
		private EntityAttribute transactionType = new EntityAttribute(InformationDomainEnum.AllInformation, new AbstractCollectionReference(FeesCache.GetTransactionTypeSummarys));
		private BoolAttribute bacsGenerated = new BoolAttribute(InformationDomainEnum.AllInformation);
		private IntegerAttribute auddisAuditFrequency = new IntegerAttribute(0, 999, InformationDomainEnum.AllInformation);
		private BoolAttribute auditCheck = new BoolAttribute(InformationDomainEnum.AllInformation);
		private BoolAttribute useAuddis = new BoolAttribute(InformationDomainEnum.AllInformation);

		/// <summary>
		/// This property is read-only; the id is written through ID or by Populate.
		/// </summary>
		public int DirectDebitSettingId
		{
			get 
			{
				return directDebitSettingId.Value;
			}
		}

		public int BacsNo
		{
			get 
			{
				return bacsNo.Value;
			}
			set 
			{
				bacsNo.Value = value;
			}
		}

		public string BacsId
		{
			get 
			{
				return bacsId.Value;
			}
			set 
			{
				bacsId.Value = value;
			}
		}

		public string BacsBureau
		{
			get 
			{
				return bacsBureau.Value;
			}
			set 
			{
				bacsBureau.Value = value;
			}
		}

		public int FileNumber
		{
			get 
			{
				return fileNumber.Value;
			}
			set 
			{
				fileNumber.Value = value;
			}
		}

		/// <summary>
		/// The as cast gives null when the attribute holds nothing or an object of another type,
		/// and BacsFileType and TransactionType behave the same way. None of the three has a
		/// setter, so they are assigned through their Attribute accessors.
		/// </summary>
		public FeesParametersUserReferenceSetting UserReference
		{
			get 
			{
				return userReference.Value as FeesParametersUserReferenceSetting;
			}
		}

		public string BacsReference
		{
			get 
			{
				return bacsReference.Value;
			}
			set 
			{
				bacsReference.Value = value;
			}
		}

		public FeesDirectDebitAuddisFileType BacsFileType
		{
			get 
			{
				return bacsFileType.Value as FeesDirectDebitAuddisFileType;
			}
		}

		public int DaysKept
		{
			get 
			{
				return daysKept.Value;
			}
			set 
			{
				daysKept.Value = value;
			}
		}

		public string BacsDirectory
		{
			get 
			{
				return bacsDirectory.Value;
			}
			set 
			{
				bacsDirectory.Value = value;
			}
		}

		/// <summary>
		/// Unlike the other lookup fields, the mandate form has a setter and is returned without a
		/// cast.
		/// </summary>
		public IIDCodeDescriptionEntity DDMandateForm
		{
			get 
			{
				return ddMandateForm.Value;
			}
			set 
			{
				ddMandateForm.Value = value;
			}
		}

		public int BillingTerms
		{
			get 
			{
				return billingTerms.Value;
			}
			set 
			{
				billingTerms.Value = value;
			} 
		}

		public FeesTransactionTypeBasic TransactionType
		{
			get 
			{
				return transactionType.Value as FeesTransactionTypeBasic;
			}
		}

		public bool BacsGenerated
		{
			get 
			{
				return bacsGenerated.Value;
			}
			set 
			{
				bacsGenerated.Value = value;
			} 
		}

		public int AuddisAuditFrequency
		{
			get 
			{
				return auddisAuditFrequency.Value;
			}
			set 
			{ 
				auddisAuditFrequency.Value = value; 
			} 
		}

		public bool AuditCheck
		{
			get 
			{
				return auditCheck.Value;
			}
			set 
			{
				auditCheck.Value = value;
			} 
		}

		public bool UseAuddis
		{
			get 
			{
				return useAuddis.Value;
			}
			set 
			{
				useAuddis.Value = value;
			} 
		}
		/// <summary>
		/// The Attribute accessors return the field objects themselves, so callers, SqlBinding and
		/// the save XML read and change the same objects that the plain properties wrap.
		/// </summary>
		public IntegerAttribute DirectDebitSettingIdAttribute
		{
			get { return directDebitSettingId; }
		}

		public IntegerAttribute BacsNoAttribute
		{
			get { return bacsNo; }
		}

		public IntegerAttribute FileNumberAttribute
		{
			get { return fileNumber; }
		}

		public StringAttribute BACSIDAttribute
		{
			get { return bacsId; }
		}

		public StringAttribute BACSBureauAttribute
		{
			get { return bacsBureau; }
		}

		public EntityAttribute UserReferenceAttribute
		{
			get { return userReference; }
		}

		public StringAttribute BacsReferenceAttribute
		{
			get { return bacsReference; }
		}

		public EntityAttribute BacsFileTypeAttribute
		{
			get { return bacsFileType; }
		}

		public IntegerAttribute DaysKeptAttribute
		{
			get { return daysKept; }
		}
			
		public StringAttribute BacsDirectoryAttribute
		{
			get { return bacsDirectory; }
		}

		public EntityAttribute MandateFormAttribute
		{
			get { return ddMandateForm; }
		}

		public EntityAttribute HandlingChargeTypeAttribute
		{
			get { return handlingChargeType; }
		}

		public DoubleAttribute HandlingChargeValueAttribute
		{
			get { return handlingValue; }
		}

		public IntegerAttribute BillingTermsAttribute
		{
			get { return billingTerms; }
		} 

		public EntityAttribute TransactionTypeAttribute
		{
			get { return transactionType; }
		}

		public BoolAttribute BacsGeneratedAttribute
		{
			get { return bacsGenerated; }
		}

		public IntegerAttribute AuddisAuditFrequencyAttribute
		{
			get { return auddisAuditFrequency; }
		} 

		public BoolAttribute AuditCheckAttribute
		{
			get { return auditCheck; }
		} 

		public BoolAttribute UseAuddisAttribute
		{
			get { return useAuddis; }
		}


		/// <summary>
		/// initialiseAttributes runs before the default transaction type is assigned, so the
		/// Changed call inside it sees only the field initialisers. Then the transaction type
		/// defaults to the cached item with code "FEEDDTT", and the id and bureau validators are
		/// attached.
		/// </summary>
		public FeesParameterDirectDebit()
		{
			initialiseAttributes();
			transactionType.Value = FeesCache.TransactionTypeSummarys.ItemByCode ("FEEDDTT");
            bacsId.ValidationDelegate += new Valid(checkBacsId);
			bacsBureau.ValidationDelegate += new Valid(checkBacsBureauNo);
		}

		/// <summary>
		/// Does nothing unless the "FeesParameterDDEdit" process is available. It first calls
		/// Changed, which sets the required flags itself, and then overwrites them. With edits
		/// present, bacsDirectory and daysKept end up not required and daysKept is set to 10, but
		/// the next Changed call makes both required again. Both branches attach validBacsNo to
		/// bacsNo.
		/// </summary>
		public void initialiseAttributes()
		{
			if (Cache.ProcessAvailable("FeesParameterDDEdit"))
			{
				if (Changed())
				{
					directDebitSettingId.ReadOnly = true;
					directDebitSettingId.Required = false;
					bacsNo.Required = true;
					fileNumber.Required = true;
					userReference.Required = true;
					bacsReference.Required = true;
					auddisAuditFrequency.Required = false;
					bacsFileType.Required = false;
					daysKept.Required = false;
					daysKept.Value = 10;
					bacsDirectory.Required = false; 
					// A billing term of 0 lies below the 1 to 9 range, so it is replaced by 3.
					if(billingTerms.Value == 0)
					{
						billingTerms.Value = 3;
					}
					billingTerms.Required = true;
					auditCheck.Required = false;
					bacsNo.ValidationDelegate += new Valid (validBacsNo);
				}
				else
				{
					directDebitSettingId.ReadOnly = false;
					directDebitSettingId.Required = false;
					bacsNo.Required = false;
					fileNumber.Required = false;
					userReference.Required = false;
					bacsReference.Required = false;
					bacsFileType.Required = false;
					daysKept.Required = false;
					bacsDirectory.Required = false; 
					billingTerms.Required = true;
					auddisAuditFrequency.Required = false;
					auditCheck.Required = false;
					bacsNo.ValidationDelegate += new Valid (validBacsNo);
				}
			}
		}

		/// <summary>
		/// Checks how many digits the number has as text. For example, 12345 becomes "12345", which
		/// is five characters, so it fails with "should be 6 characters", while 123456 passes. The
		/// 999999 cap means six digits is also the most a number can have.
		/// </summary>
		private bool validBacsNo()
		{
			bool valid = true;
			if(bacsNo.Value.ToString ().Trim ().Length < 6)
			{
				if(bacsNo.Value.ToString().Trim ().Length > 0)
				{
					valid = false;
					bacsNo.ValidationFailureDescription = Cache.UserInterfaceLabel(bacsNo.Description) + " should be 6 characters";
				}
			}
			return valid;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public FeesParameterDirectDebit(DataRow dataRow) : this()
		{
			// Chaining to this() sets up the required flags, the default transaction type and the
			// validators before the row's values are bound.
			Populate(dataRow);
		}

		/// <summary>
		/// Binds each column by name into its attribute. Some go through the Attribute accessors
		/// and some through the fields directly, but these are the same objects.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "direct_debit_setting_id", DirectDebitSettingIdAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_no", BacsNoAttribute);
			SqlBinding.BindAttribute(dataRow, "file_number", FileNumberAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_bureau", bacsBureau);
			SqlBinding.BindAttribute(dataRow, "bacs_id", bacsId);
			SqlBinding.BindAttribute(dataRow, "user_reference_id", UserReferenceAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_reference", BacsReferenceAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_file_type_id", BacsFileTypeAttribute);
			SqlBinding.BindAttribute(dataRow, "days_kept", DaysKeptAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_directory", BacsDirectoryAttribute);
			SqlBinding.BindAttribute(dataRow, "mandate_form_id", MandateFormAttribute);
			SqlBinding.BindAttribute(dataRow, "handling_charge_type_id", handlingChargeType);
			SqlBinding.BindAttribute(dataRow, "handling_charge_value", handlingValue);
			SqlBinding.BindAttribute(dataRow, "billing_terms", BillingTermsAttribute);
			SqlBinding.BindAttribute(dataRow, "bacs_generated", BacsGeneratedAttribute);
			SqlBinding.BindAttribute(dataRow, "auddis_audit_frequency", AuddisAuditFrequencyAttribute);
			SqlBinding.BindAttribute(dataRow, "audit_check", auditCheck);
			SqlBinding.BindAttribute(dataRow, "use_auddis", useAuddis);
			// Clearing the flags last makes the loaded values the baseline, so Changed reports no
			// edits until a value is changed.
			ClearChangeFlags();
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// This method performs entity level validation.
		/// To perform attribute level validation call the Valid method with no parameters.
		/// </summary>
		public bool Valid(ValidationErrors Errors)
		{
			bool valid = true;
			// The value is trimmed before the attribute checks run, so those checks and the save
			// see the trimmed value.
			if(!bacsReference.IsNull )
			{
				bacsReference.Value = bacsReference.Value.Trim ();
			}
			// A blank directory passes. A non-blank one must already exist on the machine running
			// this code, as checked by Directory.Exists; otherwise an error built from the field's
			// label is added.
			if(bacsDirectory.Value.Trim ()!= "" && !Directory.Exists (bacsDirectory.Value))
			{
				Errors.Add(new ValidationError(Cache.UserInterfaceLabel(bacsDirectory.Description) + " is not valid", "", ""));
				valid = false;
			}
			// The attribute checks always run, and the false set by the directory check is kept
			// in the return value.
			valid = AbstractAttribute.Valid (this, Errors) && valid;
			return valid;
		}

		private bool checkBacsId()
		{
			// The failure text is set before the check runs, so it is already in place whenever
			// the check returns false; checkBacsBureauNo follows the same order.
			bacsId.ValidationFailureDescription = Cache.UserInterfaceLabel(bacsId.Description) + " is Invalid";
			return checkBacsIdValues();
		}

		private bool checkBacsIdValues()
		{
			// The pattern matches any character that is not an ASCII letter or digit, so the id
			// passes only when no such character is found. For example, "AB1" passes, "A-1" fails,
			// and an empty value passes.
			Regex regex = new Regex("[^a-zA-Z0-9]");
			return !regex.IsMatch(bacsId.Value);
		}

		private bool checkBacsBureauNo()
		{
            bacsBureau.ValidationFailureDescription = Cache.UserInterfaceLabel(bacsBureau.Description) + " is Invalid";
			return checkBacsBureau();
		}

		private bool checkBacsBureau()
		{
			// An empty bureau passes without a pattern check.
			if(bacsBureau.Value != "")
			{
				// The pattern is not anchored and is case-sensitive, so IsMatch succeeds when a
				// capital B followed by five digits appears anywhere in the value. For example,
				// "B12345" passes, while "B1234" and "b12345" fail.
				Regex regex = new Regex("B[0-9]{5}");
				return regex.IsMatch(bacsBureau.Value);
			}
			return true;
		}

		/// <summary>
		/// This method returns true if the attribute data needs to be saved to the persistent data set
		/// </summary>
		public bool Changed()
		{
			// Each call rewrites the required flags from the current change state, so calling
			// Changed before validating makes the rules match what has been edited. Without the
			// "FeesParameterDDEdit" process, the flags are left as they are.
			if(Cache.ProcessAvailable("FeesParameterDDEdit"))    
			{
				if(AbstractAttribute.Changed(this))
				{ 
					// With edits present, bacsNo gets a minimum length of 6, the id becomes
					// read-only, and the number, file number, directory, references, billing terms
					// and days kept become required.
					bacsNo.MinLength = 6;
					directDebitSettingId.ReadOnly = true;
					directDebitSettingId.Required = false;
					bacsNo.Required = true;
					fileNumber.Required = true;
					bacsDirectory.Required = true;
					userReference.Required = true;
					bacsReference.Required = true;
					auddisAuditFrequency.Required = false;
					bacsFileType.Required = false;
					daysKept.Required = false;
					billingTerms.Required = true;
					daysKept.Required = true;
					auditCheck.Required = false;
				}
				else
				{
					// With no edits, the minimum length and most required flags are relaxed and
					// the id becomes editable; billing terms stays required.
					bacsNo.MinLength = 0;
					directDebitSettingId.ReadOnly = false;
					directDebitSettingId.Required = false;
					bacsNo.Required = false;
					fileNumber.Required = false;
					userReference.Required = false;
					bacsReference.Required = false;
					bacsFileType.Required = false;
					daysKept.Required = false;
					bacsDirectory.Required = false; 
					billingTerms.Required = true;
					if(billingTerms.Value == 0)
					{
						billingTerms.Value = 3;
					}
					daysKept.Required = false;
					auddisAuditFrequency.Required = false;
					auditCheck.Required = false;
				}
			}

			// The change state is read again here, after the billing term default above may have
			// assigned a value.
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// Builds a new collection on each call from FeesCache.HandlingChargeSettings, keeping
		/// every setting whose code is not "PER" in cache order. With no settings, it returns an
		/// empty collection.
		/// </summary>
		public static AbstractCollection GetHandlingChargeTypes()
		{
			AbstractCollection handlingChargeTypes = new AbstractCollection();
			foreach (FeesParametersHandlingChargeSetting handlingChargeSetting in FeesCache.HandlingChargeSettings)
			{
				if(handlingChargeSetting.CodeAttribute.Value != "PER")
				{
					handlingChargeTypes.Add (handlingChargeSetting);
				}
			}

			return handlingChargeTypes;
		}

		#region IIDEntity Members

		/// <summary>
		/// The description is the BACS number as text, for example "123456".
		/// </summary>
		public string Description
		{
			get
			{
				return this.BacsNoAttribute.Value.ToString ();
			}
		}

		public int ID
		{
			get
			{
				return directDebitSettingId.Value;
			}
			set
			{
				directDebitSettingId.Value = value;
			}
		}

		#endregion
		#region Read and Save from XML Methods
		/// <summary>
		/// Writes XDocument block for Save command
		/// </summary>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// The values here and the names in GetSaveXMLColumnNames each hold 17 entries in the
			// same order, so a column added to one must go in the same place in the other. The
			// audit and AUDDIS flags are sent as 1 or 0.
			xmlParameter.AppendData(
				DirectDebitSettingIdAttribute, BacsNoAttribute, FileNumberAttribute, BACSIDAttribute
				, UserReferenceAttribute, BacsReferenceAttribute, BacsFileTypeAttribute, DaysKeptAttribute, BacsDirectoryAttribute
				, MandateFormAttribute, BACSBureauAttribute, HandlingChargeTypeAttribute, HandlingChargeValueAttribute
				, BillingTermsAttribute, AuddisAuditFrequencyAttribute, (AuditCheckAttribute.Value ? 1 : 0), (UseAuddisAttribute.Value ? 1 : 0)
				);
		}
		/// <summary>
		/// returns List of the column names for the Save parameters
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[]{
									"direct_debit_setting_id", "bacs_no", "file_number", "bacs_id"
									, "user_reference_id", "bacs_reference", "bacs_file_type_id", "days_kept", "bacs_directory"
									, "mandate_form_id", "bacs_bureau", "handling_charge_type_id", "handling_charge_value"
									, "billing_terms", "auddis_audit_frequency", "audit_check", "use_auddis"
								};
		}
		#endregion

	}
}
