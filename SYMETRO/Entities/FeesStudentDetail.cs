/*
 * Gathers what the fees screen shows for one student or applicant: identity fields, bills,
 * cancelled bills, bill payers, transactions, debit and credit links, instalments, siblings, bank
 * accounts and linked communications. A caller passes the person and a multi-table result set to
 * Populate. Assign copies the identity first, and the chosen mode then decides whether
 * PopulateFeesInformation reads the tables and at which positions. After loading, ClearChangeFlags
 * resets tracking so that Changed reports only later edits, while Valid, UndoChanges and the XML
 * builders work on the same child collections.
 */
using System;
using System.Collections;
using System.Data;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Entities
{
	public class FeesStudentDetail : IEntity, IValidateable
	{
        /// <summary>
        /// NONE is the starting mode; Populate loads fee tables only for FEES_ONLY and FEES_AND_RA,
        /// so RA_ONLY and NONE just assign identity and clear flags.
        /// </summary>
        public enum StudentDetailProcessMode {FEES_ONLY, RA_ONLY, FEES_AND_RA, NONE};

        /// <summary>
        /// Populates the specified dataset based on the mode
        /// </summary>
        public void Populate (IIDEntity iid, DataSet dataset, StudentDetailProcessMode mode)
        {
            Mode = mode;
            // Identity is copied first; this also sets billPayerStudentEnum, which
            // PopulateFeesInformation later passes to the bill payer load.
            this.Assign(iid);
            
            if (Mode== StudentDetailProcessMode.FEES_ONLY)
            {
                // In FEES_ONLY mode the result set is packed more tightly. Instalments start at
                // index 5, not 10, and siblings sit at 10, not 15. RA_ONLY and NONE load no fee
                // data.
                TABLE_BILLS = 1;
                TABLE_BILLPAYER = 2;
                TABLE_TRANSACTION = 3;
                TABLE_INSTALMENT = 5;
                TABLE_INSTALMENT_DATES = 6;
                TABLE_COMMUNICATION_SUMMARY = 7;
                TABLE_BANK_ACCOUNTS = 8;
                TABLE_CANCELLED_BILLS = 9;
                TABLE_SIBLINGS = 10;
                // TABLE_STUDENT and TABLE_DEBITCREDIT keep their defaults of 0 and 4 in this
                // layout, and the reassigned positions stay on this instance for any later
                // Populate call.
                this.PopulateFeesInformation(dataset);
                            }
            else if (Mode == StudentDetailProcessMode.FEES_AND_RA)
            {
                this.PopulateFeesInformation(dataset);
                            }
            // Runs in every mode so that the values just loaded or assigned count as unchanged;
            // Changed then reports only edits made afterwards.
            this.ClearChangeFlags();
                       
        }       
       

        /// <summary>
        /// populates the fees information
        /// </summary>
        /// <param name="dataset"></param>
        private void PopulateFeesInformation(DataSet dataset)
        {
            // Built from the bills table and handed to both the bill lines and the bill payers, so
            // it must be populated before either of them.
            FeesChargeableStudents chargeableStudents = new FeesChargeableStudents();
            feesTransactions.Populate(dataset.Tables[TABLE_TRANSACTION]);
            chargeableStudents.Populate(dataset.Tables[TABLE_BILLS]);
            feesApplyChargeBillLines.PopulateForFeesStudentDetailUI(dataset.Tables[TABLE_BILLS], chargeableStudents);
            // The three tables are copied because a DataTable already in one DataSet cannot be
            // added to another. In the new set they sit as 0 bill payer, 1 transaction, 2 bills,
            // and that is the set PopulateForFeesStudentDetailUI receives.
            DataSet ds = new DataSet();
            ds.Tables.Add(dataset.Tables[TABLE_BILLPAYER].Copy());
            ds.Tables.Add(dataset.Tables[TABLE_TRANSACTION].Copy());
            ds.Tables.Add(dataset.Tables[TABLE_BILLS].Copy());
            if (dataset.Tables[TABLE_CANCELLED_BILLS] != null)
            {
                feesCancelledChargeBillLines.Populate(dataset.Tables[TABLE_CANCELLED_BILLS]);
            }
            // Populate the siblings
            if (dataset.Tables[TABLE_SIBLINGS] != null)
            {
                this.Siblings.Populate(dataset.Tables[TABLE_SIBLINGS], FeesStudentSummary.ID);
                this.SiblingData = dataset.Tables[TABLE_SIBLINGS];
            }
            
            if (dataset.Tables[TABLE_BANK_ACCOUNTS] != null)
            {
                // Only a non-empty table replaces payerBankAccounts; otherwise the earlier
                // collection, empty at construction, is kept. This must run before the bill payer
                // load, which receives payerBankAccounts.
                if (dataset.Tables[TABLE_BANK_ACCOUNTS].Rows.Count > 0)
                {
                    payerBankAccounts = new FeesPayerBankAccounts(dataset.Tables[TABLE_BANK_ACCOUNTS]);
                }
            }

            feesBillPayerStudents.PopulateForFeesStudentDetailUI(ds, billPayerStudentEnum, payerBankAccounts, 
                chargeableStudents);
            feesDebitCreditTransactionLinks.Populate(dataset.Tables[TABLE_DEBITCREDIT]);
            // Besides the summary's own Populate, the Pupil Ref and family_income columns are
            // bound straight into their attributes.
            if (dataset.Tables[TABLE_STUDENT].Rows.Count > 0)
            {
                this.FeesStudentSummary.Populate(dataset.Tables[TABLE_STUDENT].Rows[0]);
                SqlBinding.BindAttribute(dataset.Tables[TABLE_STUDENT].Rows[0],"Pupil Ref", this.FeesStudentSummary.PupilRefAttribute);
                SqlBinding.BindAttribute(dataset.Tables[TABLE_STUDENT].Rows[0],"family_income", this.FeesStudentSummary.FamilyIncomeAttribute);

            }
            // The count check guards the instalment table position, and the instalment and date
            // tables are each loaded only when they hold rows.
            if (dataset.Tables.Count > TABLE_INSTALMENT)
            {
                if (dataset.Tables[TABLE_INSTALMENT].Rows.Count > 0)
                {
                    instalments.Populate(dataset.Tables[TABLE_INSTALMENT]);
                }
                if (dataset.Tables[TABLE_INSTALMENT_DATES].Rows.Count > 0)
                {
                    instalmentDates.Populate(dataset.Tables[TABLE_INSTALMENT_DATES]);
                }
            }

            // Add Linked Communications
            m_LinkedCommunications = new SYMETRO.Entities.Admissions.CommunicationSummaries();
            // The list was just replaced by a new empty one and is filled only when the summary
            // table has rows, so links from an earlier load do not survive.
            if (dataset.Tables[TABLE_COMMUNICATION_SUMMARY] != null && dataset.Tables[TABLE_COMMUNICATION_SUMMARY].Rows.Count > 0)
            {
                m_LinkedCommunications.Populate(dataset.Tables[TABLE_COMMUNICATION_SUMMARY]);
            }

        }


        #region Student
        /// <summary>
        /// Filled by Valid, which clears it first, so it holds only the errors of the most recent
        /// check.
        /// </summary>
        public ValidationErrors Errors 
        {
            get {return errors;}
        }

        public FeesStudentSummary FeesStudentSummary
        {
            get{ return feesStudentSummary; }
        }
        public FeesApplyChargeBillLines FeesApplyChargeBillLines
        {
            get{ return feesApplyChargeBillLines; }
        }
        /// <summary>
        /// Same type as FeesApplyChargeBillLines but loaded from the cancelled bills table.
        /// </summary>
        public FeesApplyChargeBillLines FeesCancelledChargeBillLines
        {
            get{ return feesCancelledChargeBillLines; }
        }

        public FeesDebitCreditTransactionLinks DebitCreditTransactionLinks
        {
            get { return feesDebitCreditTransactionLinks; }
        }

        public FeesTransactions FeesTransactions
        {
            get{ return feesTransactions;}
        }
        public FeesBillPayerStudents FeesBillPayerStudents
        {
            get{ return feesBillPayerStudents;}
        }
        public EntityAttribute TransactionTypesAttribute
        {
            get { return transactionTypes; }
        }
        public EntityAttribute TypeOfBillAttribute
        {
            get { return typeOfBill; }
        }
        public EntityAttribute TermsAttribute
        {
            get { return billingTerms; }
        }

        public FeesInstalments Instalments
        {
            get { return instalments; }
        }
        public FeesScheduleCollectionDates InstalmentDates
        {
            get { return instalmentDates; }
        }
        /// <summary>
        /// List of communications if the screen is linked to one
        /// </summary>
        public CommunicationSummaries LinkedCommunications
        {
            get
            {
                return m_LinkedCommunications;
            }
            set
            {
                m_LinkedCommunications = value;
            }
        }
        public FeesPayerBankAccounts PayerBankAccounts 
        {
            get { return payerBankAccounts;}
            set{ payerBankAccounts = value; }
        }

        public FeesSiblings Siblings
        {
            get { return siblings; }
        }

        public FeesBillPayerStudentEnum BillPayerStudentEnum
        {
            get { return billPayerStudentEnum; }
        }
        /// <summary>
        /// Set by the constructors and Assign: Student for a Student, RAStudent for an application
        /// or applicant; adopting a FeesStudentSummary leaves it unchanged.
        /// </summary>
        private FeesBillPayerStudentEnum billPayerStudentEnum;
        /// <summary>
        /// Starts at NONE and is overwritten on each Populate call.
        /// </summary>
        private StudentDetailProcessMode Mode = StudentDetailProcessMode.NONE;
        private FeesStudentSummary feesStudentSummary = new FeesStudentSummary ();
        private ValidationErrors errors = new ValidationErrors();
        private FeesTransactions feesTransactions = new FeesTransactions(InformationDomainEnum.Database);
        private FeesDebitCreditTransactionLinks feesDebitCreditTransactionLinks = new FeesDebitCreditTransactionLinks();
        private FeesApplyChargeBillLines feesApplyChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Database);
        private FeesApplyChargeBillLines feesCancelledChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Database);
        private FeesInstalments instalments = new FeesInstalments(InformationDomainEnum.Database);
        private FeesScheduleCollectionDates instalmentDates = new FeesScheduleCollectionDates(InformationDomainEnum.Database);
        private EntityAttribute
            transactionTypes = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetTxnTypes)),
            typeOfBill = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetBillTypes)),
            billingTerms = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(FeesCache.GetParametersBillingTerms));
        #endregion
       
        #region RA
        private FeesBillPayerStudents feesBillPayerStudents = new FeesBillPayerStudents();
        /// <summary>
        /// Linked Communications - these are summaries of communications which this financial information is linked to
        /// </summary>
        private CommunicationSummaries m_LinkedCommunications = new CommunicationSummaries();
        private FeesPayerBankAccounts payerBankAccounts = new FeesPayerBankAccounts();
        private BoolAttribute useUpn = new BoolAttribute(InformationDomainEnum.Database); 
        #endregion

        #region Sibling
        /// <summary>
        /// siblings is filled by PopulateFeesInformation and edited by the sibling methods;
        /// SiblingData below is replaced by the loaded siblings table itself, not a copy.
        /// </summary>
        protected FeesSiblings siblings = new FeesSiblings();
        // Siblings data table
        public DataTable SiblingData = new DataTable();
        #endregion

        /// <summary>
        /// These are the default positions, used in FEES_AND_RA mode; FEES_ONLY mode changes them
        /// for this instance.
        /// </summary>
        private int
            TABLE_STUDENT = 0, 
            TABLE_BILLS = 1, 
            TABLE_BILLPAYER = 2,
            TABLE_TRANSACTION=3,
            TABLE_DEBITCREDIT=4,
            TABLE_INSTALMENT=10,
            TABLE_INSTALMENT_DATES = 11,
            TABLE_COMMUNICATION_SUMMARY = 12,
            TABLE_BANK_ACCOUNTS = 13,
            TABLE_CANCELLED_BILLS = 14,
            TABLE_SIBLINGS = 15;

        /// <summary>
        /// Sibling status codes: GetNewStudentSibling marks new siblings ADDED, and the delete
        /// methods set DELETED or remove ADDED siblings outright.
        /// </summary>
        private const int
            ADDED = 1,
            DELETED = 2;

        /// <summary>
        /// Fixed texts that ToCommunicationLinkedEntity uses for the link code, description and
        /// summary prefix.
        /// </summary>
        private const string
            FEES = "FEES",
            FEES_STUDENT_DETAILS = "FEES STUDENT DETAILS",
            FEES_COMMUNICATION = "Fees Communication for ";

        public FeesStudentDetail()
        {
            billPayerStudentEnum = FeesBillPayerStudentEnum.Student;
        }

        /// <summary>
        /// Unlike Assign, which keeps the passed FeesStudentSummary reference, this builds a new
        /// FeesStudentSummary from the one supplied.
        /// </summary>
        public FeesStudentDetail(FeesStudentSummary feesStudentSummary)
        {
            billPayerStudentEnum = FeesBillPayerStudentEnum.Student;
            this.feesStudentSummary = new FeesStudentSummary(feesStudentSummary);
        }

        /// <summary>
        /// Marks rather than removes, so the sibling stays in the collection; unlike the DataTable
        /// overload it does this even for a sibling still marked ADDED.
        /// </summary>
        public void DeleteSibling(FeesSibling sibling)
        {
            sibling.Status = DELETED;
        }

        /// <summary>
        /// Deletes any siblings that appear deleted in the supplied data table
        /// </summary>
        /// <param name="sibs"></param>
        public void DeleteSibling(DataTable sibs)
        {
            // Walks a snapshot of the siblings because removing from the live list while
            // enumerating it would throw. For each row whose ID matches a sibling's person ID, a
            // sibling still marked ADDED is removed and any other is marked DELETED. Example: with
            // rows 7 and 9, an ADDED sibling for person 7 is removed and a sibling for person 9
            // with another status becomes DELETED. The ID column must hold an int or the cast
            // fails.
            foreach (FeesSibling fs in new ArrayList(this.Siblings.Value))
            {
                foreach (DataRow dr in sibs.Rows)
                {
                    if ((int)dr["ID"] == fs.SiblingPerson.ID)
                    {
                        if (fs.Status == ADDED)
                        {
                            this.Siblings.Remove(fs);
                        }
                        else
                        {
                            fs.Status = DELETED;
                        }
                    }
                }
            }
        }

        public void AddSibling(FeesSibling sibling)
        {
            this.Siblings.Add(sibling);
        }
        /// <summary>
        /// The new sibling is tied to this student's PersonID and marked ADDED, but it is not put
        /// in Siblings; callers pass it to AddSibling.
        /// </summary>
        public FeesSibling GetNewStudentSibling()
        {
            return new FeesSibling(this.FeesStudentSummary.PersonID) { Status = ADDED };
        }
        /// <summary>
        /// Copies identity fields from a Student, from a DetailedApplication through its Applicant,
        /// or from an Applicant into the existing summary, and sets billPayerStudentEnum to Student
        /// or RAStudent to match. Only the Student branch copies role and admission number, and the
        /// Applicant branch copies no photo or birth certificate flag. A FeesStudentSummary is
        /// adopted by reference, so later edits and flag clearing act on the caller's object. A
        /// null iid changes nothing; any other type copies nothing but still clears change flags.
        /// </summary>
        public virtual void Assign(IIDEntity iid)
        {
            if (iid != null)
            {
                if (iid is Student)
                {
                    Student student = iid as Student;
                    billPayerStudentEnum = FeesBillPayerStudentEnum.Student;
                    this.feesStudentSummary.PersonIDAttribute.Value = student.PersonIDAttribute.Value;
                    this.feesStudentSummary.SurnameAttribute.Value = student.SurnameAttribute.Value;
                    this.feesStudentSummary.ForenameAttribute.Value = student.ForenameAttribute.Value;
                    this.feesStudentSummary.MiddleNameAttribute.Value = student.MiddleNameAttribute.Value;
                    this.feesStudentSummary.ChosenNameAttribute.Value = student.ChosenNameAttribute.Value;
                    this.feesStudentSummary.LegalSurnameAttribute.Value = student.LegalSurnameAttribute.Value;
                    this.feesStudentSummary.TitleAttribute.Value = student.TitleAttribute.Value;
                    this.feesStudentSummary.GenderAttribute.Value = student.GenderAttribute.Value;
                    this.feesStudentSummary.RoleAttribute.Value = student.RoleAttribute.Value;
                    this.feesStudentSummary.DateOfBirthAttribute.Value = student.DateOfBirthAttribute.Value;
                    this.feesStudentSummary.BirthCertificateSeenAttribute.Value = student.BirthCertSeenAttribute.Value;
                    this.feesStudentSummary.AdmissionNumberAttribute.Value = student.AdmissionNumberAttribute.Value;
                    this.feesStudentSummary.PhotoAttribute.Value = student.PhotoAttribute.Value;
                }
                else if (iid is DetailedApplication)
                {
                    DetailedApplication detailedApplication = iid as DetailedApplication;
                    billPayerStudentEnum = FeesBillPayerStudentEnum.RAStudent;
                    this.feesStudentSummary.PersonIDAttribute.Value = detailedApplication.Applicant.PersonIDAttribute.Value;
                    this.feesStudentSummary.SurnameAttribute.Value = detailedApplication.Applicant.SurnameAttribute.Value;
                    this.feesStudentSummary.ForenameAttribute.Value = detailedApplication.Applicant.ForenameAttribute.Value;
                    this.feesStudentSummary.MiddleNameAttribute.Value = detailedApplication.Applicant.MiddleNameAttribute.Value;
                    this.feesStudentSummary.ChosenNameAttribute.Value = detailedApplication.Applicant.ChosenNameAttribute.Value;
                    this.feesStudentSummary.LegalSurnameAttribute.Value = detailedApplication.Applicant.LegalSurnameAttribute.Value;
                    this.feesStudentSummary.TitleAttribute.Value = detailedApplication.Applicant.TitleAttribute.Value;
                    this.feesStudentSummary.GenderAttribute.Value = detailedApplication.Applicant.GenderAttribute.Value;
                    this.feesStudentSummary.DateOfBirthAttribute.Value = detailedApplication.Applicant.DateOfBirthAttribute.Value;
                    this.feesStudentSummary.BirthCertificateSeenAttribute.Value = detailedApplication.IsBirthCertificateSeenAttribute.Value;
                    this.feesStudentSummary.PhotoAttribute.Value = detailedApplication.PhotoAttribute.Value;
                }
                else if (iid is Applicant)
                {
                    Applicant applicant = iid as Applicant;
                    billPayerStudentEnum = FeesBillPayerStudentEnum.RAStudent;
                    this.feesStudentSummary.PersonIDAttribute.Value = applicant.PersonIDAttribute.Value;
                    this.feesStudentSummary.SurnameAttribute.Value = applicant.SurnameAttribute.Value;
                    this.feesStudentSummary.ForenameAttribute.Value = applicant.ForenameAttribute.Value;
                    this.feesStudentSummary.MiddleNameAttribute.Value = applicant.MiddleNameAttribute.Value;
                    this.feesStudentSummary.ChosenNameAttribute.Value = applicant.ChosenNameAttribute.Value;
                    this.feesStudentSummary.LegalSurnameAttribute.Value = applicant.LegalSurnameAttribute.Value;
                    this.feesStudentSummary.TitleAttribute.Value = applicant.TitleAttribute.Value;
                    this.feesStudentSummary.GenderAttribute.Value = applicant.GenderAttribute.Value;
                    this.feesStudentSummary.DateOfBirthAttribute.Value = applicant.DateOfBirthAttribute.Value;
                }
                else if (iid is FeesStudentSummary)
                {
                    this.feesStudentSummary = iid as FeesStudentSummary;
                }
                this.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Resets tracking on this object's own attributes and on the summary, bill payers,
		/// instalments and siblings. Changed also consults LinkedCommunications and
		/// FeesTransactions, which this method does not touch.
		/// </summary>
		public void ClearChangeFlags()
		{          
            AbstractAttribute.ClearChangeFlags(this);
            this.feesStudentSummary.ClearChangeFlags();
            this.feesBillPayerStudents.ClearChangeFlag();
            this.instalments.ClearChangeFlags();
            this.Siblings.ClearChangeFlag();
        }

        /// <summary>
        /// The summary is validated only when this object's own attributes pass, so its errors
        /// reach Errors only once those are fixed.
        /// </summary>
        public bool Valid()
        {
            Errors.Clear();
            bool validAll = AbstractAttribute.Valid(this, Errors);
            if (validAll)
            {
                validAll = this.feesStudentSummary.Valid(Errors);
            }
            return validAll;
        }

        /// <summary>
        /// Once any part reports a change, || skips the remaining checks, so the order only affects
        /// which Changed calls run.
        /// </summary>
        public bool Changed()
        {
            bool changed = false;
            changed = this.feesStudentSummary.Changed();
            changed = changed || this.feesBillPayerStudents.Changed();
            changed = changed || this.instalments.Changed();
            changed = changed || this.LinkedCommunications.Changed();
            changed = changed || this.FeesTransactions.Changed();
            changed = changed || this.Siblings.Changed();
            return changed;
        }

        /// <summary>
        /// Does nothing when called through IEntity; loading goes through the Populate overload
        /// that takes a DataSet and mode.
        /// </summary>
        void IEntity.Populate(DataRow dataRow, DataColumnCollection dataColumns)
        {
        }

		/// <summary>
		/// Reverts only the object's own attributes, the summary and the bill payers; instalments,
		/// siblings and transactions keep their edits.
		/// </summary>
		public void UndoChanges()
		{
            AbstractAttribute.UndoChanges(this);
            this.feesStudentSummary.UndoChanges();
            this.feesBillPayerStudents.UndoChanges();
        }

        /// <summary>
        /// method to generate the xml content for save
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContent()
        {
            // Each bill payer student appends its own row through GenerateXML, and the column
            // names come from FeesBillPayerStudent, so the two must stay aligned.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            foreach (FeesBillPayerStudent item in this.FeesBillPayerStudents.Value)
            {
                item.GenerateXML(xmlParam);
            }

            return xmlParam.XMLContent(FeesBillPayerStudent.GetXMLColumnNames());
        }

        /// <summary>
        /// Sets the instalment values.
        /// </summary>
        /// <param name="payerStudentLinkId">The payer student link id. PaysForPersonId</param>
        public void SetInstalmentValues(int payerStudentLinkId)
        {
            // Rebalances the unprocessed instalments of one payer link, one schedule at a time. A
            // schedule is handled when its id differs from that of the previous instalment, so a
            // schedule whose instalments are not adjacent is handled again each time it reappears.
            // An instalment with schedule id 0 never starts a group because scheduleId starts at
            // 0. Only instalments whose PayerPayForLinkId equals payerStudentLinkId are touched.
            int scheduleId = 0;
            foreach (FeesInstalment item in this.Instalments.Value)
            {
                if (scheduleId != item.InstalmentScheduleId)
                {
                    scheduleId = item.InstalmentScheduleId;

                    FeesInstalments scheduleHealthCheck = new FeesInstalments(InformationDomainEnum.Database);

                    FeesInstalments scheduleUnprocessed = new FeesInstalments(InformationDomainEnum.Database);  
              
                    foreach (FeesInstalment tempInstalmemnt in this.Instalments.Value)
                    {
                        // Unprocessed means ProcessedDate is still DateTime.MinValue; unprocessed
                        // instalments due before today are marked Deleted but stay in
                        // scheduleUnprocessed.
                        if (tempInstalmemnt.InstalmentScheduleId == scheduleId && tempInstalmemnt.PayerPayForLinkId == payerStudentLinkId)
                        {
                            scheduleHealthCheck.Value.Add(tempInstalmemnt);

                            if (tempInstalmemnt.ProcessedDate == DateTime.MinValue)
                            {
                                scheduleUnprocessed.Value.Add(tempInstalmemnt);

                                if (tempInstalmemnt.CollectionDate < DateTime.Today)
                                {
                                    tempInstalmemnt.Status = FeesEntityStatusEnum.Deleted;
                                }
                            }
                        }
                    }                    

                    // scheduleHealthCheck holds every matching instalment of the schedule,
                    // processed or not, and the target total is computed from it.
                    double total = scheduleHealthCheck.CalclulateTotalInstalmentsForUnprocessed();
              
                    foreach (FeesInstalment unprocessed in scheduleUnprocessed.Value)
                    {
                        if (unprocessed.Status != FeesEntityStatusEnum.Deleted)
                        {
                            // Each non-deleted unprocessed instalment gets an equal share and is
                            // marked Updated; for example, a total of 100 over a count of 3 gives
                            // 33.333… each.
                            unprocessed.Amount = total / scheduleUnprocessed.InstalmentCount();
                            unprocessed.Status = FeesEntityStatusEnum.Updated;
                        }
                    }

                    // The shares are summed again because division in double can leave their sum
                    // slightly off the total. The difference goes to the first eligible instalment
                    // only: if the shares added up to 99.99 against a total of 100, that
                    // instalment would gain 0.01.
                    double totalAmount = 0;
                    foreach (FeesInstalment unprocessed in scheduleUnprocessed.Value)
                    {
                        if (unprocessed.Status != FeesEntityStatusEnum.Deleted && unprocessed.ProcessedDate == DateTime.MinValue)
                        {
                            totalAmount += unprocessed.Amount;
                        }
                    }

                    if (totalAmount > total)
                    {
                        foreach (FeesInstalment unprocessed in scheduleUnprocessed.Value)
                        {
                            if (unprocessed.Status != FeesEntityStatusEnum.Deleted && unprocessed.ProcessedDate == DateTime.MinValue)
                            {
                               unprocessed.Amount = unprocessed.Amount - (totalAmount - total);
								break;
                            }
                        }

                    }
                    if (totalAmount < total)
                    {
                        foreach (FeesInstalment unprocessed in scheduleUnprocessed.Value)
                        {
                            if (unprocessed.Status != FeesEntityStatusEnum.Deleted && unprocessed.ProcessedDate == DateTime.MinValue)
                            {
                                unprocessed.Amount = unprocessed.Amount + (total - totalAmount);
                                break;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Converts to communication linked entity.
        /// </summary>
        /// <returns></returns>
        public CommunicationLinkedEntity ToCommunicationLinkedEntity()
        {
            // Builds a link with the fixed FEES_STUDENT_DETAILS code and FEES description; its
            // summary is "Fees Communication for " plus the student's legal full name, and it
            // points at the summary ID.
            CommunicationLinkedEntity linkEntity = new CommunicationLinkedEntity();

            linkEntity.EntityCode = FEES_STUDENT_DETAILS;
            linkEntity.EntityDescription = FEES;
            linkEntity.Summary = FEES_COMMUNICATION + this.feesStudentSummary.LegalFullName;
            linkEntity.LinkedEntityID = this.feesStudentSummary.ID;
            linkEntity.SetNew();

            return linkEntity;
        }
	}
}
