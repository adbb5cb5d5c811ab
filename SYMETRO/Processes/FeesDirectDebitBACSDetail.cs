namespace SYMETRO.Processes
{
	using System;
	using System.Data;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;

	using SYMETRO.Entities;

	/// <summary>
	/// This process class manages the creation of a BACS direct debit file.
	/// </summary>
	/// <since>UK.1.0</since>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class FeesDirectDebitBACSDetail : ProcessBase
	{
		static FeesDirectDebitBACSDetail()
		{
			// The save and export methods catch this exception type, so it is registered with the
			// database layer when the class is first used.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
		}

		/// <summary>
		/// The payment type is filled by Populate. Its description is made read-only in the
		/// constructor.
		/// </summary>
		private FeesPaymentType paymentType = new FeesPaymentType();
		private FeesDirectDebitPaymentSchedules paymentSchedules = new FeesDirectDebitPaymentSchedules();
		private ValidationErrors errors = new ValidationErrors();
		private DataSet invalidPayers = new DataSet();
		private DataSet dsBACS = new DataSet();
		/// <summary>
		/// Rows rejected during export for short bank details collect here. Save then sends them as
		/// the exception schedule XML.
		/// </summary>
		private FeesDirectDebitPaymentSchedules exceptionSchedules = new FeesDirectDebitPaymentSchedules();

		/// <summary>
		/// The payment type that is associated with this Process
		/// </summary>
	
		public FeesPaymentType PaymentType
		{
			get
			{
				return this.paymentType;
			}
			set
			{
				this.paymentType = value;
			}
		}

		public FeesDirectDebitPaymentSchedules PaymentSchedules
		{
			get
			{
				return this.paymentSchedules;
			}
			set
			{
				this.paymentSchedules = value;
			}
		}
		/// <summary>
		/// A collection of errors that occurred from the database with relation to the Save() method
		/// </summary>
	
		public ValidationErrors Errors
		{
			get
			{
				return errors;
			}
		}

		/// <summary>
		/// A dataset containing the records that were considered invalid for BACS processing
		/// </summary>
	
		public DataSet InvalidPayers
		{
			get
			{
				return this.invalidPayers;
			}
		}

		/// <summary>
		/// The scheduled Posted from the database
		/// </summary>
	
		public DataSet SchedulePosted
		{
			get
			{
				return this.dsBACS;
			}
		}

		/// <summary>
		/// Contains a value indicating the type of calculation part of four related as to what payments
		/// need to considered for BACS processing
		/// </summary>
	
		public FeesDirectDebitCalculationType CalculationType
		{
			get
			{
				return calculationType.Value as FeesDirectDebitCalculationType;
			}
			set
			{
				calculationType.Value = value;
			}
		}

		/// <summary>
		/// The processing to be considered for this export
		/// </summary>
	
		public DateTime ProcessingDate
		{
			get
			{
				return processingDate.Value;
			}
			set
			{
				processingDate.Value = value;
			}
		}

		/// <summary>
		/// Creation Date for the BACS export to be created
		/// </summary>
	
		public DateTime CreationDate
		{
			get
			{
				return creationDate.Value;
			}
			set
			{
				creationDate.Value = value;
			}
		}

		/// <summary>
		/// Contains a value indicating whether the file should be BACS standard or Bacstel
		/// </summary>
	
		public FeesDirectDebitBACSFileType BacsFileType
		{
			get
			{
				return bacsFileType.Value as FeesDirectDebitBACSFileType;
			}
			set
			{
				bacsFileType.Value = value;
			}
		}

		/// <summary>
		/// The reference number for this creation batch
		/// </summary>
	
		public string ReferenceNumber
		{
			get
			{
				return referenceNumber.Value;
			}
			set
			{
				referenceNumber.Value = value;
			}
		}

		/// <summary>
		/// A description to be applied to this creation batch
		/// </summary>
	
		public string BatchDescription
		{
			get
			{
				return batchDescription.Value;
			}
			set
			{
				batchDescription.Value = value;
			}
		}

		/// <summary>
		/// The calculation type for the current fee creation
		/// </summary>

		public EntityAttribute CalculationTypeAttribute
		{
			get
			{
				return this.calculationType;
			}
		}

		/// <summary>
		/// The processing date to create BACS for
		/// </summary>
	
		public DateAttribute ProcessingDateAttribute
		{
			get
			{
				return this.processingDate;
			}
		}
	
		/// <summary>
		/// The creation date for this document process
		/// </summary>
	
		public DateAttribute CreationDateAttribute
		{
			get
			{
				return this.creationDate;
			}
		}

		/// <summary>
		/// What BACS file type need be generated 
		/// </summary>
	
		public EntityAttribute BACSFileTypeAttribute
		{
			get
			{
				return this.bacsFileType;
			}
		}

		/// <summary>
		/// Rerference number for this Direct Debit Document.
		/// </summary>

		public StringAttribute ReferenceNumberAttribute
		{
			get
			{
				return referenceNumber;
			}
		}

		/// <summary>
		/// Desription of this Direct Debit Document
		/// </summary>

		public StringAttribute BatchDescriptionAttribute
		{
			get
			{
				return batchDescription;
			}
		}

		/// <summary>
		/// The calculation type and BACS file type must be one of the entries in the matching
		/// FeesCache collections.
		/// </summary>
		private EntityAttribute calculationType   = new EntityAttribute(InformationDomainEnum.DomainIndependent, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitCalculationTypes));
		private DateAttribute processingDate      = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DomainIndependent);
		private DateAttribute creationDate        = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DomainIndependent);
		private EntityAttribute bacsFileType       = new EntityAttribute(InformationDomainEnum.DomainIndependent, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitBACSFileTypes));
		/// <summary>
		/// The reference number may be up to 32 characters and the batch description up to 30. Both
		/// are also marked required in the constructor.
		/// </summary>
		private StringAttribute referenceNumber    = new StringAttribute(0, 32, InformationDomainEnum.DomainIndependent);
		private StringAttribute batchDescription   = new StringAttribute(0, 30, InformationDomainEnum.DomainIndependent);
	
		/// <summary>
		/// The main constructor for the object.
		/// </summary>
		/// <since>UK.1.0</since>
		public FeesDirectDebitBACSDetail()
		{
			// The caches are filled first because the attribute lookups and
			// FeesCache.ParameterDirectDebit read from them.
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();

			bacsFileType.Required            = true;
			referenceNumber.Required         = true;
			batchDescription.Required        = true;
			creationDate.Required            = true;
			// The processing date comes from the database in Populate, so users cannot edit it.
			processingDate.ReadOnly          = true;
			paymentType.descriptionAttribute.ReadOnly = true;
			calculationType.Required         = true;

		}

		/// <summary>
		/// Populate the object from the database.
		/// </summary>
		/// <since>UK.1.0</since>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesDirectDebitBACSDetail_Populate")]
		public void Populate()
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			int paymentScheduleId = 0;
			// With no schedules selected, nothing is loaded. Otherwise only the first schedule's
			// id is sent.
			if( paymentSchedules.Value.Count > 0 )
			{
				paymentScheduleId = ((FeesDirectDebitPaymentSchedule)paymentSchedules.Value[0]).PaymentScheduleId;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentScheduleId", paymentScheduleId);

				Database db = Cache.CurrentDatabase;
				DataSet dataSetPayment = db.RetrieveDataSet(dbCommand);
				if (dataSetPayment.Tables[0].Rows.Count > 0)
				{
					this.paymentType.Populate(dataSetPayment.Tables[0].Rows[0]);
					SqlBinding.BindAttribute(dataSetPayment.Tables[0].Rows[0], "processing_date", this.ProcessingDateAttribute);
					// The reference number starts from the direct debit parameter default, not
					// from the stored batch.
					this.referenceNumber.Value = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsReferenceAttribute.Value;
				}

				// Clearing the flags means values just loaded do not count as user changes for
				// Changed().
				ClearChangeFlags ();
			}
		}

		/// <summary>
		/// Save the changes to the database
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesDirectDebitBACSDetail_Save")]
		public bool save()
		{
			bool success = false;
		
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@calculationTypeId", this.CalculationTypeAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@paymentTypeId", this.PaymentType.ID);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@bacsFileTypeId", this.BACSFileTypeAttribute.Value.ID);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@creationDate", this.CreationDateAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@bacsReferenceNumber", this.ReferenceNumberAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@batchDescription", this.BatchDescriptionAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@processingDate", this.ProcessingDateAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@paymentSchedule_XML", this.paymentSchedules.GetSaveXMLSchedules());
			// This holds only rows rejected by the latest GenerateBACsFile call on this instance.
			// Before that it is empty.
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@exceptionSchedule_XML", this.exceptionSchedules.GetSaveXMLSchedules());
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@userId", Cache.CurrentUser.UserID);

			try
			{
				using ( DatabaseTransaction transaction = new DatabaseTransaction() )
				{
					// The result set of the save procedure is taken as the payers that were
					// rejected.
					this.invalidPayers = Cache.CurrentDatabase.RetrieveDataSet (dbCommand);
					transaction.Commit();
					// The selection is reset only after a commit, so a failed save keeps the
					// schedules for a retry.
					this.paymentSchedules = new FeesDirectDebitPaymentSchedules();
					success = true;
				}
			}
			#region Exception Handling
			catch(FeesDatabaseExceptionSettingsMissing e)
			{
				Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
				success = false;
			}
			#endregion
			
			return success;
		}

		/// <summary>
		/// Supervises the export of the payment schedules to a BACS file in the format specified by the user
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute( "symetro.Fees_pix_FeesDirectDebitBACSDetail_GenerateBACSFile" )]
		public bool GenerateBACsFile( )
		{
			bool success = false;

			// No database call is made until the batch fields pass Valid(). Errors then lists the
			// first failure.
			if ( !Valid() )
			{
				return success;
			}

			this.exceptionSchedules = new FeesDirectDebitPaymentSchedules();
			
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@calculationTypeId", this.CalculationTypeAttribute);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@paymentTypeId", this.PaymentType.ID);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@bacsFileTypeId", this.BACSFileTypeAttribute.Value.ID);
			DatabaseCommandCreator.addCommandParameter (dbCommand, "@paymentSchedule_XML", this.paymentSchedules.GetSaveXMLSchedules());

			try
			{
				this.dsBACS  = Cache.CurrentDatabase.RetrieveDataSet (dbCommand);
				success      = true;
			}
			#region Exception Handling
			catch(FeesDatabaseExceptionSettingsMissing e)
			{
				Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
				success = false;
			}
			#endregion
			

			
			// Table 0 is not used here. Tables 1 to 3 are read by position, so the procedure must
			// return them in this order.
			if( success && this.dsBACS.Tables.Count > 1 )
			{
				// dsBACS.Tables[1]                  -> payment record data
				// dsBACS.Tables[2]                  -> file number, directory and BACS user number
				// dsBACS.Tables[3]                  -> school bank details
				// dsBACS.Tables[*].Rows[0].Columns  -> data

				
				if( this.dsBACS.Tables[1].Rows.Count == 0 ) // no records exported!
				{
					Cache.StatusMessage("No records to Export.", UserMessageEventEnum.Information);
					success = false;
					return success;
				}

				// File Extension eg.bacs.001
				string fileNumber = dsBACS.Tables[2].Rows[0]["file_number"].ToString().PadLeft(3,'0');
				
				string fileName   = dsBACS.Tables[2].Rows[0]["bacs_directory"].ToString() + @"/bacs." + fileNumber;
				
				if( !Directory.Exists( this.dsBACS.Tables[2].Rows[0]["bacs_directory"].ToString() ) ) // if the directory that must be Exported into doesn't exist
				{
					Cache.StatusMessage("Cannot Export, Directory Path is Invalid!", UserMessageEventEnum.Information);
					success = false;
					return success;
				}
				else // The directory is ok end export
				{
					DirectoryInfo outFolder = new DirectoryInfo(dsBACS.Tables[2].Rows[0]["bacs_directory"].ToString());
					if(!outFolder.Exists)
						outFolder.Create();
					try
					{
						// The append flag is false, so an existing file with the same number is
						// overwritten.
						StreamWriter sw = new StreamWriter(fileName, false);
				
						StringBuilder header1           = new StringBuilder();
						StringBuilder header2           = new StringBuilder();
						StringBuilder header3           = new StringBuilder();
						StringBuilder header4           = new StringBuilder();
						StringBuilder footer1           = new StringBuilder();

						Double tested_val;

						double total_amount             = 0.0;
						int number_records              = 0;
						String record_sortCode          = "";
						String record_accountNo         = "";
						String blank                    = "";
						String bank_no                  = "";
						String bank_sortCode            = "";
						String bank_accountNo           = "";
						bool isNummber                  = false;
						string record_data              = "";
						// This is the two-digit year followed by the three-digit day of the year.
						// For 1 February 2024 the result is "24032". The processing date uses the
						// same format.
						string createDate               = CreationDateAttribute.Value.Year.ToString().Substring(2,2) + CreationDateAttribute.Value.DayOfYear.ToString().PadLeft(3,'0');
						string processDate              = ProcessingDateAttribute.Value.Year.ToString().Substring(2,2) + ProcessingDateAttribute.Value.DayOfYear.ToString().PadLeft(3,'0');
						string payIndicator             = "";
					
						if( this.dsBACS.Tables[2].Rows[0]["bacs_no"] != null )
							bank_no = this.dsBACS.Tables[2].Rows[0]["bacs_no"].ToString().Trim();
						else
							bank_no = "";

						if( this.dsBACS.Tables[3].Rows[0]["sort_code"] != null )
							bank_sortCode = this.dsBACS.Tables[3].Rows[0]["sort_code"].ToString().Trim();
						else
							bank_sortCode = "";

						if( this.dsBACS.Tables[3].Rows[0]["account_no"] != null )
							bank_accountNo = this.dsBACS.Tables[3].Rows[0]["account_no"].ToString().Trim();
						else
							bank_accountNo = "";
						

						// The parse only checks that the values are numeric. The results are
						// discarded further down.
						try
						{
							// test that the sort code, account numbers are valid numbers for processing
							tested_val     = Double.Parse(bank_sortCode);
							bank_sortCode  = tested_val.ToString();	

							tested_val     = Double.Parse(bank_accountNo);
							bank_accountNo = tested_val.ToString();	
						}
						catch(System.FormatException e)
						{
							Console.Write(e.Message);
							success = false;
							
							sw.Close();
							Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
							return success;
						}
                
						try
						{
							tested_val = Double.Parse(bank_no);
							bank_no = tested_val.ToString();
						}
						
						catch(System.FormatException e)
						{
							Console.Write(e.Message);
							success = false;
							
							sw.Close();
							Cache.StatusMessage("Cannot Export, Direct Debit Parameter Setting Is Incorrect.", UserMessageEventEnum.Information);
							return success;
						}
                
						// The raw strings are read again because the numeric round trip drops
						// leading zeros. For example, "012345" would become "12345".
						bank_no = this.dsBACS.Tables[2].Rows[0]["bacs_no"].ToString().Trim();
						bank_sortCode = this.dsBACS.Tables[3].Rows[0]["sort_code"].ToString().Trim();
						bank_accountNo = this.dsBACS.Tables[3].Rows[0]["account_no"].ToString().Trim();


						// The header takes Substring(0,6) of this value, so fewer than six
						// characters would throw.
						if(bank_no.Trim().Length < 6)
						{
							Cache.StatusMessage("Cannot Export, Direct Debit Parameter Setting Is Incorrect.", UserMessageEventEnum.Information);
							success = false;
							sw.Close();
							return success;
						}
						
						// The layout is chosen from the cached direct debit parameter, not from
						// the BacsFileType property. The trailer count order below does use the
						// property.
						if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsFileTypeAttribute.Value.Code.ToUpper() == "STANDARD")
						{
							// The VOL1, HDR1, HDR2 and UHL1 labels are fixed-width. Each part is
							// padded to keep later fields at their column positions.
							header1 = header1.Append("VOL1" + fileNumber.PadLeft(6, '0'));
							header1 = header1.Append(blank.PadRight(27));
							header1 = header1.Append(blank.PadRight(4) + bank_no.Substring(0,6).ToUpper() + blank.PadRight(4));
							header1 = header1.Append(blank.PadRight(28));
							header1 = header1.Append("1");

							header2 = header2.Append("HDR1A" + bank_no.Substring(0,6).ToUpper() + "S".PadRight(3) + "1" + bank_no.Substring(0,6).ToUpper());
							header2 = header2.Append( fileNumber.PadLeft(6, '0') + "00010001" + blank.PadRight(6));
							header2 = header2.Append( createDate.PadLeft(6) + processDate.PadLeft(6) + blank.PadRight(1) + "0".PadLeft(6,'0') + blank.PadLeft(20));

							header3 = header3.Append("HDR2F0010000100" + blank.PadRight(35));
							header3 = header3.Append("00" + blank.PadRight(28));
						
							header4 = header4.Append("UHL1" + processDate.PadLeft(6) + "9".PadRight(6,'9') + blank.PadRight(4) + "0".PadRight(8,'0') + "1" + blank.PadRight(1) + "DAILY" + blank.PadRight(2));
							header4 = header4.Append(fileNumber.PadLeft(3,'0') + blank.PadRight(7) + blank.PadRight(7) + blank.PadRight(26));
						
							sw.WriteLine(header1.ToString().ToUpper());
							sw.WriteLine(header2.ToString().ToUpper());
							sw.WriteLine(header3.ToString().ToUpper());
							sw.WriteLine(header4.ToString().ToUpper());
						
							// The school sort code and account number are cut to 6 and 8
							// characters in every record and in the contra. These checks keep
							// those Substring calls from throwing. They run after the four header
							// lines have been written.
							if(bank_sortCode.Trim().Length < 6)
							{
								Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
								success = false;
								sw.Close();
								return success;
							}
							if(bank_accountNo.Trim().Length < 8)
							{
								Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
								success = false;
								sw.Close();
								return success;
							}
							if(this.dsBACS.Tables[3].Rows[0]["account_name"].ToString().Trim() == "")
							{
								Cache.StatusMessage("Cannot Export, School Bank Information Is Incorrect.", UserMessageEventEnum.Information);
								success = false;
								sw.Close();
								return success;
							}

							// The school account name must not be blank. It is written, padded or
							// cut to 18 characters, in every payment record and in the contra.
							foreach(DataRow drow in this.dsBACS.Tables[1].Rows)
							{
								// Each payment row is checked for numeric bank details. Rows that
								// fail the parse are left out of the file and are not added to the
								// exceptions.
								record_sortCode  = drow["sort_code"].ToString().Trim();
								record_accountNo = drow["account_number"].ToString().Trim(); // test that the sort code, account number are valid numbers for processing
								payIndicator     = drow["payment_indicator"].ToString().ToUpper().Trim();
								try
								{
									isNummber       = true;
									tested_val      = Double.Parse(record_sortCode);
									record_sortCode = tested_val.ToString();	
									
									tested_val       = Double.Parse(record_accountNo);
									record_accountNo = tested_val.ToString();	
								}
								catch(System.FormatException e)
								{
									Console.Write(e.Message);
									isNummber  = false;
								}

								if(isNummber)
								{
									// re-assign back original record
									record_sortCode  = drow["sort_code"].ToString().Trim();
									record_accountNo = drow["account_number"].ToString().Trim();
									// Rows with a short sort code or account number, or a blank
									// name, are added to the exception schedules and not written.
									if( record_sortCode.Trim().Length < 6 || record_accountNo.Trim().Length < 8 || drow["account_name"].ToString().Trim() == "" ) // if the records Bank details are incorrect
									{
										// add record to the exceptionSchedules collection for display
										// to the user
										FeesDirectDebitPaymentSchedule exceptionSchedule = new FeesDirectDebitPaymentSchedule();
										exceptionSchedule.Populate(drow);
										this.exceptionSchedules.Value.Add(exceptionSchedule);

									}
									else // the records Bank details are ok End export for this record
									{
										double record_amount = 0.0;
										record_amount = Double.Parse(drow["amount"].ToString());
										// The amount is stored in pounds and written in pence. For
										// example, 12.50 becomes 1250, written as "00000001250" in
										// the 11-character field.
										record_amount = Math.Round(record_amount*100);  // converting to pennies
										// The count and total include only the rows that are
										// written. They feed the contra and the UTL1 trailer.
										number_records++;
										total_amount += record_amount;
								
										// a record default details for processing
										record_data  = "";
										record_data += record_sortCode.Substring(0,6).ToUpper() + record_accountNo.Substring(0,8).ToUpper() + "0";
										
										// The payment indicator maps to a transaction code: FIRST
										// gives 01, SUBSEQ gives 17, FINAL gives 19, and any other
										// value gives 18.
										if(payIndicator == "FIRST")   {  record_data += "01" ;  }
										else if(payIndicator == "SUBSEQ") {  record_data += "17" ;  }
										else if(payIndicator == "FINAL")  {  record_data += "19" ;  }
										else { record_data += "18" ;	 }
										
										record_data += bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8);
										record_data += blank.PadLeft(4) + record_amount.ToString().PadLeft(11,'0') + this.dsBACS.Tables[3].Rows[0]["account_name"].ToString().Trim().PadRight(18).Substring(0,18);
										record_data += drow["payer_ref"].ToString().Trim().PadRight(18);
										record_data += drow["account_name"].ToString().PadRight(18).Substring(0,18);
										sw.WriteLine(record_data.ToUpper());
									}
								}
							}

							// contra record
							footer1 = footer1.Append( bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8) + "0" );
							footer1 = footer1.Append( "99" + bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8) );
							footer1 = footer1.Append( blank.PadRight(4) + total_amount.ToString().PadLeft(11,'0') );

							// The reference is "BACSRUN", a space, and the padded file number. For
							// example, "BACSRUN 007" is then padded to 18 characters.
							string bureau_num = "BACSRUN" + blank.PadLeft(1) +  fileNumber;
							footer1 = footer1.Append( bureau_num.PadRight(18) + "CONTRA" + blank.PadRight(12));
							footer1 = footer1.Append(this.dsBACS.Tables[3].Rows[0]["account_name"].ToString().PadRight(18).Substring(0,18));
							sw.WriteLine(footer1.ToString().ToUpper());

							// will write eof1 and eof2
							String eof1_line     = "";
							String name_2nd_line = "";
							String filler        = "";
						
							// EOF1 file header identification 
							eof1_line = "EOF1" + header2.ToString().Substring(4,50) + "0".PadLeft(6,'0') + header2.ToString().Substring(60,20);

							// EOF2 file header identification 
							name_2nd_line = "EOF2" + header3.ToString().Substring(4,76);

							footer1 = new StringBuilder();
							// The UTL1 trailer holds the pence total twice, each padded to 13
							// digits.
							footer1 = footer1.Append( "UTL1" + total_amount.ToString().PadLeft(13,'0') + total_amount.ToString().PadLeft(13,'0') );

							// The file already holds headers and the contra at this point.
							// Returning here leaves it without its end-of-file labels.
							if(number_records == 0)
							{
								Cache.StatusMessage("Cannot Export, No Detail Line present in file", UserMessageEventEnum.Information);
								success = false;
								sw.Close();
								return success;
							}
							// The count now includes the contra record. For example, three payer
							// lines give 0000004.
							number_records++;
							// File type id 3 swaps the order of the two seven-digit counts. The
							// other types put the record count first and a count of 1 second.
							if(this.BacsFileType.ID == 3) //if BACSTEL
								footer1 = footer1.Append("1".PadLeft(7,'0') + number_records.ToString().PadLeft(7,'0'));
							else
								footer1 = footer1.Append(number_records.ToString().PadLeft(7,'0') + "1".PadLeft(7,'0'));
							footer1 = footer1.Append(blank.PadLeft(36));
						
							// The file ends with a line of 80 spaces.
							filler = blank.PadLeft(80);

							// performing EOF1 and EOF2 file formation
							sw.WriteLine(eof1_line.ToUpper());
							sw.WriteLine(name_2nd_line.ToUpper());
							sw.WriteLine(footer1.ToString().ToUpper());
							sw.WriteLine(filler.ToUpper());
						}
						else
						{
							// This branch writes only the payment records and the contra, with no
							// volume or trailer labels. It uses the same row checks as the
							// standard branch.
							foreach(DataRow drow in this.dsBACS.Tables[1].Rows)
							{		
								record_sortCode  = drow["sort_code"].ToString().Trim();
								record_accountNo = drow["account_number"].ToString().Trim();	// test that the sort code, account number are valid numbers for processing
								

								payIndicator     = drow["payment_indicator"].ToString().ToUpper().Trim();
								try
								{
									isNummber       = true;
									tested_val      = Double.Parse(record_sortCode);
									record_sortCode = tested_val.ToString();	
									
									tested_val       = Double.Parse(record_accountNo);
									record_accountNo = tested_val.ToString();
								}
								catch(System.FormatException e)
								{
									Console.Write(e.Message);
									isNummber = false;
								}

								if(isNummber)
								{
									// re-assign back original record
									record_sortCode  = drow["sort_code"].ToString().Trim();
									record_accountNo = drow["account_number"].ToString().Trim();
									if( record_sortCode.Trim().Length < 6 || record_accountNo.Trim().Length < 8 || drow["account_name"].ToString().Trim() == "" ) // if the records Bank details are incorrect
									{
										// add record to the exceptionSchedules collection for display
										// to the user
										FeesDirectDebitPaymentSchedule exceptionSchedule = new FeesDirectDebitPaymentSchedule();
										exceptionSchedule.Populate(drow);
										this.exceptionSchedules.Value.Add(exceptionSchedule);

									}
									else // the records Bank details are ok End export for this record
									{
										double record_amount = 0.0;
										record_amount = Double.Parse(drow["amount"].ToString());
										record_amount = Math.Round(record_amount*100);  // converting to pennies
										number_records++;
										total_amount += record_amount;
								
										// a record default details for processing
										record_data  = "";
										record_data += record_sortCode.Substring(0,6).ToUpper() + record_accountNo.Substring(0,8).ToUpper() + "0";
										
										if(payIndicator == "FIRST")   {  record_data += "01" ;  }
										else if(payIndicator == "SUBSEQ") {  record_data += "17" ;  }
										else if(payIndicator == "FINAL")  {  record_data += "19" ;  }
										else { record_data += "18" ;	 }
										
										record_data += bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8);
										record_data += blank.PadLeft(4) + record_amount.ToString().PadLeft(11,'0') + this.dsBACS.Tables[3].Rows[0]["account_name"].ToString().Trim().PadRight(18).Substring(0,18);
										record_data += drow["payer_ref"].ToString().Trim().PadRight(18);
										record_data += drow["account_name"].ToString().PadRight(18).Substring(0,18);
										sw.WriteLine(record_data.ToUpper());
									}
								}
							}
							// contra record
							footer1 = footer1.Append( bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8) + "0" );
							footer1 = footer1.Append( "99" + bank_sortCode.Substring(0,6) + bank_accountNo.Substring(0,8) );
							footer1 = footer1.Append( blank.PadRight(4) + total_amount.ToString().PadLeft(11,'0') );

							string bureau_num = "BACSRUN" + blank.PadLeft(1) +  fileNumber;
							footer1 = footer1.Append( bureau_num.PadRight(18) + "CONTRA" + blank.PadRight(12));
							footer1 = footer1.Append(this.dsBACS.Tables[3].Rows[0]["account_name"].ToString().PadRight(18).Substring(0,18));
							sw.WriteLine(footer1.ToString().ToUpper());
						}
						// The writer is closed only on the normal path and on the explicit early
						// returns. An IOException skips this call.
						sw.Close();
					}
					catch(IOException e)
					{
						Console.WriteLine(e.Message);
						Cache.StatusMessage("Cannot Export, File is Already in Use!", UserMessageEventEnum.Information);
						success = false;
						
						return success;
					}
				}
			}
			
			return success;
		}

		/// <summary>
		/// Returns a collection of calculation types that are associated with this BACS file generation.
		/// </summary>
		/// <returns></returns>
		public AbstractCollection GetCalculationTypes()
		{
			AbstractCollection types                            = new AbstractCollection();

			// When the payment type uses a schedule of payment, the EXTRAS calculation type is
			// left out.
			if ( this.paymentType.ScheduleOfPaymentAttribute.Value ) 
			{
				foreach(FeesDirectDebitCalculationType type in SYMETRO.Entities.FeesCache.DirectDebitCalculationTypes)
				{
					if (type.CodeAttribute.Value != "EXTRAS")
					{
						types.Add(type);
					}
				}
			}
			else
			{
				foreach(FeesDirectDebitCalculationType type in SYMETRO.Entities.FeesCache.DirectDebitCalculationTypes)
				{
					types.Add(type);
				}
			}
			
			return types;
		}

		/// <summary>
		/// Determine if the data in the object is valid.
		/// </summary>
		/// <returns></returns>
		/// <since>UK.1.0</since>
		public bool Valid()
		{
			bool valid      = true;
			// Validation stops at the first failing field, so Errors holds at most one message.
			errors.Clear();

			// Check Creation Date 
			if(!CreationDateAttribute.Valid())
			{
				errors.Add( new ValidationError( Cache.UserInterfaceLabel(creationDate.Description) + " is required", "", null ) );
				valid =  false;
			}

			// Check BACS File type 
			if(valid && !BACSFileTypeAttribute.Valid())
			{
				errors.Add( new ValidationError( Cache.UserInterfaceLabel(bacsFileType.Description) + " is required", "", null ) );
				valid =  false;
			}

			// Check Re
			if(valid && !ReferenceNumberAttribute.Valid())
			{
				errors.Add( new ValidationError( Cache.UserInterfaceLabel(referenceNumber.Description) + " is required", "", null ) );
				valid =  false;
			}

			// Check the Batch description 
			if(valid && !BatchDescriptionAttribute.Valid())
			{
				errors.Add( new ValidationError( Cache.UserInterfaceLabel(batchDescription.Description) + " is required", "", null ) );
				valid =  false;
			}

			//Check the Processing date 
			if(valid && ProcessingDateAttribute.ToString() == String.Empty)
			{
				errors.Add( new ValidationError( Cache.UserInterfaceLabel(processingDate.Description) + " is required", "", null ) );
				valid =  false;
			}
			return valid;
		}		
	
		/// <summary>
		/// Clear the change flags of the all attributes in this object.
		/// </summary>
		/// <since>UK.1.0</since>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// True if an attribute value that has been changed.
		/// </summary>
		/// <returns></returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Change values back to their original values.
		/// </summary>
		/// <since>UK.1.0</since>
		public void UndoChanges()
		{
			// The edited values go back to those last loaded or saved, then the first schedule's
			// payment type and processing date are reloaded from the database.
			AbstractAttribute.UndoChanges(this);
			Populate();
		}
	}
}
