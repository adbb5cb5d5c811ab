/*
 * Loads, edits, checks and saves a contact together with its fees bill payer data. Populate runs
 * the populate procedure, and load splits the last three tables off the result to build the payer
 * summary, the paid-student relationships and the bank accounts; the remaining tables fill the
 * Contact. SetStudentContact ties one student link, held in payerStudentRelation, to the matching
 * financial relationship on the contact. Saving adds payer XML parameters only when the contact
 * pays for a student and those parts changed. The bill-to rules share billingAddresses with a
 * static lastAddressType that every instance of the class reads and writes.
 */
using System;
using System.Data;
using Database = SYMETRO.Entities.Database;
using DatabaseCommandCreator = SYMETRO.Entities.DatabaseCommandCreator;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// <para>Associates a <see cref="Contact"/> with bill payer data.</para>
	/// </summary>
	public sealed class FeesContactProcess : AbstractContactProcess
	{
        #region constants
        /// <summary primary="true">
        /// Parameter that specifies the data key for the procedure being run.
        /// </summary>
        /// <remarks>Parameter = <c>"@PersonID"</c>.</remarks>
        private const string PARAM_ID							= "@PersonID";

        /// <summary primary="true">
        /// Parameter that specifies if Is applicant is true or not.
        /// </summary>
        /// <remarks>Parameter = <c>"@is_application"</c>.</remarks>
        private const string PARAM_IS_APPLICATION				= "@is_application";

        /// <summary primary="true">
        /// Parameter that specifies the parameter used to pay the relation for.
        /// </summary>
        /// <remarks>Parameter = <c>"@bill_payer_ref"</c>.</remarks>
        private const string PARAM_PAYER_REF					= "@bill_payer_ref";

        /// <summary primary="true">
        /// Parameter that specifies the student summary that paying the relation specified.
        /// </summary>
        /// <remarks>Parameter = <c>"@payer_summary_xml"</c>.</remarks>
        private const string PARAM_PAYER_SUMMARY				= "@payer_summary_xml";

        /// <summary primary="true">
        /// Parameter that specifies the students paid by the relation.
        /// </summary>
        /// <remarks>Parameter = <c>"@payer_students_xml"</c>.</remarks>
        private const string PARAM_PAYER_STUDENTS				= "@payer_students_xml";

        /// <summary primary="true">
        /// Parameter that specifies the current user's identity.
        /// </summary>
        /// <remarks>Parameter = "@userId"</remarks>
        private const string PARAM_USER							= "@userId";
        
        /// <summary primary="true">
        /// Parameter that specifies the payer's bank account details. 
        /// </summary>
        /// <remarks>Parameter = "@bank_accounts_xml"</remarks>
        private const string PARAM_BANK_ACCOUNTS				= "@bank_accounts_xml";

        /// <summary primary="true">
        /// Procedure used to populate the entity for the current session.
        /// </summary>
        /// <remarks>Procedure = <c>"symetro.fees_pix_FeesContact_Populate"</c>.</remarks>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesContact_Populate")]
        private const string POPULATE_PROCEDURE					= "symetro.fees_pix_FeesContact_Populate";

        /// <summary primary="true">
        /// Procedure used to save the entity for the current session.
        /// </summary>
        /// <remarks>Procedure = <c>"symetro.fees_pix_FeesContact_Save"</c>.</remarks>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesContact_Save")]
        private const string SAVE_PROCEDURE						= "symetro.fees_pix_FeesContact_Save";
        #endregion

        #region field
        private bool is_applicant = false;
        public bool Is_Applicant
        {
            get { return is_applicant; }
            set{ is_applicant = value; }
        }

       

        #endregion

		/// <summary>
		/// Cached addresses of the current bill-to type; GetBillingAddress rebuilds it only when
		/// the bill-to code differs from lastAddressType.
		/// </summary>
		private PersonAddressCollection	billingAddresses = new PersonAddressCollection();

		/// <summary>
		/// Replaced by load, Add and AssignNewContact, and each replacement is followed by
		/// initBillingAddress to re-attach the bill-to check.
		/// </summary>
		private FeesBillPayerSummary billPayerSummary;

		/// <summary>
		/// The single student link being edited; SetStudentContact and CreateNewStudentContact
		/// replace it, and setStudentContact copies its values into the matching financial
		/// relationship.
		/// </summary>
		private FeesBillPayerStudent payerStudentRelation;

		private FeesPayerBankAccounts payerBankAccounts;

		/// <summary>
		/// Runs once per type load and adds the split-percentage exception type to the shared list
		/// of database exceptions.
		/// </summary>
		static FeesContactProcess()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSplitPercentageCheck));
		}

		/// <summary primary="true">
		/// Initialises a new instance of the <see cref="FeesContactProcess"/> class.
		/// </summary>
		public FeesContactProcess()
		{
			// Construction throws unless the user has at least one of the two processes available.
			if ( !Cache.ProcessAvailable("FeesContactProcess") && !Cache.ProcessAvailable("BrowseContacts") )
			{
				throw new ProcessUnavailableException("You do not have enough rights to view contact details");
			}
            object permissions = Cache.ProcessPermissions["FeesContactProcess"];
			readOnly = false;

			// The fees cache is populated before any fees entity below is created.
			FeesCache.Populate();
            
            // Create empty bill payer students object.
            payerStudentRelation		= new FeesBillPayerStudent();

			billPayerSummary			= new FeesBillPayerSummary();
            payerBankAccounts = new FeesPayerBankAccounts();
            // Must follow the creation of billPayerSummary, because it attaches a validator to
            // that object's BillTo attribute.
            initBillingAddress();
        }

		/// <summary primary="true">
		/// Populate the entity.
		/// </summary>
		/// <param name="des">
		/// Retrieves a data set for the specified designation.
		/// </param>
		[DatabaseCommandAttribute(POPULATE_PROCEDURE)]
		public override void Populate(IIDEntity des)
		{
            // An ID of zero or less runs no query and leaves the current state unchanged.
            if (des.ID > 0)
            {
                bool is_applicant = Is_Applicant;
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ID, des.ID);
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_IS_APPLICATION, is_applicant ? 1 : 0);

                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

                // load removes tables from ds, so the data set is not reusable after this call.
                load(ds);
                initiateTelephoneMatching();
            }

		}


		/// <summary>
		/// Load the context object.
		/// </summary>
		/// <param name="data">
		/// A data set.
		/// </param>
		protected override void load(DataSet data)
		{
            // The three tables are taken from the end, one at a time. With 7 tables, index 4 goes
            // first (6 left), then index 4 again (originally 5), then index 4 again (originally
            // 6), so the original order is kept. Tables[0] is read afterwards, so at least four
            // tables are needed.
            DataTable paidStudentTable = data.Tables[data.Tables.Count - 3];
            data.Tables.Remove(paidStudentTable);

            DataTable studEduDetTable = data.Tables[data.Tables.Count - 2];
            data.Tables.Remove(studEduDetTable);

            DataTable payerBankTable = data.Tables[data.Tables.Count - 1];
            data.Tables.Remove(payerBankTable);

            // Without a row in the first remaining table, no new Contact is built and the previous
            // contact, if any, is kept.
            if (data.Tables[0].Rows.Count > 0)
			{
				Contact			= new Contact();
				this.contact.Populate(data.Tables);
				this.contact.Emails.ReadOnly	= ReadOnly;
				this.contact.Phones.ReadOnly	= ReadOnly;

				if (!ReadOnly)
				{
					// The contact role bit is OR-ed in only when editable, so existing role bits
					// stay set.
					this.contact.Role |= SYMETRO.Entities.LookupCache.Roles[Role.ContactCode].RoleBit;
				}
			}

			// A new summary has no bill-to validator yet, which is why initBillingAddress is
			// called again next.
			billPayerSummary			= new FeesBillPayerSummary(contact);

            initBillingAddress();

			// Only the first row of this table is used.
			if (paidStudentTable.Rows.Count > 0)
			{
				billPayerSummary.PopulateFeesContact(paidStudentTable.Rows[0]);
			}
            
            payerBankAccounts = new FeesPayerBankAccounts(payerBankTable);
            // Clearing the flag stops freshly loaded accounts from counting as a change in
            // Changed.
            payerBankAccounts.ClearChangeFlag();

            // An empty collection is used when there are no rows, so the merge below still runs
            // and keeps the contact's social relationships.
            FeesBillPayerStudents payerRelationshipStudents = new FeesBillPayerStudents();
            if (studEduDetTable.Rows.Count > 0)
            {
                payerRelationshipStudents = new FeesBillPayerStudents(studEduDetTable, FeesBillPayerStudentEnum.BillPayer, payerBankAccounts);
            }
            // The merged list fully replaces the contact's relationships in the loop below.
            StudentRelationships SRelShip = payerRelationshipStudents.MergeSocialRelationInfo(contact.Relationships);
            payerRelationshipStudents.ClearChangeFlag();
            contact.RelationshipsAttribute.Value.Clear();
            foreach (StudentRelationship socialRelationship in SRelShip.Value)
            {
                contact.RelationshipsAttribute.Add(socialRelationship);
            }
            // Flags are cleared last so the rebuild done by load does not appear as an edit.
            contact.RelationshipsAttribute.ClearChangeFlag();
            contact.ClearChangeFlags();
		}

		/// <summary>
		/// Acts only on the first financial relationship whose student matches the current link. If
		/// none matches, nothing changes. A link without a student ID is loaded instead through
		/// initFeesStudent.
		/// </summary>
		private void setStudentContact()
		{
			if (contact.ContactRelation != null && contact.ContactRelation.StudentId>0)
			{
				foreach (StudentRelationship socialRelationship in contact.RelationshipsAttribute.Value)
				{
                    StudentFinancialRelationship finRelationship = socialRelationship as StudentFinancialRelationship;
                    if (finRelationship != null && finRelationship.StudentIDAttribute.Value == contact.ContactRelation.StudentId)
					{
                        //Assign fees percentage to the social relationship
                        finRelationship.FeesBillPayerStudent.PupilRef = payerStudentRelation.PupilRef;
                        finRelationship.FeesBillPayerStudent.PupilID = payerStudentRelation.PupilID;
                        finRelationship.FeesBillPayerStudent.PayerID = payerStudentRelation.PayerID;
                        finRelationship.FeesBillPayerStudent.FeesPercentageBreakdownAttribute.Value = payerStudentRelation.FeesPercentageBreakdownAttribute.Value;
                        finRelationship.FeesBillPayerStudent.ExtraPercentageBreakdownAttribute.Value = payerStudentRelation.ExtraPercentageBreakdownAttribute.Value;
                        finRelationship.FeesBillPayerStudent.FeeStatus = payerStudentRelation.FeeStatus;
                        // After the values are copied into the relationship, the link is assigned
                        // back from it, so both hold the same values.
                        payerStudentRelation.Assign(finRelationship.FeesBillPayerStudent);
                        payerStudentRelation.ClearChangeFlags();

                        // The link counts as bill payer only if it already has a stored link ID
                        // above zero, and the user can no longer change that flag.
                        contact.ContactRelation.BillPayer = finRelationship.FeesBillPayerStudent.PayerStudentLinkID > 0;
                        contact.ContactRelation.BillPayerAttribute.ReadOnly = true;

                        ClearChangeFlags();
						break;
					}
				}
			}
            else if (contact.ContactRelation != null)
            {
                initFeesStudent(contact.ContactRelation);
            }
		}

		/// <summary>
		/// Starts a blank contact; payerStudentRelation and payerBankAccounts keep their current
		/// values.
		/// </summary>
		public void Add()
		{
            Contact = new Contact();

			billPayerSummary = new FeesBillPayerSummary(contact);

            initBillingAddress();
        }



		/// <summary primary="true">
		/// Creates an <see cref="IDbCommand"/> object that can be used to save the entity.
		/// </summary>
		/// <returns>The <see cref="IDbCommand"/> for saving the entity.</returns>
		[DatabaseCommandAttribute(SAVE_PROCEDURE)]
		protected override IDbCommand createSaveCommand()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;

			// addSaveParams decides which payer parameters go with the save.
			addSaveParams(cmd);

			return cmd;
		}

        public override void AssignNewContact(Contact contact)
		{
			// The process works on a new Contact built from the argument, rather than on the
			// argument itself.
			Contact		= new Contact(contact);
			
			billPayerSummary	= new FeesBillPayerSummary(this.contact);
			initBillingAddress();
        }

        public override StudentRelationshipExt NewContactStudent()
        {
            StudentFinancialRelationship studRel = new StudentFinancialRelationship(contact.PersonID);
            studRel.BillPayerAttribute.ReadOnly = true;

            // BillPayer is read-only before the base setup and set to false after it, so every new
            // student starts as not paid for.
            newContactStudent(studRel);

            studRel.BillPayer = false;
            return studRel;
        }

        public override void CreateNewStudentContact()
        {
            base.CreateNewStudentContact();

            // Built from the StudentContact that the base call sets up, with flags cleared so it
            // starts unchanged.
            payerStudentRelation = new FeesBillPayerStudent(contact.StudentContact);
            payerStudentRelation.ClearChangeFlags();
        }

        public override void SetStudentContact(IContactRelation studentContact)
        {
            // Must come first, because initFeesStudent and setStudentContact both read
            // contact.ContactRelation.
            contact.ContactRelation = studentContact;

            initFeesStudent(studentContact);
            
            setStudentContact();
        }

        /// <summary>
        /// The copy is always a StudentFinancialRelationship, so the fees data is kept.
        /// </summary>
        public override StudentRelationshipExt GetRelationshipCopy(StudentRelationshipExt relationship)
        {
            StudentFinancialRelationship newSocialRelationship = new StudentFinancialRelationship(relationship.PersonID);
            newSocialRelationship.Assign(relationship);
            return newSocialRelationship;
        }

		public FeesBillPayerSummary BillPayerSummary
		{
			get
			{
				return billPayerSummary;
			}
		}


		public FeesBillPayerStudent FeesBillPayerStudent
		{
			get
			{
				return payerStudentRelation;
			}
		}

        public FeesPayerBankAccounts PayerBankAccounts
        {
            get
            {
                return payerBankAccounts;
            }
        }

        public override bool ShowNonBillingAddress()
        {
            return false;
        }

        private void initBillingAddress()
        {
            // Appends billToValid to any existing delegate chain. When the whole chain is invoked,
            // a multicast delegate returns the last result, which is billToValid's.
            billPayerSummary.BillToAttribute.ValidationDelegate =(Valid)Delegate.Combine( (Valid)billPayerSummary.BillToAttribute.ValidationDelegate,new Valid(billToValid));
            // Forces the next GetBillingAddress call to rebuild the list. Because the field is
            // static, this affects every instance.
            lastAddressType = "";
        }
  
        public override bool BillingAddressReadOnly()
        {
            // Billing addresses can be edited only while the bill-to code is "B".
            return billPayerSummary.BillToAttribute.Value.Code != "B";
        }

        private bool billToValid()
        {
            bool valid = true;
            if (billPayerSummary.BillToAttribute.Value.Code == "B")
            {
                // Exactly one address is required: zero addresses fail and so do two.
                valid = GetBillingAddress().Count == 1;
                if (!valid)
                {
                    billPayerSummary.BillToAttribute.ValidationFailureDescription = 
                        " If a Billing Adresses is selected a Billing Address must be supplied " ;
                }
            }
            // Runs even when validation fails, so new "B" addresses reach the contact's
            // residencies.
            addNewBillingAddress();
            return valid;
        }

        private static string lastAddressType = "";
        public override PersonAddressCollection GetBillingAddress()
        {
            // Example: moving from "B" to another code and back to "B" rebuilds the list from
            // contact.ContResidencys. Any new address held only in the old list is dropped.
            if (lastAddressType != billPayerSummary.BillToAttribute.Value.Code)
            {
                lastAddressType = billPayerSummary.BillToAttribute.Value.Code;
                billingAddresses = new PersonAddressCollection();
                if (contact != null && contact.ContResidencys != null)
                {
                    foreach (PersonAddress address in contact.ContResidencys)
                    {
                        if (address.AddressType != null &&
                            address.AddressType.CodeAttribute.Value == billPayerSummary.BillToAttribute.Value.Code)
                            billingAddresses.Add(address);
                    }
                }
            }
            return billingAddresses;
        }

        private void addNewBillingAddress()
        {
            // Copies new "B" addresses from the cached list into the contact's residencies,
            // skipping ones already there, so they are saved with the contact.
            foreach (PersonAddress address in billingAddresses)
            {
                if (address.AddressType != null &&
                    address.State == AddressState.New &&
                    address.AddressType.CodeAttribute.Value == "B" &&
                    !contact.ContResidencys.Contains(address))
                    contact.ContResidencys.Add(address);
            }
        }

        private void initFeesStudent(IContactRelation studentContact)
        {
            // The contact person on the link takes this contact's ID before the payer link is
            // loaded.
            studentContact.ContactPerson.ID = contact.ID;

            EditFeesContactStudent processStudent = new EditFeesContactStudent(new StudentRelationshipExt(studentContact.ContactPerson.ID), contact);
            this.payerStudentRelation = processStudent.LoadPayerStudent(studentContact);
        }

		protected override void addSaveParams(IDbCommand command)
		{
            // Base parameters go first; the payer parameters below are added only when the contact
            // pays for at least one student.
            base.addSaveParams(command);

            if (paysFor())
            {
                if (billPayerSummary.FeesComponentChanged())
                {
                    // A summary still marked New keeps that status; any other status becomes
                    // Updated.
                    if (billPayerSummary.Status != (int)FeesEntityStatusEnum.New)
                    {
                        billPayerSummary.Status = (int)FeesEntityStatusEnum.Updated;
                    }
                    DatabaseCommandCreator.addCommandParameter(command, PARAM_PAYER_REF, BillPayerSummary.PayerRef);
                    DatabaseCommandCreator.addCommandParameter(command, PARAM_PAYER_SUMMARY, BillPayerSummary.GetSaveXMLContent());
                }

                if (feesRelationshipsChanged())
                {
                    DatabaseCommandCreator.addCommandParameter(command, PARAM_PAYER_STUDENTS, GetFinancialXMLContent());
                }
            }

            // The user and the bank accounts XML are sent on every save, whatever changed.
            DatabaseCommandCreator.addCommandParameter(command, PARAM_USER, Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(command, PARAM_BANK_ACCOUNTS, payerBankAccounts.GetSaveXMLContent());
        }

		/// <summary>
		/// True as soon as any relationship is a bill payer. Otherwise the answer is the current
		/// link's BillPayer flag, but only when both the link and payerStudentRelation exist.
		/// </summary>
		private bool paysFor()
		{
            foreach (StudentRelationshipExt studentRelationship in contact.Relationships.Value)
            {
                if (studentRelationship.BillPayer)
                    return true;
            }

            if (contact.ContactRelation != null && FeesBillPayerStudent != null)
            {
                return contact.ContactRelation.BillPayer;
            }

			return false;
		}

        private bool feesRelationshipsChanged()
        {
            bool changed = false;
            if (contact != null )
            {
                if (contact.Relationships != null)
                {
                    foreach (StudentRelationshipExt socialRelationship in contact.Relationships.Value)
                    {
                        if (socialRelationship.BillPayer)
                        {
                            StudentFinancialRelationship finRelationship = socialRelationship as StudentFinancialRelationship;
                            if (finRelationship != null)
                            {
                                // Because || short-circuits, no further Changed calls run once a
                                // change is found. Relationships that are not financial are
                                // ignored.
                                changed = changed || finRelationship.FeesBillPayerStudent.Changed();
                            }
                        }
                    }
                }

                if (contact.ContactRelation != null  && FeesBillPayerStudent != null && contact.ContactRelation.BillPayer)
                {
                    changed = changed || FeesBillPayerStudent.Changed();
                }
            }
            return changed;
        }

        private string GetFinancialXMLContent()
        {
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (StudentRelationshipExt socialRelationship in contact.Relationships.Value)
            {
                StudentFinancialRelationship finRelationship = socialRelationship as StudentFinancialRelationship;
                // Only changed bill-payer financial relationships are written, and each is marked
                // for update first.
                if (finRelationship != null && finRelationship.BillPayer && finRelationship.FeesBillPayerStudent.Changed())
                {
                    finRelationship.FeesBillPayerStudent.SetUpdateStatus();
                    finRelationship.BuildStudentFinancialRelationshipSaveXML(parameter);
                }
            }

            // The current link is written whenever it changed; its BillPayer flag is not checked
            // here.
            if (contact.ContactRelation != null && FeesBillPayerStudent != null && FeesBillPayerStudent.Changed() )
            {
                FeesBillPayerStudent.SetUpdateStatus();
                FeesBillPayerStudent.GenerateXML(parameter);
            }

            // The XML columns are the same set used for the financial relationships.
            return parameter.XMLContent(StudentFinancialRelationship.GetFinancialXMLColumnNames());
        }

		/// <summary>
        /// Checks if any changes have been made to the data in bill payer process.
		/// </summary>
		/// <returns>A boolean which is <c>true</c> if changes have been made.</returns>
		public override bool Changed()
		{
			bool hasChanged			= base.Changed();

			// Short-circuits, so later checks run only while nothing earlier has changed.
			hasChanged				= hasChanged || billPayerSummary.FeesComponentChanged() 
									|| feesRelationshipsChanged()
                                    || payerBankAccounts.Changed();

			return hasChanged;
		}

		/// <summary>
        /// Check that the data in the bill payer process entity holds valid values.
        /// <para><c>True</c> if the student payer entity contains valid values; <c>False</c>
        /// if not valid.</para>
		/// </summary>
		public override bool Valid()
		{
			// The error list is replaced on every call, and later checks add to it.
			contact.Errors			= contact.Validate();
			bool valid				= contact.Errors.Count == 0;

            // Emailed bills need at least one email that is not deleted and is marked for fees
            // documents.
            if (valid && contact.ContactRelation != null && contact.ContactRelation.EmailBills)
            {
                valid = false;
                foreach (EMail email in contact.Emails.Value)
                {
                    if (email.State != EMailState.Deleted && email.UseForFeesDocuments)
                    {
                        valid = true;
                        break;
                    }
                }

                if (!valid)
                {
                    valid = false;
                    contact.Errors.Add(new ValidationError(Cache.UserInterfaceLabel(
                    "An Email address to be used with Fees Financial Documents must be specified."), 
                        Cache.ApplicationName, null));
                }
            }

		    // Payment checks run only when payerStudentRelation exists and the contact pays for a
		    // student.
		    if ( FeesBillPayerStudent != null && paysFor() )
			{
                string feePaymentCategory = ((FeesPaymentType)FeesBillPayerStudent.PaymentTypeAttribute.Value).PaymentTypeCategory.CodeAttribute.Value;
                // The indicator and bank account checks apply only to the category codes "DD" and
                // "EQDD".
                if ( feePaymentCategory == "DD" || feePaymentCategory == "EQDD")
                {
                    // A missing indicator on the current link fails only if some financial
                    // relationship also lacks one, and the break adds at most one error.
                    if (FeesBillPayerStudent.PaymentIndicatorAttribute.Value == null)
                    {
                        foreach (StudentRelationship smb in contact.RelationshipsAttribute.Value)
                        {
                            StudentFinancialRelationship fmb = smb as StudentFinancialRelationship;
                            if (fmb != null && fmb.FeesBillPayerStudent != null && fmb.FeesBillPayerStudent.PaymentIndicatorAttribute.Value == null)
                            {
                                valid = false;
                                contact.Errors.Add(new ValidationError(
                                Cache.UserInterfaceLabel("Payment Indicator must be selected."),
                                    Cache.ApplicationName, null));
                                break;
                            }
                        }
                    }

                    // Same rule as the indicator check, applied to the bank account.
                    if (FeesBillPayerStudent.BankAccountAttribute.Value == null)
                    {
                        foreach (StudentRelationship smb in contact.RelationshipsAttribute.Value)
                        {
                            StudentFinancialRelationship fmb = smb as StudentFinancialRelationship;
                            if (fmb != null && fmb.FeesBillPayerStudent != null && fmb.FeesBillPayerStudent.BankAccountAttribute.Value == null)
                            {
                                valid = false;
                                contact.Errors.Add(new ValidationError(
                                    Cache.UserInterfaceLabel("Bank Account must be selected."),
                                    Cache.ApplicationName, null));
                                break;
                            }
                        }
                    }
                }
			}
            
			return valid;
		}
    }
}
