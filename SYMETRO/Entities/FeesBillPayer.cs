/*
 * Gathers everything loaded for one fees bill payer: the payer summary, linked students, bill
 * lines, transactions, bank accounts, instalments, contact details, linked communications and
 * special arrangements. Populate builds these parts from a DataTableCollection, finding each table
 * by a fixed position constant. It then refreshes the single-student pane copy from the student
 * collection and clears change flags. Before a save, callers use Valid and Changed. Valid first
 * copies the pane back into the collection, and Changed can set the payer Status so a save command
 * goes out. UndoChanges reverts each part, while GetOSBalance and SetInstalmentValues compute
 * money figures from the loaded collections.
 */
using System;
using System.Collections.Generic;

using SYMETRO.Entities.Admissions;

namespace SYMETRO.Entities
{
  /// <summary>
  /// Its ID and Description come from the payer summary held in billPayer, so they follow whichever
  /// summary object Populate or Assign left in place.
  /// </summary>
  public class FeesBillPayer : IIDEntity
  {
    #region Member Variables.
    /// <summary>
    /// Positions of result tables read by Populate. Table 13 is read only when
    /// FeesCache.USE_STANDING_ORDERS is set. Tables 14 and 16 are loaded only when present and
    /// non-empty; otherwise their collections stay empty.
    /// </summary>
    private int TABLE_PAYER_STUDENT_STANDORDER = 13;
    private int TABLE_COMMUNICATIONS_DETAILS = 14;
    private static int TABLE_CANCELLED_BILLS = 15;
    private static int TABLE_SPL_ARRANGEMENTS = 16;

    /// <summary>
    /// Fixed positions within the table collection. Table 0 holds the payer row, and Populate reads
    /// the other tables only when that table has at least one row.
    /// </summary>
    private const int TABLE_BILL_PAYER = 0;
    private const int TABLE_PAYER_BANKS = 1;
    private const int TABLE_PAYER_STUDENT = 2;
    private const int TABLE_PAYER_STUDENT_BILLS = 3;
    private const int TABLE_PAYER_STUDENT_BILLS_NOTES = 4;
    private const int TABLE_PAYER_STUDENT_TRANSACTIONS = 5;
    private const int TABLE_PAYER_STUDENT_CREDITS = 6;
    private const int TABLE_PAYER_STUDENT_DISPUTE_BILL = 7;
    private const int TABLE_STUD_CONTACT_EMAIL = 7;
    private const int TABLE_STUD_CONTACT_TELEPHONE = 8;
    private const int TABLE_STUD_CONTACT_RESIDENCE = 9;
    private const int TABLE_STUD_CONTACT_ADDRESS = 10;
    private const int TABLE_PAYER_STUDENT_DD = 11;
    private const int TABLE_INSTALMENT_DATES = 12;
    /// <summary>
    /// Filled by Valid and validateEmailBill, and emptied at the start of every Valid call, so it
    /// only ever holds the results of the latest check.
    /// </summary>
    private ValidationErrors errors = new ValidationErrors();

    private FeesBillPayerSummary billPayer;
    private FeesBillPayerStudents billPayerStudents;
    /// <summary>
    /// The student shown in the single-student pane. It is matched to an entry in billPayerStudents
    /// by PupilID and synced in both directions by the private copy helpers.
    /// </summary>
    private FeesBillPayerStudent billPayerStudent;
    private FeesApplyChargeBillLines applyChargeBillLines;
    private FeesApplyChargeBillLines cancelledChargeBillLines;
    private FeesTransactions disputedTransactions;
    private FeesPayerBankAccounts payerBankAccounts;
    private FeesStandingOrderSummarys standingOrderSummarys;
    private FeesDirectDebitPaymentSchedules directDebitPaymentSchedules;
    private FeesBillNotesSummarys billNotesSummarys;
    private FeesTransactions transactions;
    private FeesDebitCreditTransactionLinks transactionLinks;
    private PersonAddressCollection billPayerAddressCollection;
    /// <summary>
    /// Filled from the direct debit tables only when FeesCache.USE_DIRECT_DEBITS is set; otherwise
    /// Populate leaves it empty.
    /// </summary>
    private FeesInstalments insatlments;
    private FeesScheduleCollectionDates insatlmentDates;
    private FeesSpecialArrangements specialArrangements;

    /// <summary>
    /// Accepts values from 0 up to Int32.MaxValue.
    /// </summary>
    private IntegerAttribute personId = new IntegerAttribute(0, Int32.MaxValue);
    private EntityAttribute students = new EntityAttribute();
    private EntityAttribute typeOfBill = new EntityAttribute();
    private EntityAttribute term = new EntityAttribute();
    /// <summary>
    /// This date range, the transaction dates, term, students and payment type act as filter
    /// values. Changed clears their flags first, so edits to the filters do not count as unsaved
    /// changes on their own.
    /// </summary>
    private DateAttribute billFromDate = new DateAttribute();
    private DateAttribute billToDate = new DateAttribute();
    private EntityAttribute typeOfTransaction = new EntityAttribute();
    private DateAttribute transFromDate = new DateAttribute();
    private DateAttribute transToDate = new DateAttribute();
    private EntityAttribute paymentType = new EntityAttribute();
    private EntityAttribute relationship = new EntityAttribute();
    private EntityAttribute defaultFrequency = new EntityAttribute();

    private CommunicationSummaries m_LinkedCommunications = new CommunicationSummaries();
    /// <summary>
    /// Text used only by ToCommunicationLinkedEntity to label the linked entity it builds.
    /// </summary>
    private const string FEES = "FEES";
    private const string FEES_BILL_PAYER = "FEES BILL PAYER";
    private const string FEES_COMMUNICATION = "Fees Communication for ";

    /// <summary>
    /// Populate replaces this with an object built from the email and telephone tables, so outside
    /// references to the old object stop tracking this payer after a reload.
    /// </summary>
    protected Communication communication = new Communication(InformationDomainEnum.FeesCommunication);
    #endregion

    #region Constructor.

    /// <summary>
    /// Starts with every part empty, the transaction date range set to today and the bill date
    /// range null. ClearChangeFlags runs last so that none of these defaults count as edits; it
    /// also sets the payer Status to Updated.
    /// </summary>
    public FeesBillPayer()
    {
      billPayer = new FeesBillPayerSummary();
      billPayerStudent = new FeesBillPayerStudent();
      billPayerStudents = new FeesBillPayerStudents();
      applyChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default);
      cancelledChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default);
      disputedTransactions = new FeesTransactions(InformationDomainEnum.Default);
      payerBankAccounts = new FeesPayerBankAccounts();
      standingOrderSummarys = new FeesStandingOrderSummarys();
      directDebitPaymentSchedules = new FeesDirectDebitPaymentSchedules();
      billNotesSummarys = new FeesBillNotesSummarys();
      transactions = new FeesTransactions(InformationDomainEnum.Default);
      transactionLinks = new FeesDebitCreditTransactionLinks();
      communication = new Communication(InformationDomainEnum.FeesCommunication);
      billPayerAddressCollection = new PersonAddressCollection();
      insatlments = new FeesInstalments(InformationDomainEnum.Default);
      insatlmentDates = new FeesScheduleCollectionDates(InformationDomainEnum.Default);
      m_LinkedCommunications = new CommunicationSummaries();
      specialArrangements = new FeesSpecialArrangements(InformationDomainEnum.Default);

      if (transFromDate.IsNull)
      {
        transFromDate.Value = DateTime.Today;        
      }
      transToDate.Value = DateTime.Today;
      // Unlike the transaction range, the bill range starts with no value.
      billFromDate.IsNull = true;
      billToDate.IsNull =true;

      // This must follow the default assignments above, or Changed would report a fresh object as
      // edited.
      ClearChangeFlags();
    }
    #endregion

    #region Properties.
    /// <summary>
    /// Read after Valid to show why validation failed.
    /// </summary>
    public ValidationErrors Errors
    {
      get { return errors; }
      set { errors = value; }
    }


    public IntegerAttribute PersonIDAttribute
    {
      get { return personId; }
    }

    public int PersonID
    {
      get { return personId.Value; }
    }


    public EntityAttribute StudentsAttribute
    {
      get { return students; }
    }

    public EntityAttribute TypeOfBillAttribute
    {
      get { return typeOfBill; }
    }

    public EntityAttribute TermAttribute
    {
      get { return term; }
    }

    public DateAttribute BillFromDateAttribute
    {
      get { return billFromDate; }
      set { billFromDate = value; }
    }

    public DateAttribute BillToDateAttribute
    {
      get { return billToDate; }
      set { billToDate = value; }
    }

    public EntityAttribute TypeOfTransactionAttribute
    {
      get { return typeOfTransaction; }
    }

    public DateAttribute TransFromDateAttribute
    {
      get { return transFromDate; }
      set { transFromDate = value; }
    }

    public DateAttribute TransToDateAttribute
    {
      get { return transToDate; }
      set { transToDate = value; }
    }

    public EntityAttribute PaymentTypeAttribute
    {
      get { return paymentType; }
    }

    public EntityAttribute RelationshipAttribute
    {
      get { return relationship; }
    }

    public EntityAttribute DefaultFrequencyAttribute
    {
      get { return defaultFrequency; }
    }

    /// <summary>
    /// Populate and Assign replace the object behind this property, so a caller should read it
    /// again after either call rather than keep an old reference.
    /// </summary>
    public FeesBillPayerSummary BillPayer
    {
      get { return billPayer; }
    }

    public FeesBillPayerStudents BillPayerStudents
    {
      get { return billPayerStudents; }
    }

    public FeesApplyChargeBillLines ApplyChargeBillLines
    {
      get { return applyChargeBillLines; }
    }

    public FeesApplyChargeBillLines CancelledChargeBillLines
    {
      get { return cancelledChargeBillLines; }
    }

    public FeesTransactions DisputedTransactions
    {
      get { return disputedTransactions; }
    }

    public FeesPayerBankAccounts PayerBankAccounts
    {
      get { return payerBankAccounts; }
      set { payerBankAccounts = value; }
    }

    public FeesStandingOrderSummarys StandingOrderSummarys
    {
      get { return standingOrderSummarys; }
    }

    public FeesDirectDebitPaymentSchedules DirectDebitPaymentSchedules
    {
      get { return directDebitPaymentSchedules; }
    }

    public FeesBillNotesSummarys BillNotesSummarys
    {
      get { return billNotesSummarys; }
    }

    public FeesTransactions Transactions
    {
      get { return transactions; }
    }

    public FeesDebitCreditTransactionLinks TransactionLinks
    {
      get { return transactionLinks; }
    }

    public PersonAddressCollection BillPayerAddressCollection
    {
      get { return billPayerAddressCollection; }
      set { billPayerAddressCollection = value; }
    }

    /// <summary>
    /// Pane copy of one student. Edits made here reach the matching collection entry only when
    /// Valid copies them back.
    /// </summary>
    public FeesBillPayerStudent FeesBillPayerStudent
    {
      get { return billPayerStudent; }
    }

    public FeesInstalments Instalments
    {
      get { return insatlments; }
      set { insatlments = value; }
    }

    public FeesScheduleCollectionDates InstalmentDates
    {
      get { return insatlmentDates; }
      set { insatlmentDates = value; }
    }

    public CommunicationSummaries LinkedCommunications
    {
      get { return m_LinkedCommunications; }
      set { m_LinkedCommunications = value; }
    }

    public FeesSpecialArrangements SpecialArrangements
    {
      get { return specialArrangements; }
      set { specialArrangements = value; }
    }

    public Communication Communication
    {
      get { return communication; }
      set { communication = value; }
    }
    #endregion

    #region Client Methods

    #region Assignment.
    /// <summary>
    /// Copies the payer summary, the student collection, the pane student and status from the
    /// source. Emails, phones, addresses and bank accounts are added to this object's current lists
    /// without clearing them first, so calling it twice adds the items twice. Bill lines,
    /// transactions, instalments, links and special arrangements keep this object's values.
    /// </summary>
    public virtual void Assign(FeesBillPayer copyThis)
    {
      this.billPayer.Assign(copyThis.billPayer);
      this.billPayerStudents.AssignBillPayerStudentCollection(copyThis.billPayerStudents);

      // The pane student is replaced with a fresh object only when the source has one; otherwise
      // the current pane copy stays.
      if (copyThis.billPayerStudent != null)
      {
        billPayerStudent = new FeesBillPayerStudent();
        this.billPayerStudent.Assign(copyThis.billPayerStudent);
      }

      this.billPayer.Status = copyThis.billPayer.Status;

      foreach (EMail email in copyThis.Communication.Emails.Value)
        this.communication.Emails.Add(email);

      foreach (Telephone telephone in copyThis.Communication.Phones.Value)
        this.communication.Phones.Add(telephone);

      foreach (PersonAddress personAddress in copyThis.billPayerAddressCollection)
        this.billPayerAddressCollection.Add(personAddress);

      foreach (FeesPayerBankAccount account in copyThis.payerBankAccounts.Value)
        this.payerBankAccounts.Add(account);
    }
    #endregion

    /// <summary>
    /// Rebuilds every part from the tables. If table 0 has no rows, every part is reset to empty
    /// instead. Either way, change flags are then cleared, and an empty payment type or fee status
    /// is filled from FeesCache.ParameterSetting.
    /// </summary>
    public void Populate(System.Data.DataTableCollection dtc)
    {
      if (dtc[TABLE_BILL_PAYER].Rows.Count > 0)
      {
        this.billPayer = new FeesBillPayerSummary(dtc[TABLE_BILL_PAYER].Rows[0]);
        this.payerBankAccounts = new FeesPayerBankAccounts(dtc[TABLE_PAYER_BANKS]);

        // The three tables are copied because a DataTable can belong to only one DataSet, and
        // adding the originals would fail while they sit in dtc. In the set, index 0 is students,
        // 1 is transactions and 2 is bills.
        System.Data.DataSet ds = new System.Data.DataSet();
        ds.Tables.Add(dtc[TABLE_PAYER_STUDENT].Copy());
        ds.Tables.Add(dtc[TABLE_PAYER_STUDENT_TRANSACTIONS].Copy());
        ds.Tables.Add(dtc[TABLE_PAYER_STUDENT_BILLS].Copy());

        // Built from the bills copy at index 2 of the DataSet. The same object feeds both the
        // student collection and the bill lines, so both see the same chargeable students.
        FeesChargeableStudents chargeableStudents = new FeesChargeableStudents();
        chargeableStudents.Populate(ds.Tables[2]);
        this.billPayerStudents.PopulateForFeesStudentDetailUI(ds, FeesBillPayerStudentEnum.BillPayer, this.payerBankAccounts, chargeableStudents);
        
        this.applyChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default);
        this.applyChargeBillLines.PopulateForFeesStudentDetailUI(dtc[TABLE_PAYER_STUDENT_BILLS], chargeableStudents);

        this.cancelledChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default, dtc[TABLE_CANCELLED_BILLS]);
        this.transactions = new FeesTransactions(InformationDomainEnum.Default, dtc[TABLE_PAYER_STUDENT_TRANSACTIONS]);
        this.transactionLinks = new FeesDebitCreditTransactionLinks(dtc[6]);
        this.billNotesSummarys = new FeesBillNotesSummarys(dtc[TABLE_PAYER_STUDENT_BILLS_NOTES]);
        this.communication = new Communication(InformationDomainEnum.FeesCommunication, dtc[TABLE_STUD_CONTACT_EMAIL], dtc[TABLE_STUD_CONTACT_TELEPHONE]);
        this.billPayerAddressCollection.Load(dtc[9], dtc[TABLE_STUD_CONTACT_ADDRESS], PersonType.BillPayer);

        // When direct debits are off, the instalment tables are not read at all and both
        // collections start empty.
        if (FeesCache.USE_DIRECT_DEBITS)
        {
          this.insatlments = new FeesInstalments(InformationDomainEnum.Default, dtc[TABLE_PAYER_STUDENT_DD]);
          this.insatlmentDates = new FeesScheduleCollectionDates(InformationDomainEnum.Default, dtc[TABLE_INSTALMENT_DATES]);
        }
        else
        {
          this.insatlments = new FeesInstalments(InformationDomainEnum.Default);
          this.insatlmentDates = new FeesScheduleCollectionDates(InformationDomainEnum.Default);
        }

        if (FeesCache.USE_STANDING_ORDERS)
        {
          this.standingOrderSummarys = new FeesStandingOrderSummarys(dtc[TABLE_PAYER_STUDENT_STANDORDER]);
        }
        else
        {
          this.standingOrderSummarys = new FeesStandingOrderSummarys();
        }

        // Must run after billPayerStudents is rebuilt. The pane keeps its current PupilID and
        // takes its data from the matching new collection entry; if no entry matches, the pane is
        // left as it was.
        this.resAssignSingleBillPayerStudentFromCollection();
        this.m_LinkedCommunications = new CommunicationSummaries();
        // A missing or empty table leaves the linked communications collection empty rather than
        // failing.
        if (dtc[TABLE_COMMUNICATIONS_DETAILS] != null && dtc[TABLE_COMMUNICATIONS_DETAILS].Rows.Count > 0)
        {
          this.m_LinkedCommunications.Populate(dtc[TABLE_COMMUNICATIONS_DETAILS]);
        }

        this.specialArrangements = new FeesSpecialArrangements(InformationDomainEnum.Default);
        if (dtc[TABLE_SPL_ARRANGEMENTS] != null && dtc[TABLE_SPL_ARRANGEMENTS].Rows.Count > 0)
        {
          this.specialArrangements.Populate(dtc[TABLE_SPL_ARRANGEMENTS]);
        }
      }
      else
      {
        // With no payer row, every part, including the pane student, is replaced by an empty
        // instance so no data from a previous payer remains.
        this.billPayer = new FeesBillPayerSummary();
        this.billPayerStudents = new FeesBillPayerStudents();
        this.payerBankAccounts = new FeesPayerBankAccounts();
        this.applyChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default);
        this.cancelledChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Default);
        this.transactions = new FeesTransactions(InformationDomainEnum.Default);
        this.transactionLinks = new FeesDebitCreditTransactionLinks();
        this.standingOrderSummarys = new FeesStandingOrderSummarys();
        this.directDebitPaymentSchedules = new FeesDirectDebitPaymentSchedules();
        this.billNotesSummarys = new FeesBillNotesSummarys();
        this.disputedTransactions = new FeesTransactions(InformationDomainEnum.Default);
        this.communication = new Communication(InformationDomainEnum.FeesCommunication);
        this.billPayerAddressCollection = new PersonAddressCollection();
        this.billPayerStudent = new FeesBillPayerStudent();
        this.insatlments = new FeesInstalments(InformationDomainEnum.Default);
        this.insatlmentDates = new FeesScheduleCollectionDates(InformationDomainEnum.Default);
        this.m_LinkedCommunications = new CommunicationSummaries();
        this.specialArrangements = new FeesSpecialArrangements(InformationDomainEnum.Default);
      }

      // Flags are cleared here so freshly loaded values are not treated as edits. The defaults
      // below fill only values that are still empty.
      this.ClearChangeFlags();

      if (this.paymentType.IsNull)
        this.paymentType.Value = FeesCache.ParameterSetting.FeesPaymentType;

      if (this.billPayerStudent.FeeStatus == null)
        this.billPayerStudent.FeesStatusAttribute.Value = FeesCache.ParameterSetting.FinancialRelationType;
    }
    /// <summary>
    /// Adds up posted charge lines for the given payer, treating CREDIT charges as negative, then
    /// subtracts what posted transactions for that payer have allocated. Example: a posted 100
    /// charge and a posted 20 credit give 80; a posted non-debit transaction with 30 allocated
    /// makes TotalAmountDebited 30, so the result is 50. A posted DEBIT transaction with 30
    /// allocated would instead add 30, giving 110.
    /// </summary>
    public double GetOSBalance(int payerId)
    {
      // The balance may be negative, down to -9999999.99, and is held to 2 decimal places.
      DoubleAttribute osBalance = new DoubleAttribute(-9999999.99, 9999999.99, 2);
      DoubleAttribute TotalAmountDebited = new DoubleAttribute(0, 9999999.99, 2);
      DoubleAttribute TotalAmountBilled = new DoubleAttribute(0, 9999999.99, 2);
      if (null != this.ApplyChargeBillLines && this.ApplyChargeBillLines.Value.Count > 0)
      {
        foreach (FeesApplyChargeBillLine chargeBillLine in this.ApplyChargeBillLines.Value)
        {
          if (!(chargeBillLine.PostDateAttribute.IsNull) && payerId == chargeBillLine.Payer.ID)
          {
            // Lines with no post date or for another payer are skipped. A null amount counts as 0.
            osBalance.Value = osBalance.Value + (chargeBillLine.AmountAttribute.IsNull ? 0 : (chargeBillLine.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ? -1 : 1) * chargeBillLine.AmountAttribute.Value);
          }
        }
      }

      if (null != this.Transactions && this.Transactions.Value.Count > 0)
      {
        foreach (FeesTransaction trns in this.Transactions.Value)
        {
          // Only transactions that have a student, belong to this payer and are posted change the
          // allocated total; a null allocation counts as 0.
          if (!trns.StudentIDAttribute.IsNull && trns.PayerID == payerId && trns.Posted)
          {
            if (trns.TransactionBaseTypeAttribute.Value.Code == "DEBIT")
            {
              TotalAmountDebited.Value = TotalAmountDebited.Value + (-1) * (trns.AmountAllocatedAttribute.IsNull ? 0 : trns.AmountAllocatedAttribute.Value);
            }
            else
            {
              TotalAmountDebited.Value = TotalAmountDebited.Value + (trns.AmountAllocatedAttribute.IsNull ? 0 : trns.AmountAllocatedAttribute.Value);
            }
          }
          if (trns.TransactionBaseTypeAttribute.Value.Code == "DEBIT")
          {
            TotalAmountBilled.Value = TotalAmountBilled.Value + (-1) * (trns.Amount - (trns.AmountAllocatedAttribute.IsNull ? 0 : trns.AmountAllocatedAttribute.Value));
          }
          else
          {
            TotalAmountBilled.Value = TotalAmountBilled.Value + (trns.Amount - (trns.AmountAllocatedAttribute.IsNull ? 0 : trns.AmountAllocatedAttribute.Value));
          }
        }
      }
      return osBalance.Value - TotalAmountDebited.Value;
    }

    /// <summary>
    /// Re-spreads unprocessed instalments for one payer-student link. A group is handled each time
    /// an instalment's schedule id differs from the one before it. Within a group, unprocessed
    /// instalments whose collection date has passed are marked Deleted. The remaining total is
    /// divided equally by the count, and any rounding difference is put on the first instalment
    /// still open. Example: a total of 100 with a count of 4 gives 25 each.
    /// </summary>
    public void SetInstalmentValues(int payerStudentLinkId)
    {
      int fessInstalScheduleId = 0;
      foreach (FeesInstalment feesInstal in this.Instalments.Value)
      {
        if (fessInstalScheduleId != feesInstal.InstalmentScheduleId)
        {
          fessInstalScheduleId = feesInstal.InstalmentScheduleId;
          FeesInstalments balInstallments = new FeesInstalments(InformationDomainEnum.Default);
          FeesInstalments unprocessedInstallments = new FeesInstalments(InformationDomainEnum.Default);
          foreach (FeesInstalment installment in this.Instalments.Value)
          {
            if (installment.InstalmentScheduleId == fessInstalScheduleId && installment.PayerPayForLinkId == payerStudentLinkId)
            {
              balInstallments.Value.Add(installment);
              // A ProcessedDate equal to DateTime.MinValue (1 January year 1) marks an instalment
              // that has not been processed yet.
              if (installment.ProcessedDate == new DateTime(1, 1, 1))
              {
                unprocessedInstallments.Value.Add(installment);
                if (installment.CollectionDate < DateTime.Today)
                {
                  installment.Status = FeesEntityStatusEnum.Deleted;
                }
              }
            }
          }
          // The total to spread is computed from every instalment in the group, both processed and
          // unprocessed.
          double toBeSplittedAmount = balInstallments.CalclulateTotalInstalmentsForUnprocessed();
          foreach (FeesInstalment unprocessedInstallment in unprocessedInstallments.Value)
          {
            if (unprocessedInstallment.Status != FeesEntityStatusEnum.Deleted)
            {
              unprocessedInstallment.Amount = toBeSplittedAmount / unprocessedInstallments.InstalmentCount();
              unprocessedInstallment.Status = FeesEntityStatusEnum.Updated;
            }
          }
          double splittedAmount = 0;
          foreach (FeesInstalment installment in unprocessedInstallments.Value)
          {
            if (installment.Status != FeesEntityStatusEnum.Deleted && installment.ProcessedDate == new DateTime(1, 1, 1))
            {
              splittedAmount = splittedAmount + installment.Amount;
            }
          }
          // Floating-point division can leave the parts summing slightly above or below the total.
          // The whole difference goes onto the first open unprocessed instalment, and break stops
          // after that one change.
          if (splittedAmount > toBeSplittedAmount)
          {
            foreach (FeesInstalment installment in unprocessedInstallments.Value)
            {
              if (installment.Status != FeesEntityStatusEnum.Deleted && installment.ProcessedDate == new DateTime(1, 1, 1))
              {
                installment.Amount = installment.Amount - (splittedAmount - toBeSplittedAmount);
                break;
              }
            }
          }
          else if (splittedAmount < toBeSplittedAmount)
          {
            foreach (FeesInstalment installment in unprocessedInstallments.Value)
            {
              if (installment.Status != FeesEntityStatusEnum.Deleted && installment.ProcessedDate == new DateTime(1, 1, 1))
              {
                installment.Amount = installment.Amount + (toBeSplittedAmount - splittedAmount);
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets the payer Status to Updated first, then clears flags on this object's attributes and on
    /// the listed parts. Bill lines, transactions, links, linked communications and special
    /// arrangements are not cleared here.
    /// </summary>
    public void ClearChangeFlags()
    {
      billPayer.Status = (int)FeesEntityStatusEnum.Updated;  //(Ensure that any commands are sent to server)  
      AbstractAttribute.ClearChangeFlags(this);
      this.billPayer.ClearChangeFlags();
      this.billPayerStudents.ClearChangeFlag();
      this.billPayerStudent.ClearChangeFlags();

      this.communication.ClearChangeFlags();

      this.payerBankAccounts.ClearChangeFlag();
      this.standingOrderSummarys.ClearChangeFlag();
      this.directDebitPaymentSchedules.ClearChangeFlag();

      this.billNotesSummarys.ClearChangeFlag();
      this.insatlments.ClearChangeFlags();
    }

    /// <summary>
    /// Checks stop at the first failure because each step is guarded by valid &amp;&amp;, so later
    /// parts are not validated and add no errors. The pane copy is pushed into the collection
    /// first, so its edits are checked and saved with the rest.
    /// </summary>
    public bool Valid()
    {
      bool valid = true;
      errors.Clear();

      // Single student pane clears the flag for entire collection. Sync these. 
      copySingleBillPayerStudentToCollection();

      if (valid && billPayer != null) { valid = valid && billPayer.Valid(); }
      if (valid && billPayerStudents != null) { valid = valid && billPayerStudents.Valid(errors); }
      

      foreach (FeesBillPayerStudent billPayerStudnt in billPayerStudents.Value)
      {
        valid = valid && billPayerStudnt.Valid(errors);
      }

      valid = valid && this.communication.Emails.Valid();
      valid = valid && this.communication.Phones.Valid();
      if (valid && payerBankAccounts != null) { valid = valid && this.payerBankAccounts.Valid(); }
      if (valid && standingOrderSummarys != null) { valid = valid && this.standingOrderSummarys.Valid(); }
      if (valid && directDebitPaymentSchedules != null) { valid = valid && this.directDebitPaymentSchedules.Valid(); }
      if (valid && billNotesSummarys != null) { valid = valid && billNotesSummarys.Valid(); }

      // For students whose payment type category is DD or EQDD, a payment indicator and a bank
      // account are required. Only the first missing item is reported, because break ends the
      // loop.
      if (valid && errors.Count == 0)
      {
        foreach (FeesBillPayerStudent billPayerStu in this.BillPayerStudents.Value)
        {
          string code = ((FeesPaymentType)billPayerStu.PaymentTypeAttribute.Value).PaymentTypeCategory.CodeAttribute.Value;
          if (code == "DD" || code == "EQDD")
          {
            if (billPayerStu.PaymentIndicatorAttribute.Value == null)
            {
              valid = false;
              this.errors.Add(new ValidationError("Payment Indicator must be selected."));
              break;
            }
            if (billPayerStu.BankAccountAttribute.Value == null)
            {
              valid = false;
              this.errors.Add(new ValidationError("Bank Account must be selected."));
              break;
            }
          }
        }
      }

      // Only new and unchanged addresses are validated. Any error they add to errors makes the
      // whole result invalid.
      if (valid && errors.Count == 0)
      {
        foreach (PersonAddress address in this.billPayerAddressCollection)
        {
          if (address.State == AddressState.New || address.State == AddressState.Unchanged)
          {
            errors.Add(address.Validate());
          }
        }
        if (errors.Count != 0)
          valid = false;
      }

      // Runs only if everything before it passed.
      valid = valid && this.validateEmailBill();

      return valid;
    }

    /// <summary>
    /// Copies the pane student onto every collection entry with the same PupilID. Those entries are
    /// marked for update only when the pane has changed, so an unedited pane does not cause extra
    /// writes.
    /// </summary>
    private void copySingleBillPayerStudentToCollection()
    {
      if (billPayerStudent != null)
      {
        foreach (FeesBillPayerStudent student in this.billPayerStudents.Value)
        {
          if (student.PupilID == this.billPayerStudent.PupilID)
          {
            student.Assign(this.billPayerStudent);
            if (this.billPayerStudent.Changed())
            {
              student.SetUpdateStatus();
            }
          }
        }
      }
    }

    /// <summary>
    /// The reverse of copySingleBillPayerStudentToCollection: the pane takes its data from the
    /// matching collection entry.
    /// </summary>
    private void resAssignSingleBillPayerStudentFromCollection()
    {
      if (billPayerStudent != null)
      {
        foreach (FeesBillPayerStudent student in this.billPayerStudents.Value)
        {
          if (student.PupilID == this.billPayerStudent.PupilID)
          {
            this.billPayerStudent.Assign(student);
          }
        }
      }
    }

    /// <summary>
    /// If any non-deleted student has EmailBills set, at least one non-deleted email must be
    /// flagged UseForFeesDocuments. Example: one such student and two emails, neither flagged,
    /// gives a count of 0, so an error is added and false is returned.
    /// </summary>
    private bool validateEmailBill()
    {
      bool valid = true;
      bool emailBills = false;

      if (billPayerStudents != null)
      {
        foreach (FeesBillPayerStudent student in this.billPayerStudents.Value)
        {
          if (student.Status != (int)FeesEntityStatusEnum.Deleted && student.EmailBills)
          {
            emailBills = true;
            break;
          }
        }
      }

      int feesEmailCount = 0;
      if (emailBills)
      {
        if (this.communication.Emails != null)
        {
          foreach (EMail email in this.Communication.Emails.Value)
          {
            if (email.State != EMailState.Deleted && email.UseForFeesDocuments)
            {
              feesEmailCount++;
            }
          }
        }
        if (feesEmailCount == 0)
        {
          valid = false;
          this.errors.Add(new ValidationError("An Email address to be used with Fees Financial Documents must be specified."));
        }
      }
      return valid;
    }

    /// <summary>
    /// Has side effects: it clears the filter flags first, and it may change the payer Status. Once
    /// a part reports a change, the checks on later parts are skipped.
    /// </summary>
    public bool Changed()
    {
      this.clearFlagsForDisplayControls();

      bool changed = false;

      if (billPayer != null)
      {
        bool billPayerChanged = billPayer.Changed();

        // The Status must be set before the check below, so that a payer marked New here is not
        // downgraded to Updated.
        bool payerReferenceNumberChanged = billPayer.PayerRefAttribute.Changed();
        // If payer ref No has previously been null and has been updated to non null 
        // force an update on the billPayer table
        if (payerReferenceNumberChanged && this.billPayer.PayerRefAttribute.PreviousIsNull && !this.billPayer.PayerRefAttribute.IsNull)
          this.billPayer.Status = (int)FeesEntityStatusEnum.New;
        // We need to always run the procedure for a BillPayer Save
        if (billPayerChanged && billPayer.Status != (int)FeesEntityStatusEnum.New && billPayer.Status != (int)FeesEntityStatusEnum.Deleted)
        {
          billPayer.Status = (int)FeesEntityStatusEnum.Updated;
        }

        changed = changed ? true : billPayerChanged;
      }
      if (!changed && billPayerStudent != null) { changed = changed || billPayerStudent.Changed(); }
      if (!changed && billPayerStudents != null) { changed = changed || this.billPayerStudents.Changed(); }
      changed = changed || this.communication.Changed();
      if (!changed && payerBankAccounts != null) { changed = changed || payerBankAccounts.Changed(); }
      if (!changed && standingOrderSummarys != null) { changed = changed || standingOrderSummarys.Changed(); }
      if (!changed && directDebitPaymentSchedules != null) { changed = changed || directDebitPaymentSchedules.Changed(); }
      if (!changed && billNotesSummarys != null) { changed = changed || billNotesSummarys.Changed(); }

      // Email and phone states, the address collection state and the payment type are checked in
      // addition to the Changed results of the parts.
      changed = changed ||
                this.communication.Emails.State == EMailState.Updated ||
                this.communication.Phones.State == TelephoneState.Updated ||
                this.billPayerAddressCollection.State != AddressState.Unchanged ||
                this.paymentType.Changed();

      changed = changed || this.insatlments.Changed();
      changed = changed || this.LinkedCommunications.Changed();
      changed = changed || this.transactions.Changed();
      changed = changed || this.SpecialArrangements.Changed();

      return changed;
    }

    /// <summary>
    /// Clears only the filter attributes, so moving a date range or term in the display is not
    /// reported as an edit.
    /// </summary>
    private void clearFlagsForDisplayControls()
    {
      this.billFromDate.ClearChangeFlag();
      this.billToDate.ClearChangeFlag();
      this.transFromDate.ClearChangeFlag();
      this.transToDate.ClearChangeFlag();
      this.term.ClearChangeFlag();
      this.students.ClearChangeFlag();
      this.paymentType.ClearChangeFlag();
    }

    /// <summary>
    /// Reverts each part, then sets the payer Status to Updated so a save still sends commands.
    /// Bill lines, transactions, instalments, linked communications and special arrangements are
    /// not reverted here.
    /// </summary>
    public void UndoChanges()
    {
      AbstractAttribute.UndoChanges(this);
      this.billPayer.UndoChanges();

      this.billPayerStudents.UndoChanges();
      this.billPayerStudent.UndoChanges();
      this.communication.Phones.UndoChanges();
      this.communication.Emails.UndoChanges();
      this.payerBankAccounts.UndoChanges();
      this.standingOrderSummarys.UndoChanges();
      this.directDebitPaymentSchedules.UndoChanges();
      this.billNotesSummarys.UndoChanges();


      // Newly added addresses are gathered first and removed in a second loop, because removing
      // them while looping over the same collection would break that loop. Existing addresses are
      // reverted in place instead.
      PersonAddressCollection removeAddressCollection = new PersonAddressCollection();
      foreach (PersonAddress personAddress in this.billPayerAddressCollection)
      {
        if (personAddress.State == AddressState.New)
        {
          removeAddressCollection.Add(personAddress);
        }
        else
        {
          personAddress.UndoChanges();
        }
      }

      foreach (PersonAddress personAddress in removeAddressCollection)
      {
        this.billPayerAddressCollection.Remove(personAddress);
      }

      billPayer.Status = (int)FeesEntityStatusEnum.Updated; //(Ensure that any commands are sent to server)  
    }

    public string Description
    {
      get { return this.billPayer.Description; }
    }

    /// <summary>
    /// Reads and writes the ID of the current payer summary; after Populate, a new summary holds
    /// the ID.
    /// </summary>
    public int ID
    {
      get { return this.billPayer.ID; }
      set { billPayer.ID = value; }
    }

    /// <summary>
    /// Builds a new linked-entity record for the communications system, labelled with the payer's
    /// legal full name and this payer's ID, and marked as new so it is inserted rather than
    /// updated.
    /// </summary>
    public CommunicationLinkedEntity ToCommunicationLinkedEntity()
    {
      CommunicationLinkedEntity entity = new CommunicationLinkedEntity();

      entity.EntityCode = FEES_BILL_PAYER;
      entity.EntityDescription = FEES;
      entity.Summary = FEES_COMMUNICATION + this.billPayer.LegalFullName;
      entity.LinkedEntityID = this.ID;
      entity.SetNew();

      return entity;
    }
    #endregion

    #region Server Methods
    #endregion
  }
}
