/*
 * Holds one bill payer's bank account as a set of database-bound attribute objects, exposed both
 * as the attributes themselves and as plain typed properties that read and write their values. A
 * row is loaded through Populate, which splits the stored sort code into three two-character parts
 * and then clears the change flags so the loaded state counts as unchanged. Valid trims the text
 * fields, runs its own numeric, IBAN and BIC checks, then defers to the attribute-level checks,
 * including the delegates wired up in initialiseAttributes. GenerateXML emits the values in the
 * order given by GetXMLColumnNames, so the two must stay in step.
 */
using System;


namespace SYMETRO.Entities
{
		public class FeesPayerBankAccount : IIDCodeDescriptionEntity,IValidateable
	{

		/// <summary>
		/// Shared by every instance, since it is static; GetNextID counts it down from 0.
		/// </summary>
		public static int AccountID=0;

		/// <summary>
		/// Returns successive negative numbers from the shared static counter: the first call gives
		/// -1, the next -2, and so on.
		/// </summary>
		public static int GetNextID()
		{	
			AccountID--;
			return AccountID;
		}
		/// <summary>
		/// Replaced with a fresh list on every call to Valid, so it holds only the errors of the
		/// latest validation.
		/// </summary>
		public	ValidationErrors		ValidationErrors					= new ValidationErrors();
		/// <summary>
		/// Written as an integer into the status column by GenerateXML; Assign does not copy it.
		/// </summary>
		public	FeesEntityStatusEnum	Status								= FeesEntityStatusEnum.Unchanged;

		protected		IntegerAttribute	payerBankAccountID		= new IntegerAttribute(InformationDomainEnum.Database);		
		protected		IntegerAttribute	billPayerID				= new IntegerAttribute(InformationDomainEnum.Database);		
		protected		StringAttribute		bankName				= new StringAttribute(1,50,InformationDomainEnum.Database); 
		protected		StringAttribute		sortCode1				= new StringAttribute(2,2,InformationDomainEnum.Database);
		protected		StringAttribute		sortCode2				= new StringAttribute(2,2,InformationDomainEnum.Database);
		protected		StringAttribute		sortCode3				= new StringAttribute(2,2,InformationDomainEnum.Database);
		protected		StringAttribute		accountNumber			= new StringAttribute(8,8,InformationDomainEnum.Database);
		protected		StringAttribute		accountName				= new StringAttribute(1,50,InformationDomainEnum.Database);
		protected		StringAttribute		rollNumber				= new StringAttribute(0,20,InformationDomainEnum.Database);
		protected		BoolAttribute		canBeDeleted			= new BoolAttribute(InformationDomainEnum.Database);
		protected		StringAttribute		iban					= new StringAttribute(0,34,InformationDomainEnum.Database);
		protected		StringAttribute		bicCode					= new StringAttribute(0,11,InformationDomainEnum.Database);

		/// <summary>
		/// Sets up the validation rules, then clears change flags so a new blank account starts as
		/// unchanged.
		/// </summary>
		public FeesPayerBankAccount()
		{
			initialiseAttributes();
			ClearChangeFlags();
		}

		/// <summary>
		/// Runs the default constructor first and then loads the row; Populate clears the change
		/// flags at its end, so the loaded values become the unchanged baseline.
		/// </summary>
		public FeesPayerBankAccount(System.Data.DataRow row):this()
		{
			initialiseAttributes();
			Populate(row);
		}

		public void Populate(System.Data.DataRow row)
		{
			SqlBinding.BindAttribute(row,"payer_bank_account_id",payerBankAccountID);
			SqlBinding.BindAttribute(row,"bill_payer_id",billPayerID);
			SqlBinding.BindAttribute(row,"bank_name",bankName);
			// The sort code is stored as one column and split here; a database null gives an empty
			// string through DBNull.ToString, so no part receives any characters.
			string sortCode = row["sort_code"].ToString();
			loadSortCode(sortCode);
			SqlBinding.BindAttribute(row,"account_number",accountNumber);
			SqlBinding.BindAttribute(row,"account_name",accountName);
			SqlBinding.BindAttribute(row,"roll_number",rollNumber);
			SqlBinding.BindAttribute(row,"can_be_deleted",canBeDeleted);
			SqlBinding.BindAttribute(row,"iban",iban);
			SqlBinding.BindAttribute(row,"bic_code",bicCode);

			ClearChangeFlags();
		}

		/// <summary>
		/// Splits by position after trimming: characters 0-1 go to the first part, 2-3 to the
		/// second, 4-5 to the third, and anything from the seventh on is dropped. For "123456" the
		/// parts are "12", "34" and "56"; a four-character value leaves the third part untouched.
		/// Characters are appended to whatever each part already holds.
		/// </summary>
		private void	loadSortCode(string sortCode)
		{
			sortCode = sortCode.Trim();
			for(int counter = 0;counter < sortCode.Length;counter++)
			{
				if(counter < 2)
					sortCode1.Value += sortCode[counter].ToString();
				else if(counter < 4)
					sortCode2.Value += sortCode[counter].ToString();
				else if(counter < 6)
					sortCode3.Value += sortCode[counter].ToString();
			}
		}
		
		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		/// <summary>
		/// Shows the account number, the same value used as Description.
		/// </summary>
		public override string ToString()
		{ 
			return AccountNo;
		}

		/// <summary>
		/// Marks the required fields, sets the names used in their failure messages, and hooks the
		/// numeric checks as validation delegates run by the attribute-level validation.
		/// </summary>
		private void initialiseAttributes()
		{
			sortCode1.Required							= true;
			sortCode2.Required							= true;
			sortCode3.Required							= true;
			accountNumber.Required						= true;
			accountName.Required						= true;
			rollNumber.Required							= false;
			bankName.Required							= true;

			sortCode1.ValidationFailureDescription		= "Sort Code";
			sortCode2.ValidationFailureDescription		= "Sort Code";
			sortCode3.ValidationFailureDescription		= "Sort Code";
			accountNumber.ValidationFailureDescription	= "Account Number";
			accountName.ValidationFailureDescription	= "Account Name";
			rollNumber.ValidationFailureDescription		= "Roll Number";
			bankName.ValidationFailureDescription		= "Bank Name";

			// These delegates may overwrite the failure descriptions set above when a value is not
			// numeric.
			accountNumber.ValidationDelegate			+= new Valid(validAccountNo);
			sortCode1.ValidationDelegate				+= new Valid(validSortCode1);
			sortCode2.ValidationDelegate				+= new Valid(validSortCode2);
			sortCode3.ValidationDelegate				+= new Valid(validSortCode3);
		}



		public IntegerAttribute PayerBankAccountIDAttribute	
		{
			get {return payerBankAccountID;}
		}

		public IntegerAttribute PayerIDAttribute		
		{	
			get {return billPayerID;}
		}

		public StringAttribute BankNameAttribute			
		{	
			get {return bankName;}
		}

		public StringAttribute SortCode1Attribute			
		{	
			get {return sortCode1;}
		}

		public StringAttribute SortCode2Attribute		
		{
			get {return sortCode2;}
		}

		public StringAttribute SortCode3Attribute			
		{
			get {return sortCode3;}
		}
		
		public StringAttribute AccountNoAttribute			
		{
			get {return accountNumber;}
		}

		public StringAttribute AccountNameAttribute		
		{
			get {return accountName;}
		}

		public StringAttribute RollNoAttribute			
		{
			get {return rollNumber;}
		}
		public BoolAttribute CanBeDeletedAttribute			
		{
			get {return canBeDeleted;}
		}

		public StringAttribute IBANAttribute
		{
			get {return iban;}
		}

		public StringAttribute BICCodeAttribute
		{
			get {return bicCode;}
		}

				
		public int PayerBankAccountID
		{
			get {return payerBankAccountID.Value;}
			set {payerBankAccountID.Value = value;}
		}

		public int PayerID			
		{	
			get {return billPayerID.Value;}
			set{billPayerID.Value=value;}
		}

		public string BankName			
		{	
			get {return bankName.Value;}
			set{bankName.Value=value;}
		}

		/// <summary>
		/// Read-only display form with spaced separators, e.g. "12 - 34 - 56"; GenerateXML instead
		/// joins the parts with no separator when saving.
		/// </summary>
		public string SortCode			
		{	
			get{return sortCode1.Value+" - "+sortCode2.Value+" - "+sortCode3.Value;}
		}

		public string SortCode1	
		{
			get  { return sortCode1.Value;}
			set {sortCode1.Value= value;}
		}

		public string SortCode2
		{
			get  { return sortCode2.Value;}
			set {sortCode2.Value= value;}
		}

		public string SortCode3
		{
			get  { return sortCode3.Value;}
			set {sortCode3.Value= value;}
		}
		
		public string AccountNo			
		{	
			get {return accountNumber.Value;}
			set{accountNumber.Value=value;}
		}

		public string AccountName			
		{	
			get {return accountName.Value;}
			set{accountName.Value=value;}
		}

		public string RollNo			
		{	get {return rollNumber.Value;}
			set{rollNumber.Value=value;}
		}

		public bool CanBeDeleted			
		{	get {return canBeDeleted.Value;}
			set{canBeDeleted.Value=value;}
		}

		public string IBAN			
		{	get {return iban.Value;}
			set{iban.Value=value;}
		}

		public string BICCode			
		{	get {return bicCode.Value;}
			set{bicCode.Value=value;}
		}
		

		/// <summary>
		/// Generates the save xml.
		/// </summary>
		/// <param name="xmlParameter">Xml parameter.</param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// The values follow the order of GetXMLColumnNames one for one: the sort code parts
			// are joined, so "12", "34" and "56" become "123456", and Status is passed as its
			// integer value.
			xmlParameter.AppendData(PayerBankAccountIDAttribute,PayerID,
									SortCode1Attribute.Value+SortCode2Attribute.Value+SortCode3Attribute.Value,
									AccountNoAttribute,AccountNameAttribute,RollNoAttribute,
									BankNameAttribute,IBANAttribute,BICCodeAttribute,(int)Status);
		}

		/// <summary>
		/// The order of these names must match the argument order in GenerateXML.
		/// </summary>
		public static string[] GetXMLColumnNames()
		{
			return new string[]{"payer_bank_account_id","bill_payer_id","sort_code",
									  "account_number","account_name","roll_number",
									  "bank_name","iban","bic_code","status"};
		}

		#region IValidateable Members

		/// <summary>
		/// Starts each run with an empty error list and trims the text fields through their
		/// setters, so the trimmed values stay on the object after validation.
		/// </summary>
		public bool Valid()
		{
			this.ValidationErrors				= new ValidationErrors();
			SortCode1 =SortCode1.Trim();
			SortCode2 =SortCode2.Trim();
			SortCode3=SortCode3.Trim();
			AccountNo =AccountNo.Trim();
			AccountName=AccountName.Trim();
			RollNo =RollNo.Trim();
			BankName=BankName.Trim();


			bool isValid = true;
			// One try block covers all three parts, so the first part that fails to parse stops
			// the rest and only one sort code message is added; an empty part also fails, since
			// double.Parse rejects an empty string.
			try
			{
				double.Parse(SortCode1.Trim());
				double.Parse(SortCode2.Trim());
				double.Parse(SortCode3.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				this.ValidationErrors.Add(new ValidationError("Sort Code must be numeric","",""));
				isValid = false;
			}

			try
			{
				double.Parse(AccountNo.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				this.ValidationErrors.Add(new ValidationError("Account Number must be numeric","",""));
				isValid = false;
			}

			// An empty BIC code is allowed; lengths 1 to 7 are rejected.
			if (BICCode.Length >0 && BICCode.Length <8)
			{
				this.ValidationErrors.Add(new ValidationError("BIC Code must be atleast 8 characters","",""));
				isValid = false;
			}
			// An empty IBAN is allowed; lengths 1 to 14 are rejected.
			if (IBAN.Length >0 && IBAN.Length <15)
			{
				this.ValidationErrors.Add(new ValidationError("IBAN must be atleast 15 characters","",""));
				isValid = false;
			}
			// Only uppercase letters and digits pass, so a value such as "AB12cd" or one
			// containing a space is reported as invalid; IBAN is not trimmed before this check.
			System.Text.RegularExpressions.Regex check = new System.Text.RegularExpressions.Regex("^[A-Z0-9]+$");
			if (IBAN.Length >0 && !check.IsMatch(IBAN))
			{
				this.ValidationErrors.Add(new ValidationError("IBAN contains invalid characters","",""));
				isValid = false;
			}

			// Because && short-circuits, the attribute-level checks (required fields and the
			// delegates) run only when every check above passed; otherwise their errors are not
			// added.
			return isValid && AbstractAttribute.Valid(this, this.ValidationErrors);
		}

		/// <summary>
		/// Validation delegate for the account number: on failure it replaces the field's failure
		/// description with the numeric message, and that text stays for later validations.
		/// </summary>
		private bool validAccountNo()
		{
			bool isValid = true;
			try
			{
				double.Parse(AccountNo.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				accountNumber.ValidationFailureDescription = "Account Number must be numeric";
				isValid = false;
			}
			return isValid;
		}

		/// <summary>
		/// On failure it sets the numeric message on all three sort code parts, whereas the second
		/// and third delegates each change only their own part.
		/// </summary>
		private bool validSortCode1()
		{
			bool isValid = true;
			try
			{
				double.Parse(SortCode1.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				sortCode1.ValidationFailureDescription = "Sort Code must be numeric";
				sortCode2.ValidationFailureDescription = "Sort Code must be numeric";
				sortCode3.ValidationFailureDescription = "Sort Code must be numeric";
				isValid = false;
			}
			return isValid;
		}

		private bool validSortCode2()
		{
			bool isValid = true;
			try
			{
				double.Parse(SortCode2.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				sortCode2.ValidationFailureDescription = "Sort Code must be numeric";

				isValid = false;
			}
			return isValid;
		}
		private bool validSortCode3()
		{
			bool isValid = true;
			try
			{
				double.Parse(SortCode3.Trim());
			}
			catch(FormatException fe)
			{
				Console.Write(fe.Message);
				sortCode3.ValidationFailureDescription = "Sort Code must be numeric";

				isValid = false;
			}
			return isValid;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		#endregion

		#region IIDCodeDescriptionEntity Members

		/// <summary>
		/// Maps Description onto the account number, so setting Description changes AccountNo.
		/// </summary>
		public string Description 
		{
			get
			{
				return AccountNo; 
			}
			set
			{
				AccountNo = value; 
			}
		}

		public int ID 
		{
			get
			{ 
				return PayerBankAccountID;
			}
		}

		/// <summary>
		/// Joins ID and account number with a hyphen, e.g. ID 5 and account "12345678" give
		/// "5-12345678".
		/// </summary>
		public string Code 
		{
			get
			{ 
				string code		= "";
				code				= PayerBankAccountID.ToString() + "-" + AccountNo; 
				return code;
			}
		}

		#endregion

		/// <summary>
		/// Assigns a payer bank account to this payer bank account
		/// </summary>
		public void Assign(FeesPayerBankAccount source)
		{
			// Copies the ID, CanBeDeleted and the trimmed text fields from the source; PayerID and
			// Status keep their current values.
			PayerBankAccountID				= source.PayerBankAccountID;
			SortCode1						= source.SortCode1.Trim();
			SortCode2						= source.SortCode2.Trim();
			SortCode3						= source.SortCode3.Trim();
			AccountNo						= source.AccountNo.Trim();
			AccountName						= source.AccountName.Trim();
			RollNo							= source.RollNo.Trim();
			BankName						= source.BankName.Trim();
			IBAN							= source.IBAN.Trim();
			BICCode							= source.BICCode.Trim();
			CanBeDeleted					= source.CanBeDeleted;
		}
	}
}
