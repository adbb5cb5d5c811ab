using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Implementations of FeesTransactionTypeSummary. Contains methods to populate object
	/// from a database retrieval, and check and return change states and validity states
	/// </summary>
	[Serializable()]
    public class FeesTransactionTypeSummary : IValidateable, IIDEntity, IAssignable, IIDCodeDescriptionEntity
	{
        /// <summary>
        /// ID property
        /// </summary>
        public int TransactionTypeID
        {
            get { return transactionTypeID.Value; }
        }

        /// <summary>
        /// Code property
        /// </summary>
        public string Code
        {
            get { return code.Value; }
        }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }
	
        /// <summary>
        /// Original Description property
        /// </summary>
        public string OriginalDescription
        {
            get { return originalDescription.Value; }
        }
	
        /// <summary>
        /// DefaultReference property
        /// </summary>
        public string DefaultReference
        {
            get { return defaultReference.Value; }
        }
	
        public int GlAccountID
        {
            get { return glAccountId.Value; }
        }

        /// <summary>
        /// Credit property
        /// </summary>
        public AbstractLookup Credit
        {
            get { return credit.Value as AbstractLookup; }
            set { credit.Value = value; }
        }

        /// <summary>
        /// Active property
        /// </summary>
        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }

        /// <summary>
        /// FailedPayments property
        /// </summary>
        public bool FailedPayments
        {
            get { return failedPayments.Value; }
            set { failedPayments.Value = value; }
        }
		
        /// <summary>
        /// transactionTypeCode property - derived from the lookup FeesTransactionTypeNormally
        /// using its code
        /// </summary>
        public string TransactionTypeCode
        {
            get { return transactionTypeCode.Value; }
        }

        /// <summary>
        /// Attribute for property TransactionTypeID
        /// </summary>
        public IntegerAttribute TransactionTypeIDAttribute
        {
            get { return transactionTypeID; }
        }

        /// <summary>
        /// Attribute for property Code
        /// </summary>
        public StringAttribute CodeAttribute
        {
            get { return code; }
        }

        /// <summary>
        /// Attribute for property Description
        /// </summary>
        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        /// <summary>
        /// Attribute for property Description
        /// </summary>
        public StringAttribute OriginalDescriptionAttribute
        {
            get { return originalDescription; }
        }

        /// <summary>
        /// Attribute for property DefaultReference
        /// </summary>
        public StringAttribute DefaultReferenceAttribute
        {
            get { return defaultReference; }
        }

        /// <summary>
        /// Attribute for property GlAccountID
        /// </summary>
        public IntegerAttribute GlAccountIDAttribute
        {
            get { return glAccountId; }
        }

        /// <summary>
        /// Attribute for property Credit
        /// </summary>
        public EntityAttribute CreditAttribute
        {
            get { return credit; }
        }

        /// <summary>
        /// Attribute for property System
        /// </summary>
        public BoolAttribute SystemAttribute
        {
            get { return system; }
        }

        /// <summary>
        /// Attribute for property FailedPayments
        /// </summary>
        public BoolAttribute FailedPaymentsAttribute
        {
            get { return failedPayments; }
        }

        /// <summary>
        /// Attribute for property Active
        /// </summary>
        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }
	
        /// <summary>
        /// Attribute for property transactionTypeCode
        /// </summary>
        public StringAttribute TransactionTypeCodeAttribute
        {
            get {return transactionTypeCode; }
        }

        /// <summary>
        /// Attribute for property InUse
        /// </summary>
        public BoolAttribute InUseAttribute
        {
            get { return inUse; }
        }

		public ValidationErrors Errors = new ValidationErrors();

        /// <summary>
        /// Data properties
        /// </summary>
		private IntegerAttribute transactionTypeID = new IntegerAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Code must be 1 to 8 characters and description 1 to 32; the default reference may be
		/// empty, up to 30.
		/// </summary>
		private StringAttribute code = new StringAttribute(1, 8, InformationDomainEnum.Database);
		private StringAttribute description = new StringAttribute(1, 32, InformationDomainEnum.Database);
		private StringAttribute originalDescription = new StringAttribute(1, 32, InformationDomainEnum.Database);
		private StringAttribute defaultReference = new StringAttribute(0, 30, InformationDomainEnum.Database);
		private IntegerAttribute glAccountId = new IntegerAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// The credit lookup draws its allowed values from the default transaction types held in
		/// FeesCache.
		/// </summary>
		private EntityAttribute credit = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetDefaultTransactionTypes));
		private BoolAttribute  system = new BoolAttribute (InformationDomainEnum.Database);
		private BoolAttribute failedPayments = new BoolAttribute (InformationDomainEnum.Database);
		private BoolAttribute active = new BoolAttribute (InformationDomainEnum.Database);
		private StringAttribute transactionTypeCode = new StringAttribute(0, 15, InformationDomainEnum.Database);
		private BoolAttribute inUse = new BoolAttribute(InformationDomainEnum.Database);

        /// <summary>
        /// FeesTransactionTypeSummary constructor
        /// </summary>
		public FeesTransactionTypeSummary()
		{
			// The space checks are attached before the attributes are set up, so Valid() runs them
			// along with the length rules.
			code.ValidationDelegate += new Valid(checkCodeWithSpaces);
			description.ValidationDelegate += new Valid(checkDescWithSpaces);
			initialiseAttributes();
		}

        /// <summary>
        /// Marks code and description as required and the original description as read-only.
        /// Subclasses call this from their own initialiseAttributes.
        /// </summary>
        public void initialiseAttributes()
		{
		    this.CodeAttribute.Required = true;
			this.DescriptionAttribute.Required = true;
			this.OriginalDescriptionAttribute.ReadOnly = true;
		}



        /// <summary>
        /// FeesTransactionTypeSummary constructor
        /// </summary>
        /// <param name="dataRow"></param>
		public FeesTransactionTypeSummary(DataRow dataRow)
		{
			// This constructor calls only Populate, so the space checks and required flags set by
			// the default constructor are not attached here.
			Populate(dataRow);
		}

        /// <summary>
        /// Populates the object from the database
        /// </summary>
        /// <param name="dataRow"></param>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "transaction_type_id", transactionTypeID);
            SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "original_description", originalDescription);
            SqlBinding.BindAttribute(dataRow, "default_reference", defaultReference);
            // default_gl_account_id is stored here as a plain integer; FeesTransactionType binds
            // the same column again as an entity.
            SqlBinding.BindAttribute(dataRow, "default_gl_account_id", glAccountId);
            SqlBinding.BindAttribute(dataRow, "transaction_base_type_id", credit);
            SqlBinding.BindAttribute(dataRow, "system", system);
            SqlBinding.BindAttribute(dataRow, "failed_payments", failedPayments);
            SqlBinding.BindAttribute(dataRow, "active", active);
            SqlBinding.BindAttribute(dataRow, "transactionCode", transactionTypeCode);

            SqlBinding.BindAttribute(dataRow, "in_use", inUse);
			
			//No need to set change flags, new object
			ClearChangeFlags();
			// Once a type has a database id, its code is locked against editing.
			if( TransactionTypeIDAttribute.Value != 0 )
			{
				CodeAttribute.ReadOnly = true;
			}
        }

		// method to handle a spaces on code, spaces not allowed
		public bool checkCodeWithSpaces()
		{
			bool valid = true;
			if (code.Value.StartsWith(" "))
			{
				// Earlier errors are cleared before this one is added, so only this message
				// remains.
				Errors.Clear();
				valid = false;
				Errors.Add(new ValidationError("Code cannot start with a space",null,null));
			}
			
			return valid;
		}

		// method to handle a spaces on code, spaces not allowed
		public bool checkDescWithSpaces()
		{
			bool valid = true;
			if (description.Value.StartsWith(" "))
			{
				Errors.Clear();
				valid = false;
				Errors.Add(new ValidationError("Description cannot start with a space",null,null));
			}
			
			return valid;
		}

        /// <summary>
        /// Clears change flags
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Checks validity
        /// </summary>
        public bool Valid()
        {
            // must trim it for validating
            code.Value = code.Value.Trim();
            // Leading and trailing spaces are trimmed before checking, which changes the stored
            // values and can mark them as changed.
            description.Value = description.Value.Trim();
            return AbstractAttribute.Valid(this, Errors);
        }

        /// <summary>
        /// Controls if changes have been made
        /// </summary>
        /// <returns>True if changes have been made</returns>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// Undoes any changes made
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

		public int ID
		{
			get
			{
				return transactionTypeID.Value;
			}
			set
			{
				transactionTypeID.Value = value;
			}
		}

        /// <summary>
        /// To_String - overridden to return the description to bind data against
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            return DescriptionAttribute.Value;
        }

		/// <summary>
		/// Copies only the id, code, description, GL account id and default reference. The source
		/// must be a FeesTransactionTypeSummary, or the cast gives null and the first read throws.
		/// </summary>
		public void Assign (IAssignable source)
		{
			FeesTransactionTypeSummary T = source as FeesTransactionTypeSummary;
			transactionTypeID.Value = T.ID;
			code.Value = T.Code;
			description.Value= T.Description;
			glAccountId.Value = T.glAccountId.Value;
			defaultReference.Value = T.defaultReference.Value;
		}
		/// <summary>
		/// Marks the id and GL account id as null and also zeroes them, so reading their values
		/// gives 0.
		/// </summary>
		public void Clear()
		{
			transactionTypeID.IsNull = true;
			transactionTypeID.Value  = 0;

			code.IsNull = true;
			description.IsNull = true;

			GlAccountIDAttribute.IsNull = true;
			GlAccountIDAttribute.Value = 0;
		    defaultReference.IsNull = true;

		}

	}
}
