/*
 * Builds one fees bill for a payer from ADO.NET tables and writes it out as XML. A constructor
 * first loads the payer, its pupils with their charges, and the instalments. It then adds up the
 * figures of the pupils whose PayerID matches the payer's into the payer's brought-forward
 * balance, the bill totals and the combined notes. Bank details are copied from
 * FeesCache.ParameterBank and the recipient address from the payer. ToXml then places everything
 * under one "data" root element, split into named "Rows" sections.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Data;
    using System.Xml;

    public class FeesBill
    {
        #region variable declarations
        public ValidationErrors Errors = new ValidationErrors();
        public Payer payer = new Payer();
        public FeesPupils pupils = new FeesPupils();
        public Instalments instalments = new Instalments();

        /// <summary>
        /// Protected, unlike the other attributes, so derived classes can reach them; both
        /// constructors that load data fill them from FeesCache.ParameterBank.
        /// </summary>
        protected StringAttribute accountName = new StringAttribute(1, 50, InformationDomainEnum.Weak);
        protected StringAttribute accountNumber = new StringAttribute(8, 8, InformationDomainEnum.Weak);
        #endregion

        #region attribute definitions
        #region bank details
        private StringAttribute recepientName = new StringAttribute(0, 100, InformationDomainEnum.Weak);
        private StringAttribute bankName = new StringAttribute(1, 50, InformationDomainEnum.Weak);
        /// <summary>
        /// Filled with the three sort code parts from the bank parameters joined together, so a
        /// full code such as "123456" takes all six characters.
        /// </summary>
        private StringAttribute sortCode = new StringAttribute(0, 6, InformationDomainEnum.Weak);

        #endregion

        #region address details
        private StringAttribute recepientAddress = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientApartment = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientHouseName = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientHouseNumber = new StringAttribute(0, 100, InformationDomainEnum.Weak);
        private StringAttribute recepientStreet = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientDistrict = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientTown = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientCounty = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        private StringAttribute recepientCountry = new StringAttribute(0, 200, InformationDomainEnum.Weak);
        /// <summary>
        /// Has no public property, unlike the other address parts: setRecepientsData sets it
        /// directly and ToXml reads it directly.
        /// </summary>
        private StringAttribute recepientPostCode = new StringAttribute(0, 60, InformationDomainEnum.Weak);

        #endregion

        #region total vlaues
        /// <summary>
        /// The three totals are built up with += in calculateTotalValues, so they begin from
        /// whatever value DoubleAttribute starts with, and each load gets a single summing pass.
        /// </summary>
        private DoubleAttribute totalNetBill = new DoubleAttribute(InformationDomainEnum.Weak);
        private DoubleAttribute totalVatBill = new DoubleAttribute(InformationDomainEnum.Weak);
        private DoubleAttribute totalBill = new DoubleAttribute(InformationDomainEnum.Weak);

        #endregion

        #region bill notes;
        /// <summary>
        /// billNotes keeps the caller's text as given; combinedbillNotes ends up holding that text,
        /// then CR LF, then the notes of each matching pupil.
        /// </summary>
        private StringAttribute billNotes = new StringAttribute(0, 60, InformationDomainEnum.Weak);
        private StringAttribute combinedbillNotes = new StringAttribute(0, 60, InformationDomainEnum.Weak);
        #endregion

        #region shouldSave
        /// <summary>
        /// Every constructor sets this to true.
        /// </summary>
        private BoolAttribute shouldSave = new BoolAttribute(InformationDomainEnum.Weak);
        #endregion

        #endregion

        #region properties
        #region attributes
        /// <summary>
        /// Returns the attribute objects themselves rather than their values, so callers work on
        /// the same instances the value properties below read and write.
        /// </summary>
        public StringAttribute BankNameAttribute
        {
            get { return bankName; }
        }
        public StringAttribute RecepientNameAttribute
        {
            get { return recepientName; }
        }
        public StringAttribute RecepientAddressAttribute
        {
            get { return recepientAddress; }
        }
        public StringAttribute SortCodeAttribute
        {
            get { return sortCode; }
        }
        public StringAttribute AccountNameAttribute
        {
            get { return accountName; }
        }
        public StringAttribute AccountNoAttribute
        {
            get { return accountNumber; }
        }
        public DoubleAttribute TotalNetBillAttribute
        {
            get { return totalNetBill; }
        }
        public DoubleAttribute TotalVATBillAttribute
        {
            get { return totalVatBill; }
        }
        public DoubleAttribute TotalBillAttribute
        {
            get { return totalBill; }
        }

        public StringAttribute BillNotesAttribute
        {
            get { return billNotes; }
        }

        public StringAttribute CombinedBillNotesAttribute
        {
            get { return combinedbillNotes; }
        }

        public BoolAttribute ShouldSaveAttribute
        {
            get { return shouldSave; }
        }
        #endregion

        #region actual values
        /// <summary>
        /// Each value property only reads or writes the Value of its backing attribute; any rules
        /// live in that attribute.
        /// </summary>
        public string RecepientName
        {
            get { return recepientName.Value; }
            set { recepientName.Value = value; }
        }
        public string RecepientAddress
        {
            get { return recepientAddress.Value; }
            set { recepientAddress.Value = value; }
        }
        public string BankName
        {
            get { return bankName.Value; }
            set { bankName.Value = value; }
        }
        public string SortCode
        {
            get { return sortCode.Value; }
            set { sortCode.Value = value; }
        }
        public string AccountNo
        {
            get { return accountNumber.Value; }
            set { accountNumber.Value = value; }
        }
        public string AccountName
        {
            get { return accountName.Value; }
            set { accountName.Value = value; }
        }

        public string RecepientApartment
        {
            get { return recepientApartment.Value; }
            set { recepientApartment.Value = value; }
        }

        public string RecepientHouseName
        {
            get { return recepientHouseName.Value; }
            set { recepientHouseName.Value = value; }
        }

        public string RecepientHouseNumber
        {
            get { return recepientHouseNumber.Value; }
            set { recepientHouseNumber.Value = value; }
        }

        public string RecepientStreet
        {
            get { return recepientStreet.Value; }
            set { recepientStreet.Value = value; }
        }

        public string RecepientDistrict
        {
            get { return recepientDistrict.Value; }
            set { recepientDistrict.Value = value; }
        }

        public string RecepientTown
        {
            get { return recepientTown.Value; }
            set { recepientTown.Value = value; }
        }

        public string RecepientCounty
        {
            get { return recepientCounty.Value; }
            set { recepientCounty.Value = value; }
        }

        public string RecepientCountry
        {
            get { return recepientCountry.Value; }
            set { recepientCountry.Value = value; }
        }

        public double TotalNetBill
        {
            get { return totalNetBill.Value; }
            set { totalNetBill.Value = value; }
        }
        /// <summary>
        /// Note the capital A in the name; it is backed by totalVatBill.
        /// </summary>
        public double TotalVAtBill
        {
            get { return totalVatBill.Value; }
            set { totalVatBill.Value = value; }
        }
        public double TotalBill
        {
            get { return totalBill.Value; }
            set { totalBill.Value = value; }
        }

        public string BillNotes
        {
            get { return billNotes.Value; }
            set { billNotes.Value = value; }
        }

        public string CombinedBillNotes
        {
            get { return combinedbillNotes.Value; }
            set { combinedbillNotes.Value = value; }
        }

        public bool ShouldSave
        {
            get { return shouldSave.Value; }
            set { shouldSave.Value = value; }
        }
        #endregion

        #endregion

        #region constructor
        /// <summary>
        /// Builds the bill for one payer row. The payer is loaded first because its PayerID selects
        /// both the pupils and the instalments. The three summing steps run next, since they read
        /// the loaded pupils. The bank and recipient fields come last.
        /// </summary>
        public FeesBill(DataRow row, DataTable datatableTransactions,
            DataTable datatablePupils, DataTable dataCharges,
            DataTable total,DataTable bfBalance,
            DataTable instalments, bool singleBillPerPayer, string billNotes)
        {
            // Loads the payer's own data together with its transactions; ToXml later writes those
            // transactions as their own section.
            payer.Populate(row, datatableTransactions);
            pupils.Populate(datatablePupils, dataCharges,  total, bfBalance, payer.PayerID);
            this.instalments.Populate(instalments, payer.PayerID);

            // All three steps compare each pupil's PayerID with payer.PayerID, so they must follow
            // both Populate calls.
            calculatePayerBFBalance();
            calculateTotalValues();
            assignBillNotes(billNotes);
            BankName = FeesCache.ParameterBank.BankNameAttribute.Value;
            AccountName = FeesCache.ParameterBank.AccountName;
            AccountNo = FeesCache.ParameterBank.AccountNo;
            // Plain string concatenation of the three parts, for example "12" + "34" + "56" gives
            // "123456".
            SortCode = FeesCache.ParameterBank.SortCode1 +
                       FeesCache.ParameterBank.SortCode2 + FeesCache.ParameterBank.SortCode3;
            // Must run after payer.Populate, because it copies the payer's loaded address
            // attributes.
            setRecepientsData();
            ShouldSave = true;

        }

        /// <summary>
        /// Builds the bill from a pupil row instead. The payer and the instalments are found
        /// through the first pupil's PayerID and PayerStudentLinkID, so Populate must leave at
        /// least one pupil in the collection before pupils[0] is read. After that it follows the
        /// same order as the other constructor.
        /// </summary>
        public FeesBill(DataRow row, DataTable datatableTransactions, 
            DataTable datatablePayer,
            DataTable dataCharges, 
            DataTable total, DataTable bfBalance, 
            DataTable instalments,string billNotes)
        {
            pupils.Populate(row, dataCharges, total, bfBalance);
            payer.Populate(datatablePayer, datatableTransactions, pupils[0].PayerID, pupils[0].PayerStudentLinkID);
            this.instalments.Populate(instalments, pupils[0].PayerID, pupils[0].PayerStudentLinkID);
            calculatePayerBFBalance();
            calculateTotalValues();
            assignBillNotes(billNotes);
            BankName = FeesCache.ParameterBank.BankNameAttribute.Value;
            AccountName = FeesCache.ParameterBank.AccountName;
            AccountNo = FeesCache.ParameterBank.AccountNo;
            SortCode = FeesCache.ParameterBank.SortCode1 +
                       FeesCache.ParameterBank.SortCode2 + FeesCache.ParameterBank.SortCode3;
            setRecepientsData();
            ShouldSave = true;

        }

        /// <summary>
        /// Loads nothing: payer, pupils, totals, bank and recipient fields all keep their initial
        /// values, and only ShouldSave is set.
        /// </summary>
        public FeesBill()
        {
            ShouldSave = true;
        }

        /// <summary>
        /// Adds the BFbalance of each pupil belonging to this payer onto the value payer.BFbalance
        /// already holds. Pupils of other payers are skipped. For example, matching pupils with 10
        /// and 25 raise a payer balance of 5 to 40.
        /// </summary>
        private void calculatePayerBFBalance()
        {

            foreach (FeesPupil pupilBill in pupils)
            {
                if (pupilBill.PayerID == payer.PayerID)
                {
                    payer.BFbalance += pupilBill.BFbalance;
                }
            }


        }

        /// <summary>
        /// Adds each matching pupil's net, VAT and gross totals into the bill totals. For example,
        /// pupils with totals of 100 and 20 give a TotalBill of 120 on top of the starting value.
        /// </summary>
        private void calculateTotalValues()
        {

            foreach (FeesPupil pupilBill in pupils)
            {
                if (pupilBill.PayerID == payer.PayerID)
                {
                    TotalNetBill += pupilBill.TotalNetBill;
                    TotalVAtBill += pupilBill.TotalVAtBill;
                    TotalBill += pupilBill.TotalBill;
                }
            }
        }

        /// <summary>
        /// Stores the caller's notes, then joins the matching pupils' notes with no separator
        /// between them. Finally it puts the caller's notes and CR LF in front. For example, caller
        /// notes "A" and pupil notes "x" and "y" give "A\r\nxy".
        /// </summary>
        private void assignBillNotes(string billNotes)
        {
            this.billNotes.Value = billNotes;

            foreach (FeesPupil pupilBill in pupils)
            {
                if (pupilBill.PayerID == payer.PayerID)
                {
                    combinedbillNotes.Value += pupilBill.BillNotes;
                }
            }
            // The CR LF is added even when no pupil has notes, so the combined text then ends with
            // the line break.
            combinedbillNotes.Value = this.billNotes.Value + "\r\n" + combinedbillNotes.Value;
        }

        /// <summary>
        /// Copies the payer's name and address parts, one to one, into the recipient fields that
        /// ToXml writes to the RecipientsData section.
        /// </summary>
        private void setRecepientsData()
        {
            RecepientNameAttribute.Value = payer.PayerNameAttribute.Value;
            RecepientAddressAttribute.Value = payer.PayerAddressAttribute.Value;
            RecepientApartment = payer.ApartmentAttribute.Value;
            RecepientCountry = payer.CountryAttribute.Value;
            RecepientCounty = payer.CountyAttribute.Value;
            RecepientDistrict = payer.DistrictAttribute.Value;
            RecepientHouseName = payer.HouseNameAttribute.Value;
            RecepientHouseNumber = payer.HouseNumberAttribute.Value;
            recepientPostCode.Value = payer.PostCodeAttribute.Value;
            RecepientStreet = payer.StreetAttribute.Value;
            RecepientTown = payer.TownAttribute.Value;
        }
        #endregion

        #region xml method
        /// <summary>
        /// Writes the sections in a fixed order: PayerData, transactions, pupils, ChargesData,
        /// instalments, BankData, RecipientsData and TotalValuesData. The whole tree is attached to
        /// the document only at the end, as its root. The document must therefore not already have
        /// a root element, because XmlDocument allows only one.
        /// </summary>
        public void ToXml(XmlDocument document, DateTime dueDate)
        {
            //main data element
            XmlElement dataElement = document.CreateElement("data");

            //rows element
            XmlElement rowsElement = null;
            XmlElement rowElement = null;
            XmlElement element = null;
            //payer data
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "PayerData");

            dataElement.AppendChild(rowsElement);
            // The payer's element is wrapped in the PayerData section built here. The
            // transactions, pupils and instalments elements are appended straight under data, as
            // returned by their own ToXml calls.
            rowsElement.AppendChild(payer.ToXml(document));

            //transactions data
            dataElement.AppendChild(payer.transactions.ToXml(document));

            //pupils data
            dataElement.AppendChild(pupils.ToXml(document, dueDate));

            //charges data
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "ChargesData");
            dataElement.AppendChild(rowsElement);
            // Covers every pupil in the collection, with no PayerID check, unlike the summing
            // steps. Each charge is written with its pupil passed in.
            foreach (FeesPupil pupil in pupils)
            {
                foreach (FeesCharge charge in pupil.FeesCharges)
                {
                    rowsElement.AppendChild(charge.ToXml(document, pupil));
                }
            }

            //instalments
            dataElement.AppendChild(instalments.ToXml(document));

            //bank Data
            rowsElement = document.CreateElement("Rows");
            // A single Row holds the four bank values set in the constructor.
            rowsElement.SetAttribute("Name", "BankData");
            dataElement.AppendChild(rowsElement);
            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            element = document.CreateElement("bank_name");
            element.InnerText = BankName;
            rowElement.AppendChild(element);
            element = document.CreateElement("bank_sort_code");
            element.InnerText = SortCode;
            rowElement.AppendChild(element);
            element = document.CreateElement("bank_account_name");
            element.InnerText = AccountName;
            rowElement.AppendChild(element);
            element = document.CreateElement("bank_account_number");
            element.InnerText = AccountNo;
            rowElement.AppendChild(element);

            //recepients name
            rowsElement = document.CreateElement("Rows");
            // A single Row holds the recipient fields copied from the payer by setRecepientsData.
            rowsElement.SetAttribute("Name", "RecipientsData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            element = document.CreateElement("recipient_name");
            element.InnerText = RecepientName;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_address");
            element.InnerText = RecepientAddress;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_apartment");
            element.InnerText = RecepientApartment;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_country");
            element.InnerText = RecepientCountry;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_county");
            element.InnerText = RecepientCounty;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_district");
            element.InnerText = RecepientDistrict;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_houseName");
            element.InnerText = RecepientHouseName;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_houseNumber");
            element.InnerText = RecepientHouseNumber.ToString();
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_PostCode");
            element.InnerText = recepientPostCode.Value;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_Street");
            element.InnerText = RecepientStreet;
            rowElement.AppendChild(element);
            element = document.CreateElement("recipient_town");
            element.InnerText = RecepientTown;
            rowElement.AppendChild(element);


            //total values
            rowsElement = document.CreateElement("Rows");
            // A single Row holds the totals, the balance sums and both note texts.
            rowsElement.SetAttribute("Name", "TotalValuesData");
            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            element = document.CreateElement("total_net_bill");
            element.InnerText = totalNetBill.ToString();
            rowElement.AppendChild(element);
            element = document.CreateElement("total_vat_bill");
            element.InnerText = totalVatBill.ToString();
            rowElement.AppendChild(element);
            element = document.CreateElement("total_bill");
            element.InnerText = totalBill.ToString();
            rowElement.AppendChild(element);
            element = document.CreateElement("payerBFbalance_plus_total_bill");
            // The balance brought forward plus this bill. For example, a payer BFbalance of 35 and
            // a TotalBill of 120 give 155.
            element.InnerText = (totalBill.Value+payer.BFbalance).ToString();
            rowElement.AppendChild(element);
            element = document.CreateElement("payerBFbalance_plus_total_bill_after_DueDate");
            // Holds the same sum as the element before. dueDate is used only by pupils.ToXml.
            element.InnerText = (totalBill.Value + payer.BFbalance).ToString();
            rowElement.AppendChild(element);

            element = document.CreateElement("bill_notes");
            element.InnerText = billNotes.Value;
            rowElement.AppendChild(element);
            element = document.CreateElement("combined_notes");
            element.InnerText = combinedbillNotes.Value;
            rowElement.AppendChild(element);

            // The single root of the document.
            document.AppendChild(dataElement);
        }

        /// <summary>
        /// Returns a new fixed array on each call, so a caller may change its copy without
        /// affecting later calls.
        /// </summary>
        public static string[] GetBillsXMLColumnNames()
        {
            return new string[] { "billId", "billNumber","giro_number" };
        }

        /// <summary>
        /// Also returns a new one-element array on each call.
        /// </summary>
        public static string[] GetSaveXMLColumnNamesForAuditLog()
        {
            return new string[] { "description" };
        }
        #endregion

    }
}
