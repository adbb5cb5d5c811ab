/*
 * Builds a fixed-width AUDDIS direct-debit instruction file from a selection of payers. Populate
 * loads the payment type from the first payer's default. GenerateAUDDISFile validates the form and
 * sends the payment type, AUDDIS code and payer XML to a stored procedure. It then writes the
 * returned rows to the existing file named by FileName: four header lines, one detail line per
 * payer with usable bank details, and three trailer lines. Failures are reported through
 * Cache.StatusMessage and a false return, while Valid fills Errors for the form fields.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.IO;
	using System.Data;
	using System.Runtime.CompilerServices;
	using SYMETRO.Entities;

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MicrosoftC_Sharp_Browse)]
	public sealed class FeesDirectDebitAuddisGenerationDetail : ProcessBase
	{       
        #region Constants and Fields

        private FeesPaymentType paymentType = new FeesPaymentType();

        /// <summary>
        /// Payers to include in the file. They are serialized to XML for the query and replaced
        /// with an empty collection as soon as the query returns.
        /// </summary>
        private FeesBillPayerSummarys payers = new FeesBillPayerSummarys();

        /// <summary>
        /// Messages filled by Valid; they are cleared at the start of each validation.
        /// </summary>
        private ValidationErrors errors = new ValidationErrors();

        private DataSet invalidPayers = new DataSet();

        /// <summary>
        /// Creation date, limited to the database date range. Its year and day of year, and those
        /// of the dates 1 and 30 days later, form the header dates.
        /// </summary>
        private DateAttribute creationDate = new DateAttribute(
            Cache.DBMinDate, 
            Cache.DBMaxDate, 
            InformationDomainEnum.Unknown);
        
        /// <summary>
        /// Target path of up to 500 characters. The file must already exist, because both Valid and
        /// GenerateAUDDISFile check File.Exists before anything is written.
        /// </summary>
        private StringAttribute fileName = new StringAttribute(
            0, 
            500, 
            InformationDomainEnum.Unknown);
        
        /// <summary>
        /// AUDDIS code chosen from the collection returned by FeesCache.GetDirectDebitAuddisCodes.
        /// Its Code text picks the transaction code on every detail line.
        /// </summary>
        private EntityAttribute auddisCode = new EntityAttribute(
            InformationDomainEnum.Unknown, 
            new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitAuddisCodes));

        #endregion
        #region Public properties

		/// <summary>
		/// Gets or sets PaymentType
		/// </summary>
		public FeesPaymentType PaymentType
		{
			get { return this.paymentType; }
			set { this.paymentType = value; }
		}
      
		/// <summary>
		/// Gets or sets Payers
		/// </summary>
		public FeesBillPayerSummarys Payers
		{
			get { return this.payers; }
			set { this.payers = value; }
		}

		/// <summary>
		/// Gets Errors
		/// </summary>
		public ValidationErrors Errors
		{
			get { return this.errors; }
		}

		/// <summary>
		/// Gets InvalidPayers
		/// </summary>
		public DataSet InvalidPayers
		{
			get { return this.invalidPayers; }
		}
		/// <summary>
		/// Gets or sets CreationDate
		/// </summary>
		public DateTime CreationDate
		{
			get { return this.creationDate.Value; }
			set { this.creationDate.Value = value; }
		}
		/// <summary>
		/// Gets or sets FileName
		/// </summary>
		public string FileName
		{
			get { return this.fileName.Value; }
			set { this.fileName.Value = value; }
		}
		/// <summary>
		/// Gets or sets AuddisCode
		/// </summary>
		public FeesDirectDebitAuddisCode AuddisCode
		{
            get { return this.auddisCode.Value as FeesDirectDebitAuddisCode; }
			set { this.auddisCode.Value = value; }
		}

		/// <summary>
		/// Gets CreationDateAttribute
		/// </summary>
		public DateAttribute CreationDateAttribute
		{
			get { return this.creationDate; }
		}

		/// <summary>
		/// Gets FileNameAttribute
		/// </summary>
		public StringAttribute FileNameAttribute
		{
			get { return this.fileName; }
		}

		/// <summary>
		/// Gets Auddis CodeAttribute
		/// </summary>
		public EntityAttribute AuddisCodeAttribute
		{
			get { return this.auddisCode; }
		}
		#endregion

		/// <summary>
		/// Fills the shared caches first so the AUDDIS code list can resolve. It also marks file
		/// name, creation date and code as required, which AbstractAttribute.Valid then enforces.
		/// </summary>
		public FeesDirectDebitAuddisGenerationDetail()
		{
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();
			
			fileName.Required = true;
			creationDate.Required = true;			
			auddisCode.Required = true;
            paymentType.descriptionAttribute.ReadOnly = true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesDirectDebitAuddisGenerationDetail_Populate")]
		public void Populate()
		{
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            int paymentTypeId = 0;
            // With no payers nothing is queried and the change flags stay as they are. Otherwise
            // only the first payer's default payment type ID drives the lookup, and afterwards the
            // flags are cleared so the loaded values count as unchanged.
            if (this.Payers.Value.Count > 0)
            {                        
                FeesBillPayerSummary payer = this.payers.Value[0] as FeesBillPayerSummary;

                paymentTypeId = payer.DefaultPaymentTypeAttribute.Value.ID;

                DatabaseCommandCreator.addCommandParameter(command, "@paymentTypeId", paymentTypeId);

                Database database = Cache.CurrentDatabase;
                DataSet dataSetReceiptNumber = database.RetrieveDataSet(command);

                // An empty first table leaves paymentType as it was.
                if (dataSetReceiptNumber.Tables[0].Rows.Count > 0)
                {
                    this.paymentType.Populate(dataSetReceiptNumber.Tables[0].Rows[0]);      
                }

                ClearChangeFlags(); 
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesDirectDebitAuddisGenerationDetail_GetDetails")]
        public bool GenerateAUDDISFile()
        {
            // When validation fails, Errors holds the reasons and no query is run.
            bool succeeded = false;
            if (!Valid())
            {
                return succeeded;
            }

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(command, "@paymentTypeId", this.PaymentType.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@auddisCodeId", this.auddisCode.Value.ID);
            // The whole payer selection is passed as one XML parameter, so the procedure sees
            // every selected payer in a single call.
            DatabaseCommandCreator.addCommandParameter(command, "@payer_XML", this.payers.GetSaveXMLContent());

            DataSet ds = new DataSet();

            try
            {
                ds = Cache.CurrentDatabase.RetrieveDataSet(command);
                // The selection is emptied here, before any of the file checks below, so a later
                // export failure still leaves Payers empty.
                this.payers = new FeesBillPayerSummarys();
                succeeded = true;
            }
            catch (FeesDatabaseExceptionSettingsMissing exception)
            {
                Cache.StatusMessage(exception.Message, UserMessageEventEnum.Error);
                succeeded = false;
            }


            if (succeeded.Equals(true))
            {
                // Verify the Dataset records
                if (ds.Tables.Count.Equals(0))
                {
                    Cache.StatusMessage("No records to export.", UserMessageEventEnum.Information);
                    succeeded = false;
                    return succeeded;
                }
                else
                {
                    if (ds.Tables[0].Rows.Count.Equals(0))
                    {
                        Cache.StatusMessage("No records to export.", UserMessageEventEnum.Information);
                        succeeded = false;
                        return succeeded;
                    }
                }

                // Verify the path
                if (File.Exists(this.fileName.Value.Trim()).Equals(false))
                {
                    Cache.StatusMessage("Cannot Export, File Path is Invalid!", UserMessageEventEnum.Information);
                    succeeded = false;
                    return succeeded;
                }

                // Table 1, row 0 supplies the file number and BACS user number; table 2, row 0
                // supplies the school's sort code, account number and account name. The procedure
                // must return these rows for the code below to run. A file number of 7 becomes 007
                // here and 000007 where six digits are used.
                string str_FileNumber = ds.Tables[1].Rows[0]["file_number"].ToString().PadLeft(3, '0');

                try
                {
                    // Opened with append set to false, so existing content is replaced. Each early
                    // return below closes the writer before leaving.
                    StreamWriter auddisFile = new StreamWriter(this.fileName.Value.Trim(), false); // Over write

                    string str_SortCode = "";
                    string str_AccountNo = "";
                    string str_PayRef = "";
                    string DocUnused = "";
                    string str_AccHolderName = "";
                    string str_BacsNo = "";
                    string str_SchoolSortCode = "";
                    string str_SchoolAccountNo = "";

                    bool Result = false;
                    
                    // Dates are written as a two-digit year followed by a three-digit day of year,
                    // so day 7 of year YY gives YY007. The second value is 30 days after creation
                    // and the third is one day after.
                    string str_CreateDate = creationDate.Value.Year.ToString().Substring(2,2) + creationDate.Value.DayOfYear.ToString().PadLeft(3, '0');
                    string str_Date130Days = creationDate.Value.AddDays(30).Year.ToString().Substring(2,2) + creationDate.Value.AddDays(30).DayOfYear.ToString().PadLeft(3, '0');
                    string str_Date1Days = creationDate.Value.AddDays(1).Year.ToString().Substring(2, 2) + creationDate.Value.AddDays(1).DayOfYear.ToString().PadLeft(3, '0');

                    // School information
                    str_BacsNo = ds.Tables[1].Rows[0]["bacs_no"].ToString().Trim();
                    str_SchoolSortCode = ds.Tables[2].Rows[0]["sort_code"].ToString().Trim();
                    str_SchoolAccountNo = ds.Tables[2].Rows[0]["account_no"].ToString().Trim();

                    // check if the bank information is valid.
                    try
                    {
                        // Parsing only checks that each value is numeric, and a non-number ends
                        // the export. The parsed text is then discarded and the trimmed originals
                        // are read again below, because double.Parse drops leading zeros: 012345
                        // would become 12345.
                        string str_CheckBackNo = double.Parse(str_BacsNo).ToString();
                        str_BacsNo = str_CheckBackNo;

                        string str_CheckSortCode = double.Parse(str_SchoolSortCode).ToString();
                        str_SchoolSortCode = str_CheckSortCode;

                        string str_CheckAccNo = double.Parse(str_SchoolAccountNo).ToString();
                        str_SchoolAccountNo = str_CheckAccNo;
                    }
                    catch (FormatException exception1)
                    {
                        System.Console.Write(exception1.Message);
                        Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
                        succeeded = false;
                        auddisFile.Close();
                        return succeeded; 
                    }

                    str_BacsNo = ds.Tables[1].Rows[0]["bacs_no"].ToString().Trim();
                    str_SchoolSortCode = ds.Tables[2].Rows[0]["sort_code"].ToString().Trim();
                    str_SchoolAccountNo = ds.Tables[2].Rows[0]["account_no"].ToString().Trim();

                    // These length checks guard the Substring calls below. The BACS number needs
                    // at least 6 characters, the sort code 6 and the account number 8, and the
                    // account name must not be blank. Longer values are cut to those lengths.
                    if (str_BacsNo.Trim().Length < 6)
                    {
                        Cache.StatusMessage("Cannot Export, BACS User No Is Incorrect.", UserMessageEventEnum.Information);
                        succeeded = false;
                        auddisFile.Close();
                        return succeeded;
                    }

                    if (((str_SchoolSortCode.Trim().Length < 6) || (str_SchoolAccountNo.Trim().Length < 8)) || 
                        ds.Tables[2].Rows[0]["account_name"].ToString().Trim()== "")
                    {
                        Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
                        succeeded = false;
                        auddisFile.Close();
                        return succeeded;
                    }

                    #region VOL, HDR1, HDR2, UHL 
                    // Each header line is built to exactly 80 characters, and the trailer lines
                    // rely on this when they copy parts of HDR1 and HDR2.
                    string str_Line = "";
                    string str_Line1 = "";
                    string str_Line2 = "";
                    string str_Line3 = "";

                    // VOL
                    str_Line = "VOL1" + str_FileNumber.PadLeft(6, '0');
                    // After VOL1 and the six-digit file number come 27 spaces, then the first six
                    // BACS characters at index 41, then padding to a final 1 at index 79.
                    str_Line = str_Line + DocUnused.PadRight(27);
                    str_Line = str_Line + DocUnused.PadRight(4) + str_BacsNo.Substring(0, 6).ToUpper() + DocUnused.PadRight(4);
                    str_Line = str_Line + DocUnused.PadRight(28) + "1";

                    // HDR 1
                    str_Line1 = str_Line1 + "HDR1A" + str_BacsNo.Substring(0, 6).ToUpper() + "S".PadRight(3) + "1" + str_BacsNo.Substring(0, 6).ToUpper();
                    // In HDR1 the file number sits at index 21, the creation date at 41 and the
                    // 30-day date at 47. The six zeros at index 54 are the field that EOF1
                    // replaces with zeros.
                    str_Line1 = str_Line1 + str_FileNumber.PadLeft(6, '0') + "00010001" + DocUnused.PadRight(6);
                    str_Line1 = str_Line1 + str_CreateDate.PadLeft(6) + str_Date130Days.PadLeft (6) + DocUnused.PadRight(1) + "0".PadLeft(6, '0') + DocUnused.PadLeft(20);

                    // HDR 2
                    str_Line2 = "HDR2F0010000100" + DocUnused.PadRight(35);
                    // HDR2 is fixed text padded to 80 characters.
                    str_Line2 = str_Line2 + "00" + DocUnused.PadRight(28);

                    // UHL
                    str_Line3 = str_Line3 + "UHL1" + str_Date1Days.PadLeft(6)  + "9".PadRight(6, '9') + DocUnused.PadRight(4) + "0".PadRight(8, '0') + "1" + DocUnused.PadRight(1) + "DAILY" + DocUnused.PadRight(2);
                    // UHL1 holds the next-day date, fixed fill values, the word DAILY and the
                    // three-digit file number, again 80 characters in total.
                    str_Line3 = str_Line3 + str_FileNumber.PadLeft(3, '0') + DocUnused.PadRight(7) + DocUnused.PadRight(7) + DocUnused.PadRight(26);

                    // Write Down the Line.
                    auddisFile.WriteLine(str_Line.ToUpper());
                    // Every line is upper-cased as it is written, including the account names in
                    // the detail lines.
                    auddisFile.WriteLine(str_Line1.ToUpper());
                    auddisFile.WriteLine(str_Line2.ToUpper());
                    auddisFile.WriteLine(str_Line3.ToUpper());
                    #endregion

                    #region Loop Row & Detail Line
                    // Counts the detail lines actually written. The count feeds the UTL1 trailer
                    // and the empty-file check.
                    int int_TransNumber = 0;
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        str_SortCode = dataRow["sort_code"].ToString().Trim();
                        str_AccountNo = dataRow["account_number"].ToString().Trim();
                        // check if the bank information (sort code & account number) is valid.
                        try
                        {
                            // A row whose sort code or account number is not numeric is skipped
                            // without a message, whereas bad school details end the whole export.
                            Result = true;
                            string str_CheckSortCode = double.Parse(str_SortCode).ToString();
                            str_SortCode = str_CheckSortCode;

                            string str_CheckAccNo = double.Parse(str_AccountNo).ToString();
                            str_AccountNo = str_CheckAccNo;
                        }
                        catch (FormatException exception2)
                        {
                            System.Console.Write(exception2.Message);
                            Result = false;
                        }


                        if (Result.Equals(true))
                        {
                            // The original strings are read again so that leading zeros are kept.
                            str_SortCode = dataRow["sort_code"].ToString().Trim();
                            str_AccountNo = dataRow["account_number"].ToString().Trim();

                            // Check if having the bank information
                            if (!((str_SortCode.Trim().Length < 6) || (str_AccountNo.Trim().Length < 8) ||
                                dataRow["account_name"].ToString().Trim() == ""))
                            {
                                // Only rows passing the length and blank-name checks are counted
                                // and written; any other row is skipped.
                                int_TransNumber++;
                                #region Add the detail Line
                                str_Line = "";
                                // Payer Sort Code
                                str_Line = str_Line + str_SortCode.Substring(0, 6).ToUpper();
                                // Payer Account Number
                                str_Line = str_Line + str_AccountNo.Substring(0, 8).ToUpper();
                                // Transaction Code
                                str_Line = str_Line + "0";
                                // The code text is compared ignoring case. NEW gives 0N, CONVERT
                                // gives 0S and anything else gives 0C, each placed after the
                                // leading 0, so NEW produces 00N.
                                if (auddisCode.Value.Code.ToUpper() == "NEW")
                                {
                                    str_Line = str_Line + "0N";
                                }
                                else if (auddisCode.Value.Code.ToUpper() == "CONVERT")
                                {
                                    str_Line = str_Line + "0S";
                                }
                                else
                                {
                                    str_Line = str_Line + "0C";
                                }
                                // Destination Account Sort Code
                                str_Line = str_Line + str_SchoolSortCode.Substring(0, 6);
                                // Destination Account Number
                                str_Line = str_Line + str_SchoolAccountNo.Substring(0, 8);

                                // Four spaces, followed by an amount of eleven zeros.
                                str_Line = str_Line + DocUnused.PadLeft(4);
                                // Amount
                                str_Line = str_Line + "0".PadRight(11, '0');

                                // School Account Name
                                str_Line = str_Line + ds.Tables[2].Rows[0]["account_name"].ToString().Trim().PadRight(18).Substring(0, 18);
                                // Payee reference
                                str_Line = str_Line + dataRow["payer_ref"].ToString().Trim().PadRight(18);
                                // Account Holder Name
                                str_Line = str_Line + dataRow["account_name"].ToString().PadRight(18).Substring(0, 18);
                                // Each line holds the payer's sort code and account number (14
                                // characters), the transaction code (3), the school's sort code
                                // and account number (14), 4 spaces, 11 zeros and three
                                // 18-character text fields: 100 characters in all. The school name
                                // and holder name are cut to 18, but payer_ref is only padded, so
                                // a longer reference makes the line longer.
                                auddisFile.WriteLine(str_Line.ToUpper());
                                #endregion
                            }
                        } // end if
                    } // end foreach
                    #endregion

                    #region If no detail line in file - return error
                    // If every payer row was skipped, the export reports failure and the file
                    // holds only its header lines.
                    if (int_TransNumber.Equals(0))
                    {
                        Cache.StatusMessage("Cannot Export, No Detail Line present in file", UserMessageEventEnum.Information);
                        succeeded = false;
                        auddisFile.Close();
                        return succeeded;
                    }
                    #endregion

                    #region EOF1, EOF2, UTL
                    // EOF1 repeats HDR1 after its label (indices 4 to 53 and 60 to 79) with zeros
                    // at 54 to 59, and EOF2 repeats HDR2 after its label. Both depend on those
                    // lines being exactly 80 characters.
                    string str_EOFLine1 = "";
                    string str_EOFLine2 = "";
                    // UTL1 ends with the detail-line count padded to eight digits, so 12 lines
                    // give 00000012.
                    string str_EOFLine3 = "";

                    // EOF 1
                    str_EOFLine1 = str_EOFLine1 + "EOF1" + str_Line1.Substring(4, 50) + "0".PadLeft(6, '0') + str_Line1.Substring(60,20);

                    // EOF2
                    str_EOFLine2 = str_EOFLine2 + "EOF2" + str_Line2.Substring(4, 76);

                    // UTL
                    str_EOFLine3 = "UTL1" + "0".PadRight(40, '0') + DocUnused.PadRight(8) + int_TransNumber.ToString().PadLeft(8, '0');

                    // Write Down the Line.
                    auddisFile.WriteLine(str_EOFLine1.ToUpper());
                    auddisFile.WriteLine(str_EOFLine2.ToUpper());
                    auddisFile.WriteLine(str_EOFLine3.ToUpper());
                    #endregion
                    
                    // Closing flushes the buffered lines to disk and releases the file.
                    auddisFile.Close();

                }
                catch (IOException exception)
                {
                    // Any IOException from opening or writing the file is reported with this one
                    // message.
                    System.Console.WriteLine(exception.Message);
                    Cache.StatusMessage("Cannot Export, File is Already in Use!", UserMessageEventEnum.Information);
                    succeeded = false;
                    return succeeded; 
                }
            } // end if
            return succeeded;
        }

		/// <summary>
		/// Valid
		/// </summary>
		public bool Valid()
		{
			bool isValid = true;

			// Earlier messages are cleared, then attribute validation adds a message to Errors for
			// each required or range rule that fails.
			this.errors.Clear();
			isValid = AbstractAttribute.Valid(this, this.errors);

            // The path is checked only when every attribute is valid.
            if (isValid.Equals(true) && this.fileName.Value.Trim() != "" && File.Exists(this.fileName.Value) != true)
            {
                // A non-blank path that does not exist adds an error labelled with the file name's
                // UI label. A blank path is left to the required check.
                this.Errors.Add(new ValidationError(
                        Cache.UserInterfaceLabel(this.fileName.Description) + " is not valid",
                        "",
                        ""));
                isValid = false; 
            }

			return isValid;
		}
		
		/// <summary>
		/// Resets change tracking on every attribute of this object. Populate calls it after
		/// loading.
		/// </summary>
		public void ClearChangeFlags()
		{                               
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Reports whether any attribute has changed since the flags were last cleared.
		/// </summary>
		public bool Changed()
		{         
			return AbstractAttribute.Changed(this);
		}
	}

    
}
