/*
 * Holds one fees receipt (its transaction lines, the allocations shown against it, and save,
 * process and email flags) and turns it into report XML. TransactionLineToXML builds a detached
 * "data" element with six named Rows sections: recipient, payer, one row per pupil line, receipt
 * totals, school, and allocations. It then attaches that element as the document root. Payer and
 * receipt header values come from the first transaction line only, and the two private helpers
 * combine separate address fields into multi-line text. Building the XML also stamps the given
 * receipt number onto every line, or marks it null, before the receipt_number column reads it
 * back. The static methods return fixed column-name lists for XML built elsewhere.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Xml;

    /// <summary>
    /// Class for handling in memory representation of receipts
    /// </summary>
    public class FeesReceipt
    {
        #region Attribute Access Methods

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public BoolAttribute ShouldSaveAttribute
        {
            // Returns the attribute object itself rather than its bool value, giving callers the
            // whole attribute; it is the same object that the ShouldSave property reads and
            // writes.
            get { return shouldSave; }
        }
        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public BoolAttribute ProcessLineAttribute
        {
            // Same object that backs ProcessLine; the constructor never sets it, so it keeps
            // whatever initial value BoolAttribute gives.
            get { return processLine; }
        }
        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public BoolAttribute EmailReceiptAttribute
        {
            // Same object that backs EmailReceipt, which the constructor sets to false.
            get { return emailReceipt; }
        }

        #endregion

        #region Attribute property Access Methods

        /// <summary>
        /// Access method for the ShouldSave backing field
        /// </summary>
        public bool ShouldSave
        {
            // Reads straight through to the shared BoolAttribute, so a value set through
            // ShouldSaveAttribute is seen here and the other way round.
            get { return shouldSave.Value; }
            set { shouldSave.Value = value; }
        }
        /// <summary>
        /// Access method for the ProcessLine backing field
        /// </summary>
        public bool ProcessLine
        {
            // The receipts collection counts or prints a receipt only when this is true, so it
            // acts as the selection flag for the whole receipt.
            get { return processLine.Value; }
            set { processLine.Value = value; }
        }
        /// <summary>
        /// Access method for the EmailReceipt backing field
        /// </summary>
        public bool EmailReceipt
        {
            get { return emailReceipt.Value; }
            set { emailReceipt.Value = value; }
        }

        #endregion

        #region Public Fields
        /// <summary>
        /// This object contains any validation errors in the data
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();
        /// <summary>
        /// This object represents the lines that will be entered as receipts
        /// </summary>
        public FeesTransactionBatchLines TransactionLines = new FeesTransactionBatchLines(InformationDomainEnum.Transaction);
        /// <summary>
        /// This object represents the allocations to display for this receipt
        /// </summary>
        public FeesTransactions Allocations = new FeesTransactions(InformationDomainEnum.Transaction);
        // Private representations of the properties above
        private BoolAttribute shouldSave = new BoolAttribute(InformationDomainEnum.Transaction);
        /// <summary>
        /// Field initialisers run before the constructor body, so these attribute objects already
        /// exist when the constructor writes through the bool properties.
        /// </summary>
        private BoolAttribute processLine = new BoolAttribute(InformationDomainEnum.Transaction);
        private BoolAttribute emailReceipt = new BoolAttribute(InformationDomainEnum.Transaction);

        #endregion

        /// <summary>
        /// Constructor for the receipt object
        /// </summary>
        public FeesReceipt()
        {
            // A new receipt starts marked for saving and not for emailing; the collection's save
            // count also needs ProcessLine, which stays at the attribute's initial value until a
            // caller sets it.
            this.ShouldSave = true;
            this.EmailReceipt = false; 
        }

        /// <summary>
        /// Internal helper method reserved for calculating total values; it currently does nothing
        /// </summary>
        private void calculateTotalValues()
        {

        }

        /// <summary>
        /// Helper method for constructing the school address
        /// </summary>
        /// <param name="schoolData">The school data as a datatable</param>
        /// <returns>School address as a multi-line string</returns>
        private string constructSchoolAddress(DataTable schoolData)
        {
            // Final lines go in addressParts, while the two smaller lists are each joined by
            // spaces into a single line first; only Rows[0] is read, so the table must hold at
            // least one row.
            System.Collections.Generic.List<string> addressParts = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> apartHouseAddressParts = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> houseNumberAndStreetParts = new System.Collections.Generic.List<string>();
            // DBNull.ToString gives an empty string, so a null column is trimmed to length zero
            // and skipped just like a blank one.
            if (schoolData.Rows[0]["apartment"].ToString().Trim().Length > 0) { apartHouseAddressParts.Add(schoolData.Rows[0]["apartment"].ToString().Trim()); }
            if (schoolData.Rows[0]["house_name"].ToString().Trim().Length > 0) { apartHouseAddressParts.Add(schoolData.Rows[0]["house_name"].ToString().Trim()); }
            // Example: apartment "Flat 2" and house_name "Oak House" give "Flat 2 Oak House"; if
            // both are blank the result is an empty string.
            string apartHouseAddress = String.Join(" ", apartHouseAddressParts.ToArray());
            if (schoolData.Rows[0]["house_number"].ToString().Trim().Length > 0) { houseNumberAndStreetParts.Add(schoolData.Rows[0]["house_number"].ToString().Trim()); }
            if (schoolData.Rows[0]["street_description"].ToString().Trim().Length > 0) { houseNumberAndStreetParts.Add(schoolData.Rows[0]["street_description"].ToString().Trim()); }
            string houseNumberAndStreetAddress = String.Join(" ", houseNumberAndStreetParts.ToArray());
            // Empty combined parts are skipped so the joined address never has blank lines.
            if (apartHouseAddress.Trim().Length > 0) { addressParts.Add(apartHouseAddress); }
            if (houseNumberAndStreetAddress.Trim().Length > 0) { addressParts.Add(houseNumberAndStreetAddress); }
            if (schoolData.Rows[0]["district"].ToString().Trim().Length > 0) { addressParts.Add(schoolData.Rows[0]["district"].ToString().Trim()); }
            if (schoolData.Rows[0]["town"].ToString().Trim().Length > 0) { addressParts.Add(schoolData.Rows[0]["town"].ToString().Trim()); }
            if (schoolData.Rows[0]["county"].ToString().Trim().Length > 0) { addressParts.Add(schoolData.Rows[0]["county"].ToString().Trim()); }
            if (schoolData.Rows[0]["country"].ToString().Trim().Length > 0) { addressParts.Add(schoolData.Rows[0]["country"].ToString().Trim()); }
            // Postcode is always the last line when present; district, town, county and country
            // come in that fixed order before it.
            if (schoolData.Rows[0]["postcode"].ToString().Trim().Length > 0) { addressParts.Add(schoolData.Rows[0]["postcode"].ToString().Trim()); }

            // Example: house_number "12", street_description "High Street", town "Anytown",
            // postcode "AB1 2CD", rest blank, gives three lines: "12 High Street", "Anytown", "AB1
            // 2CD".
            return String.Join(Environment.NewLine, addressParts.ToArray());
        }

        /// <summary>
        /// Helper method for constructing the payer address
        /// </summary>
        /// <returns>Payer address as a multi-line string</returns>
        private string constructPayerAddress()
        {
            // Uses the same line layout as the school address but reads only the payer of the
            // first transaction line, so TransactionLines must not be empty and later lines have
            // no effect.
            System.Collections.Generic.List<string> addressParts = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> apartHouseAddressParts = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> houseNumberAndStreetParts = new System.Collections.Generic.List<string>();
            // Trim is called on each address field directly, so these address strings are expected
            // to be non-null.
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Apartment.Trim().Length > 0) { apartHouseAddressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Apartment.Trim()); }
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseName.Trim().Length > 0) { apartHouseAddressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseName.Trim()); }
            string apartHouseAddress = String.Join(" ", apartHouseAddressParts.ToArray());
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseNumber.Trim().Length > 0) { houseNumberAndStreetParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseNumber.Trim()); }
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Street.Trim().Length > 0) { houseNumberAndStreetParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Street.Trim()); }
            string houseNumberAndStreetAddress = String.Join(" ", houseNumberAndStreetParts.ToArray());
            // For a company payer with a non-blank billing name, that name becomes the first
            // address line, because payer_name then holds the company contact instead.
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.IsACompanyPayer.Value && ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.BillingName.ToString().Trim().Length > 0) { addressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.BillingName.ToString().Trim()); }
            if (apartHouseAddress.Trim().Length > 0) { addressParts.Add(apartHouseAddress); }
            if (houseNumberAndStreetAddress.Trim().Length > 0) { addressParts.Add(houseNumberAndStreetAddress); }
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.District.Trim().Length > 0) { addressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.District.Trim()); }
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Town.Trim().Length > 0) { addressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Town.Trim()); }
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.County.Trim().Length > 0) { addressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.County.Trim()); }
            // A country line is added only when the payer's country description differs from the
            // school's country description, so same-country addresses leave the country out.
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Country != null)
            {
                // The school's country is looked up in the cached country list by its ID; an index
                // of -1 means no match, and then no country line is written at all.
                int schoolCountryIndex = LookupCache.Countries.IndexOf(Cache.CurrentSchool.CountryID);
                string payerCountryDescription = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Country.Description.Trim();
                // Example: school country "United Kingdom", payer "France" adds "France"; payer
                // "United Kingdom" adds nothing; a blank payer description or a null school
                // description also adds nothing.
                if (schoolCountryIndex > -1 && LookupCache.Countries[schoolCountryIndex].Description != null && LookupCache.Countries[schoolCountryIndex].Description != payerCountryDescription && payerCountryDescription.Length > 0)
                {
                    addressParts.Add(payerCountryDescription);
                }
            }
            // Postcode follows the optional country line, matching the school layout apart from
            // the country rule above.
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Postcode.Trim().Length > 0) { addressParts.Add(((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Postcode.Trim()); }

            return String.Join(Environment.NewLine, addressParts.ToArray());
        }

        /// <summary>
        /// Public method for converting receipt transaction lines to XML in preparation for writing out the receipts report
        /// </summary>
        /// <param name="document">The document representing the receipt</param>
        /// <param name="receiptNo">The receipt no to assign to the receipt - this can be 0 in a to be created receipt situation</param>
        /// <param name="dataTableForSchool">The school data from the database</param>
        /// <param name="dataTableForCurrentUser">The user data of who processed the receipt</param>
        public void TransactionLineToXML(XmlDocument document, Int32 receiptNo, DataTable dataTableForSchool, DataTable dataTableForCurrentUser)
        {
            // Running total of line amounts, summed in the pupil loop and written later as
            // receipt_value.
            Double totalReceiptValue = 0.0;
            // Every section hangs under this element, which is attached to the document only at
            // the end; an XmlDocument accepts one root element, so the passed document must not
            // already have one.
            XmlElement dataElement = document.CreateElement("data");
            XmlElement rowsElement = null;
            XmlElement rowElement = null;
            XmlElement dataColumnElement = null;

            // Each section is a Rows element whose Name attribute identifies it, with Row children
            // holding one child element per column.
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "RecipientsData");

            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            dataColumnElement = document.CreateElement("payer_name");
            // Company payers show the company contact as the name, while other payers show the
            // billing name; for companies the billing name appears instead as the first line of
            // payer_address.
            if (TransactionLines.Item(0).Payer.IsACompanyPayer.Value) { dataColumnElement.InnerText = TransactionLines.Item(0).Payer.CompanyContact.Value; }
            else { dataColumnElement.InnerText = TransactionLines.Item(0).Payer.BillingName; }
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("payer_address");
            // The combined multi-line address is written alongside the separate address fields
            // below, so a report can use either form.
            dataColumnElement.InnerText = constructPayerAddress();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("apartment");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Apartment;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("country");
            // With no country the element is still written, with empty text; unlike payer_address,
            // the description appears here even when it matches the school's country.
            if (((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Country != null) { dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Country.Description; }
            else { dataColumnElement.InnerText = ""; }
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("county");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.County;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("district");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.District;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("houseName");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseName;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("houseNumber");
            dataColumnElement.InnerText =  ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.HouseNumber;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("PostCode");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.PostCode;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("Street");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Street ;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("town");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.address.Town;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("salutation");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.Salutation;
            rowElement.AppendChild(dataColumnElement);

            // PayerData holds a single row: the first line's payer reference and outstanding
            // balance.
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "PayerData");

            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            dataColumnElement = document.CreateElement("payer_ref");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.PayerRef;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("payer_balance");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).Payer.OSBalance.ToString();
            rowElement.AppendChild(dataColumnElement);

            // PupilData gets one Row per transaction line, in the order the lines are held.
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "PupilData");

            dataElement.AppendChild(rowsElement);

            foreach (FeesTransactionBatchLine transactionLine in TransactionLines.Value)
            {
                // This step changes the lines as well as building XML: a non-zero receiptNo is
                // stored on every line, while 0 marks each line's receipt number as null;
                // receipt_number below depends on this having run first.
                if (receiptNo != 0) { transactionLine.ReceiptNo = receiptNo; }
                if (receiptNo == 0) { transactionLine.ReceiptNoAttribute.IsNull = true; }
                dataColumnElement = null;

                rowElement = document.CreateElement("Row");
                rowsElement.AppendChild(rowElement);

                dataColumnElement = document.CreateElement("pupil_ref");
                dataColumnElement.InnerText = transactionLine.Pupil.PupilRef;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_name");
                dataColumnElement.InnerText = transactionLine.Pupil.LegalFullName;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_forename");
                dataColumnElement.InnerText = transactionLine.Pupil.Forename;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_middle_name");
                dataColumnElement.InnerText = transactionLine.Pupil.MiddleName;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_preferred_name");
                dataColumnElement.InnerText = transactionLine.Pupil.ChosenFullName;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_surname");
                dataColumnElement.InnerText = transactionLine.Pupil.Surname;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("pupil_legal_surname");
                dataColumnElement.InnerText = transactionLine.Pupil.LegalSurname;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("house");
                dataColumnElement.InnerText = transactionLine.Pupil.House;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("form");
                dataColumnElement.InnerText = transactionLine.Pupil.RegGroup;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("boarder");
                dataColumnElement.InnerText = transactionLine.Pupil.Boarder;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("year_group");
                dataColumnElement.InnerText = transactionLine.Pupil.YearGroup;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("payment_type");
                dataColumnElement.InnerText = transactionLine.PaymentType;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("PupilPayerBalance");
                // Each line writes its own pupil's outstanding balance, separate from the payer
                // balance in PayerData.
                dataColumnElement.InnerText = transactionLine.Pupil.OSBalance.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("sequence_no");
                dataColumnElement.InnerText = transactionLine.SequenceNo.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("transaction_value");
                dataColumnElement.InnerText = transactionLine.Amount.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("vat_amount");
                dataColumnElement.InnerText = transactionLine.VatAmount.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("vat_rate");
                dataColumnElement.InnerText = transactionLine.VatRate.ToString();
                rowElement.AppendChild(dataColumnElement);

                // Only Amount is added, and VAT amounts are written per line but not totalled
                // separately; example: lines of 100 and 50.5 give receipt_value 150.5.
                totalReceiptValue += transactionLine.Amount;
            }

            // ReceiptsData holds one row of receipt-level values, most of them taken from the
            // first transaction line.
            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "ReceiptsData");

            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            dataColumnElement = document.CreateElement("receipt_value");
            // Double.ToString uses the current culture, so the decimal separator in receipt_value
            // follows the running thread's settings.
            dataColumnElement.InnerText = totalReceiptValue.ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("receipt_processed_by_surname");
            // An empty user table gives empty processed-by fields rather than an error; the same
            // Rows.Count check guards surname, forename and title.
            if (dataTableForCurrentUser.Rows.Count > 0) { dataColumnElement.InnerText = dataTableForCurrentUser.Rows[0]["surname"].ToString(); }
            else { dataColumnElement.InnerText = "";}
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("receipt_processed_by_forename");
            if (dataTableForCurrentUser.Rows.Count > 0) { dataColumnElement.InnerText = dataTableForCurrentUser.Rows[0]["forename"].ToString(); }
            else { dataColumnElement.InnerText = "";}
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("receipt_processed_by_title");
            if (dataTableForCurrentUser.Rows.Count > 0) { dataColumnElement.InnerText = dataTableForCurrentUser.Rows[0]["title"].ToString(); }
            else { dataColumnElement.InnerText = "";}
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("transaction_date");
            // Date, reference, type and payment number come from the first line only, so all lines
            // of one receipt are treated as sharing them.
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).TransactionDate.ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("transaction_reference");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).TransactionReference;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("transaction_type");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).TransactionTypeAttribute.Value.Description;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("transaction_type_abbr");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).TransactionTypeAbbr;
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("receipt_number");
            // The value is read back from the first line after the loop has set or nulled it.
            // Example: receiptNo 1042 writes "1042"; receiptNo 0 writes the fixed placeholder text
            // instead.
            if (!((FeesTransactionBatchLine)TransactionLines.Value[0]).ReceiptNoAttribute.IsNull) { dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).ReceiptNo.ToString(); }
            else { dataColumnElement.InnerText = "XXXXXXX"; }
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("payment_number");
            dataColumnElement.InnerText = ((FeesTransactionBatchLine)TransactionLines.Value[0]).PaymentId.ToString();
            rowElement.AppendChild(dataColumnElement);

            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "SchoolData");

            dataElement.AppendChild(rowsElement);

            rowElement = document.CreateElement("Row");
            rowsElement.AppendChild(rowElement);

            dataColumnElement = document.CreateElement("school_name");
            // The school table is read at Rows[0] with no row-count check, unlike the user table,
            // so it must contain at least one row.
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["school_name"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("apartment");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["apartment"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("country");
            // Unlike school_address, these separate school fields are written untrimmed, exactly
            // as the columns hold them.
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["country"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("county");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["county"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("district");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["district"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("house_name");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["house_name"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("house_number");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["house_number"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("school_address");
            // The combined school address reads the same first row, using the trimmed and
            // blank-skipping rules of constructSchoolAddress.
            dataColumnElement.InnerText = constructSchoolAddress(dataTableForSchool);
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("postcode");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["postcode"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("street");
            // The output element is named "street" but is filled from the street_description
            // column.
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["street_description"].ToString();
            rowElement.AppendChild(dataColumnElement);

            dataColumnElement = document.CreateElement("town");
            dataColumnElement.InnerText = dataTableForSchool.Rows[0]["town"].ToString();
            rowElement.AppendChild(dataColumnElement);

            rowsElement = document.CreateElement("Rows");
            rowsElement.SetAttribute("Name", "AllocationsData");

            dataElement.AppendChild(rowsElement);

            // One Row per allocation; with no allocations the AllocationsData element is still
            // written, with no rows.
            foreach (FeesTransaction allocation in Allocations.Value)
            {
                dataColumnElement = null;

                rowElement = document.CreateElement("Row");
                rowsElement.AppendChild(rowElement);

                dataColumnElement = document.CreateElement("transaction_ref");
                dataColumnElement.InnerText = allocation.TransactionReference;
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("transaction_amount");
                dataColumnElement.InnerText = allocation.Amount.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("allocation_amount");
                dataColumnElement.InnerText = allocation.AmountAllocated.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("os_amount");
                // Amount, allocated amount and outstanding amount are copied as stored on each
                // allocation; none of them is recalculated here.
                dataColumnElement.InnerText = allocation.AmountOutstanding.ToString();
                rowElement.AppendChild(dataColumnElement);

                dataColumnElement = document.CreateElement("transaction_date");
                dataColumnElement.InnerText = allocation.TransactionDate.ToString();
                rowElement.AppendChild(dataColumnElement);
            }

            // Attaching the finished element last makes it the document root, so the whole tree is
            // built before the document holds any of it.
            document.AppendChild(dataElement);
        }


        #region Static XML methods

        /// <summary>
        /// Returns column names required for population from the database for bills XML documents
        /// </summary>
        /// <returns>String Array containing Column Names</returns>
        public static string[] GetBillsXMLColumnNames()
        {
            // Returns a new array on each call, so a caller that changes its copy does not affect
            // later callers.
            return new string[] { "billId", "billNumber", "giro_number" };

        }

        /// <summary>
        /// Returns column names required for saving receipt transaction lines in XML format. This method is used when
        /// saving the data to the pupil fees audit log.
        /// </summary>
        /// <returns>String Array containing Column Names</returns>
        public static string[] GetSaveXMLColumnNamesForAuditLog()
        {
            // FeesReceipts.GetSaveXMLContentForAuditLog passes this single-column list to
            // DatabaseXMLParameter.XMLContent after every transaction line has added its audit
            // data.
            return new string[] { "description" };

        }

        #endregion
    }
}
