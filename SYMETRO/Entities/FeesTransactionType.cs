using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Implementations of FeesTransactionType. Contains methods to populate an XML string with its content for database
	/// update and save, and its changed, clear chage flags, is valid and undo changes implementations
	/// </summary>
    [Serializable()]
    public class FeesTransactionType : FeesTransactionTypeSummary, IValidateable, IIDEntity, IIDCodeDescriptionEntity
	{
        /// <summary>
        /// AppendToReference property
        /// </summary>
        public AbstractLookup AppendToReference
        {
            get { return appendToReference.Value as AbstractLookup; }
            set { appendToReference.Value = value; }
        }

        /// <summary>
        /// Gl Source property
        /// </summary>
        public string GlSource
        {
            get { return glSource.ToString(); }
            set { glSource.Value = value; }
        }

        /// <summary>
        /// Basic Transaction property
        /// </summary>
        public AbstractLookup BasicTransactionType
        {
            get { return basicTransactionType.Value as AbstractLookup; }
            set { basicTransactionType.Value = value; }
        }

        /// <summary>
        /// Posting property
        /// </summary>
        public bool Posting
        {
            get { return posting.Value; }
            set { posting.Value = value; }
        }

        /// <summary>
        /// GLAccount property
        /// </summary>
        public FeesGeneralLedger GlAccount
        {
            get { return glAccount.Value as FeesGeneralLedger; }
            set { glAccount.Value = value; }
        }

        /// <summary>
        /// Statement Abbreviation property
        /// </summary>
        public string StatementAbbreviation
        {
            get { return statementAbbreviation.Value; }
            set { statementAbbreviation.Value = value; }
        }

        /// <summary>
        /// Attribute for property AppendToReference
        /// </summary>
        public EntityAttribute AppendToReferenceAttribute
        {
            get { return appendToReference; }
        }

        /// <summary>
        /// Attribute for property Gl Source
        /// </summary>
        public StringAttribute GlSourceAttribute
        {
            get { return glSource; }
        }

        /// <summary>
        /// Attribute for property Basic Transaction Type
        /// </summary>
        public EntityAttribute BasicTransactionTypeAttribute
        {
            get { return basicTransactionType; }
        }

        /// <summary>
        /// Attribute for property Posting
        /// </summary>
        public BoolAttribute PostingAttribute
        {
            get { return posting; }
        }
		
        /// <summary>
        /// Attribute for property Statement Abbreviation
        /// </summary>
        public StringAttribute StatementAbbreviationAttribute
        {
            get { return statementAbbreviation; }
        }
		
        /// <summary>
        /// Attribute for property Default General Ledger Account
        /// </summary>
        public EntityAttribute GLAccountAttribute
        {
            get {return glAccount; }
        }

        /// <summary>
        /// Data properties
        /// </summary>
		private EntityAttribute appendToReference = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetReferenceToAppendTypes));
		/// <summary>
		/// GL source may be up to 10 characters and the statement abbreviation 1 to 4.
		/// </summary>
		private StringAttribute glSource = new StringAttribute(0, 10, InformationDomainEnum.Database);
		private EntityAttribute basicTransactionType = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetBasicTransactionTypes));
		private BoolAttribute posting = new BoolAttribute (InformationDomainEnum.Database);
		private EntityAttribute defaultGl = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetGeneralLedgers));
		private StringAttribute statementAbbreviation = new StringAttribute(1, 4, InformationDomainEnum.Database);
		/// <summary>
		/// This is a second binding of default_gl_account_id, as an entity, on top of the integer
		/// held by the base class.
		/// </summary>
		public EntityAttribute glAccount = new EntityAttribute (InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetGeneralLedgers));

        /// <summary>
        /// FeesTransactionType constructor
        /// </summary>
		public FeesTransactionType()
		{
		    // Hides the base initialiseAttributes, so the base constructor has already run the
		    // base version once before this call.
		    initialiseAttributes();
		}

		// Make sure you add all required initialisation for attributes here
		public new void initialiseAttributes()
		{
			base.initialiseAttributes();
			this.CreditAttribute.Required = true;
			this.glSource.Required = true;
			this.basicTransactionType.Required = true;
			// Adds space checks for the abbreviation and GL source on top of the code and
			// description checks.
			statementAbbreviation.ValidationDelegate += new Valid(checkAbbrevSpaces);
			glSource.ValidationDelegate += new Valid(checkGlSourceSpaces);

		}

		// method to handle a spaces on glSource, spaces not allowed
		public bool checkGlSourceSpaces()
		{
			bool valid = true;
			if (glSource.Value.StartsWith(" "))
			{
				Errors.Clear();
				valid = false;
				Errors.Add(new ValidationError("Gl source cannot start with space",null,null));
			}
			
			return valid;
		}

		// method to handle a spaces on statementAbbreviation, spaces not allowed
		public bool checkAbbrevSpaces()
		{
			bool valid = true;
			if (statementAbbreviation.Value.StartsWith(" "))
			{
				Errors.Clear();
				valid = false;
				Errors.Add(new ValidationError("Statement Abbreviation cannot start with space",null,null));
			}
			
			return valid;
		}
        /// <summary>
        /// FeesTransactionType constructor
        /// </summary>
        /// <param name="dataRow"></param>
		public FeesTransactionType(DataRow dataRow)
		{
		    // Attributes are set up before Populate, so the required flags and checks apply to the
		    // loaded values.
		    initialiseAttributes();
			Populate(dataRow);
		}

        /// <summary>
        /// Populates the object from the database
        /// </summary>
        /// <param name="dataRow"></param>
        public new void Populate(DataRow dataRow)
        {
            // The base fields load first, then the fields specific to this class.
            base.Populate(dataRow);
	        SqlBinding.BindAttribute(dataRow, "statement_abbreviation", statementAbbreviation);
	        SqlBinding.BindAttribute(dataRow, "append_to_reference", appendToReference);
	        SqlBinding.BindAttribute(dataRow, "default_gl_account_id", glAccount);
	        SqlBinding.BindAttribute(dataRow, "gl_source_code", glSource);
	        SqlBinding.BindAttribute(dataRow, "basic_transaction_type_id", basicTransactionType);
	        SqlBinding.BindAttribute(dataRow, "posting", posting);
            // Active and system are bound again here after the base class binds them.
            SqlBinding.BindAttribute(dataRow, "active", ActiveAttribute);
            SqlBinding.BindAttribute(dataRow, "system", SystemAttribute);

			//No need to set change flags, new object
			ClearChangeFlags();
        }

        /// <summary>
        /// Clears change flags
        /// </summary>
        new public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            // glAccount is cleared separately alongside the reflection-based clear of this
            // object's attributes.
            glAccount.ClearChangeFlag();
        }

        /// <summary>
        /// Checks validity
        /// </summary>
        public new bool Valid()
        {
			
			bool validity = true;
			validity = AbstractAttribute.Valid(this, Errors);
			
			if (glAccount.IsNull)
			{
				validity = false;
			}
			
			validity = base.Valid() && validity;
			
			return validity;
        }

        /// <summary>
        /// Controls if changes have been made
        /// </summary>
        /// <returns>True if changes have been made</returns>
        public new bool Changed()
        {
			// A change to glAccount alone also counts as a change.
			return AbstractAttribute.Changed(this) || glAccount.Changed();
        }

        /// <summary>
        /// Undoes any changes made
        /// </summary>
        public new void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            glAccount.UndoChanges();
        }

        /// <summary>
        /// Generates XML update string element for this entity - called if changes have been made
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
			// There are 14 slots, one for each name in GetXMLColumnNames and in the same order.
			object[] parameter = new object[14];
            parameter[0] = TransactionTypeIDAttribute;
            parameter[1] = CodeAttribute;
            parameter[2] = DescriptionAttribute;
            parameter[3] = OriginalDescriptionAttribute;
            parameter[4] = DefaultReferenceAttribute;
            // Slot 5 stays null when no append-to-reference lookup is set.
            if (!AppendToReferenceAttribute.IsNull)
            {
                parameter[5] = AppendToReferenceAttribute.Value.Code;
            }
            parameter[6] = GlSourceAttribute;
            parameter[7] = CreditAttribute;
            parameter[8] = BasicTransactionTypeAttribute;
            // The booleans are written as 1 or 0 for the database.
            if (FailedPaymentsAttribute.Value)
            {
                parameter[9] = 1;
            }
            else
            {
                parameter[9] = 0;
            }
            if (Posting)
            {
                parameter[10] = 1;
            }
            else
            {
                parameter[10] = 0;
            }
            parameter[11] = StatementAbbreviationAttribute;
            
            
            // With no GL account set, 0 is written as its id.
            if (!GLAccountAttribute.IsNull)
            {
                parameter[12] = GLAccountAttribute.Value.ID;
            }
            else
            {
                parameter[12] = 0;
            }
            // Active is written as 1 or 0.
            parameter[13] = Convert.ToInt16(ActiveAttribute.Value);
			
            // Add XML data element appropriate for this entity
            xmlParameter.AppendData(parameter);
        }
		
		// subclasses to override this method to return the column names in the relevent order for a complete row
		public static string[] GetXMLColumnNames()
		{
			// Must stay in the same order as the parameter indexes in GenerateXML.
			return new string[]{	
								   "transactionTypeId",
								   "code",
								   "description",
								  "originalDescription",
								   "defaultReference",
								   "appendToReference",
								   "glSource",
								   "credit",
								   "basicTransactionType",
								   "failedPayments",
								   "posting",
								   "statementAbbreviation",
								   "glAccountId",
								   "active"
							   };
		}

        /// <summary>
        /// Builds the XML for this one type, with a single data row.
        /// </summary>
        public string BuildSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            GenerateXML(xmlParameter);

            return xmlParameter.XMLContent(GetXMLColumnNames());
        }
	}
}
