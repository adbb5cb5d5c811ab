/*
 * Holds one bank account record for fees, made of typed attribute fields plus an Address, and
 * loads it from a data row. The stored six-character sort code is split into three two-character
 * parts. Nothing is validated or saved unless SaveBankDetails is true, and Populate always resets
 * it to false. Changed has side effects: it sets the Required flags, which Valid and the field
 * validation delegates then rely on, so Changed should run before Valid. BuildSaveXML joins the
 * sort code back together in the column order given by GetSaveXMLColumnNames.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Description of Class FeesParameterBank.
    /// </summary>
    public class FeesParameterBank : IIDEntity
    {
        #region attributes
        /// <summary>
        /// The constructor arguments give the allowed range 1 to 999999. The constructor marks this
        /// field ReadOnly, but the ID setter still writes it.
        /// </summary>
        private IntegerAttribute schoolBankAccountId = new IntegerAttribute(1, 999999, InformationDomainEnum.OrganisationalRequirement);
        private IntegerAttribute bankAddressID = new IntegerAttribute(InformationDomainEnum.OrganisationalRequirement); 
        /// <summary>
        /// The two numbers for each StringAttribute are its length limits. setRequired later
        /// tightens the account number to exactly 8 characters.
        /// </summary>
        private StringAttribute bankName = new StringAttribute(0, 50, InformationDomainEnum.OrganisationalRequirement); 
        private StringAttribute sortCode1 = new StringAttribute(0, 2, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute sortCode2 = new StringAttribute(0, 2, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute sortCode3 = new StringAttribute(0, 2, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute accountNo = new StringAttribute(0, 8, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute accountName = new StringAttribute(0, 50, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute rollNumber = new StringAttribute(0, 20, InformationDomainEnum.OrganisationalRequirement);
        private StringAttribute narrative = new StringAttribute(0, 100, InformationDomainEnum.OrganisationalRequirement);
        /// <summary>
        /// Acts as a gate. When false, Valid returns true without checking, Changed returns false,
        /// BuildSaveXML appends nothing, and the field delegates pass.
        /// </summary>
        private BoolAttribute saveBankDetails = new BoolAttribute( InformationDomainEnum.OrganisationalRequirement );
        /// <summary>
        /// Starts as null; both constructors go through initialiseAttributes, which creates an
        /// Address, and Populate replaces it with one read from the row.
        /// </summary>
        private Address address = null;
        #endregion
        #region access
        public bool SaveBankDetails
        {
            get { return saveBankDetails.Value; }
            set { saveBankDetails.Value = value; }
        }
        public int SchoolBankAccountId
        {
            get { return schoolBankAccountId.Value; }
        }
        
        public int BankAddressID
        {
            get { return bankAddressID.Value; }
            set { bankAddressID.Value = value; }
        }
        public string SortCode1
        {
            get { return sortCode1.Value; }
            set { sortCode1.Value = value; }
        }
        public string SortCode2
        {
            get { return sortCode2.Value; }
            set { sortCode2.Value = value; }
        }
        public string SortCode3
        {
            get { return sortCode3.Value; }
            set { sortCode3.Value = value; }
        }
        public string AccountNo
        {
            get { return accountNo.Value; }
            set { accountNo.Value = value; }
        }
        public string AccountName
        {
            get { return accountName.Value; }
            set { accountName.Value = value; }
        }
        public string RollNumber
        {
            get { return rollNumber.Value; }
            set { rollNumber.Value = value; }
        }
        public string Narrative
        {
            get { return narrative.Value; }
            set { narrative.Value = value; }
        }

        /// <summary>
        /// The setter allows null, but ClearChangeFlags, UndoChanges, Changed and parts of Valid
        /// call BankAddress members directly, so they need a non-null value.
        /// </summary>
        public Address BankAddress
        {
            get { return address; }
            set { address = value; }
        }
        #endregion
        #region attribute access
        public IntegerAttribute SchoolBankAccountIdAttribute
        {
            get { return schoolBankAccountId; }
        }
        public BoolAttribute SaveBankDetailsAttribute
        {
            get { return saveBankDetails; }
        }
        public StringAttribute BankNameAttribute
        {
            get { return bankName; }
        }
        public StringAttribute SortCode1Attribute
        {
            get { return sortCode1; }
        }
        public StringAttribute SortCode2Attribute
        {
            get { return sortCode2; }
        }
        public StringAttribute SortCode3Attribute
        {
            get { return sortCode3; }
        }
        public StringAttribute AccountNoAttribute
        {
            get { return accountNo; }
        }
        public StringAttribute AccountNameAttribute
        {
            get { return accountName; }
        }
        public StringAttribute RollNumberAttribute
        {
            get { return rollNumber; }
        }
        public StringAttribute NarrativeAttribute
        {
            get { return narrative; }
        }
        public IntegerAttribute BankAddressIDAttribute
        {
            get { return bankAddressID; }
        }
        #endregion
        #region constructors
        /// <summary>
        /// The default constructor only wires the field checks and creates an empty Address. All
        /// attributes stay unset until Populate runs.
        /// </summary>
        public FeesParameterBank()
        {
            initialiseAttributes();
        }
        /// <summary>
        /// This method is public. Each extra call adds another copy of each validation handler and
        /// replaces the address with a new, empty one.
        /// </summary>
        public void initialiseAttributes()
        {
            schoolBankAccountId.ReadOnly = true;
            address = new Address();
            accountNo.ValidationDelegate += new Valid(validAccountNo);
            sortCode1.ValidationDelegate += new Valid(validSortCode1);
            sortCode2.ValidationDelegate += new Valid(validSortCode2);
            sortCode3.ValidationDelegate += new Valid(validSortCode3);
        }
        /// <summary>
        /// If all six bank fields are blank, nothing is required, so an empty record passes. If any
        /// one is filled, the sort code parts, account number and account name become required. The
        /// bank name's Required flag is left as it was.
        /// </summary>
        private void setRequired()
        {
            if (bankName.IsNull && sortCode1.IsNull && sortCode2.IsNull && sortCode3.IsNull && accountNo.IsNull && accountName.IsNull)
            {
                bankName.Required = false;
                sortCode1.Required = false;
                sortCode2.Required = false;
                sortCode3.Required = false;
                accountNo.Required = false;
                accountName.Required = false;
            }
            else
            {
                sortCode1.Required = true;
                sortCode2.Required = true;
                sortCode3.Required = true;
                accountNo.Required = true;
                accountName.Required = true;
                // Setting both limits to 8 makes the account number an exact-length field. For
                // example, "1234567" then fails.
                accountNo.MinLength = 8;
                accountNo.MaxLength = 8;
            }
        }
        /// <summary>
        /// Overloaded constructor to set the attributes in the Parameter Bank class
        /// to the values contained in a data row.
        /// </summary>
        /// <param name="dataRow">A DataRow whose content is used to populate the
        /// attributes of a FeesParameterBank entity</param>
        public FeesParameterBank(DataRow dataRow)
        {
            initialiseAttributes();
            Populate(dataRow);
        }
        #endregion
        #region methods
        //Populate Method
        public void Populate(DataRow dataRow)
        {
            // Column names here must match the query that produced the row. The sort code is bound
            // separately below because it is split.
            SqlBinding.BindAttribute(dataRow, "school_bank_account_id", SchoolBankAccountIdAttribute);
            SqlBinding.BindAttribute(dataRow, "bank_name", BankNameAttribute);
            SqlBinding.BindAttribute(dataRow, "address_id", BankAddressIDAttribute);
            SqlBinding.BindAttribute(dataRow, "account_No", AccountNoAttribute);
            SqlBinding.BindAttribute(dataRow, "account_name", AccountNameAttribute);
            SqlBinding.BindAttribute(dataRow, "roll_number", RollNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "narrative", NarrativeAttribute);
            // The stored sort code is split at positions 0, 2 and 4; for example "123456" becomes
            // "12", "34" and "56". A shorter non-blank value is padded with spaces to 6 characters
            // first.
            String dataRowSortCode = dataRow["sort_code"].ToString().PadRight(6);
            // When the stored code is blank, the three parts are not assigned here.
            if (dataRowSortCode.Trim().Length > 0)
            {
                sortCode1.Value = dataRowSortCode.Substring(0, 2);
                sortCode2.Value = dataRowSortCode.Substring(2, 2);
                sortCode3.Value = dataRowSortCode.Substring(4, 2);
            }

            // The address is read from the same row, so the bank query must also return the
            // columns Address reads.
            address = new Address(dataRow);
            // Flags are cleared before the save flag is reset. A freshly loaded record is
            // therefore neither validated nor saved until a caller sets SaveBankDetails.
            ClearChangeFlags();
            saveBankDetails.Value = false;
        }
        /// <summary>
        /// Clears the attribute flags through AbstractAttribute and the address flag separately.
        /// The address is not covered by the attribute-level call.
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            BankAddress.ClearChangeFlag();
        }       
        /// <summary>
        /// Errors collects the failures. The attribute checks run first, then the address and
        /// postcode checks, then the numeric checks on the sort code and account number.
        /// </summary>
        public bool Valid(ValidationErrors Errors)
        {
            bool valid = true;
            if (saveBankDetails.Value)
            {
                valid = AbstractAttribute.Valid(this, Errors);
                // The address is normally non-null, so this branch runs whenever saving is on,
                // even for an empty bank record.
                if (address != null || sortCode1.Required)
                {
                    string postcode = BankAddress.Postcode;
                    // Trimming here means surrounding spaces are dropped from the stored values.
                    // Note that this happens after the attribute checks above have already run.
                    bankName.Value = bankName.Value.Trim();
                    accountName.Value = accountName.Value.Trim();
                    rollNumber.Value = rollNumber.Value.Trim();
                    // Only the first address error is copied into Errors, so the user sees one
                    // address problem at a time.
                    if (valid && BankAddress.Valid() == false)
                    {                        
                        ValidationErrors subErrors = BankAddress.Validate();
                        if (subErrors.Count > 0)
                        {
                            Errors.Add(subErrors.Item(0));
                        }
                        valid = false;
                    }
                    else if (valid && Address.ValidatePostcode(ref postcode, BankAddress.Country) == false)
                    {
                        Errors.Add(new ValidationError("Post Code is invalid.", "", null));
                        valid = false;
                    }
                    else if (valid && BankAddress.Valid() == true &&
                             Address.ValidatePostcode(ref postcode, BankAddress.Country))
                    {
                        BankAddress.Postcode = postcode;
                        BankAddress.ValidatedAttribute.Value = AddressValidatedCollection.GetValues().ItemByCode("T");
                        valid = true;
                    }
                }
                // The Required flag on the first sort code part shows whether setRequired found
                // any bank field filled in.
                if ( sortCode1.Required )
                {
                    try
                    {
                        sortCode1.Value = sortCode1.Value.Trim();
                        sortCode2.Value = sortCode2.Value.Trim();
                        sortCode3.Value = sortCode3.Value.Trim();
                        // double.Parse is used only as a numeric test. Only FormatException is
                        // caught, so any other exception it throws goes to the caller.
                        double.Parse(SortCode1.Trim());
                        double.Parse(SortCode2.Trim());
                        double.Parse(SortCode3.Trim());
                    }
                    catch (FormatException fe)
                    {
                        System.Console.Write(fe.Message);
                        Errors.Add(new ValidationError("Sort Code must be numeric", "", ""));
                        valid = false;
                    }
                    try
                    {
                        accountNo.Value = accountNo.Value.Trim();
                        double.Parse(AccountNo.Trim());
                    }
                    catch (FormatException fe)
                    {
                        System.Console.Write(fe.Message);
                        Errors.Add(new ValidationError("Account Number must be numeric", "", ""));
                        valid = false;
                    }
                }
            }
            return valid;
        }
        /// <summary>
        /// Field-level check attached in initialiseAttributes. It passes when saving is off or the
        /// account number is not required.
        /// </summary>
        private bool validAccountNo()
        {
            bool valid = true;
            if (saveBankDetails.Value && AccountNoAttribute.Required == true)
            {
                try
                {
                    double.Parse(AccountNo.Trim());
                }
                catch (FormatException fe)
                {
                    System.Console.Write(fe.Message);
                    accountNo.ValidationFailureDescription = "Account Number must be numeric";
                    valid = false;
                }
            }
            return valid;
        }
        /// <summary>
        /// The numeric and length checks can both fail. The length message is set second, so it
        /// replaces the numeric one; for example, "1" parses but fails on length.
        /// </summary>
        private bool validSortCode1()
        {
            bool valid = true;
            if (saveBankDetails.Value && sortCode1.Required == true)
            {
                try
                {
                    double.Parse(SortCode1.Trim());
                }
                catch (FormatException fe)
                {
                    System.Console.Write(fe.Message);
                    sortCode1.ValidationFailureDescription = "Sort Code must be numeric";
                    valid = false;
                }
                // Checks the length of the trimmed Value, so surrounding spaces do not count.
                if (SortCode1.Trim().Length != 2)
                {
                    sortCode1.ValidationFailureDescription = "Sort Code must be atleast 2 character(s) long.";
                    valid = false;
                }
            }
            return valid;
        }
         /// <summary>
         /// Same checks as validSortCode1, for the middle pair.
         /// </summary>
         private bool validSortCode2()
        {
            bool valid = true;
            if (saveBankDetails.Value && sortCode2.Required == true)
            {
                try
                {
                    double.Parse(SortCode2.Trim());
                }
                catch (FormatException fe)
                {
                    System.Console.Write(fe.Message);
                    sortCode2.ValidationFailureDescription = "Sort Code must be numeric";
                    valid = false;
                }
                if (SortCode2.Trim().Length != 2)
                {
                    sortCode2.ValidationFailureDescription = "Sort Code must be atleast 2 character(s) long.";
                    valid = false;
                }
            }
            return valid;
        }
        /// <summary>
        /// Same checks as validSortCode1, for the last pair.
        /// </summary>
        private bool validSortCode3()
        {
            bool valid = true;
            if (saveBankDetails.Value && sortCode3.Required == true) 
            {
                try
                {
                    double.Parse(SortCode3.Trim());
                }
                catch (FormatException fe)
                {
                    System.Console.Write(fe.Message);
                    sortCode3.ValidationFailureDescription = "Sort Code must be numeric";
                    valid = false;
                }
                if (SortCode3.Trim().Length != 2)
                {
                    sortCode3.ValidationFailureDescription = "Sort Code must be atleast 2 character(s) long.";
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// A query with side effects: it also refreshes the postcode and bank field Required flags,
        /// which Valid and the field delegates read.
        /// </summary>
        public bool Changed()
        {
            if (saveBankDetails.Value)
            {
                if (BankAddress.Changed())
                {
                    // Postcode becomes required only for a GBR address whose postcode is blank.
                    // For any other country, or once a postcode is entered, it is optional.
                    if (!BankAddress.CountryAttribute.IsNull
                        && BankAddress.CountryAttribute.Value.Code == "GBR"
                        && BankAddress.PostcodeAttribute.Value.Trim() == string.Empty)
                    {
                        BankAddress.PostcodeAttribute.Required = true;
                    }
                    else
                    {
                        BankAddress.PostcodeAttribute.Required = false;
                    }
                }
                if (AbstractAttribute.Changed(this))
                {
                    setRequired();
                }
                // The record counts as changed when either its own attributes or its address
                // changed.
                return AbstractAttribute.Changed(this) || BankAddress.Changed();
            }
            // At this point the save flag is false, so this always returns false.
            return saveBankDetails.Value;
        }
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            BankAddress.UndoChanges();
        }
        /// <summary>
        /// Uses the bank name as the description.
        /// </summary>
        public string Description
        {
            get { return bankName.Value; }
        }
        /// <summary>
        /// The ID is the school bank account id. The setter writes it despite the ReadOnly flag set
        /// in initialiseAttributes.
        /// </summary>
        public int ID
        {
            get
            {
                return schoolBankAccountId.Value;
            }
            set
            {
                schoolBankAccountId.Value = value;
            }
        }

        /// <summary>
        /// The three sort code parts are joined in order; for example "12", "34" and "56" give
        /// "123456" in the sort_code column. When saving is off, nothing is appended.
        /// </summary>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            if (saveBankDetails.Value)
            {
                xmlParameter.AppendData(SchoolBankAccountIdAttribute,
                                            BankNameAttribute,
                                            SortCode1Attribute.Value+SortCode2Attribute.Value+SortCode3Attribute.Value,
                                            AccountNoAttribute,
                                            AccountNameAttribute,
                                            RollNumberAttribute,
                                            NarrativeAttribute);
            }
        }

        /// <summary>
        /// The order must match the value order passed to AppendData in BuildSaveXML: seven names
        /// for seven values.
        /// </summary>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] {
                                    "school_bank_account_id",
                                    "bank_name",
                                    "sort_code",
                                    "account_No",
                                    "account_name",
                                    "roll_number",
                                    "narrative"
                                };
        }
        #endregion
    }
}
