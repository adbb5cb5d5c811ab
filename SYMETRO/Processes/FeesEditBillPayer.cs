/*
 * Loads, edits and saves one fees bill payer, held in the inherited BillPayer property, together
 * with its students, contacts, addresses and linked communications. The constructor fills the
 * shared caches, creates an empty payer, attaches the date and bill-to validators and starts
 * telephone matching. Populate and AssignBillPayer later replace the payer's contents and redo the
 * address and telephone setup. Static helpers call stored procedures for existence checks, contact
 * details, student names, split percentages and payer-reference sequences. Save sends the whole
 * payer as XML parameters to one stored procedure inside a transaction, reloads the payer from the
 * returned tables and refreshes FeesCache.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Text.RegularExpressions ;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
	/// <summary>
	/// This process operates on a bill payer.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.UsedInThirdPartyPage)]
	public sealed class FeesEditBillPayer : AbstractBillPayerProcess, IBillingAddressProcess 
	{
	
	/// <summary>
	/// Prefix for the notes of a communication built by CreateCommunication, followed directly by
	/// the payer's legal full name.
	/// </summary>
	const string FEES_COMMUNICATION = "Regarding Fees Communication for ";
	/// <summary>
	/// Parameter names shared by the stored procedure calls below; PARAM_ID carries a payer ID in
	/// some calls and a person ID in others, depending on the caller.
	/// </summary>
	static string PARAM_ID = "@person_id";
	static string PARAM_PAYER_ID = "@payer_id";
	static string PARAM_STUDENT_ID = "@student_id";
	static string PARAM_USE_DD = "@use_dd";
	static string PARAM_USE_SO = "@use_so";
        static AbstractCollection standingOrderFrequencys = new AbstractCollection();

	public static FeesBillTypes BillTypes = new FeesBillTypes() ;
	public static FeesTxnTypes TxnTypes = new FeesTxnTypes() ;
	/// <summary>
	/// Set by Populate from the first linked student's payment type; if the payer has no students
	/// it keeps this default instance.
	/// </summary>
	public FeesPaymentType billPayerPaymentType = new FeesPaymentType();
	/// <summary>
	/// Static, so one value is shared by every instance of this process; GetBillingAddress rebuilds
	/// billingAddresses only when this differs from the current bill-to code, and
	/// initBillingAddress resets it to "" to force the next rebuild.
	/// </summary>
	private static string lastAddressType = "";
	/// <summary>
	/// Cached subset of the payer's addresses whose type code equals the bill-to code, filled by
	/// GetBillingAddress and read by addNewBillingAddress.
	/// </summary>
	private PersonAddressCollection				billingAddresses = new PersonAddressCollection();
	private MaintainOtherTelephones		      matchingTelephonesProcess;
	
	/// <summary>
	/// Runs once, before the first use of the class, so the two fees exception types are added to
	/// the registered list only once; Save has a catch block for each.
	/// </summary>
	static FeesEditBillPayer()
	{
	    DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
	    DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSplitPercentageCheck));
	}

		/// <summary>
		/// Populates the lookups.
		/// </summary>
		public FeesEditBillPayer()
		{
			// The caches are filled before the payer is created so the lookups are loaded when the
			// entities and validators below first need them.
			LookupCache.Populate();
			PersonCache.Populate();
			GroupCache.Populate();
			FeesCache.Populate();
			DocManagementCache.Populate();
		    // BillPayer must exist before setDelegates and initBillingAddress run, because both
		    // attach validators to its attributes.
		    BillPayer = new FeesBillPayer();
		    setDelegates();
		    initBillingAddress();
		    matchingTelephonesProcess = new MaintainOtherTelephones(this);
		}

		/// <summary>
		/// Gets the split percentages for a student's bill payers
		/// </summary>
		/// <param name="studentId"></param>
		/// <returns></returns>
        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerDetail_PopulateSplitPercentages")]
		public static DataSet PopulateSplitPercentages(int studentId)
		{
            DataSet queriedDataSet = new DataSet();

            IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_id", studentId);
            queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
            return queriedDataSet;
		}

		/// <summary>
		/// Copies the specified Bill Payer to the local Bill Payer, which can then be modified
		/// without fear of side-effects.
		/// </summary>
		/// <param name="billPayer"></param>
		public void AssignBillPayer(FeesBillPayer billPayer) 
		{
            // A fresh FeesBillPayer receives the argument's values through Assign, so this process
            // never holds the caller's instance itself.
            this.BillPayer = new FeesBillPayer();
			this.BillPayer.Assign(billPayer);
			// Contact details are reloaded from the database by PersonID after the copy:
			// Communication is replaced and the addresses are loaded again.
			PopulateContactInformation(BillPayer);
			// The status is set to Unchanged only after the copy and the reload, so neither counts
			// as an edit by the user.
			BillPayer.BillPayer.Status = (int)FeesEntityStatusEnum.Unchanged ;
			// The new payer object needs its own bill-to validator and an empty billing-address
			// cache, and a new telephone matching process bound to this process.
			initBillingAddress() ;
			matchingTelephonesProcess = new MaintainOtherTelephones(this);
		}

        [DatabaseCommand("symetro.Fees_pix_bill_payer_exists")]
		public bool BillPayerExists(FeesBillPayer billPayer) 
		{
			// For an ID of zero or below no query runs and false is returned; otherwise the
			// procedure's scalar result is unboxed as an int, so it must return an integer, and
			// any count above zero means the payer exists.
			bool found = false;

			// Determine if we have a bill payer or just a person
			// If we have a person no-need to check if this person is a billpayer as we know already
			if (billPayer.BillPayer.ID > 0) 
			{
				IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof( FeesEditBillPayer ));
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, billPayer.BillPayer.ID);

				// return if distinct id for bill payer and person id has matching number reords
				found = ((int)Cache.CurrentDatabase.RetrieveScalar(cmd))  > 0 ;
		    }
			return found;
		}

        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerDetail_Populate")]
		public static bool CheckIfBillPayerExists(FeesBillPayer billPayer) 
		{
			// Uses the same procedure as Populate and fills the passed payer in place. If the
			// first table has rows, the payer is fully populated and true is returned; if it is
			// empty, only contacts and addresses are loaded, from tables 10 to 13, so the
			// procedure must still return at least fourteen tables in that case.
			bool found = false;

			// Determine if we have a bill payer or just a person
			// If we have a person no-need to check if this person is a billpayer as we know already
			if (billPayer.BillPayer.ID > 0) 
			{
				IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesEditBillPayer));
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, billPayer.BillPayer.ID);
				DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_DD, SYMETRO.Entities.FeesCache.USE_DIRECT_DEBITS);
				DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_SO, SYMETRO.Entities.FeesCache.USE_STANDING_ORDERS);
				DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

				if (queriedDataSet.Tables.Count > 0) 
				{
					if (queriedDataSet.Tables[0].Rows.Count > 0) 
					{
						//is a bill payer
						found = true;
						billPayer.Populate(queriedDataSet.Tables);
					}
					else 
					{
						// if we havent found a bill payer, there are some datasets below, that are important
						// to complete the details, so we need to populate them.
						billPayer.Communication = new SYMETRO.Entities.Communication(InformationDomainEnum.InformationDomain, queriedDataSet.Tables[10], queriedDataSet.Tables[11]);
						billPayer.BillPayerAddressCollection.Load(queriedDataSet.Tables[12], queriedDataSet.Tables[13], PersonType.Student);
					}
				}
			}
			return found;
		}

        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerDetail_PopulateContactInformation")]
		public static void PopulateContactInformation(FeesBillPayer billPayer) 
		{
			// A PersonID of 0 means there is no person to look up, and nothing is loaded.
			if (billPayer.BillPayer.PersonID != 0) 
			{
				IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesEditBillPayer));
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, billPayer.BillPayer.PersonID);
				DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

				if (queriedDataSet.Tables.Count > 0) 
				{
					// Info about email and telephone
					billPayer.Communication = new SYMETRO.Entities.Communication(InformationDomainEnum.InformationDomain, queriedDataSet.Tables[0], queriedDataSet.Tables[1]);

					// Table 2 is used twice: as the address list, and, when it holds exactly one
					// row, as the source for the payer summary's own fields.
					billPayer.BillPayerAddressCollection.Load(queriedDataSet.Tables[2], queriedDataSet.Tables[3], PersonType.Student);
					if (queriedDataSet.Tables[2].Rows.Count == 1) 
					{
						billPayer.BillPayer.Populate(queriedDataSet.Tables[2].Rows[0]);
					}
				}
			}
		}

        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerDetail_PopulateStudentInformation")]
		public static void PopulateStudentInformation(FeesBillPayerStudents billPayerStudents) 
		{
			// All linked students are sent as one XML parameter, so a single query serves the
			// whole collection. An empty collection skips the query, and both loops then do
			// nothing.
			FeesStudentSummarys feesStudentSummarys = new FeesStudentSummarys();

			if (billPayerStudents.Value.Count > 0)
			{
				IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(cmd, "@billPayerStudent_XML", billPayerStudents.GetSaveXMLContent());
				DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

				if (queriedDataSet.Tables[0].Rows.Count > 0) 
				{
					feesStudentSummarys.Populate(queriedDataSet.Tables[0]);
				}
			}

			// The names are matched by comparing each summary's PersonID with each student's
			// PupilID; a student with no matching summary keeps the names it already had.
			foreach (FeesStudentSummary feesStudentSummary in feesStudentSummarys.Value)
			{
				foreach (FeesBillPayerStudent billPayerStudent in billPayerStudents.Value)
				{
					if (feesStudentSummary.PersonID == billPayerStudent.PupilID) 
					{
						billPayerStudent.PupilForename = feesStudentSummary.Forename;
						billPayerStudent.PupilRef = feesStudentSummary.PupilRef;
						billPayerStudent.PupilSurname = feesStudentSummary.Surname;
					}
				}
			}
		}

        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerStudent_Populate")]
		private FeesBillPayerStudent populateStudentInformation(int studentId) 
		{
			// Looks up the student against the current payer's ID; when no row comes back, an
			// empty FeesBillPayerStudent is returned instead of null.
			FeesBillPayerStudent feesBillPayerStudent = new FeesBillPayerStudent();

			IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesEditBillPayer));
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_PAYER_ID, BillPayer.BillPayer.ID);
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_STUDENT_ID, studentId);
			DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

			if (queriedDataSet.Tables[0].Rows.Count > 0) 
			{
				feesBillPayerStudent.Populate(queriedDataSet.Tables[0].Rows[0]);
			}

			return feesBillPayerStudent;
		}

        [DatabaseCommand("symetro.Fees_pix_FeesBillPayerDetail_Populate")]
        public override void  Populate(IIDEntity des)
        {
            // With a positive ID the current payer object is filled from the returned tables; with
            // zero or a negative ID it is replaced by an empty payer.
            if (des.ID > 0)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, des.ID);
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_DD, SYMETRO.Entities.FeesCache.USE_DIRECT_DEBITS);
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_SO, SYMETRO.Entities.FeesCache.USE_STANDING_ORDERS);
                DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
                if (queriedDataSet.Tables.Count > 0)
                {
                    BillPayer.Populate(queriedDataSet.Tables);
                    if (BillPayer.BillPayerStudents.Value.Count > 0)
                        billPayerPaymentType = (FeesPaymentType)((FeesBillPayerStudent)BillPayer.BillPayerStudents.Value[0]).PaymentTypeAttribute.Value;
                }
            }
            else
            {
                BillPayer = new FeesBillPayer();
            }
            // Address and telephone setup are redone for the loaded payer, and change flags are
            // cleared last, so the load itself does not count as a change.
            initBillingAddress();
            matchingTelephonesProcess = new MaintainOtherTelephones(this);
            ClearChangeFlags();
        }

		/// <summary>
		/// Strip all of the characters that aren't letters or numbers.
		/// </summary>
		/// <param name="input">The string to operate on.</param>
		private static string trimSpecialCharacters(string input) 
		{
			// Removes every run of characters outside ASCII letters and digits, including spaces
			// and accented letters; for example "O'Dell" becomes "ODell" and "Zoë" becomes "Zo".
			string pattern = "[^a-zA-Z0-9]+"; 
			string replacement = string.Empty; 
			return Regex.Replace(input, pattern, replacement);
		}

		/// <summary>
		/// Generates the "default" payer reference, based on a few formats that the customer
		/// might want to use.
		/// FOREN_SURN - The first letter of the forename followed by up to 19 characters of
		/// the surname.
		/// SURN_SUFF - Four characters of the surname followed by a two digit number to avoid
		/// duplicates.
		/// SEQUENCE - A sequence number (i.e. 0001)
		/// </summary>
		public static string GenerateDefaultPayerRef(string forename, string surname)
		{
			// The format code comes from the fees parameter setting; any code not matched in the
			// switch falls through and gives "".
			string type = SYMETRO.Entities.FeesCache.ParameterSetting.GeneratePayerRef.Code;
			string payerRef = "";
			// Trim off whitespace, and any special characters (such as commas, hyphens, apostrophes, et cetera).
			// This will prevent reference names like O'Dell or Lancaster-Robinson from exceeding the single
			// character forename prefix, and result in a name like OLANCASTER-ROBINSON.
			surname = trimSpecialCharacters(surname.Trim());
			forename = trimSpecialCharacters(forename.Trim());

			// A surname that is empty after cleaning forces "NONE", whatever format is configured,
			// so "" is returned.
			if (surname.Length == 0) 
			{
				type = "NONE";
			}

			switch (type)
			{
				case "NONE":
					break;
				case "FOREN_SURN":
					// With forename "Mary" and surname "O'Dell" this gives "MODELL"; an empty
					// forename adds no initial, and a surname cut to 19 characters keeps the
					// result at 20 characters at most.
					string foreInitial = forename != "" ? forename[0].ToString() : "";
					if (surname.Length > 19) 
					{
						surname = surname.Remove(19);
					}
					payerRef = (foreInitial + surname).ToUpper();
					break;
				case "SURN_SUFF":
					// Short surnames are padded with the forename before the cut to four
					// characters: "Li" with "Anne" becomes "LiAnne", then "LiAn". If the joined
					// text is still shorter than four, as with "Li" and an empty forename, it
					// stays short.
					if (surname.Length < 4) 
					{
						surname += forename;
					}
					if (surname.Length > 4) 
					{
						surname = surname.Remove(4);
					}
					// The sequence is requested with the name part in its original case, before
					// ToUpper; the stored procedure decides the format of the suffix.
					string sequence = GenerateNextSequenceForPayerRef(surname);
					payerRef = surname.ToUpper() + sequence;
					break;
				case "SEQUENCE":
					// An empty name part is sent, so the reference is made up only of the sequence
					// the procedure returns.
					string payerRefSequence = GenerateNextSequenceForPayerRef("");
					payerRef = payerRefSequence;
					break;
			}
			return payerRef;
		}

        [DatabaseCommand("symetro.fees_pix_GetNext_PayerRef_Sequence")]
		public static string GenerateNextSequenceForPayerRef(string name_part)
		{
			IDbCommand dbCommand = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@name_part", name_part);
			// The scalar is cast directly to string, so the procedure has to return a string
			// value.
			return (string)Cache.CurrentDatabase.RetrieveScalar(dbCommand);
		}

		/// <summary>
		/// Adds a new student to the current Bill Payer using the specified student id
		/// </summary>
		/// <param name="studentId"></param>
		/// <returns></returns>
		public override FeesBillPayerStudent AddNewFeesStudent(int studentId)
		{
			// There are three cases. If the student is not linked yet, its details are loaded and
			// returned, but not added to BillPayerStudents here. If the student is linked and not
			// deleted, an error message is shown and null is returned. If the link is marked
			// deleted, it is restored and null is returned.
			FeesBillPayerStudent feesBillPayerStudent = null;

			FeesBillPayerStudent existingStudent = BillPayer.BillPayerStudents.ItemById(studentId);
			if (existingStudent == null) 
			{
				feesBillPayerStudent = populateStudentInformation(studentId);
			} 
			else if (existingStudent.Status != (int)FeesEntityStatusEnum.Deleted) 
			{
				Cache.StatusMessage("A " + Cache.UserInterfaceLabel("Pupil") + " cannot be associated with the same Bill Payer more than once", UserMessageEventEnum.SevereError);
			}
			else 
			{
				// Undoing the status change returns the previous status; if that is still Deleted,
				// it is forced to Updated so the link is saved again.
				existingStudent.StatusAttribute.UndoChanges();
				if (existingStudent.Status == (int)FeesEntityStatusEnum.Deleted)
				{
					existingStudent.Status = (int)FeesEntityStatusEnum.Updated;
				}
			}
			return feesBillPayerStudent;
		}

		/// <summary>
		/// Saves the local Bill Payer to the database.
		/// </summary>
        [DatabaseCommand("symetro.fees_pix_FeesBillPayerDetail_Save")]
		public bool Save(bool validatePercentages)
		{
			bool savedToDatabase = false;

			// Check entities are valid		
			if (!BillPayer.Valid()) 
			{
				return savedToDatabase;
			}

			XmlDocument xmlDoc = new XmlDocument();
			// Only phones and emails go into this "Contact" document; addresses, residencies and
			// cohabitees are sent as separate parameters.
			XmlElement root = xmlDoc.CreateElement("Contact");
			xmlDoc.AppendChild(root);
			
			// BillPayer.Communication contains just phones and emails
			root.AppendChild(BillPayer.Communication.Phones.ToXml(xmlDoc));
			root.AppendChild(BillPayer.Communication.Emails.ToXml(xmlDoc));

			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			
            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, BillPayer.BillPayer.PersonID);
            DatabaseCommandCreator.addCommandParameter(cmd, "@bill_payer_ref", BillPayer.BillPayer.PayerRef);
            DatabaseCommandCreator.addCommandParameter(cmd, "@payer_summary_xml", BillPayer.BillPayer.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@accounts_xml", BillPayer.PayerBankAccounts.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@standing_orders_xml", BillPayer.StandingOrderSummarys.GetSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@direct_debits_xml", BillPayer.Instalments.GetSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@billNotes_xml", BillPayer.BillNotesSummarys.GetSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@payer_students_xml", BillPayer.BillPayerStudents.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@contact_info_xml", xmlDoc.OuterXml);
            DatabaseCommandCreator.addCommandParameter(cmd, "@residencys_XML", BillPayer.BillPayerAddressCollection.GetResidencysSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@addresses_XML", BillPayer.BillPayerAddressCollection.GetResidencysAddressSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@cohabitees_xml", BillPayer.BillPayerAddressCollection.GetCohabiteesSaveXML());

            // Other telephone matching
            DatabaseCommandCreator.addCommandParameter(cmd, "@other_telephones_xml", matchingTelephonesProcess.GetOtherPhonesSaveXML(this, BillPayer.Communication.Phones));

            DatabaseCommandCreator.addCommandParameter(cmd, "@userId", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_DD, SYMETRO.Entities.FeesCache.USE_DIRECT_DEBITS);
            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_USE_SO, SYMETRO.Entities.FeesCache.USE_STANDING_ORDERS);
            // The flag is sent as 1 or 0.
            DatabaseCommandCreator.addCommandParameter(cmd, "@validatePercentages", Convert.ToInt16(validatePercentages));
            DatabaseCommandCreator.addCommandParameter(cmd, "@deleted_communications_xml", getDeletedCommunicationsXML());
			DatabaseCommandCreator.addCommandParameter(cmd, "@disputed_transactions_xml", BillPayer.Transactions.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(cmd, "@special_arrangements_xml", BillPayer.SpecialArrangements.GetSaveXMLContent());
			// Pass BillPayerSummary.PhotoIDAttribute to DBCommand to ensure that the id is always included in
			// the params list, not just when the image is changed.

			DatabaseCommandCreator.addCommandParameter(cmd, "@photo_id", BillPayer.BillPayer.PhotoIDAttribute);

			if (BillPayer.BillPayer.PhotoAttribute.Changed())
            {
                // The image bytes are sent only when the photo has changed; @photo_id above is
                // always sent.
                DatabaseCommandCreator.addCommandParameter(cmd, "@photo", BillPayer.BillPayer.Photo);
            }

			// The @removePhoto value follows whether a photo is present: 1 when there is none and
			// 0 when there is one.
			if (BillPayer.BillPayer.Photo == null)
			{
				DatabaseCommandCreator.addCommandParameter(cmd, "@removePhoto", 1);
			}
			else
			{
				DatabaseCommandCreator.addCommandParameter(cmd, "@removePhoto", 0);
			}

			// Any of the caught exceptions leaves the using block before Commit, so the
			// transaction is disposed without committing, a severe error message is shown, and
			// false is returned.
			try
			{
				using (DatabaseTransaction dbTransaction = new DatabaseTransaction())
				{
					DataSet data = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					if (data.Tables.Count > 0)
					{
						// Clear out the collection of students to clean up after deleted ones
						// (since these get deleted anyway)
						BillPayer.BillPayerStudents.Value.Clear();

						// Repopulate the local bill payer using the database versions
						BillPayer.Populate(data.Tables);
						// The reloaded payer needs its bill-to validator and billing-address cache
						// set up again, and its phones registered for matching again.
						initBillingAddress();
						initiateTelephoneMatching();
					}

					dbTransaction.Commit();

					// Refresh the Bill Payers cache so the new data is available to other objects
					FeesCache.Repopulate();
					savedToDatabase = true;
				}
			}
			catch (FeesDatabaseExceptionSplitPercentageCheck feeEx)
			{
				Cache.StatusMessage(feeEx.Message, UserMessageEventEnum.SevereError);
				savedToDatabase = false;
			}
		    catch (FeesDatabaseExceptionDuplicateCheck feeEx)
		    {
                Cache.StatusMessage(feeEx.Message, UserMessageEventEnum.SevereError);
                savedToDatabase = false;
            }
            catch (DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.SevereError);
			}
			catch (SqlException se)
			{
				Cache.StatusMessage(se.Message, UserMessageEventEnum.SevereError);
			}
			return savedToDatabase;
		}

		private void setDelegates() 
		{
            // The From and To attributes of each pair share one validator, so a change to either
            // date checks the pair again.
            BillPayer.TransFromDateAttribute.ValidationDelegate += new Valid(CheckForTransactionDate);
            BillPayer.TransToDateAttribute.ValidationDelegate += new Valid(CheckForTransactionDate);
            BillPayer.BillFromDateAttribute.ValidationDelegate += new Valid(CheckForBillDate);
            BillPayer.BillToDateAttribute.ValidationDelegate += new Valid(CheckForBillDate);
		}

		public bool CheckForBillDate()
		{
			bool validate = true;
			// A From date after the To date fails unless To is the default DateTime value, which
			// is treated as no end date. Both checks return false with a message at Information
			// level.
			if (BillPayer.BillFromDateAttribute.Value > BillPayer.BillToDateAttribute.Value
				&& BillPayer.BillToDateAttribute.Value != new DateTime(1, 1, 1)) {
				Cache.StatusMessage("From Date should not be greater than To date for Bills", UserMessageEventEnum.Information);
				validate = false;
			}
			return validate;
		}

		public bool CheckForTransactionDate()
		{
			bool validate = true;
			// Unlike the bill dates, there is no exemption for an unset To date here, so an unset
			// To date with any later From date fails.
			if (BillPayer.TransFromDateAttribute.Value > BillPayer.TransToDateAttribute.Value) {
				Cache.StatusMessage("From Date should not be greater than To date for Transaction", UserMessageEventEnum.Information);
				validate = false;
			}
			return validate;
		}

		private FeesBillPayerSummary BillPayerSummary 
		{
			get 
			{
				return BillPayer.BillPayer;
			}
		}

        #region IBillingAddressProcess Members

        bool IBillingAddressProcess.ShowNonBillingAddress()
        {
            // Non-billing addresses are always shown for this process.
            return true;
        }

        private void initBillingAddress()
        {
            // Each call adds billToValid to the payer's bill-to validation delegate.
            BillPayer.BillPayer.BillToAttribute.ValidationDelegate += new Valid( billToValid );
            lastAddressType = "";
            billingAddresses = new PersonAddressCollection();
        }

        public bool BillingAddressReadOnly()
        {
            // Only the "B" bill-to code makes the billing address editable.
            return ( BillPayer.BillPayer.BillToAttribute.Value.Code != "B" ) ;
        }

        private bool billToValid()
        {
            bool valid = true;
            // This validator also changes the address collection. For "B", new or updated billing
            // addresses from the cache are copied into the payer first, then a current "B" address
            // must exist. For any other code, new addresses are removed.
            if (BillPayer.BillPayer.BillToAttribute.Value.Code == "B")
            {
                addNewBillingAddress();
                valid = hasCurrentbillingAddress() ;
                if (!valid)
                {
                    BillPayer.BillPayer.BillToAttribute.ValidationFailureDescription = " If a Billing Adresses is selected a Billing Address must be supplied ";
                }

            }
            else
            {
                removeNewBillingAddress();
            }
            return valid;
        }

        public PersonAddressCollection GetBillingAddress()
        {
            // The cache is rebuilt only when the bill-to code changes; repeated calls with the
            // same code return the same collection instance.
            if (lastAddressType != BillPayer.BillPayer.BillToAttribute.Value.Code)
            {
                lastAddressType = BillPayer.BillPayer.BillToAttribute.Value.Code;
                billingAddresses = new PersonAddressCollection();
                if (BillPayer != null && BillPayer.BillPayerAddressCollection != null)
                {
                    foreach (PersonAddress personAddress in BillPayer.BillPayerAddressCollection)
                    {
                        if (personAddress.AddressType != null && personAddress.AddressType.CodeAttribute.Value == BillPayer.BillPayer.BillToAttribute.Value.Code)
                        {
                            billingAddresses.Add(personAddress);
                        }
                    }
                }
            }
            return billingAddresses;
        }

        private bool hasCurrentbillingAddress()
        {
            // Only addresses current as of today and typed "B" count, whatever the bill-to code
            // is.
            PersonAddressCollection currentAddresses = BillPayer.BillPayerAddressCollection.GetCurrentAddresses(System.DateTime.Today);
            foreach (PersonAddress personAddress in currentAddresses)
            {
                if (personAddress.AddressType != null && (personAddress.AddressType.CodeAttribute.Value == "B"))
                    return true;
            }
            return false;
        }

        private void addNewBillingAddress()
        {
            foreach (PersonAddress personAddress in billingAddresses)
            {
                if (personAddress.AddressType != null)
                {
                    // Only new or updated addresses of type "B" are copied; the Contains check
                    // stops a second copy when validation runs more than once.
                    if (personAddress.State == AddressState.New || personAddress.State == AddressState.Updated)
                    {
                        if (personAddress.AddressType.CodeAttribute.Value == "B")
                        {
                            if (!BillPayer.BillPayerAddressCollection.Contains(personAddress))
                            {
                                BillPayer.BillPayerAddressCollection.Add(personAddress);
                            }
                        }
                    }
                }
            }
        }

        private void removeNewBillingAddress()
        {
            System.Collections.ArrayList addresses = new System.Collections.ArrayList();
            // Every address in state New that has a type is selected here, not only billing
            // addresses.
            foreach (PersonAddress personAddress in BillPayer.BillPayerAddressCollection)
            {
                if (personAddress.AddressType != null && personAddress.State == AddressState.New)
                {
                    addresses.Add(personAddress);
                }
            }
            // Removal happens after the scan and not during it, because changing a collection
            // while foreach enumerates it usually throws.
            foreach (PersonAddress personAddress in addresses)
            {
                BillPayer.BillPayerAddressCollection.Remove(personAddress);
            }
        }
        #endregion

        #region Telephone Matching
        /// <summary>
        /// Telephone matching process
        /// </summary>
        /// <remarks>For making sure we do not have multiple telephone matching processes for each candidate. I.e. if a process already matching
        /// to this candidate then it will be closed down and a new one opened.</remarks>
        public MaintainOtherTelephones MatchingTelephonesProcess
        {
            get { return matchingTelephonesProcess; }
            set
            {
                // Assigning a process always calls initiateTelephoneMatching, which either
                // replaces it or re-registers this payer's phones with it.
                matchingTelephonesProcess = value;
                initiateTelephoneMatching();
            }
        }

        /// <summary>
        /// Initiates the other telephone matching process.
        /// </summary>
        /// <remarks>It also checks if another process is already matching telephones for this bill payer and will close it down.</remarks>
        private void initiateTelephoneMatching()
        {
            // A process owned by this instance is replaced by a new one; one owned by another
            // process has this payer's phones deregistered first. In both cases the phones are
            // then registered with the process that is kept.
            if (matchingTelephonesProcess.OwningProcess == this)
                matchingTelephonesProcess = new MaintainOtherTelephones(this);

            else if (BillPayer != null)
                matchingTelephonesProcess.DeRegisterTelephoneCollection(BillPayer.Communication.Phones);

            matchingTelephonesProcess.RegisterTelephoneCollection(BillPayer.Communication.Phones);
        }

        public void CeaseTelephoneMatching()
        {
            // No-op when there is no payer.
            if (BillPayer != null)
                matchingTelephonesProcess.DeRegisterTelephoneCollection(BillPayer.Communication.Phones);
        }

        #endregion

		#region [UC 458046] Check For Valid Email on Bill Payer
		[DatabaseCommand( "symetro.Fees_pix_FeesBillPayerDetail_PopulateContactInformation" )]
		public bool ValidateBillPayerEmailAddress(int billPayerID)
		{
			bool validateEmail = true;

			// Returns true without a query when the ID is zero or negative, or when no tables come
			// back.
			if (billPayerID > 0)
			{
				IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute( typeof( FeesEditBillPayer ) );
				cmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter( cmd, PARAM_ID, billPayerID );
				DataSet queriedDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
				if (queriedDataSet.Tables.Count > 0)
				{
					// The same contact-information procedure as PopulateContactInformation is
					// used; tables 0 and 1 hold the phones and emails.
					SYMETRO.Entities.Communication communication = new SYMETRO.Entities.Communication(InformationDomainEnum.InformationDomain, queriedDataSet.Tables[0], queriedDataSet.Tables[1]);

					int validEmailsCounter = 0;
					if (communication.Emails != null)
					{
						foreach (EMail email in communication.Emails.Value)
						{
							// Only emails that are not deleted and are flagged for fees documents
							// count; for example, with two emails, one deleted and one unflagged,
							// the count is 0 and the check fails.
							if (email.State != EMailState.Deleted && email.UseForFeesDocuments == true)
							{
								validEmailsCounter++; 
							}
						}
					} 

					if (validEmailsCounter == 0)
					{
						validateEmail = false;
						Cache.StatusMessage("An Email address to be used with Fees Financial Documents must be specified.", UserMessageEventEnum.SevereError);
					}
				}
			}

			return validateEmail;
		}
		#endregion

		#region Linked Communications

		/// <summary>
		/// Creates a communication.
		/// </summary>
		/// <returns>A new communication.</returns>
		public SYMETRO.Entities.Admissions.Communication CreateCommunication() 
		{
			SYMETRO.Entities.Admissions.Communication communication = new SYMETRO.Entities.Admissions.Communication();
			// The payer is both the communicatee and a linked entity of the new communication.
			communication.Communicatee = BillPayer.BillPayer.ToCommunicatee();
			communication.LinkedEntities.Add(BillPayer.ToCommunicationLinkedEntity());
			communication.Notes = FEES_COMMUNICATION + BillPayer.BillPayer.LegalFullName;

			// One About entry is added for each entry in BillPayerStudents, whatever its Status.
			foreach (FeesBillPayerStudent billPayerStudent in BillPayer.BillPayerStudents.Value)
			{
				CommunicationPerson communicationPerson = new CommunicationPerson(billPayerStudent.PupilSurname, billPayerStudent.PupilForename, billPayerStudent.PupilID, billPayerStudent.RoleText);
				communication.About.Add(communicationPerson);
			}

			return communication;
		}

		/// <summary>
		/// builds the xml document for the communcations which have been deleted by the user so that they can be deleted on the database.
		/// </summary>
		/// <returns>The xml document containing the communication id's to be deleted.</returns>
		private string getDeletedCommunicationsXML()
		{
			SYMETROXmlDocument xmlDoc = new SYMETROXmlDocument();
			XmlNode root = xmlDoc.CreateElement("data");
			xmlDoc.AppendChild(root);

			// Only summaries in the Deleted state are written; when there are none, the result is
			// an empty "data" element.
			foreach(CommunicationSummary commSummary in BillPayer.LinkedCommunications)
			{
				if (commSummary.State == enumEntityState.Deleted)
				{
					xmlDoc.DocumentElement.AppendChild(commSummary.GenerateXml(xmlDoc));
				}
			}

			return xmlDoc.OuterXml;
		}

		#endregion
    }
}
