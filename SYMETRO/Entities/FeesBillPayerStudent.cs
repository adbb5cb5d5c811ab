/*
 * Represents one payer-to-student fees link as a set of attribute objects. A link can be loaded
 * from a DataRow, copied from another link, or built from a contact relationship, and it is
 * written back through GenerateXML using the names from GetXMLColumnNames. New links get
 * descending negative IDs from a static counter. A status value (New, Unchanged, Updated, Deleted)
 * sits alongside per-attribute change flags, and Changed, UndoChanges and ClearChangeFlags handle
 * both of these together with the direct-debit details. The balance and total properties are
 * worked out again on every read from the attached bill lines and transactions, counting only
 * posted items, with credits and debits given opposite signs. Validation runs the attribute rules,
 * the pupil reference rule and the direct-debit rules, and one overload also requires a fee
 * status.
 */
using System;
using System.Text;
using System.Data;


namespace SYMETRO.Entities
{
    /// <summary>
    /// A student who is paid for by a payer. 
    /// </summary>
    public class FeesBillPayerStudent : IIDEntity, IIDCodeDescriptionEntity
    {
        #region Member Fields
        /// <summary>
        /// Holds the messages from the last Valid call. Each Valid call clears it first, then adds
        /// attribute failures and the direct-debit errors. The overload taking a collection can
        /// also add a missing fee status message.
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();
        /// <summary>
        /// Holds a FeesEntityStatusEnum value, limited to the range 0 to 3. Constructors start it
        /// at Unchanged, displayNew sets New for links with no stored ID, and SetUpdateStatus moves
        /// it to Updated. Any value other than Unchanged makes Changed report true.
        /// </summary>
        private IntegerAttribute status = new IntegerAttribute(0, 3, InformationDomainEnum.DomainA);

        // The current balance of all Confirmed bill Lines and transactions in the DB. 
        private DoubleAttribute osBalance = new DoubleAttribute(InformationDomainEnum.DomainA);

        // the total amount going to be collected from the payer for one particular bill.
        private DoubleAttribute totalBillAmount = new DoubleAttribute(InformationDomainEnum.DomainA);

        // the total amount being allocated to the bill from the payer's account
        private DoubleAttribute totalTransactionAmount = new DoubleAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Sum of the bill lines that have no post date yet, written by GetSUMOfOSBills each time
        /// OSCharge is read.
        /// </summary>
        private DoubleAttribute osCharge = new DoubleAttribute(InformationDomainEnum.DomainA);

        /// <summary>
        /// Result holder for GetFinancialRelationOSBalance, limited to plus or minus 9,999,999.99
        /// with two decimals. Each call overwrites it and returns this same object, so a caller
        /// that keeps the returned attribute sees it change on the next call.
        /// </summary>
        private DoubleAttribute financialRelationOSBalance = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.DomainA);
        /// <summary>
        /// Link ID. Loaded links carry the value from the row, while new ones carry a negative
        /// temporary number taken from tempPayerStudentId. ID and Code both read this attribute.
        /// </summary>
        private IntegerAttribute payerStudentLinkID = new IntegerAttribute(InformationDomainEnum.DomainA);
        private IntegerAttribute payerID = new IntegerAttribute(InformationDomainEnum.DomainA);
        private StringAttribute payerRef = new StringAttribute(0, 20, InformationDomainEnum.DomainA);
        private StringAttribute payerName = new StringAttribute(0, 100, InformationDomainEnum.DomainA);
        private IntegerAttribute pupilID = new IntegerAttribute(InformationDomainEnum.DomainA);
        private StringAttribute pupilForename = new StringAttribute(0, 60, InformationDomainEnum.DomainA);
        private StringAttribute chosenForename = new StringAttribute(0, 60, InformationDomainEnum.DomainA);
        private StringAttribute pupilSurname = new StringAttribute(0, 60, InformationDomainEnum.DomainA);
        private StringAttribute pupilRef = new StringAttribute(0, 20, InformationDomainEnum.DomainA);
        private StringAttribute relationship = new StringAttribute(0, 100, InformationDomainEnum.DomainA);
        /// <summary>
        /// Payment type, with its choices drawn from FeesCache.GetPaymentTypes. The constructor
        /// marks it required and fills it from the cached parameter settings when those have a
        /// value.
        /// </summary>
        private EntityAttribute paymentType = new EntityAttribute(InformationDomainEnum.DomainA,
            new AbstractCollectionReference(FeesCache.GetPaymentTypes));
        private BoolAttribute correspondence = new BoolAttribute(InformationDomainEnum.DomainA);
        private BoolAttribute copyBills = new BoolAttribute(InformationDomainEnum.DomainA);
        private BoolAttribute emailBills = new BoolAttribute(InformationDomainEnum.DomainA);
        private BoolAttribute printBills = new BoolAttribute(InformationDomainEnum.DomainA);
        private BoolAttribute pupilReport = new BoolAttribute(InformationDomainEnum.DomainA);
        private BoolAttribute parentalResposibilty = new BoolAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Shares of fees and of extras that this payer covers, each between 0 and 100 with two
        /// decimals. For new links each share starts at 100 minus what other payers already take,
        /// held in totalOtherFees and totalOtherExtras.
        /// </summary>
        private DoubleAttribute feesPercentageBreakdown = new DoubleAttribute(0, 100, 2, InformationDomainEnum.DomainA);
        private DoubleAttribute extraPercentageBreakdown = new DoubleAttribute(0, 100, 2, InformationDomainEnum.DomainA);
        /// <summary>
        /// Financial relation type, with its choices from FeesCache.GetFinancialRelationTypes.
        /// Valid(ValidationErrors) rejects a link whose type is missing or has an ID of zero or
        /// less.
        /// </summary>
        private EntityAttribute feesStatus = new EntityAttribute(InformationDomainEnum.DomainA,
            new AbstractCollectionReference(FeesCache.GetFinancialRelationTypes));
        private StringAttribute telephone = new StringAttribute(0, 20, InformationDomainEnum.DomainA);
        /// <summary>
        /// Outstanding amount limited to plus or minus 9,999,999.99 with two decimals; Populate
        /// binds it from the row.
        /// </summary>
        private DoubleAttribute osAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.DomainA);
        private IntegerAttribute payerBankAccountId = new IntegerAttribute (InformationDomainEnum.DomainA);
        private BoolAttribute active = new BoolAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Starts true. The CanDelete getter runs CanRelationBeDeleted, which sets this to false
        /// once any bill line or transaction is attached.
        /// </summary>
        private BoolAttribute canDelete = new BoolAttribute(InformationDomainEnum.DomainA, true);

        /// <summary>
        /// Percentages already taken by other payers, read from total_percentage_fees and
        /// total_percentage_extra. The default splits in the constructor and in displayNew subtract
        /// these from 100.
        /// </summary>
        private DoubleAttribute totalOtherFees = new DoubleAttribute(InformationDomainEnum.DomainA);
        private DoubleAttribute totalOtherExtras = new DoubleAttribute(InformationDomainEnum.DomainA);
        private StringAttribute adno = new StringAttribute(0, 6, InformationDomainEnum.DomainA);
        /// <summary>
        /// Role of this link in the list that holds it. Description uses it to choose whether to
        /// show the pupil's name or the payer's name.
        /// </summary>
        private FeesBillPayerStudentEnum billPayerStudentEnum;
        /// <summary>
        /// Bill lines attached to this link. Every bill total, balance and the CanDelete result are
        /// worked out from this collection.
        /// </summary>
        private FeesApplyChargeBillLines financialRelationBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.DomainA);
        /// <summary>
        /// Transactions attached to this link. They feed the transaction totals, the balances and
        /// CanDelete.
        /// </summary>
        private FeesTransactions financialRelationTransactions = new FeesTransactions(InformationDomainEnum.DomainA);
        private DoubleAttribute bfBalance = new DoubleAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Shared by every instance. Each new entity takes the next lower value, so the first link
        /// created gets -1, the next -2, and so on, which keeps temporary IDs below zero and
        /// distinct from each other.
        /// </summary>
        private static int tempPayerStudentId;
        /// <summary>
        /// Payment indicator, with its choices taken from GetPaymentIndicators, which leaves out
        /// the code "18".
        /// </summary>
        private EntityAttribute paymentIndicator = new EntityAttribute(InformationDomainEnum.DomainA, 
            new AbstractCollectionReference(FeesBillPayerStudent.GetPaymentIndicators));
        private BoolAttribute onHold = new BoolAttribute(InformationDomainEnum.DomainA);
        private StringAttribute notes = new StringAttribute(0, 255, InformationDomainEnum.DomainA);
        /// <summary>
        /// Selected payer bank account. Populate attaches GetBankAccounts as its valid-values
        /// source, so the choices come from payerBankAccounts filtered to this link's PayerID.
        /// </summary>
        private EntityAttribute bankAccount = new EntityAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Direct-debit details created in the constructor and filled from the same DataRow.
        /// Validation, change tracking, undo and flag clearing all include them.
        /// </summary>
        private FeesBillPayerStudentDirectDebit ddDetails;
        private IntegerAttribute priority = new IntegerAttribute(InformationDomainEnum.DomainA);
        private StringAttribute role = new StringAttribute(InformationDomainEnum.DomainA);
        private StringAttribute payerSurname = new StringAttribute(InformationDomainEnum.DomainA);
        private StringAttribute payerForename = new StringAttribute(InformationDomainEnum.DomainA);
        private StringAttribute auddisIndicator = new StringAttribute(InformationDomainEnum.DomainA);
        private DateAttribute auddisActionDate = new DateAttribute(InformationDomainEnum.DomainA);
        /// <summary>
        /// Bank accounts available to this link. The constructor with a FeesPayerBankAccounts
        /// argument fills this collection, Assign takes it from the source link, and
        /// GetBankAccounts filters it.
        /// </summary>
        private FeesPayerBankAccounts payerBankAccounts = new FeesPayerBankAccounts();
        private DoubleAttribute payerOsAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.DomainA);
        /// <summary>
        /// Relation-type attribute of the linked contact, set by AssignSocialRelationship.
        /// RelationTypeAttribute_AttributeValueChanged copies its description into relationship as
        /// text.
        /// </summary>
        private EntityAttribute relationshipReference;
        #endregion

        #region     Public Properties

        public EntityAttribute PaymentIndicatorAttribute
        {
            get { return paymentIndicator; }
        }

        public EntityAttribute BankAccountAttribute
        {
            get { return bankAccount; }
        }


        public IntegerAttribute StatusAttribute
        {
            get { return status; }
        }

        public IntegerAttribute PayerStudentLinkIDAttribute
        {
            get { return payerStudentLinkID; }
        }

        public StringAttribute PayerRefAttribute
        {
            get { return payerRef; }
        }

        public StringAttribute NotesAttribute
        {
            get { return notes; }
        }

        public IntegerAttribute PayerIDAttribute
        {
            get { return payerID; }
        }


        public StringAttribute PayerNameAttribute
        {
            get { return payerName; }
        }

        public IntegerAttribute PupilIDAttribute
        {
            get { return pupilID; }
        }

        public StringAttribute PupilForenameAttribute
        {
            get { return pupilForename; }
        }

        public StringAttribute ChosenForenameAttribute
        {
            get { return chosenForename; }
        }

        public StringAttribute PupilSurnameAttribute
        {
            get { return pupilSurname; }
        }

        public StringAttribute PupilRefAttribute
        {
            get { return pupilRef; }
        }

        public StringAttribute RelationshipAttribute
        {
            get { return relationship; }
        }

        public EntityAttribute PaymentTypeAttribute
        {
            get { return paymentType; }
        }

        /// <summary>
        /// Settable so that AssignSocialRelationship can put the contact's own attribute object in
        /// place of this one. The CopyBills, EmailBills and ParentalResposibilty attribute setters
        /// exist for the same reason.
        /// </summary>
        public BoolAttribute CorrespondenceAttribute
        {
            get { return correspondence; }
            set { correspondence = value; }
        }

        public BoolAttribute CopyBillsAttribute
        {
            get { return copyBills; }
            set { copyBills = value; }
        }

        public BoolAttribute EmailBillsAttribute
        {
            get { return emailBills; }
            set { emailBills = value; }
        }

        public BoolAttribute PrintBillsAttribute
        {
            get { return printBills; }
        }

        public BoolAttribute PupilReportAttribute
        {
            get { return pupilReport; }
        }

        public BoolAttribute ParentalResposibiltyAttribute
        {
            get { return parentalResposibilty; }
            set { parentalResposibilty = value; }
        }


        public DoubleAttribute FeesPercentageBreakdownAttribute
        {
            get { return feesPercentageBreakdown; }
        }
        public DoubleAttribute ExtraPercentageBreakdownAttribute
        {
            get { return extraPercentageBreakdown; }
        }

        public EntityAttribute FeesStatusAttribute
        {
            get { return feesStatus; }
        }

        public StringAttribute TelephoneAttribute
        {
            get { return telephone; }
        }

        public DoubleAttribute OSAmountAttribute
        {
            get { return osAmount; }
        }

        public IntegerAttribute PayerBankAccountIdAttribute
        {
            get { return payerBankAccountId; }
        }


        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }

        /// <summary>
        /// Returns the stored flag without working it out again; the CanDelete property runs
        /// CanRelationBeDeleted first.
        /// </summary>
        public BoolAttribute CanDeleteAttriute
        {
            get { return canDelete; }
        }

        /// <summary>
        /// Worked out again on every read from posted bill lines, counting amount plus VAT for each
        /// line. Lines with a CREDIT or CEXTRA charge type count as negative.
        /// </summary>
        public DoubleAttribute TotalBillAmount
        {
            get
            {
                GetSUMOfBillTransactions();
                return totalBillAmount;
            }
        }

        /// <summary>
        /// Worked out again on every read from posted transactions that have a student. It uses the
        /// allocated amount, with DEBIT transactions counted as negative.
        /// </summary>
        public DoubleAttribute TotalTransactionAmount
        {
            get
            {
                GetSUMOfTransactions();
                return totalTransactionAmount;
            }
        }

        /// <summary>
        /// Worked out again on every read from bill lines that have no post date, using the same
        /// sign rule as TotalBillAmount.
        /// </summary>
        public DoubleAttribute OSCharge
        {
            get
            {
                GetSUMOfOSBills();
                return osCharge;
            }
        }

        public DoubleAttribute OSBalance
        {
            get 
            {
                // Works out the balance again from posted bill lines and transactions on every read.
                getOSBalance();
                return osBalance;
            }
        }

        public FeesTransactions FinancialRelationTransactions
        {
            get
            {
                return financialRelationTransactions;
            }
        }

        public FeesApplyChargeBillLines FinancialRelationBillLines
        {
            get
            {
                return financialRelationBillLines;
            }
        }
        /// <summary>
        /// Gives null when the indicator is empty or holds something other than a
        /// FeesPaymentIndicator, because of the as cast.
        /// </summary>
        public FeesPaymentIndicator PaymentTypeIndicator
        {
            get
            {
                return paymentIndicator.Value as FeesPaymentIndicator;
            }
        }

          public BoolAttribute OnHoldAttribute
        {
            get { return onHold; }
        }

          /// <summary>
          /// Gives null when no account is selected or the value is not a FeesPayerBankAccount.
          /// </summary>
          public FeesPayerBankAccount BankAccount
          {
              get
              {
                  return bankAccount.Value as FeesPayerBankAccount;
              }
          }

          public IntegerAttribute PriorityAttribute
          {
              get { return priority; }
          }

          public StringAttribute RoleAttribute
          {
              get { return role; }
          }

          public StringAttribute PayerSurnameAttribute
          {
              get { return payerSurname; }
          }

          public StringAttribute PayerForenameAttribute
          {
              get { return payerForename; }
          }

          public StringAttribute AuddisIndicatorAttribute
          {
              get { return auddisIndicator; }
          }

          public DateAttribute AuddisActionDateAttribute
          {
              get { return auddisActionDate; }
          }

          public DoubleAttribute PayerOSAmountAttribute
          {
              get { return payerOsAmount; }
          }

        /// <summary>
        /// Returns the full name of the pupil, in the form chosen forename, surname
        /// or forename surname. If the pupil's forename has not been set, only the surname
        /// is returned.
        /// </summary>
        public string ChosenFullName
        {
            get
            {
                // For example, a chosen forename "Sam" with surname "Lee" gives "Sam Lee". An
                // empty chosen forename falls back to the pupil forename, and with neither
                // forename the result is just "Lee".
                StringBuilder fullName = new StringBuilder();
                if (ChosenForename != null && ChosenForename.Length > 0)
                {
                    fullName.Append(ChosenForename);
                    fullName.Append(" ");
                }
                else if (PupilForename != null
                        && PupilForename.Length > 0)
                {
                    fullName.Append(PupilForename);
                    fullName.Append(" ");
                }
                fullName.Append(PupilSurname);
                return fullName.ToString();
            }
        }

        public int Status
        {
            get
            {
                return status.Value;
            }
            set
            {
                status.Value = value;
            }
        }

        public int PayerStudentLinkID
        {
            set
            {
                payerStudentLinkID.Value = value;
            }
            get
            {
                return payerStudentLinkID.Value;
            }
        }
        public int PayerID
        {
            get
            {
                return payerID.Value;
            }
            set
            {
                payerID.Value = value;
            }
        }
        public string PayerName
        {
            get
            {
                return payerName.Value;
            }
            set
            {
                payerName.Value = value;
            }
        }
        public int PupilID
        {
            set
            {
                pupilID.Value = value;
            }
            get
            {
                return pupilID.Value;
            }
        }
        public string PupilForename
        {
            get
            {
                return pupilForename.Value;
            }
            set
            {
                pupilForename.Value = value;
            }
        }

        public string ChosenForename
        {
            get
            {
                return chosenForename.Value;
            }
            set
            {
                chosenForename.Value = value;
            }
        }
        public string PupilSurname
        {
            get { return pupilSurname.Value; }
            set { pupilSurname.Value = value; }
        }
        public string PupilRef
        {
            get { return pupilRef.Value; }
            set { pupilRef.Value = value; }
        }
        public string Relationship
        {
            get { return relationship.Value; }
            set { relationship.Value = value; }
        }

        /// <summary>
        /// Gives null when the attribute is empty or holds another type, so callers such as
        /// GetCalculationTypes depend on a payment type having been set.
        /// </summary>
        public FeesPaymentType PaymentType
        {
            get 
            {
                return paymentType.Value as FeesPaymentType;
            }
        }

        public bool Correspondence
        {
            get { return correspondence.Value; }
            set { correspondence.Value = value; }
        }
        public bool CopyBills
        {
            get { return copyBills.Value; }
            set { copyBills.Value = value; }
        }
        public bool PrintBills
        {
            get { return printBills.Value; }
            set { printBills.Value = value; }
        }
        public bool EmailBills
        {
            get { return emailBills.Value; }
            set { emailBills.Value = value; }
        }

        public bool ParentalResposibilty
        {
            get { return parentalResposibilty.Value; }
            set { parentalResposibilty.Value = value; }
        }

        public double FeesPercentageBreakdown
        {
            set { feesPercentageBreakdown.Value = value; }
            get { return feesPercentageBreakdown.Value; }
        }
        public double ExtraPercentageBreakdown
        {
            set { extraPercentageBreakdown.Value = value; }
            get { return extraPercentageBreakdown.Value; }
        }

        public FeesFinancialRelationType FeeStatus
        {
            get { return feesStatus.Value as FeesFinancialRelationType; }
            set { feesStatus.Value = value; }
        }
        public string Telephone
        {
            get { return telephone.Value; }
            set { telephone.Value = value; }
        }
        public double OSAmount
        {
            get { return osAmount.Value; }
            set { osAmount.Value = value; }
        }
        public int PayerBankAccountId
        {
            get { return payerBankAccountId.Value; }
            set { payerBankAccountId.Value = value; }
        }
        public FeesBillPayerStudentDirectDebit DDDetails
        {
            get { return ddDetails; }
        }
        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }
        public bool OnHold
        {
            get { return onHold.Value; }
            set { onHold.Value = value; }
        }
        /// <summary>
        /// Runs CanRelationBeDeleted before reading the flag, so the answer reflects the bill lines
        /// and transactions attached at that moment.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                CanRelationBeDeleted();
                return canDelete.Value;
            }

        }

        public FeesBillPayerStudentEnum FeesBillPayerStudentEnum
        {
            get
            {
                return billPayerStudentEnum;
            }
            set
            {
                billPayerStudentEnum = value;
            }
        }

        /// <summary>
        /// Read-only here. The value comes from the adno column in Populate and is used by
        /// displayNew as the default pupil reference.
        /// </summary>
        public string AdmissionNumber
        {
            get
            {
                return adno.Value;
            }
        }

        public string Notes
        {
            get
            {
                return notes.Value;
            }
        }

        public int Priority
        {
            get
            {
                return priority.Value;
            }
            set
            {
                priority.Value = value;
            }
        }

        public string RoleText
        {
            get
            {
                return role.Value;
            }
            set
            {
                role.Value = value;
            }
        }

        public string PayerSurname
        {
            get
            {
                return payerSurname.Value;
            }
            set
            {
                payerSurname.Value = value;
            }
        }

        public string PayerForename
        {
            get
            {
                return payerForename.Value;
            }
            set
            {
                payerForename.Value = value;
            }
        }

        public string AuddisIndicator
        {
            get
            {
                return auddisIndicator.Value;
            }
            set
            {
                auddisIndicator.Value = value;
            }
        }

        /// <summary>
        /// Read-only both here and on the attribute, which the constructor locks; Populate fills it
        /// only when the row has an auddis_action_date column.
        /// </summary>
        public DateTime AuddisActionDate
        {
            get
            {
                return auddisActionDate.Value;
            }
           
        }

        /// <summary>
        /// Replacing the collection changes the choices GetBankAccounts offers for the bank
        /// account, since that method reads this field each time it is called.
        /// </summary>
        public FeesPayerBankAccounts PayerBankAccounts
        {
            get
            {
                return payerBankAccounts;
            }
            set 
            {
                this.payerBankAccounts = value;
            }
        }

        public double PayerOSAmount
        {
            get
            {
                return payerOsAmount.Value;
            }
            set
            {
                payerOsAmount.Value = value;
            }
        }

        #endregion
        #region     Construction

        /// <summary>
        /// Sets the defaults every other constructor relies on, since each of them chains to this
        /// one before loading its own data.
        /// </summary>
        public FeesBillPayerStudent()
        {
            // Starts as Unchanged. displayNew switches it to New when a loaded row has no link ID,
            // and SetUpdateStatus marks later edits.
            status.Value = (int)FeesEntityStatusEnum.Unchanged;

            relationship.Value = "Not Related";

            // A payment type must be chosen before the attribute rules pass.
            paymentType.Required = true;

            // Relationship, correspondence, pupil report and parental responsibility are locked
            // against editing. They are filled from the row in Populate or from the contact in
            // AssignSocialRelationship.
            relationship.ReadOnly = true;
            correspondence.ReadOnly = true;
            pupilReport.ReadOnly = true;
            parentalResposibilty.ReadOnly = true;

            //assign a null temp payer student link id to this entity
            payerStudentLinkID.Value = tempPayerStudentId - 1;
            // The ID is taken before the counter moves. With the counter at -2, this entity gets
            // -3 and the counter becomes -3, so the next entity gets -4.
            tempPayerStudentId = tempPayerStudentId - 1;

            //set the default to active when a new record is created
            ActiveAttribute.Value = true;

            //initially set the bill payer enum to be bill payer
            billPayerStudentEnum = FeesBillPayerStudentEnum.BillPayer;

            //calculate the remaining percent for Extra Breakdown & Fees Breakdown
            extraPercentageBreakdown.Value = 100 - totalOtherExtras.Value;
            // For example, with totalOtherFees holding 30, the fees share becomes 70.
            feesPercentageBreakdown.Value = 100 - totalOtherFees.Value;

            // Adds checkForPupilRef as an extra rule on the pupil reference attribute, alongside
            // its length limit of 0 to 20 characters.
            pupilRef.ValidationDelegate += new Valid(checkForPupilRef);

            // insert the Direct Debit Details with the new Entity
            ddDetails = new FeesBillPayerStudentDirectDebit();

            // Defaults from the cached parameter settings are applied only when the settings
            // object exists and the matching value is not null. Otherwise payment type and fee
            // status stay empty.
            if ( FeesCache.ParameterSetting != null )
            {
                if ( ! FeesCache.ParameterSetting.FeesPaymentTypeAttribute.IsNull )
                {
                    this.paymentType.Value = FeesCache.ParameterSetting.FeesPaymentTypeAttribute.Value;
                }
                if ( ! FeesCache.ParameterSetting.FinancialRelationTypeAttribute.IsNull )
                {
                    this.feesStatus.Value = FeesCache.ParameterSetting.FinancialRelationTypeAttribute.Value;
                }
            }

            canDelete.Value = true;

            // Auddis values are shown for information and cannot be edited through the entity.
            auddisIndicator.ReadOnly = true;
            auddisActionDate.ReadOnly = true;

            payerBankAccounts = new FeesPayerBankAccounts();

            // Clears change flags last, so the defaults set above do not count as user edits and
            // Changed stays false until something is altered.
            this.ClearChangeFlags();
        }
        #endregion
        #region     constructor FeesBillPayerStudent(row, billPayerStudentEnum)

        /// <summary>
        /// Constructor an instance of FeesBillPayerStudent using a pupilPayerStudent row of data.
        /// </summary>
        /// <param name="dataRow">data for an instance of a fees pupil payer student.</param>
        /// <param name="billPayerStudentEnum">enum defining whether the payer is a bill payer (DomainA), a
        /// student (DomainB), a pupil to which financial relation/s apply (DomainC) or a 
        /// relationship used as a student payer. (DomainD) Also used to define that the
        /// relationship has been imported from the RA.</param>
        public FeesBillPayerStudent( DataRow dataRow, FeesBillPayerStudentEnum billPayerStudentEnum ) : this()
        {
            // The role is set before Populate, but displayNew resets it to BillPayer when the row
            // gives no link ID.
            this.billPayerStudentEnum = billPayerStudentEnum;
            this.Populate( dataRow );
            // The direct-debit details read their own columns from the same row.
            ddDetails.Populate( dataRow );
            // Set back to true after loading, so a freshly loaded link starts deletable until
            // CanDelete checks its bill lines and transactions.
            canDelete.Value = true;
        }
        #endregion
        #region     constructor FeesBillPayerStudent(row, billPayerStudentEnum)

        /// <summary>
        /// Copy constructor for FeesBillPayerStudent.
        /// </summary>
        /// <param name="feesBillPayerStudent">FinancialRelation to be copied</param>
        public FeesBillPayerStudent( FeesBillPayerStudent feesBillPayerStudent)  : this() 
        {

            // The role is always BillPayer, whatever role the source link had, because Assign does
            // not copy billPayerStudentEnum.
            this.billPayerStudentEnum = FeesBillPayerStudentEnum.BillPayer;
            this.Assign(feesBillPayerStudent);
            canDelete.Value = true;
        }
        #endregion
        #region     constructor FeesBillPayerStudent(studentContact)

        public FeesBillPayerStudent( StudentContact studentContact ) : this()
        {
            this.billPayerStudentEnum = FeesBillPayerStudentEnum.BillPayer;
            // always assign the bill payer as a bill at this point - as the FR is initially put on a bill only.
            this.AssignSocialRelationship((IContactRelation)studentContact);

            // A link built from a contact has no bill lines or transactions yet, so it starts
            // deletable.
            canDelete.Value = true;
        }

        public FeesBillPayerStudent( DataRow dataRow, FeesBillPayerStudentEnum billPayerStudentEnum, FeesPayerBankAccounts payerAccounts )
            : this()
        {
            this.billPayerStudentEnum = billPayerStudentEnum;

            // Accounts are loaded before Populate, so GetBankAccounts, which Populate hooks up as
            // the bank account's valid-values source, already has this payer's accounts when
            // bank_account_id is bound.
            populateBankAccounts(payerAccounts);

            this.Populate( dataRow );
            ddDetails.Populate( dataRow );
            canDelete.Value = true;
            // Clears flags again after ddDetails.Populate, so the direct-debit values loaded from
            // the row also start unchanged.
            this.ClearChangeFlags();
        }

        #endregion

        #region     AssignSocialRelationship

        /// <summary>
        /// Assigns a student/contact combination to this bill payer student entity.
        /// It copies information from a StudentContact object into this BillPayerStudent object
        /// allowing StudentContact to remain encapsulated within Admissions (Contacts) - which is the 
        /// common store for all student/contact relationships.
        /// </summary>
        /// <param name="studentContact">The student/contact association</param>
        public void AssignSocialRelationship(IContactRelation studentContact)
        {

            // A null argument leaves the entity as it is. ContactPerson is cast to PersonSummary,
            // so a contact person of any other type throws InvalidCastException.
            if (studentContact != null)
            {

                // Then the Payer from the Connections table & ReferenceNumbers
                payerID.Value = ((PersonSummary)studentContact.ContactPerson).ID;
                pupilID.Value = studentContact.StudentId;
                //PayerRef & Name not ness - retrieved from the view
                ParentalResposibiltyAttribute = studentContact.ParentalResponsibilityAttribute;

                // Keeps the contact's relation type and listens for its changes. Calling the
                // handler once straight away copies the current description into relationship
                // without waiting for a change.
                relationshipReference = studentContact.RelationTypeAttribute;
                relationshipReference.AttributeValueChanged += new AttributeValueChangedHandler(RelationTypeAttribute_AttributeValueChanged);
                this.RelationTypeAttribute_AttributeValueChanged(this, null);
                // These setters put the contact's own attribute objects in place of this entity's,
                // rather than copying their values.
                CorrespondenceAttribute = studentContact.CorrespondenceAttribute;
                CopyBillsAttribute = studentContact.CopyBillsAttribute;
                EmailBillsAttribute = studentContact.EmailBillsAttribute;

            }

        }

        public void AssignSocialRelationship(StudentRelationship relationship)
        {
            // Only a StudentRelationshipExt carries these attributes; any other
            // StudentRelationship, or null, leaves the entity as it is. Unlike the contact
            // overload, this one does not set the payer or pupil IDs.
            StudentRelationshipExt studentRelationshipExt = relationship as StudentRelationshipExt;

            if (studentRelationshipExt != null)
            {
                ParentalResposibiltyAttribute = studentRelationshipExt.ParentalResponsibilityAttribute;

                relationshipReference = studentRelationshipExt.RelationTypeAttribute;
                relationshipReference.AttributeValueChanged += new AttributeValueChangedHandler(RelationTypeAttribute_AttributeValueChanged);
                this.RelationTypeAttribute_AttributeValueChanged(this, null);
                CorrespondenceAttribute = studentRelationshipExt.CorrespondenceAttribute;
                CopyBillsAttribute = studentRelationshipExt.CopyBillsAttribute;
                EmailBillsAttribute = studentRelationshipExt.EmailBillsAttribute;
            }
        }

        /// <summary>
        /// Validation rule for the pupil reference with two stages: no leading or trailing space,
        /// then letters and digits only. The failure description left set tells which stage failed.
        /// For example, " AB12" fails the first stage, "AB-12" fails the second, and both "AB12"
        /// and an empty value pass.
        /// </summary>
        private bool checkForPupilRef()
        {
            bool pass = true;

            // Gives the attribute a default label when none was set, so the failure messages below
            // always name the field.
            if (pupilRef.Description == "")
            {
                pupilRef.Description = "Pupil Reference";
            }

            pupilRef.ValidationFailureDescription = Cache.UserInterfaceLabel(pupilRef.Description) + " cannot start or end with blank space";

            pass = checkValuesStartingWithSpace(pupilRef.Value);

            if (pass)
            {
                pupilRef.ValidationFailureDescription = Cache.UserInterfaceLabel(pupilRef.Description + " should be alphanumeric.");
                // Matches any character that is not a letter or digit, so a single hyphen, space
                // or accented letter anywhere makes the rule fail.
                string pattern = @"[^a-zA-Z0-9]+";
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (rgx.IsMatch(pupilRef.Value))
                {
                    pass = false;
                }
            }
            return pass;
        }

        /// <summary>
        /// Only the space character counts. A leading tab passes this check but is then caught by
        /// the alphanumeric stage.
        /// </summary>
        private bool checkValuesStartingWithSpace(String text)
        {
            bool pass = true;

            if (text.StartsWith(" ") || text.EndsWith(" ") )
            {
                pass = false;
            }

            return pass;
        }
        #endregion


        #region     Populate

        /// <summary>
        /// Binds every column to its attribute, then lets displayNew decide whether the row is an
        /// unsaved link. The change flags are cleared at the very end, so values loaded from the
        /// row are not treated as edits.
        /// </summary>
        public void Populate( DataRow dr )
        {
            SqlBinding.BindAttribute( dr, "correspondence", correspondence );
            SqlBinding.BindAttribute( dr, "pupil_report", pupilReport );
            SqlBinding.BindAttribute( dr, "parental_responsibility", parentalResposibilty );
            SqlBinding.BindAttribute( dr, "payer_bank_account_id", payerBankAccountId );
            SqlBinding.BindAttribute( dr, "payer_payfor_link_id", payerStudentLinkID );
            SqlBinding.BindAttribute( dr, "billable_person_id", pupilID );
            SqlBinding.BindAttribute( dr, "student_forename", pupilForename );
            SqlBinding.BindAttribute( dr, "student_preferred_forename", chosenForename );
            SqlBinding.BindAttribute( dr, "student_surname", pupilSurname );
            SqlBinding.BindAttribute( dr, "pupil_ref", pupilRef );
            SqlBinding.BindAttribute( dr, "bill_payer_id", payerID );
            SqlBinding.BindAttribute( dr, "payer_ref", payerRef );
            SqlBinding.BindAttribute( dr, "billing_name", payerName );
            SqlBinding.BindAttribute( dr, "relationship", relationship, "Not Related", "#####" ); // #### = show all relationships
            // If binding leaves relationship empty, the "Not Related" text is put back.
            if (this.relationship.IsNull)
                this.relationship.Value = "Not Related";
            SqlBinding.BindAttribute( dr, "copy_bills", copyBills );
            SqlBinding.BindAttribute( dr, "email_bill", emailBills );
            SqlBinding.BindAttribute( dr, "split_percentage_fees", feesPercentageBreakdown );
            SqlBinding.BindAttribute( dr, "split_percentage_extra", extraPercentageBreakdown );
            SqlBinding.BindAttribute( dr, "telephone", telephone );
            SqlBinding.BindAttribute( dr, "os_amount", osAmount );
            SqlBinding.BindAttribute( dr, "fee_status_id", feesStatus );
            SqlBinding.BindAttribute( dr, "payment_type_id", paymentType );
            SqlBinding.BindAttribute( dr, "active", active );
            SqlBinding.BindAttribute( dr, "total_percentage_fees", totalOtherFees );
            SqlBinding.BindAttribute( dr, "total_percentage_extra", totalOtherExtras );
            SqlBinding.BindAttribute( dr, "adno", adno );
            SqlBinding.BindAttribute( dr, "on_hold", onHold );

            // Hooked up before bank_account_id is bound, so the choices for the bank account are
            // this payer's accounts from payerBankAccounts.
            BankAccountAttribute.ValidValuesDelegate += new AbstractCollectionReference(this.GetBankAccounts); 

            SqlBinding.BindAttribute( dr, "bank_account_id", bankAccount );
            SqlBinding.BindAttribute( dr, "payment_indicator_id", paymentIndicator );
            SqlBinding.BindAttribute( dr, "note", notes );
            SqlBinding.BindAttribute( dr, "os_balance", osAmount );

            //aggregate role
            if ( dr.Table.Columns["aggregate_role"] != null && !dr.IsNull("aggregate_role") )
            {
                // The column value is unboxed straight to int, so the column must hold an int.
                // LookupCache.Roles turns the number into role text.
                this.RoleText = LookupCache.Roles.ToString((int)dr["aggregate_role"]);
            }

            //priority
            if (dr.Table.Columns["priority"] != null)
            {
                // These columns are bound only when the table has them, so rows from queries that
                // leave them out still load.
                SqlBinding.BindAttribute(dr, "priority", priority);
            }

            //payer forename
            if (dr.Table.Columns["payer_forename"] != null)
            {
                SqlBinding.BindAttribute(dr, "payer_forename", payerForename);
            }

            //payer surname
            if (dr.Table.Columns["payer_surname"] != null)
            {
                SqlBinding.BindAttribute(dr, "payer_surname", payerSurname);
            }

            //auddis indicator
            if (dr.Table.Columns["auddis_indicator"] != null)
            {
                SqlBinding.BindAttribute(dr, "auddis_indicator", auddisIndicator);
            }

            //auddis action date
            if (dr.Table.Columns["auddis_action_date"] != null)
            {
                 SqlBinding.BindAttribute(dr, "auddis_action_date", auddisActionDate);
            }

            // pay payer os amount
            SqlBinding.BindAttribute(dr, "payer_os_balance", payerOsAmount);
      
            // Must run after binding, because it tests the loaded link ID and uses the loaded
            // totals and adno.
            this.displayNew();
            // Clears flags after displayNew as well, so the defaults it sets for a new link count
            // as the starting state.
            this.ClearChangeFlags();
        }

        #endregion     
        /// <summary>
        /// Treats a row with a null link ID as an unsaved link. Such a link gets a temporary
        /// negative ID, is made active and deletable, gets default percentage splits and fee
        /// status, and is marked New. A row with an ID is marked Unchanged, and its pupil reference
        /// is locked when it already passes validation.
        /// </summary>
        private void displayNew()
        {
            /* there's no reason why every single relationship has to be a new one.
             * it's up to the person creating the fin relation to select if they 
             * are using a new bill payer or a different one for each student */


            if ( this.payerStudentLinkID.IsNull )
            {
                //if the payerStudentLinkID is null assign a default value to this entity
                payerStudentLinkID.Value = tempPayerStudentId = tempPayerStudentId - 1;


                //set the default to active when a new record is created
                ActiveAttribute.Value = true;

                // A new link has no bill lines or transactions, so it can be deleted.
                CanDeleteAttriute.Value = true;
                //set the bill payer enum to be default bill payer
                billPayerStudentEnum = FeesBillPayerStudentEnum.BillPayer;
                //Calculate the extra breakdown, 
                extraPercentageBreakdown.Value = 100 - totalOtherExtras.Value;
                // The share is clamped at zero. For example, other payers taking 120 percent gives
                // 100 - 120 = -20, which becomes 0.
                if (extraPercentageBreakdown.Value < 0)
                {
                    extraPercentageBreakdown.Value = 0;
                }

                //Calculate the fees breakdown
                feesPercentageBreakdown.Value = 100 - totalOtherFees.Value;
                if (feesPercentageBreakdown.Value < 0)
                {
                    feesPercentageBreakdown.Value = 0;
                }

                //Set the Status to be 'Second' when the system has pre-saved 'first' status in db
                if (this.FeesPercentageBreakdown != 100)
                {
                    // Takes the first cached type whose code is "SECOND". If none has that code,
                    // the fee status stays as it was.
                    foreach (FeesFinancialRelationType status in FeesCache.FinancialRelationTypes.Value)
                    {
                        if (status.Code == "SECOND")
                        {
                            this.FeesStatusAttribute.Value = status;
                            break;
                        }
                    }
                }
                // The admission number becomes the pupil reference only when that option is on and
                // no reference was loaded.
                if (FeesCache.USE_ADNO_AS_REFERENCE && this.PupilRefAttribute.IsNull)
                {
                    this.PupilRef = this.adno.Value;
                }
                //Make sure status is set up as new
                status.Value = (int)FeesEntityStatusEnum.New;

            }
            else
            {
                /* CONDITION:
                 * -> further financial relationship only need the adno to determine it's uniqueness
                 * ->  different students, with same adnos From different schools would otherwise flag up an error
                 *   as is the case, when no adno is given on any students.;
                 *  -> there is the prob, however necessary!, that students have same adnos in diff schools.
                 * so it is left to the school to decide whether or not to put in the adno for pupilRef
                 * PROBLEM: if the pupilref/adno is not input for pupilref, theer vis a problem where there are balnk refs!!!
                 * The condition allows the user to be PROMPTED to type in the adno as teh pupilref and moves on to another 
                 * field if left blank.
                */
                (this.PupilRefAttribute).ReadOnly = this.PupilRefAttribute.Valid();
                // the form disables it - but it doesnt keep the state in sync with all the screens!
                status.Value = (int)FeesEntityStatusEnum.Unchanged;

            }
 
        }


        /// <summary>
        /// This method filters out the RoutineRunOn payment types while user selects the certain 
        /// payment chedules od such payment types.
        /// </summary>
        /// <returns>AbstractCollection containing the items for DDCalculationTypes </returns>
        public AbstractCollection GetCalculationTypes()
        {
            // With the payment type's schedule-of-payment flag on, every cached calculation type
            // except the one coded "EXTRAS" is offered; with it off, all of them are offered.
            AbstractCollection calculationTypes = new AbstractCollection();
            // this is to filter out the extra calculations from dirdebit calc types
            // bcoz Extras DdCalculation Type goes with the extra bill of the system so
            // i have to filter it out and only allow the user to play with the fees DD calc 
            // types

            if (this.PaymentType.ScheduleOfPaymentAttribute.Value)
            {
                foreach (FeesDirectDebitCalculationType ddcalc in FeesCache.DirectDebitCalculationTypes)
                {
                    if (ddcalc.CodeAttribute.Value != "EXTRAS")
                        calculationTypes.Add(ddcalc);
                }
            }
            else
            {
                foreach (FeesDirectDebitCalculationType ddcalc in FeesCache.DirectDebitCalculationTypes)
                {
                    calculationTypes.Add(ddcalc);
                }

            }

            return calculationTypes;
        }

        #region     Assign

        /// <summary>
        /// Copies field values from another link, including the ReadOnly state of pupil ref,
        /// correspondence, parental responsibility, payer ref, pupil report and relationship. It
        /// then copies the bill lines and transactions through their own Assign. The role and
        /// ddDetails are not copied.
        /// </summary>
        public virtual void Assign( FeesBillPayerStudent feesBillPayerStudent )
        {
            payerBankAccountId.Value = feesBillPayerStudent.payerBankAccountId.Value;
            pupilForename.Value = feesBillPayerStudent.pupilForename.Value;
            chosenForename.Value = feesBillPayerStudent.chosenForename.Value;
            pupilSurname.Value = feesBillPayerStudent.pupilSurname.Value;
            pupilRef.Value = feesBillPayerStudent.pupilRef.Value;
            pupilRef.ReadOnly = feesBillPayerStudent.pupilRef.ReadOnly;
            copyBills.Value = feesBillPayerStudent.copyBills.Value;
            emailBills.Value = feesBillPayerStudent.emailBills.Value;

            correspondence.Value = feesBillPayerStudent.correspondence.Value;
            correspondence.ReadOnly = feesBillPayerStudent.correspondence.ReadOnly;

            extraPercentageBreakdown.Value = feesBillPayerStudent.extraPercentageBreakdown.Value;
            feesPercentageBreakdown.Value = feesBillPayerStudent.feesPercentageBreakdown.Value;
            osAmount.Value = feesBillPayerStudent.osAmount.Value;
            parentalResposibilty.Value = feesBillPayerStudent.parentalResposibilty.Value;
            parentalResposibilty.ReadOnly = feesBillPayerStudent.parentalResposibilty.ReadOnly;
            payerID.Value = feesBillPayerStudent.payerID.Value;
            payerName.Value = feesBillPayerStudent.payerName.Value;
            payerRef.Value = feesBillPayerStudent.payerRef.Value;
            payerRef.ReadOnly = feesBillPayerStudent.payerRef.ReadOnly;
            payerStudentLinkID.Value = feesBillPayerStudent.payerStudentLinkID.Value;
            paymentType.Value = feesBillPayerStudent.paymentType.Value;
            pupilID.Value = feesBillPayerStudent.pupilID.Value;
            pupilReport.Value = feesBillPayerStudent.pupilReport.Value;
            pupilReport.ReadOnly = feesBillPayerStudent.pupilReport.ReadOnly;
            relationship.Value = feesBillPayerStudent.relationship.Value;
            relationship.ReadOnly = feesBillPayerStudent.relationship.ReadOnly;
            telephone.Value = feesBillPayerStudent.telephone.Value;
            feesStatus.Value = feesBillPayerStudent.feesStatus.Value;
            active.Value = feesBillPayerStudent.ActiveAttribute.Value;
            // The status is copied as well, so a copy of a New link is still New.
            status.Value = feesBillPayerStudent.status.Value;
            canDelete = feesBillPayerStudent.canDelete;
            adno = feesBillPayerStudent.adno;
            totalOtherExtras = feesBillPayerStudent.totalOtherExtras;
            totalOtherFees = feesBillPayerStudent.totalOtherFees;
            paymentIndicator.Value = feesBillPayerStudent.PaymentIndicatorAttribute.Value;
            onHold.Value = feesBillPayerStudent.OnHoldAttribute.Value;
            notes.Value = feesBillPayerStudent.NotesAttribute.Value;
            bankAccount.Value = feesBillPayerStudent.BankAccountAttribute.Value;
            role.Value = feesBillPayerStudent.role.Value;
            payerSurname.Value = feesBillPayerStudent.payerSurname.Value;
            payerForename.Value = feesBillPayerStudent.payerForename.Value;
            priority.Value = feesBillPayerStudent.priority.Value;
            auddisActionDate.Value = feesBillPayerStudent.auddisActionDate.Value;
            auddisIndicator.Value = feesBillPayerStudent.auddisIndicator.Value;
            payerBankAccounts = feesBillPayerStudent.payerBankAccounts;

            //populate other objects
            financialRelationBillLines.Assign(feesBillPayerStudent.financialRelationBillLines);
            financialRelationTransactions.Assign(feesBillPayerStudent.financialRelationTransactions);
            payerOsAmount.Value = feesBillPayerStudent.payerOsAmount.Value;
        }
        #endregion

        #region UndoChanges method

        /// <summary>
        /// Rolls back both the entity's attributes and the direct-debit details.
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges( this );
            ddDetails.UndoChanges();
        }
        #endregion

        #region     ClearChangeFlags
        /// <summary>
        /// Clears the flags on the attributes, the payer bank account collection and the
        /// direct-debit details.
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags( this );
            payerBankAccounts.ClearChangeFlag();
            ddDetails.ClearChangeFlags();
        }

        #endregion     

        #region     Valid

        /// <summary>
        /// The single &amp; evaluates ddDetails.Valid() even when the attribute rules already
        /// failed, so both sets of errors are collected in one pass.
        /// </summary>
        public bool Valid()
        {
            this.Errors.Clear();
            bool pass = AbstractAttribute.Valid( this, Errors );

            pass = pass & ddDetails.Valid();
            Errors.Add( ddDetails.Errors );
            return pass;
        }

        public bool Valid(ValidationErrors errorsCollection)
        {
            this.Errors.Clear();
            bool pass = true;
            // Valid() clears Errors again and fills it. The fee status check below runs only when
            // everything else passed, so at most one extra message is added.
            pass = this.Valid();

            if (pass)
            {
                // A fee status counts as missing when it is null or its ID is zero or less. For
                // example, a placeholder type with ID 0 fails.
                if (this.feesStatus.IsNull || feesStatus.Value.ID <= 0)
                {
                    pass = false;
                    this.Errors.Add(new ValidationError("Fee Status is Required", "", ""));
                } 
            }
            // The errors go into the caller's collection whether the check passed or not.
            errorsCollection.Add(this.Errors);
            return pass;
        }

    

        #endregion     

        #region     Properties
        #region     Changed

        public bool Changed()
        {
            bool changed = false;
            changed = AbstractAttribute.Changed( this ) ||
                ddDetails.Changed();
            // Any status other than Unchanged counts as a change, so New, Updated and Deleted
            // links always report Changed as true, even with no edited attribute.
            if ( this.status.Value != (int)FeesEntityStatusEnum.Unchanged )
                changed = true;
            return changed;
        }
        #endregion 

        #endregion
        #region     SetUpdateStatus
        public void SetUpdateStatus()
        {
            // New and Deleted are kept, so a link that is still unsaved or marked for removal
            // keeps that status; any other status becomes Updated. For example, Unchanged becomes
            // Updated, while New stays New.
            status.Value = status.Value == (int)FeesEntityStatusEnum.New ||
                status.Value == (int)FeesEntityStatusEnum.Deleted ? status.Value :
                (int)FeesEntityStatusEnum.Updated;
        }
        #endregion

        /// <summary>
        /// Method to generate the XML. The xml format here is very specific. In this case I am using Add.
        /// It may be required to make Add more generic !!!
        /// </summary>
        /// <param name="xmlParameter">XMLParameters object which contains parameter information</param>
        public void GenerateXML( DatabaseXMLParameter xmlParameter )
        {
            // The values are given in the same order as the names from GetXMLColumnNames, eighteen
            // of each, so adding or moving one means the same change at the same position in both.
            // Booleans are written as 1 or 0, and the bank account and payment indicator as their
            // IDs, or null when none is selected.
            xmlParameter.AppendData(
                PayerStudentLinkIDAttribute,
                PayerIDAttribute,
                PupilIDAttribute,
                PaymentTypeAttribute,
                this.BankAccountAttribute.Value != null ? this.BankAccountAttribute.Value.ID : (int?)null,
                FeesPercentageBreakdownAttribute,
                ExtraPercentageBreakdownAttribute,
                CopyBillsAttribute.Value ? 1 : 0,
                EmailBillsAttribute.Value ? 1 : 0,
                FeesStatusAttribute,
                ddDetails.AuddisCodeAttribute,
                OnHoldAttribute.Value ? 1 : 0,
                ActiveAttribute.Value ? 1 : 0,
                PupilRefAttribute	,
                StatusAttribute,
                this.PaymentIndicatorAttribute.Value != null ? this.PaymentIndicatorAttribute.Value.ID : (int?)null,
                NotesAttribute.Value,
                AuddisIndicatorAttribute
                       
                );
        }

        public static string[] GetXMLColumnNames()
        {
            // Column names for the values GenerateXML writes, listed in the same order as those
            // values.
            return new string[] {
                                    "payer_student_link_id",
                                    "bill_payer_id",
                                    "student_id",
                                    "payment_type_id",
                                    "payer_bank_account_id",
                                    "split_percentage_fees",
                                    "split_percentage_extra",
                                    "copy_bills",
                                    "email_bill",
                                    "financial_relation_type_id",
                                    "auddis_code_id",
                                    "direct_debit_on_hold",
                                    "active",
                                    "pupil_ref",
                                    "status",
                                    "payment_indicator",
                                    "notes",
                                     "auddis_indicator"
                                };
        }

        #region     IIDCodeDescription members
        public string Description
        {
            get
            {
                // The text shown depends on the role: a BillPayer link shows the pupil's name, a
                // Student or RAStudent link shows the payer's name, and any other role shows an
                // empty string.
                if ( this.billPayerStudentEnum == FeesBillPayerStudentEnum.BillPayer ) //billpayer
                {
                    return this.PupilForenameAttribute.Value.ToString() + " " + this.PupilSurnameAttribute.Value.ToString();
                }
                else if ( billPayerStudentEnum == FeesBillPayerStudentEnum.Student ||
                    billPayerStudentEnum == FeesBillPayerStudentEnum.RAStudent )
                {
                    return this.PayerNameAttribute.Value.ToString();
                }
                else
                {
                    return "";
                }
            }
            set { }
        }

        /// <summary>
        /// The same value as the link ID, so a new link reports its temporary negative number until
        /// an ID is loaded or set.
        /// </summary>
        public int ID
        {
            get { return this.PayerStudentLinkIDAttribute.Value; }
            set { this.PayerStudentLinkIDAttribute.Value = value; }
        }

        public string Code
        {
            // The link ID as text, for example "-3" for a new link. Values given to the setter are
            // ignored.
            get { return this.PayerStudentLinkIDAttribute.Value.ToString(); }
            set { }
        }
        #endregion     

        public override string ToString()
        {
            // Uses the role-dependent Description, so the same link shows differently as a bill
            // payer or as a student entry.
            return Description;
        }

        #region     Event Methods

        void RelationTypeAttribute_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
        {
            // The relationship is probably null if (a) it's a new bill payer and (b) the details are
            // imported from the RA - don't bother doing this.
            if ((relationshipReference != null) 
                && !(relationshipReference.IsNull))
            {
                // Mirrors the relation type's description as text, then clears the change flag so
                // that this derived value does not make the entity look edited.
                this.relationship.Value = relationshipReference.Value.Description;
                this.relationship.ClearChangeFlag();
            }
        }

        /// <summary>
        /// Only ever sets the flag to false; true comes from the constructors and displayNew. An
        /// attached bill line is checked first, and transactions are checked only while the flag is
        /// still true.
        /// </summary>
        private void CanRelationBeDeleted()
        {
            if (financialRelationBillLines != null && financialRelationBillLines.Value.Count > 0)
            {
                canDelete.Value = false;

            }
            if (this.canDelete.Value && financialRelationTransactions != null && financialRelationTransactions.Value.Count > 0)
            {
                canDelete.Value = false;

            }
            // The result is derived, so its change flag is cleared to keep it out of Changed.
            this.canDelete.ClearChangeFlag();
        }

        /// <summary>
        /// For example, posted bill lines of 300 and posted transactions allocating 150 in credit
        /// and 20 in debit give transactions of 130, so the balance is 300 - 130 = 170.
        /// </summary>
        private void getOSBalance()
        {
            double bal = 0;

            // The outstanding balance is the posted bill lines less the posted transactions
            // allocated to them (a debit counts negative there, so it adds to the balance).
            bal = GetSUMOfBillTransactions() - GetSUMOfTransactions();
    
            osBalance.Value = bal;
            osBalance.ClearChangeFlag();
        }

        /// <summary>
        /// This method returns the Outstanding amount to collect for a bill
        /// </summary>
        /// <param name="studentPayerLinkId">pass in a studentPayerLinkId to filter out OS bill for a student</param>
        /// <returns></returns>
        public DoubleAttribute GetFinancialRelationOSBalance(int studentPayerLinkId)
        {
            // Works per link ID rather than for the whole link. The per-link transaction sum
            // already counts credits as negative, so it is added to the bill sum here. For
            // example, a posted bill of 200 and a posted credit of 150 give 200 + (-150) = 50.
            double billBalance = 0;
            double transBalance = 0;

            billBalance = GetSUMOfBillTransactions(studentPayerLinkId);
            transBalance = GetSUMOfTransactions(studentPayerLinkId);
            financialRelationOSBalance.Value = billBalance + transBalance;
            financialRelationOSBalance.ClearChangeFlag();
            return financialRelationOSBalance;
        }

        /// <summary>
        /// Sums only posted bill lines, those with a post date. Each line counts its amount plus
        /// VAT, and an empty amount or VAT counts as 0. For example, a posted charge of 100 with
        /// VAT of 20 and a posted credit of 30 give 120 - 30 = 90, while unposted lines add
        /// nothing.
        /// </summary>
        private double GetSUMOfBillTransactions()
        {
            double totalBill = 0;
            if ( this.financialRelationBillLines != null && this.financialRelationBillLines.Value.Count > 0 )
            {
                foreach ( FeesApplyChargeBillLine feesBill in financialRelationBillLines.Value )
                {
                // if this facility is used and there's a FeesTransaction, then the balance
                // will not be correct, 
                // Doesn't matter if it's confirmed or not - the bill must prelly be confirmed for 
                // this facility to be used
                    
                    if ( !feesBill.PostDateAttribute.IsNull )
                    {
                        if ( feesBill.ChargeCode != null )
                        {
                            // CREDIT and CEXTRA charge types reduce the total; every other type
                            // adds to it.
                            if ( ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ) || ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CEXTRA" ) )
                            {
                                // multiplying by minus 1: since it's a credit - have to decerase the balance
                                totalBill += -1 * ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += -1 * ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                            else
                            {
                                totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                        }
                        else // what is a feesBill without a ChargeCode!!! it occurs quite often if the parameters are not set up.
                        {
                            totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                            totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                        }
                    }
                }
            }
            totalBillAmount.Value = totalBill;
            totalBillAmount.ClearChangeFlag();
            return totalBill;
        }

        /// <summary>
        /// Same rules as the version without a parameter, but it keeps only lines whose pupil's
        /// StudentPayerLinkId equals the given ID. It also writes its result into totalBillAmount,
        /// which the TotalBillAmount property works out again on its next read.
        /// </summary>
        private double GetSUMOfBillTransactions( int studentPayerLinkId )
        {
            double totalBill = 0;
            if ( this.financialRelationBillLines != null && this.financialRelationBillLines.Value.Count > 0 )
            {
                foreach ( FeesApplyChargeBillLine feesBill in this.financialRelationBillLines.Value )
                {
                    // if this facility is used and there's a FeesTransaction, then the balance
                    // will not be correct, 
                    // Doesn't matter if it's confirmed or not - the bill must prelly be confirmed for 
                    // this facility to be used
                    if ( !feesBill.PostDateAttribute.IsNull && studentPayerLinkId == feesBill.Pupil.StudentPayerLinkId )
                    {

                        if ( feesBill.ChargeCode != null )
                        {
                            if ( ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ) || ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CEXTRA" ) )
                            {
                                // multiplying by minus 1: since it's a credit - have to decerase the balance
                                totalBill += -1 * ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += -1 * ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                            else
                            {
                                totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                        }
                        else // what is a feesBill without a ChargeCode!!! it occurs quite often if the parameters are not set up.
                        {
                            totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                            totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                        }
                    }
                }
            }

            totalBillAmount.Value = totalBill;
            totalBillAmount.ClearChangeFlag();
            return totalBill;
        }

        /// <summary>
        /// Mirror of GetSUMOfBillTransactions for lines without a post date, so it shows charges
        /// still waiting to be posted. The result is stored in osCharge for the OSCharge property.
        /// </summary>
        private double GetSUMOfOSBills()
        {
            double totalBill = 0;
            if ( this.financialRelationBillLines != null && this.financialRelationBillLines.Value.Count > 0 )
            {
                foreach ( FeesApplyChargeBillLine feesBill in this.financialRelationBillLines.Value )
                {
                    // if this facility is used and there's a FeesTransaction, then the balance
                    // will not be correct, 
                    // Doesn't matter if it's confirmed or not - the bill must prelly be confirmed for 
                    // this facility to be used
                    if ( feesBill.PostDateAttribute.IsNull )
                    {
                        if ( feesBill.ChargeCode != null )
                        {
                            if ( ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ) || ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CEXTRA" ) )
                            {
                                // multiplying by minus 1: since it's a credit - have to decerase the balance
                                totalBill += -1 * ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += -1 * ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                            else
                            {
                                totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                        }
                        else // what is a feesBill without a ChargeCode!!! it occurs quite often if the parameters are not set up.
                        {
                            totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                            totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                        }
                    }
                }
            }
            osCharge.Value = totalBill;
            osCharge.ClearChangeFlag();
            return totalBill;
        }

        /// <summary>
        /// Unposted lines for one link ID only, matched through each line's pupil. The result also
        /// overwrites osCharge.
        /// </summary>
        private double GetSUMOfOSBills( int studentPayerLinkId )
        {
            double totalBill = 0;
            if ( this.financialRelationBillLines != null && this.financialRelationBillLines.Value.Count > 0 )
            {
                foreach ( FeesApplyChargeBillLine feesBill in this.financialRelationBillLines.Value )
                {
                    // if this facility is used and there's a FeesTransaction, then the balance
                    // will not be correct, 
                    // Doesn't matter if it's confirmed or not - the bill must prelly be confirmed for 
                    // this facility to be used
                    if ( feesBill.PostDateAttribute.IsNull && studentPayerLinkId == feesBill.Pupil.StudentPayerLinkId )
                    {

                        if ( feesBill.ChargeCode != null )
                        {
                            if ( ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ) || ( feesBill.ChargeCode.TypeAttribute.Value.Code == "CEXTRA" ) )
                            {
                                // multiplying by minus 1: since it's a credit - have to decerase the balance
                                totalBill += -1 * ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += -1 * ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                            else
                            {
                                totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                                totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                            }
                        }
                        else // what is a feesBill without a ChargeCode!!! it occurs quite often if the parameters are not set up.
                        {
                            totalBill += ( feesBill.AmountAttribute.IsNull ? 0 : feesBill.AmountAttribute.Value );
                            totalBill += ( feesBill.VatAmountAttribute.IsNull ? 0 : feesBill.VatAmountAttribute.Value );
                        }
                    }
                }
            }
            osCharge.Value = totalBill;
            osCharge.ClearChangeFlag();
            return totalBill;
        }
        /// <summary>
        /// Some of the transactions can have negative amounts so we need to check for that too.
        /// </summary>
        /// <returns></returns>
        private double GetSUMOfTransactions()
        {
            // Counts only posted transactions that have a student ID, using the allocated amount.
            // For example, a credit with 50 allocated and a debit with 10 allocated give 50 - 10 =
            // 40.
            double totalTransaction = 0;

            if (this.financialRelationTransactions != null && this.financialRelationTransactions.Value.Count > 0)
            {
                foreach (FeesTransaction feesTransaction in this.financialRelationTransactions.Value)
                {
                    /*null student was making this all screwy - still errors:nedd to be analysed.
                     * So I have put a check that it mustn't be null */

                    if (!feesTransaction.StudentIDAttribute.IsNull)
                    {
                        if (feesTransaction.Posted == true)
                        {
                            // Here only DEBIT is negative, which is the opposite of the per-link
                            // version below; that is why getOSBalance subtracts this sum while
                            // GetFinancialRelationOSBalance adds its own.
                            if (feesTransaction.TransactionBaseTypeAttribute.Value.Code == "DEBIT")
                            {
                                // multiplying by minus 1: since it's a debit - have to decerase the balance
                                totalTransaction += -1 * (feesTransaction.AmountAllocatedAttribute.IsNull ? 0 : feesTransaction.AmountAllocatedAttribute.Value);
                            }
                            else
                            {
                                totalTransaction += (feesTransaction.AmountAllocatedAttribute.IsNull ? 0 : feesTransaction.AmountAllocatedAttribute.Value);
                            }
                        }
                    }
                }
            }
            totalTransactionAmount.Value = totalTransaction;
            totalTransactionAmount.ClearChangeFlag();
            return totalTransaction;
        }

        /// <summary>
        /// Differs from the version without a parameter in several ways. It filters by
        /// PayerStudentLinkId, uses Amount instead of AmountAllocated, skips receipt type "B", and
        /// counts CREDIT and CEXTRA as negative. Its result also overwrites totalTransactionAmount.
        /// </summary>
        private double GetSUMOfTransactions(int studentPayerLinkId)
        {
            double totalTransaction = 0;

            if (this.financialRelationTransactions != null && this.financialRelationTransactions.Value.Count > 0)
            {
                foreach (FeesTransaction feesTransaction in this.financialRelationTransactions.Value)
                {
                    if (!feesTransaction.StudentIDAttribute.IsNull && feesTransaction.PayerStudentLinkId == studentPayerLinkId)
                    {
                        // Transactions whose receipt type is "B" are left out, as are unposted
                        // ones.
                        if ( feesTransaction.Posted == true && feesTransaction.ReceiptTypeAttribute.Value != "B")
                        {
                            if ( feesTransaction.TransactionBaseTypeAttribute.Value.Code == "CREDIT" || feesTransaction.TransactionBaseTypeAttribute.Value.Code == "CEXTRA" )
                            {
                                // multiplying by minus 1: since it's a credit - have to decerase the balance
                                totalTransaction += -1 * ( feesTransaction.AmountAttribute.IsNull ? 0 : feesTransaction.AmountAttribute.Value );
                            }
                            else
                            {
                                totalTransaction += ( feesTransaction.AmountAttribute.IsNull ? 0 : feesTransaction.AmountAttribute.Value );
                            }
                        }
                    }
                }
            }
            totalTransactionAmount.Value = totalTransaction;
            totalTransactionAmount.ClearChangeFlag();
            return totalTransaction;
        }
        #endregion

        public DoubleAttribute GetSUMOfUnAllocatedTransactions()
        {
            // A fresh attribute is made on each call, limited to 0 through 9,999,999.99 with two
            // decimals, so callers get their own result object.
            DoubleAttribute totalAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.DomainA);
            foreach (FeesTransaction feesTransaction in this.financialRelationTransactions.Value)
            {
                // Covers every attached transaction whatever its student or link, keeping only
                // posted ones whose receipt type is not "B". CREDIT and CEXTRA amounts subtract
                // and all others add.
                if (feesTransaction.ReceiptTypeAttribute.Value != "B" && feesTransaction.Posted == true)
                {

                    if (feesTransaction.TransactionBaseTypeAttribute.Value.Code == "CREDIT" || feesTransaction.TransactionBaseTypeAttribute.Value.Code == "CEXTRA")
                    {
                        // multiplying by minus 1: since it's a credit - have to decerase the balance
                        totalAmount.Value = totalAmount.Value + (-1 * (feesTransaction.AmountAttribute.IsNull ? 0 : feesTransaction.Amount));
                    }
                    else
                    {
                        totalAmount.Value = totalAmount.Value + (feesTransaction.AmountAttribute.IsNull ? 0 : feesTransaction.Amount);
                    }
                }
            }
            totalAmount.ClearChangeFlag();
            return totalAmount;
        }

        /// <summary>
        /// Used as the bank account's valid-values source. It builds a new list on each call from
        /// payerBankAccounts, keeping only accounts whose PayerID matches this link's payer. For
        /// example, accounts for payers 5 and 7 with PayerID 5 give only payer 5's accounts.
        /// </summary>
        public AbstractCollection GetBankAccounts()
        {
            AbstractCollection bankAccounts = new AbstractCollection();

            foreach (FeesPayerBankAccount pba in this.payerBankAccounts.Value)
            {
                if (pba.PayerID == this.PayerID)
                {
                    bankAccounts.Add(pba);
                }
            }

            return bankAccounts;
        }

        /// <summary>
        /// Static, because the paymentIndicator field initializer refers to it before any instance
        /// exists. It returns every cached payment indicator except the one coded "18".
        /// </summary>
        public static AbstractCollection GetPaymentIndicators()
        {
            AbstractCollection pis = new AbstractCollection();

            //Filter out the AutoInvoice
            foreach (FeesPaymentIndicator pi in FeesCache.PaymentIndicators)
            {
                if ( pi.CodeAttribute.Value != "18")
                {
                    pis.Add(pi);

                }
            }

            return pis;
        }

        /// <summary>
        /// Adds each given account to the existing collection rather than replacing it, then clears
        /// the collection's change flag so that the loaded accounts do not count as pending
        /// changes.
        /// </summary>
        private void populateBankAccounts(FeesPayerBankAccounts payerAccounts)
        {
            foreach (FeesPayerBankAccount pba in payerAccounts.Value)
            {
                payerBankAccounts.Add(pba);
            }
            payerBankAccounts.ClearChangeFlag();
        }
    }
}
