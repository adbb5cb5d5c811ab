/*
 * Builds fee records for pupils and their payers from database rows, and also holds bill-notes
 * input and allocation-log entries. FeesPupil is filled from one pupil row plus related tables.
 * The bill overload attaches charges, bill totals and a brought-forward balance. The statement
 * overload attaches transactions, statement totals and the balance. In both, the pupil, payer and
 * link IDs are bound first, because every later row match compares against them. The finished
 * object is written out as XML "Row" elements, or as positional save and audit data. The notes
 * classes validate trimmed note text and list the chosen students as comma-separated IDs, while
 * FeesAllocationLogs fills one FeesAllocationLog per table row and works out each outstanding
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Xml;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesPupil.
    /// </summary>
    /// 
    public class FeesPupil : IIDEntity,IIDCodeDescriptionEntity
    {
        #region Private datamembers

        /// <summary>
        /// Length limits are passed to the constructor; here the reference is 0 to 20 characters,
        /// matching the high boundary in the property's doc comment.
        /// </summary>
        private StringAttribute pupilRef = new StringAttribute(0,20,InformationDomainEnum.SchoolDomain);
        private IntegerAttribute pupilID = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        private IntegerAttribute payerID = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilForename = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilSurname = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilMiddleName = new StringAttribute(0, 60, InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilLegalSurname = new StringAttribute(0, 60, InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilPreferredname = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Filled from the "student_name" column by the bill constructor and from "pupil_name" by
        /// the statement constructor, so the source row must carry whichever column the chosen
        /// constructor reads.
        /// </summary>
        private StringAttribute pupilName = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Bound from the "boarder" column and written back out under an element of the same name
        /// in both XML methods.
        /// </summary>
        private StringAttribute regGroup = new StringAttribute(0,12,InformationDomainEnum.SchoolDomain);
        private StringAttribute yearGroup = new StringAttribute(0,12,InformationDomainEnum.SchoolDomain);
        private StringAttribute house = new StringAttribute(0,12,InformationDomainEnum.SchoolDomain);
        private StringAttribute form = new StringAttribute(0, 12, InformationDomainEnum.SchoolDomain);
        private StringAttribute termName = new StringAttribute(0,12,InformationDomainEnum.SchoolDomain);
        private StringAttribute tier = new StringAttribute(0, 32, InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// The link between this payer and this pupil. Charge, transaction and brought-forward rows
        /// are matched on it, and it also serves as this entity's ID and Code.
        /// </summary>
        private IntegerAttribute payerStudentLinkID = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        private StringAttribute paymentType = new StringAttribute(0, 12, InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Filled by both constructors from the balance table row whose "payer_student_link_id"
        /// equals this pupil's link ID.
        /// </summary>
        private DoubleAttribute bfBalance = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Its choices come from FeesBillPayerStudent.GetPaymentIndicators through the collection
        /// reference. Neither constructor binds it; it is read through PaymentTypeIndicator.
        /// </summary>
        private EntityAttribute paymentIndicator = new EntityAttribute(InformationDomainEnum.SchoolDomain,new AbstractCollectionReference(FeesBillPayerStudent.GetPaymentIndicators));
        private DateAttribute billDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.SchoolDomain);
        private IntegerAttribute billNumber = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        private StringAttribute billNotes = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        private IntegerAttribute giroNumber = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        private IntegerAttribute billID = new IntegerAttribute(InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Bill totals are set only by the bill constructor, matched on both pupil and payer; the
        /// statement constructor leaves them at their initial values.
        /// </summary>
        private DoubleAttribute totalNetBill = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        private DoubleAttribute totalVatBill = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        private DoubleAttribute totalBill = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Statement totals are set only by the statement constructor, from the totals row matching
        /// this pupil and payer.
        /// </summary>
        private DoubleAttribute totalNetStatement = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        private DoubleAttribute totalVatStatement = new DoubleAttribute(InformationDomainEnum.SchoolDomain);
        private DoubleAttribute totalStatement = new DoubleAttribute(InformationDomainEnum.SchoolDomain);

        public ValidationErrors Errors = new ValidationErrors();
        /// <summary>
        /// Replaced and filled by the bill constructor with the charges for this link; the
        /// statement constructor leaves this initial empty collection in place.
        /// </summary>
        public FeesCharges FeesCharges = new FeesCharges();
        /// <summary>
        /// Replaced and filled by the statement constructor with the transactions for this link;
        /// the bill constructor leaves it as the initial empty collection.
        /// </summary>
        public Transactions transactions = new Transactions();

        #endregion

        #region Public attribute properties

        public EntityAttribute PaymentIndicatorAttribute
        {
            get { return paymentIndicator; }

        }
        public IntegerAttribute PayerStudentLinkIDAttribute
        {
            get 
            { 
                return payerStudentLinkID; 
            }
        }

        public IntegerAttribute PupilIDAttribute
        {
            get 
            { 
                return pupilID; 
            }
        }

        public IntegerAttribute PayerIDAttribute
        {
            get 
            { 
                return payerID; 
            }
        }

        /// <summary>
        /// Purpose: get pupil forename
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 60
        /// </summary>
        public StringAttribute PupilForenameAttribute
        {
            get 
            { 
                return pupilForename; 
            }
        }

        public StringAttribute PupilMiddleNameAttribute
        {
            get { return pupilMiddleName; }
        }
        public StringAttribute PupilLegalSurnameAttribute
        {
            get { return pupilLegalSurname; }
        }
        public StringAttribute PupilNameAttribute
        {
            get { return pupilName; }
        }

        /// <summary>
        /// Purpose: pupil surname
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 60
        /// </summary>
        public StringAttribute PupilSurnameAttribute
        {
            get 
            { 
                return pupilSurname; 
            }
        }

       
        
        /// <summary>
        /// Purpose: get pupil ref
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 20
        /// </summary>
        public StringAttribute PupilRefAttribute
        {
            get 
            { 
                return pupilRef; 
            }
        }

       
        /// <summary>
        /// Purpose: get payment type
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute PaymentTypeAttribute
        {
            get 
            { 
                return paymentType; 
            }
        }

        /// <summary>
        /// Purpose: get total net bill
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public DoubleAttribute TotalNetBillAttribute
        {
            get
            {
                return totalNetBill;
            }
        }

        /// <summary>
        /// Purpose: total vat bill
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public DoubleAttribute TotalVATBillAttribute
        {
            get 
            { 
                return totalVatBill; 
            }
        } 

        /// <summary>
        /// Purpose: total bill
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public DoubleAttribute TotalBillAttribute
        {
            get 
            { 
                return totalBill; 
            }
        }

        /// <summary>
        /// Purpose: brought forward balance
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public DoubleAttribute BFBalanceAttribute
        {
            get 
            { 
                return bfBalance; 
            }
        }

        /// <summary>
        /// The "as" cast yields null whenever the attribute holds nothing or holds an entity that
        /// is not a FeesPaymentIndicator, so callers must check for null.
        /// </summary>
        public FeesPaymentIndicator PaymentTypeIndicator
        {
            get
            {
                return paymentIndicator.Value as FeesPaymentIndicator; 
            }
        }

        /// <summary>
        /// Purpose: bill date
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public DateAttribute BillDateAttribute
        {
            get 
            { 
                return billDate; 
            }
        }

        /// <summary>
        /// Purpose: bill number
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public IntegerAttribute BillNumberAttribute
        {
            get 
            { 
                return billNumber; 
            }
        }

        /// <summary>
        /// Purpose: GIRO number
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public IntegerAttribute GiroNumberAttribute
        {
            get 
            { 
                return giroNumber; 
            }
        }


        /// <summary>
        /// Purpose: get Bill ID
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 
        /// </summary>
        public IntegerAttribute BillIDAttribute
        {
            get 
            { 
                return billID; 
            }
        }

        /// <summary>
        /// Purpose: get Bill notes
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 60
        /// </summary>
        public StringAttribute BillNotesAttribute
        {
            get 
            { 
                return billNotes; 
            }
        }

        /// <summary>
        /// Purpose: get pupil preferred name
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 60
        /// </summary>
        public StringAttribute PupilPreferredNameAttribute
        {
            get 
            { 
                return pupilPreferredname; 
            }
        }

        /// <summary>
        /// Purpose: house
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute HouseAttribute
        {
            get
            {
                return house;
            }
        }
        /// <summary>
        /// Purpose: form
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute FormAttribute
        {
            get
            {
                return form;
            }
        }

        /// <summary>
        /// Purpose: reg group
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute RegGroupAttribute
        {
            get 
            { 
                return regGroup; 
            }
        }

        /// <summary>
        /// Purpose: year group
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute YearGroupAttribute
        {
            get
            { 
                return yearGroup; 
            }
        }

        /// <summary>
        /// Purpose: term
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 12
        /// </summary>
        public StringAttribute TermAttribute
        {
            get 
            { 
                return termName; 
            }
        }

        /// <summary>
        /// Purpose: tier
        /// Mandatory: N
        /// Low boundary: 
        /// High Boundary: 32
        /// </summary>
        public StringAttribute TierAttribute
        {
            get
            {
                return tier;
            }
        }

        #endregion

        #region Public properties


        public DateTime BillDate
        {
            get 
            { 
                return billDate.Value; 
            }
            set 
            { 
                billDate.Value = value; 
            }
        }

        public int BillNumber
        {
            get 
            { 
                return billNumber.Value; 
            }
            set 
            { 
                billNumber.Value = value; 
            }
        }

        public int GiroNumber
        {
            get 
            { 
                return giroNumber.Value; 
            }
            set 
            { 
                giroNumber.Value = value; 
            }
        }

        /// <summary>
        /// Read by BuildSaveXML as the first of the three saved values.
        /// </summary>
        public int BillId
        {
            get 
            { 
                return billID.Value; 
            }
            set 
            { 
                billID.Value = value; 
            }
        }

        public string BillNotes
        {
            get 
            { 
                return billNotes.Value; 
            }
            set 
            { 
                billNotes.Value = value; 
            }
        }

        /// <summary>
        /// Payer student link id number
        /// </summary>
        public int PayerStudentLinkID
        {
            get 
            { 
                return payerStudentLinkID.Value; 
            }
            set
            {
                payerStudentLinkID.Value = value;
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



        /// <summary>
        /// Pupil ID number
        /// </summary>
        public int PupilID
        {
            get 
            { 
                return pupilID.Value; 
            }
            set 
            { 
                pupilID.Value = value; 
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

        public string PupilMiddlename
        {
            get
            {
                return pupilMiddleName.Value;
            }
            set
            {
                pupilMiddleName.Value = value;
            }
        }

        /// <summary>
        /// Pupil surname
        /// </summary>
        public string PupilSurname
        {
            get 
            { 
                return pupilSurname.Value; 
            }
            set 
            { 
                pupilSurname.Value = value; 
            }
        }

        public string PupilName
        {
            get
            {
                return pupilName.Value;
            }
            set
            {
                pupilName.Value = value;
            }
        }

        public string PupilPreferredName
        {
            get
            {
                return pupilPreferredname.Value;
            }
            set
            {
                pupilPreferredname.Value = value;
            }
        }

        public string PupilRef
        {
            get
            {
                return pupilRef.Value;
            }
            set
            {
                pupilRef.Value = value;
            }
        }

        /// <summary>
        /// Payment type
        /// </summary>
        public string PaymentType
        {
            get
            {
                return paymentType.Value;
            }
            set
            {
                paymentType.Value = value;
            }
        }

        /// <summary>
        /// Total Net Bill
        /// </summary>
        public double TotalNetBill
        {
            get
            {
                return totalNetBill.Value;
            }
            set
            {
                totalNetBill.Value = value;
            }
        }

        /// <summary>
        /// Total Vat Bill
        /// </summary>
        public double TotalVAtBill
        {
            get
            {
                return totalVatBill.Value;
            }
            set
            {
                totalVatBill.Value = value;
            }
        }

        /// <summary>
        /// Total Bill
        /// </summary>
        public double TotalBill
        {
            get
            {
                return totalBill.Value;
            }
            set
            {
                totalBill.Value = value;
            }
        }

        public double TotalNetStatement
        {
            get
            {
                return totalNetStatement.Value;
            }
            set
            {
                totalNetStatement.Value = value;
            }
        }

        /// <summary>
        /// Total Vat Statement
        /// </summary>
        public double TotalVAtStatement
        {
            get
            {
                return totalVatStatement.Value;
            }
            set
            {
                totalVatStatement.Value = value;
            }
        }

        /// <summary>
        /// Total Statement
        /// </summary>
        public double TotalSatement
        {
            get
            {
                return totalStatement.Value;
            }
            set
            {
                totalStatement.Value = value;
            }
        }

        /// <summary>
        /// Brought forward balance
        /// </summary>
        public double BFbalance
        {
            get 
            { 
                return bfBalance.Value; 
            }
            set 
            { 
                bfBalance.Value = value; 
            }
        }

        public string House
        {
            get
            {
                return house.Value;
            }
            set
            {
                house.Value = value;
            }
        }


        public string Form
        {
            get
            {
                return form.Value;
            }
            set
            {
                form.Value = value;
            }
        }
        public string RegGroup
        {
            get
            {
                return regGroup.Value;
            }
            set
            {
                regGroup.Value = value;
            }
        }

        public string YearGroup
        {
            get
            {
                return yearGroup.Value;
            }
            set
            {
                yearGroup.Value = value;
            }
        }



        public string TermName
        {
            get
            {
                return termName.Value;
            }
            set
            {
                termName.Value = value;
            }
        }

        public string Tier
        {
            get
            {
                return tier.Value;
            }
            set
            {
                tier.Value = value;
            }
        }

        #endregion

        #region Constructor

        public FeesPupil()
        {
        }

        /// <summary>
        /// Builds the pupil for billing. The header fields come from row; the other tables hold
        /// rows for many pupils, and only the ones that match this pupil are used. The parameter
        /// named bfBalance hides the field of the same name inside this constructor.
        /// </summary>
        public FeesPupil(DataRow row, DataTable dataCharges, DataTable total, DataTable bfBalance)
        {
            // The three ID bindings must come before the loops below, which compare each table row
            // with PupilID, payerID and PayerStudentLinkID.
            SqlBinding.BindAttribute(row, "billable_person_id", pupilID);
            SqlBinding.BindAttribute(row, "payer_id", payerID);
            SqlBinding.BindAttribute(row, "payer_payfor_link_id", payerStudentLinkID);
            SqlBinding.BindAttribute(row, "pupil_ref", pupilRef);
            // The bill query names this column "student_name", while the statement constructor
            // reads "pupil_name".
            SqlBinding.BindAttribute(row, "student_name", pupilName);
            SqlBinding.BindAttribute(row, "pupil_forename", pupilForename);
            SqlBinding.BindAttribute(row, "pupil_middle_name", pupilMiddleName);
            SqlBinding.BindAttribute(row, "pupil_preferred_name", pupilPreferredname);
            SqlBinding.BindAttribute(row, "pupil_surname", pupilSurname);
            SqlBinding.BindAttribute(row, "pupil_legal_surname", pupilLegalSurname);
            SqlBinding.BindAttribute(row, "bill_number", billNumber);
            SqlBinding.BindAttribute(row, "bill_date", billDate);
            SqlBinding.BindAttribute(row, "house", house);
            SqlBinding.BindAttribute(row, "form", form);
            SqlBinding.BindAttribute(row, "boarder", regGroup);
            SqlBinding.BindAttribute(row, "year_group", yearGroup);
            SqlBinding.BindAttribute(row, "term", termName);
            SqlBinding.BindAttribute(row, "payment_type", paymentType);
            SqlBinding.BindAttribute(row, "tier", tier);
            SqlBinding.BindAttribute(row, "giro_number", giroNumber);
            SqlBinding.BindAttribute(row, "bill_notes", billNotes);
            SqlBinding.BindAttribute(row, "bill_id", billID);

            // A new collection is made here, so the charges come only from dataCharges and not
            // from anything added earlier.
            FeesCharges = new FeesCharges();

            

            // Keeps only the charges whose "payer_payfor_link_id" equals this link; for example,
            // with link 12, rows holding 12 are added and rows holding 13 are skipped. A DBNull or
            // non-int value in that column makes the (int) cast throw.
            foreach (DataRow rowCharge in dataCharges.Rows)
            {
                if ((int)rowCharge["payer_payfor_link_id"] == PayerStudentLinkID)
                {
                    FeesCharge feesCharge = new FeesCharge();
                    feesCharge.Populate(rowCharge);
                    FeesCharges.Add(feesCharge);
                }
            }

            // A totals row must match on both pupil and payer, since one pupil can have several
            // payers. If several rows match, each one binds in turn, so the last matching row's
            // totals stay.
            foreach (DataRow rowTotals in total.Rows)
            {
                if (((int)rowTotals["billable_person_id"] == PupilID) && (int)rowTotals["payer_id"] == payerID.Value)
                {
                    SqlBinding.BindAttribute(rowTotals, "total_net_bill", totalNetBill);
                    SqlBinding.BindAttribute(rowTotals, "total_vat_bill", totalVatBill);
                    SqlBinding.BindAttribute(rowTotals, "total_bill", totalBill);
                }
            }

            // The balance table names its link column "payer_student_link_id", not
            // "payer_payfor_link_id" as the charges table does. If no row matches, the balance
            // keeps its initial value.
            foreach (DataRow rowBFBalance in bfBalance.Rows)
            {
                if ((int)rowBFBalance["payer_student_link_id"] == PayerStudentLinkID)
                {

                    // "this." is needed because the bfBalance parameter, a DataTable, hides the
                    // field here; without it the call would receive the table instead of the
                    // attribute.
                    SqlBinding.BindAttribute(rowBFBalance, "bf_balance", this.bfBalance);
                }
            }

        }


        /// <summary>
        /// Builds the pupil for a statement. The header fields are bound from row without any bill
        /// number, date, notes, giro or bill ID; then the pupil's transactions, brought-forward
        /// balance and statement totals are drawn from the other tables.
        /// </summary>
        public FeesPupil(DataRow row,DataTable dataTransactions,DataTable dataBfBalance,DataTable dataTotals,bool statements)
        {
            SqlBinding.BindAttribute(row, "billable_person_id", pupilID);
            SqlBinding.BindAttribute(row, "payer_id", payerID);
            SqlBinding.BindAttribute(row, "payer_payfor_link_id", payerStudentLinkID);
            SqlBinding.BindAttribute(row, "pupil_ref", pupilRef);
            // The statement query supplies "pupil_name", unlike the "student_name" column read for
            // bills.
            SqlBinding.BindAttribute(row, "pupil_name", pupilName);
            SqlBinding.BindAttribute(row, "pupil_forename", pupilForename);
            SqlBinding.BindAttribute(row, "pupil_middle_name", pupilMiddleName);
            SqlBinding.BindAttribute(row, "pupil_preferred_name", pupilPreferredname);
            SqlBinding.BindAttribute(row, "pupil_surname", pupilSurname);
            SqlBinding.BindAttribute(row, "pupil_legal_surname", pupilLegalSurname);
            SqlBinding.BindAttribute(row, "house", house);
            SqlBinding.BindAttribute(row, "form", form);
            SqlBinding.BindAttribute(row, "boarder", regGroup);
            SqlBinding.BindAttribute(row, "year_group", yearGroup);
            SqlBinding.BindAttribute(row, "term", termName);
            SqlBinding.BindAttribute(row, "tier", tier);
            SqlBinding.BindAttribute(row, "payment_type", paymentType);

            // Replaced here so that the transactions come only from this link's matching rows.
            this.transactions = new Transactions();

            // The same link-ID filter as the charges loop of the bill constructor; for example,
            // rows whose "payer_payfor_link_id" equals PayerStudentLinkID become Transaction
            // objects in table order.
            foreach (DataRow rowTransaction in dataTransactions.Rows)
            {
                if ((int)rowTransaction["payer_payfor_link_id"] == PayerStudentLinkID)
                {
                    Transaction transaction = new Transaction();
                    transaction.Populate(rowTransaction);
                    transactions.Add(transaction);
                }
            }

            // No field of the same name is hidden here, so bfBalance is the attribute. The last
            // matching row wins if there is more than one.
            foreach (DataRow rowBFBalance in dataBfBalance.Rows)
            {
                if ((int)rowBFBalance["payer_student_link_id"] == PayerStudentLinkID)
                {

                    SqlBinding.BindAttribute(rowBFBalance, "bf_balance", bfBalance);
                }
            }

            // Matched on both pupil and payer, as for the bill totals, but fills the three
            // statement totals instead.
            foreach (DataRow rowTotals in dataTotals.Rows)
            {
                if ((int)rowTotals["billable_person_id"] == PupilID && (int)rowTotals["payer_id"] == payerID.Value)
                {
                    SqlBinding.BindAttribute(rowTotals, "total_net_statement", totalNetStatement);
                    SqlBinding.BindAttribute(rowTotals, "total_vat_statement", totalVatStatement);
                    SqlBinding.BindAttribute(rowTotals, "total_statement", totalStatement);

                }
            }

          

        }
    
        #endregion

        #region IIDCodeDescriptionEntity Members


        /// <summary>
        /// Returns only the forename, which is also what ToString shows. The setter discards its
        /// value.
        /// </summary>
        public string Description
        {
            get
            {
                return PupilForename;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Reads and writes the payer–pupil link ID rather than the pupil ID, so two FeesPupil
        /// objects for the same pupil under different payers have different IDs.
        /// </summary>
        public int ID
        {
            get
            {
                return PayerStudentLinkIDAttribute.Value;
            }
            set
            {
                PayerStudentLinkIDAttribute.Value = value;
            }
        }

        /// <summary>
        /// The link ID as text; for example, link 317 gives "317". Assigning a value has no effect.
        /// </summary>
        public string Code
        {
            get
            {
                return PayerStudentLinkIDAttribute.Value.ToString();
            }
            set
            {
                
            }
        }

        public override string ToString()
        {
            return Description;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Appends one record in the order bill ID, bill number, giro number; the array order is
        /// the order in which the values reach the parameter.
        /// </summary>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] {
                    BillId, BillNumber, GiroNumber
            });

        }

        /// <summary>
        /// Appends a single text value describing the bill. For example, PupilRef "A1", payerRef
        /// "P9", BillNumber 42 and useGiroNo 1 with GiroNumber 7 give "Pupil Ref: A1 Payer Ref: P9
        /// BillNumber: 42 ,Giro Number:7".
        /// </summary>
        public void BuildSaveXMLForAuditLog(DatabaseXMLParameter xmlParameter,string payerRef,int useGiroNo)
        {
            object[] dataSet = new object[1];
            string concatString = "Pupil Ref: "+PupilRef+" Payer Ref: "+payerRef+" BillNumber: "+BillNumber.ToString();
            // Any positive useGiroNo adds the giro part; zero or a negative value leaves it out.
            if (useGiroNo > 0)
            {
                concatString = concatString + " ,Giro Number:"+ GiroNumber.ToString();
            }

            dataSet[0] = concatString;

            xmlParameter.AppendData(dataSet);
            

        }

        /// <summary>
        /// Writes the pupil's header fields as child elements of a new "Row" element, for
        /// statements. It leaves out the bill number, notes, due date and balance that ToXml
        /// writes. The row is created from document but not attached to it; the caller must append
        /// it.
        /// </summary>
        public XmlElement ToXmlForStatement(XmlDocument document)
        {
            XmlElement row = document.CreateElement("Row");

            XmlElement column = null;

            column = document.CreateElement("pupil_ref");
            column.InnerText = PupilRef;
            row.AppendChild(column);

            column = document.CreateElement("pupil_name");
            column.InnerText = PupilName;
            row.AppendChild(column);

            column = document.CreateElement("pupil_forename");
            column.InnerText = PupilForename;
            row.AppendChild(column);

            column = document.CreateElement("pupil_middle_name");
            column.InnerText = PupilMiddlename;
            row.AppendChild(column);

            column = document.CreateElement("pupil_preferred_name");
            column.InnerText = PupilPreferredName;
            row.AppendChild(column);

            column = document.CreateElement("pupil_surname");
            column.InnerText = PupilSurname;
            row.AppendChild(column);

            column = document.CreateElement("pupil_legal_surname");
            column.InnerText = pupilLegalSurname.Value;
            row.AppendChild(column);

            // Calls ToString on the attribute object rather than on its Value, and does not blank
            // an unset date as ToXml does.
            column = document.CreateElement("bill_date");
            column.InnerText = billDate.ToString();
            row.AppendChild(column);

            column = document.CreateElement("house");
            column.InnerText = House;
            row.AppendChild(column);

            column = document.CreateElement("form");
            column.InnerText = Form;
            row.AppendChild(column);

            column = document.CreateElement("boarder");
            column.InnerText = RegGroup;
            row.AppendChild(column);

            column = document.CreateElement("year_group");
            column.InnerText = YearGroup;
            row.AppendChild(column);

            // The element names term_name and school_tier differ from the source columns "term"
            // and "tier".
            column = document.CreateElement("term_name");
            column.InnerText = TermName;
            row.AppendChild(column);

            column = document.CreateElement("school_tier");
            column.InnerText = Tier;
            row.AppendChild(column);

            column = document.CreateElement("payment_type");
            column.InnerText = PaymentType;
            row.AppendChild(column);

            return row;
        }

        /// <summary>
        /// Writes the bill view of the pupil as a "Row" element. The due date is supplied by the
        /// caller, not derived here. The element is returned unattached.
        /// </summary>
        public XmlElement ToXml(XmlDocument document, DateTime dueDate)
        {
            XmlElement row = document.CreateElement("Row");

            XmlElement column = null;

            column = document.CreateElement("pupil_ref");
            column.InnerText = PupilRef;
            row.AppendChild(column);

            column = document.CreateElement("pupil_name");
            column.InnerText = PupilName;
            row.AppendChild(column);

            column = document.CreateElement("pupil_forename");
            column.InnerText = PupilForename;
            row.AppendChild(column);

            column = document.CreateElement("pupil_middle_name");
            column.InnerText = PupilMiddlename;
            row.AppendChild(column);

            column = document.CreateElement("pupil_preferred_name");
            column.InnerText = PupilPreferredName;
            row.AppendChild(column);

            column = document.CreateElement("pupil_surname");
            column.InnerText = PupilSurname;
            row.AppendChild(column);

            column = document.CreateElement("pupil_legal_surname");
            column.InnerText = PupilLegalSurnameAttribute.Value;
            row.AppendChild(column);

            // Uses the attribute's own ToString, not BillNumber.
            column = document.CreateElement("bill_number");
            column.InnerText = billNumber.ToString();
            row.AppendChild(column);

            column = document.CreateElement("bill_date");

            // new DateTime(1, 1, 1) equals default(DateTime), which marks an unset bill date. In
            // that case the element is still appended but left empty, so each row keeps the same
            // set of children.
            if (billDate.Value != new DateTime(1, 1, 1))
            {
                column.InnerText = BillDate.ToShortDateString();
            }
            row.AppendChild(column);

            column = document.CreateElement("due_date");

            // Tests the bill date, not dueDate, so a pupil without a bill date gets an empty
            // due_date whatever date is passed in.
            if (billDate.Value != new DateTime(1, 1, 1))
            {
                column.InnerText = dueDate.ToShortDateString();
            }
            row.AppendChild(column);

            // The bill notes go out under the name pupil_notes.
            column = document.CreateElement("pupil_notes");
            column.InnerText = BillNotes;
            row.AppendChild(column);

            column = document.CreateElement("house");
            column.InnerText = house.Value;
            row.AppendChild(column);

            column = document.CreateElement("form");
            column.InnerText = form.Value;
            row.AppendChild(column);

            column = document.CreateElement("boarder");
            column.InnerText = regGroup.Value;
            row.AppendChild(column);

            column = document.CreateElement("year_group");
            column.InnerText = yearGroup.Value;
            row.AppendChild(column);

            column = document.CreateElement("term_name");
            column.InnerText = TermName;
            row.AppendChild(column);

            column = document.CreateElement("school_tier");
            column.InnerText = Tier;
            row.AppendChild(column);

            column = document.CreateElement("payment_type");
            column.InnerText = PaymentType;
            row.AppendChild(column);

            // Uses the attribute's ToString rather than the double in BFbalance.
            column = document.CreateElement("PupilPayerBFBalance");
            column.InnerText = bfBalance.ToString();
            row.AppendChild(column);
           
            return row;
        }
        #endregion
    }

    /// <summary>
    /// Carries the chosen FeesDirectDebitPaymentSchedules; the readonly field is set once in the
    /// constructor and can only be read after that.
    /// </summary>
    public class DirectDebitPaymentSchedulesSelectedEventArgs
    {
        private readonly FeesDirectDebitPaymentSchedules entityObject;

        public DirectDebitPaymentSchedulesSelectedEventArgs(FeesDirectDebitPaymentSchedules sums)
        {
            entityObject = sums;
        }
        public FeesDirectDebitPaymentSchedules SelectedDirectDebitPaymentSchedules
        {
            get { return entityObject; }
        }
    }




    /// <summary>
    /// Input for adding a note of up to 100 characters to the bills of the chosen students,
    /// together with a direct debit type and a flag for updating existing notes. Valid checks the
    /// attributes and fills Errors, and GetXMLContentStudents turns the student list into an ID
    /// list.
    /// </summary>
    public class FeesAddDirectDebitNotesToBill : IValidateable, IIDEntity
    {
        #region Self  Defined Methods

        #region Bind Sqls with attributes

        #region Implicit or Explicit Calls
        #endregion

        #region  Explicit Calls
        #endregion

        #region  Stored Procedure Calls

        #endregion

        #region Linq Calls

        #endregion

        #endregion

        #region Declaration Errors List

        private StringAttribute notes = new StringAttribute(0, 100, InformationDomainEnum.SchoolDomain);

        /// <summary>
        /// The selectable types come from FeesCache.GetDirectDebitPaymentTypes through the
        /// collection reference.
        /// </summary>
        private EntityAttribute directDebitType = new EntityAttribute(InformationDomainEnum.SchoolDomain, new AbstractCollectionReference(FeesCache.GetDirectDebitPaymentTypes));
        private BoolAttribute updateExistingNotes = new BoolAttribute(InformationDomainEnum.SchoolDomain);

        public ValidationErrors Errors = new ValidationErrors();

        public FeesStudentSummarys Students = new FeesStudentSummarys();

        #endregion
        #region Initilaise Attributes

        /// <summary>
        /// There is no setter, so callers set the note through NotesAttribute.
        /// </summary>
        public string Notes
        {
            get
            {
                return notes.Value;
            }
        }

        /// <summary>
        /// Reading yields null if the stored entity is not a FeesPaymentType. Writing stores the
        /// value as an IIDCodeDescriptionEntity.
        /// </summary>
        public FeesPaymentType DDType
        {
            get
            {
                return directDebitType.Value as FeesPaymentType;
            }
            set
            {
                directDebitType.Value = (IIDCodeDescriptionEntity)value;
            }
        }

        public bool UpdateExistingNotes
        {
            get
            {
                return updateExistingNotes.Value;
            }
            set
            {
                updateExistingNotes.Value = value;
            }
        }

        public StringAttribute NotesAttribute
        {
            get
            {
                return notes;
            }
        }

        public EntityAttribute DirectDebitTypeAttribute
        {
            get
            {
                return directDebitType;
            }
        }


        public BoolAttribute UpdateExistingNotesAttribute
        {
            get
            {
                return updateExistingNotes;
            }
        }




        #endregion
        #region Declaration Constructors

        /// <summary>
        /// Marks the note as required, then replaces Students with a new empty collection.
        /// </summary>
        public FeesAddDirectDebitNotesToBill()
        {
            initialiseAttributes();
            Students = new FeesStudentSummarys();
        }

        #endregion
        #region Declaration Methods

        /// <summary>
        /// Only the note is required; updating existing notes is optional. Change flags are not
        /// cleared here, unlike in FeesAddNotesToBill.
        /// </summary>
        public void initialiseAttributes()
        {
            notes.Required = true;
            updateExistingNotes.Required = false;
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Clears the errors left by an earlier call before checking again, so Errors reflects only
        /// this check.
        /// </summary>
        public bool Valid()
        {
            bool valid = true;
            Errors.Clear();
            // The note is trimmed in place before the check, so validation sees the trimmed text.
            // For example, "  paid  " is stored and checked as "paid". As a side effect, calling
            // Valid also changes Notes.
            notes.Value = notes.Value.Trim();
            valid = AbstractAttribute.Valid(this, Errors);
            return valid;
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        #endregion
        #region  Clean Manual Code

        #endregion


        #endregion

        #region IIDCodeDescriptionEntity Members

        /// <summary>
        /// Kept apart from every attribute and set only through ID.
        /// </summary>
        private int id;

        public string Description
        {
            get { return notes.Value; }
        }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        #endregion

        /// <summary>
        /// Joins the IDs of the selected students with commas, in list order. For example, students
        /// 5, 12 and 40 give "5,12,40", and an empty list gives "".
        /// </summary>
        public string GetXMLContentStudents()
        {
            StringBuilder xStudent = new StringBuilder();
            foreach (FeesStudentSummary fStudent in Students.Value)
            {
                xStudent.Append(fStudent.ID.ToString()+ ",");
            } 
            // Removes the comma left after the last ID; the length check stops Remove from running
            // on an empty builder.
            if (xStudent.Length > 0)
            {
                xStudent.Remove(xStudent.Length-1,1);
            }
            return xStudent.ToString();
        }

    }

    /// <summary>
    /// Input for adding a note of up to 500 characters to the bills of the chosen students, with a
    /// flag for updating existing notes. Validation and the student ID list work as in
    /// FeesAddDirectDebitNotesToBill.
    /// </summary>
    public class FeesAddNotesToBill : IValidateable, IIDEntity
    {
        #region Self  Defined Methods

        #region Bind Sqls with attributes

        #region Implicit or Explicit Calls
        #endregion

        #region  Explicit Calls
        #endregion

        #region  Stored Procedure Calls

        #endregion

        #region Linq Calls

        #endregion

        #endregion

        #region Declaration Errors List

        private StringAttribute notes = new StringAttribute(0, 500, InformationDomainEnum.SchoolDomain);
        private BoolAttribute updateExistingNotes = new BoolAttribute(InformationDomainEnum.SchoolDomain);

        public ValidationErrors Errors = new ValidationErrors();

        public FeesStudentSummarys Students = new FeesStudentSummarys();

        #endregion
        #region Initilaise Attributes

        public string Notes
        {
            get
            {
                return notes.Value;
            }
            set
            {
                notes.Value = value;
            }
        }
        
        public bool UpdateExistingNotes
        {
            get
            {
                return updateExistingNotes.Value;
            }
            set
            {
                updateExistingNotes.Value = value;
            }
        }

        public StringAttribute NotesAttribute
        {
            get
            {
                return notes;
            }
        }


        public BoolAttribute UpdateExistingNotesAttribute
        {
            get
            {
                return updateExistingNotes;
            }
        }

        #endregion
        #region Declaration Constructors

        public FeesAddNotesToBill()
        {
            initialiseAttributes();
        }

        #endregion
        #region Declaration Methods

        /// <summary>
        /// Besides setting which attributes are required, this also resets Students to an empty
        /// collection. That means calling it again throws away the selected students.
        /// </summary>
        public void initialiseAttributes()
        {
            notes.Required = true;
            updateExistingNotes.Required = false;
            Students = new FeesStudentSummarys();
            // Clearing the flags last makes the state at construction the baseline that Changed
            // compares against.
            ClearChangeFlags();
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Errors is emptied first, then the note is trimmed in place and the attributes are
        /// checked; "  x " is stored and checked as "x".
        /// </summary>
        public bool Valid()
        {
            bool valid = true;
            Errors.Clear();
            notes.Value = notes.Value.Trim();
            valid = AbstractAttribute.Valid(this, Errors);
            return valid;
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        #endregion
        #region  Clean Manual Code

        #endregion


        #endregion

        #region IIDCodeDescriptionEntity Members

        private int id;

        public string Description
        {
            get { return notes.Value; }
        }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        #endregion

        /// <summary>
        /// The same comma-joined format as in FeesAddDirectDebitNotesToBill; a single student with
        /// ID 8 gives "8", with no trailing comma.
        /// </summary>
        public string GetXMLContentStudents()
        {
            StringBuilder xStudent = new StringBuilder();
            foreach (FeesStudentSummary fStudent in Students.Value)
            {
                xStudent.Append(fStudent.ID.ToString() + ",");
            }
            if (xStudent.Length > 0)
            {
                xStudent.Remove(xStudent.Length - 1, 1);
            }
            return xStudent.ToString();
        }

    }

    /// <summary>
    /// One row of an allocation log, built straight from a DataRow. The outstanding amount is
    /// worked out from the two amounts rather than read from the row.
    /// </summary>
    public class FeesAllocationLog : IIDEntity
    {
        #region Constructors
        public FeesAllocationLog(DataRow datarow)
        {
            Populate(datarow);
        }

        /// <summary>
        /// Binds the columns into the attributes through the *Attribute properties. The outstanding
        /// amount must be computed last, because it reads both bound amounts.
        /// </summary>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "description", TransactionDescriptionAttribute);
            // The column "local_upn" fills PupilRef, and "start_date" fills AllocationDate.
            SqlBinding.BindAttribute(dataRow, "local_upn",PupilRefAttribute);
            SqlBinding.BindAttribute(dataRow, "transaction_reference", TransactionReferenceAttribute);
            SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
            SqlBinding.BindAttribute(dataRow, "allocamount", AmountAllocatedAttribute);
            SqlBinding.BindAttribute(dataRow, "start_date", AllocationDateAttribute);
            SqlBinding.BindAttribute(dataRow, "payername",PayerNameAttribute );
            // Outstanding is the sum of the two amounts. For example, amount 100 with allocamount
            // -40 gives 60, while 100 with 40 gives 140.
            AmountOutstandingAttribute.Value = AmountAttribute.Value + AmountAllocatedAttribute.Value;
        }
        #endregion

        #region Class Attributes
        private StringAttribute payerName = new StringAttribute(0,60,InformationDomainEnum.SchoolDomain);
        private StringAttribute transactionDescription = new StringAttribute(0, 60, InformationDomainEnum.SchoolDomain);
        private StringAttribute pupilRef = new StringAttribute(0, 60, InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// Limited to 0 to 99. Populate does not bind it, so it is only set through
        /// TransactionTypeId or ID.
        /// </summary>
        private IntegerAttribute transactionTypeId = new IntegerAttribute(0, 99, InformationDomainEnum.SchoolDomain);
        private StringAttribute transactionReference = new StringAttribute(0, 30, InformationDomainEnum.SchoolDomain);
        /// <summary>
        /// The three money values are limited to 0 to 999999 through their attribute constructors.
        /// </summary>
        private DoubleAttribute amountAllocated = new DoubleAttribute(0, 999999, InformationDomainEnum.SchoolDomain);
        private DoubleAttribute amount = new DoubleAttribute(0, 999999, InformationDomainEnum.SchoolDomain);
        private DoubleAttribute amountOutstanding = new DoubleAttribute(0, 999999, InformationDomainEnum.SchoolDomain);
        private DateAttribute allocationDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate,InformationDomainEnum.SchoolDomain );
        #endregion

        #region Attribute Properties
        public string PayerName
        {
            get { return payerName.Value; }
            set { payerName.Value = value; }
        }
        public string PupilRef
        {
            get { return pupilRef.Value; }
            set { pupilRef.Value = value; }

        }
        public string TransactionDescription
        {
            get { return transactionDescription.Value; }
            set { transactionDescription.Value = value; }
        }
        public int TransactionTypeId
        {
            get { return transactionTypeId.Value; }
            set { transactionTypeId.Value = value; }
        }
        public string TransactionReference
        {
            get { return transactionReference.Value; }
            set { transactionReference.Value = value; }
        }
        public double AmountAllocated
        {
            get { return amountAllocated.Value; }
            set { amountAllocated.Value = value; }
        }
        public double Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }
        public double AmountOutstanding
        {
            get { return amountOutstanding.Value; }
            set { amountOutstanding.Value = value; }
        }
        public DateTime AllocationDate
        {
            get { return allocationDate.Value; }
            set { allocationDate.Value = value; }
        }
        #endregion

        #region Attribute Fields
        public StringAttribute PayerNameAttribute
        {
            get { return payerName; }
        }
        public StringAttribute PupilRefAttribute
        {
            get { return pupilRef; }
        }
        public StringAttribute TransactionDescriptionAttribute
        {
            get { return transactionDescription; }
        }
        public IntegerAttribute TransactionTypeIdAttribute
        {
            get { return transactionTypeId; }
        }
        public StringAttribute TransactionReferenceAttribute
        {
            get { return transactionReference; }
        }
        public DoubleAttribute AmountAllocatedAttribute
        {
            get { return amountAllocated; }
        }
        public DoubleAttribute AmountAttribute
        {
            get { return amount; }
        }
        public DateAttribute AllocationDateAttribute
        {
            get { return allocationDate; }
        }
        public DoubleAttribute AmountOutstandingAttribute
        {
            get { return amountOutstanding; }
        }
        #endregion

        #region ICodeDescriptionEntity
        /// <summary>
        /// The transaction description serves as the description for this entity.
        /// </summary>
        public string Description
        {
            get { return transactionDescription.Value; }
        }

        /// <summary>
        /// The ID is the transaction type ID, not a row key, so several log entries can share one
        /// ID.
        /// </summary>
        public int ID
        {
            get { return transactionTypeId.Value; }
            set { transactionTypeId.Value = value; }
        }
        #endregion
    }

    /// <summary>
    /// A list attribute of FeesAllocationLog objects filled from one query result table.
    /// </summary>
    public class FeesAllocationLogs : ListAttribute
    {
        #region Constructors
        public FeesAllocationLogs() : base(InformationDomainEnum.SchoolDomain)
        {

        }

        /// <summary>
        /// Empties the list before adding, so calling it again replaces the entries instead of
        /// adding to them. Each row becomes one FeesAllocationLog, in table order, and an empty
        /// table leaves the list empty.
        /// </summary>
        public void Populate(DataTable dataTable)
        {

            Value.Clear();
            foreach (DataRow row in dataTable.Rows)
            {
                Value.Add(new FeesAllocationLog(row));
            }
        }
        #endregion

        /// <summary>
        /// Returns a new ArrayList as the empty list that the base ListAttribute asks for.
        /// </summary>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
