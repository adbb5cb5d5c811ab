/*
 * Builds and manages a direct-debit BACS batch for fees instalments. Stored procedures named in
 * each method's DatabaseCommand attribute load base data or an existing batch, preview it, save
 * it, resubmit it and cancel it. GenerateBACS then writes the fixed-width submission file from
 * cached bank and direct-debit settings. When their first result table has a row, the load, save
 * and resubmit methods rebuild currentBACSSummary from the first three tables and append the ADHOC
 * (-1) and Refund (-2) payment types; a Refund save leaves the summary unchanged. The summary's
 * PayerLinks and PaymentTypes are the shared state that the XML builders, Save and GenerateBACS
 * read, so a load must come before a preview, save or file generation.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Data.SqlClient;

using SYMETRO.Entities;
using System.Diagnostics;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Process object for one BACS batch screen. It holds a single current summary, a summary
    /// collection used for validation and change flags, and the payer links from the last
    /// instalment load. Each database method builds its command from its own DatabaseCommand
    /// attribute, so renaming a procedure means changing only that attribute.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.CommonPublication)]
    public sealed class FeesDirectDebitBACSInstallmentDetail : ProcessBase
    {
        /// <summary>
        /// Collection consulted by Valid and ClearChangeFlags; it is separate from
        /// currentBACSSummary, which holds the batch actually being edited.
        /// </summary>
        FeesDirectDebitBACSSummarys currentBASCSummarys;
        /// <summary>
        /// The batch being worked on. Most database methods replace it with a new instance, so
        /// references taken from it before a load or save go stale.
        /// </summary>
        FeesDirectDebitBACSSummary currentBACSSummary;
        /// <summary>
        /// Set only by LoadInstalment; nothing else in this class reads it.
        /// </summary>
        FeesDirectDebitPayerLinks currentPayerLinks;
        /// <summary>
        /// Holds the last object built by newPaymentType; each call overwrites it.
        /// </summary>
        FeesDirectDebitPaymentType paymentType;

        public DataSet data;


        /// <summary>
        /// Runs once per application domain, before the first instance is created or any static
        /// member is used.
        /// </summary>
        static FeesDirectDebitBACSInstallmentDetail()
        {
            // Adds FeesDatabaseExceptionInstalment to the shared registry; this is the exception
            // type that Save and the two resubmit methods catch.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionInstalment));
        }

        /// <summary>
        /// Exposes the summary collection that Valid and ClearChangeFlags work on; setting it to
        /// null makes Changed return false.
        /// </summary>
        public FeesDirectDebitBACSSummarys CurrentBASCSummarys
        {
            get
            {
                return currentBASCSummarys;
            }
            set
            {
                currentBASCSummarys = value;
            }
        }
        /// <summary>
        /// Exposes currentBACSSummary, the single batch. Later loads and saves replace the
        /// instance, so callers should read it again after each call.
        /// </summary>
        public FeesDirectDebitBACSSummary CurrentBASCSummary
        {
            get
            {
                return currentBACSSummary;
            }
            set
            {
                currentBACSSummary = value;
            }
        }
        /// <summary>
        /// Exposes the links from the most recent LoadInstalment call; the property can also
        /// replace them.
        /// </summary>
        public FeesDirectDebitPayerLinks CurrentPayerLinks
        {
            get
            {
                return currentPayerLinks;
            }
            set
            {
                currentPayerLinks = value;
            }
        }

        public ValidationErrors validationErrors = new ValidationErrors();
        /// <summary>
        /// Filled by PreviewBACS with the preview procedure's result; it starts as an empty
        /// DataSet.
        /// </summary>
        public DataSet RptDataSet = new DataSet();

        /// <summary>
        /// FeesCache is populated before anything else, since GenerateBACS, setContraLine and
        /// updatePaymentNo all read bank and direct-debit settings from FeesCache.
        /// </summary>
        public FeesDirectDebitBACSInstallmentDetail()
        {
            FeesCache.Populate();

            currentBASCSummarys = new FeesDirectDebitBACSSummarys();
            currentBACSSummary = new FeesDirectDebitBACSSummary();
            paymentType = new FeesDirectDebitPaymentType();
        }

        /// <summary>
        /// Loads the defaults for a new batch; this takes no parameters.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_LoadBaseData")]
        public void LoadBacsBaseData()
        {
            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            Database dbGetData = Cache.CurrentDatabase; 
            DataSet dsData = dbGetData.RetrieveDataSet(sqlStatement);

            // The summary is replaced even when no row comes back, so an empty result leaves a
            // blank summary with no payment types.
            currentBACSSummary = new FeesDirectDebitBACSSummary();
            // Tables[0] row 0 is the header; Tables[1] and Tables[2] are passed as the summary's
            // child data.
            if (dsData.Tables[0].Rows.Count > 0)
            {
                currentBACSSummary.Populate(dsData.Tables[0].Rows[0], dsData.Tables[1], dsData.Tables[2]);

                // Process Type should be 'ADHOC' and 'Refund' to all customer...
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-1, "ADHOC", false));
                // Both pseudo types are added unchecked here, unlike updatePaymentType, which
                // checks them according to the loaded links.
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-2, "Refund", false));
            }
        }

        /// <summary>
        /// Fetches the payer links due on a collection date and keeps them in currentPayerLinks as
        /// well as returning them.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_LoadInstalment")]
        public FeesDirectDebitPayerLinks LoadInstalment(DateTime collectionDate)
        {
            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            // The date is the only input; the procedure returns the links in its first table.
            addCommandParameter(sqlStatement, "@collection_date", collectionDate);

            Database dbGetData = Cache.CurrentDatabase;
            DataSet dsData = dbGetData.RetrieveDataSet(sqlStatement);

            // A fresh Stored-domain collection is built on every call, so earlier results are
            // discarded.
            currentPayerLinks = new FeesDirectDebitPayerLinks(InformationDomainEnum.Stored); 

            if (dsData.Tables[0].Rows.Count >= 0)
            {
                // The collection is filled from the first result table.
                currentPayerLinks.Populate(dsData.Tables[0]);
            }
            return currentPayerLinks;
        }

        /// <summary>
        /// Runs the preview procedure for the current summary and keeps the returned DataSet in
        /// RptDataSet for reporting.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_Preview")]
        public DataSet PreviewBACS()
        {
            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            // CollectionDateAttribute and BacsId come from the summary, so a load has to have
            // happened first.
            addCommandParameter(sqlStatement, "@collection_date", currentBACSSummary.CollectionDateAttribute);
            addCommandParameter(sqlStatement, "@dd_bacs_fileid", currentBACSSummary.BacsId);
            // With BacsId above zero this sends every link; otherwise it sends only the checked
            // links of checked payment types (see getPayerPupilLinks).
            addCommandParameter(sqlStatement, "@BACSInstalmentXML", getPayerPupilLinks());

            Database dbGetData = Cache.CurrentDatabase;
            // RptDataSet is replaced, not merged, on each preview.
            RptDataSet = dbGetData.RetrieveDataSet(sqlStatement);

            return RptDataSet;
        }

        /// <summary>
        /// Loads an existing batch by its file id, along with the id of the batch it was derived
        /// from, into a new summary.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_InstallmentDetail_Populate")]
        public void Populate(int ddbacsfileid, int ddoriginalbacsfileid)
        {
            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            addCommandParameter(sqlStatement, "@dd_bacs_fileid", ddbacsfileid);
            addCommandParameter(sqlStatement, "@dd_original_bacs_fileid", ddoriginalbacsfileid);

            Database dbGetData = Cache.CurrentDatabase;
            // Tables[0] is the header row and Tables[1] and Tables[2] are child data, the same
            // layout as the other loads.
            DataSet dsData = dbGetData.RetrieveDataSet(sqlStatement);

            // Create new bacs summary...
            currentBACSSummary = new FeesDirectDebitBACSSummary();
            // With no header row the summary stays blank and no payment types are added.
            if (dsData.Tables[0].Rows.Count > 0)
            {
                // Main Data which display in the header section of screen. 
                currentBACSSummary.Populate(dsData.Tables[0].Rows[0], dsData.Tables[1], dsData.Tables[2]);
                // Must run after Populate, because it inspects the freshly loaded PayerLinks to
                // decide whether ADHOC and Refund start checked.
                updatePaymentType();
            }
        }

        /// <summary>
        /// Saves the current batch of the given type. The result is true on success; it is false
        /// when validation fails or the procedure raises FeesDatabaseExceptionInstalment, which is
        /// shown to the user.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_Installment_Save")]
        public bool Save(string type) //type - Instalment
        {
            bool saved = false;

            // Validation comes from currentBASCSummarys, not from the single summary; a failure
            // returns before any numbering or database work.
            if (!Valid())
                return false;

            String batchDescription;
            // Only the exact string "Refund" adds the suffix. For example, the description
            // "Spring" is saved as "Spring (Refund)".
            if (type == "Refund")
            {
                batchDescription = currentBACSSummary.BatchDescription + " (Refund)";
            }
            else
            {
                batchDescription = currentBACSSummary.BatchDescription; 
            }

            // Payment numbers must be assigned before the XML is built on the next lines, because
            // the saved links carry them.
            updatePaymentNo();

            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            addCommandParameter(sqlStatement, "@processingDate", currentBACSSummary.ProcessingDate);
            addCommandParameter(sqlStatement, "@collectionDate", currentBACSSummary.CollectionDate);
            addCommandParameter(sqlStatement, "@audit_frequency", currentBACSSummary.AuditFrequency);
            addCommandParameter(sqlStatement, "@batch_description", batchDescription);
            // The links are filtered twice: first to instalments of the summary's payment types,
            // then to checked ones. Only that subset is serialised.
            addCommandParameter(sqlStatement, "@BACSInstalmentXML", currentBACSSummary.PayerLinks.GetCheckedInstalment(currentBACSSummary.PayerLinks.GetInstalment(currentBACSSummary.PaymentTypes)).GetSaveXMLContent());
            addCommandParameter(sqlStatement, "@type", type);
            addCommandParameter(sqlStatement, "@user_id", Cache.CurrentUser.UserID);

            try
            {
                // The database call and the summary reload share one transaction. Commit is
                // reached only when both finish without throwing.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    DataSet ds = database.RetrieveDataSet(sqlStatement);

                    // A refund save does not reload, so the summary keeps its pre-save state,
                    // including the payment numbers just assigned.
                    if (type != "Refund")
                    {
                        currentBACSSummary = new FeesDirectDebitBACSSummary();
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            currentBACSSummary.Populate(ds.Tables[0].Rows[0], ds.Tables[1], ds.Tables[2]);
                            updatePaymentType();
                        }
                    }
                    // An exception before this line leaves the using block without Commit, and
                    // saved stays false.
                    transaction.Commit();
                    saved = true;
                }
                
            }
            catch (FeesDatabaseExceptionInstalment ex)
            {
                // Only FeesDatabaseExceptionInstalment is caught here; any other exception
                // propagates to the caller.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.ERROR);
                saved = false; 
            }
            return saved; 
        }

        /// <summary>
        /// Resubmits an existing BACS file, sending the checked instalments together with the
        /// summary's collection and processing dates, then reloads the summary from the result.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_InstallmentDetail_Resubmit")]
        public bool ResubmitBACS(int ddbacsfileid)
        {
            bool saved = false;

            // Uses the same collection-level validation as Save. Unlike Save, no payment numbers
            // are assigned before the XML is built.
            if (!Valid())
                return false;

            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            addCommandParameter(sqlStatement, "@dd_bacs_fileid", ddbacsfileid); 
            addCommandParameter(sqlStatement, "@collectionDate", currentBACSSummary.CollectionDate);
            addCommandParameter(sqlStatement, "@processingDate", currentBACSSummary.ProcessingDate);
            // The filtering is the same as in Save: instalments of the summary's payment types,
            // restricted to the checked ones.
            addCommandParameter(sqlStatement, "@BACSInstalmentXML", currentBACSSummary.PayerLinks.GetCheckedInstalment(currentBACSSummary.PayerLinks.GetInstalment(currentBACSSummary.PaymentTypes)).GetSaveXMLContent());
            addCommandParameter(sqlStatement, "@user_id", Cache.CurrentUser.UserID);

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    DataSet ds = database.RetrieveDataSet(sqlStatement);

                    // The summary is always rebuilt inside the transaction, so a successful call
                    // leaves the batch as the procedure returned it.
                    currentBACSSummary = new FeesDirectDebitBACSSummary();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        currentBACSSummary.Populate(ds.Tables[0].Rows[0], ds.Tables[1], ds.Tables[2]);
                        updatePaymentType();
                    }
                    // Committed only after the reload succeeds; a FeesDatabaseExceptionInstalment
                    // skips it and the method returns false.
                    transaction.Commit();
                    saved = true;
                }
            }
            catch (FeesDatabaseExceptionInstalment ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.ERROR);
                saved = false;
            }
            return saved;
        }

        /// <summary>
        /// Resubmits the caller's chosen instalments instead of the summary's checked set. On
        /// success the procedure's transaction count and amount come back through the ref
        /// parameters.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_InstallmentDetail_Resubmit_Individual")]
        public bool ResubmitIndividual(int ddbacsfileid, FeesDirectDebitPayerLinks instalments, ref int transCount, ref double transAmount)
        {
            bool saved = false;

            if (!Valid())
                return false;

            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            addCommandParameter(sqlStatement, "@dd_bacs_fileid", ddbacsfileid);
            // The caller's collection is serialised as given, with no checked-state or
            // payment-type filtering.
            addCommandParameter(sqlStatement, "@BACSInstalmentXML", instalments.GetSaveXMLContent());
            addCommandParameter(sqlStatement, "@user_id", Cache.CurrentUser.UserID);

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    DataSet ds = database.RetrieveDataSet(sqlStatement);

                    currentBACSSummary = new FeesDirectDebitBACSSummary();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        currentBACSSummary.Populate(ds.Tables[0].Rows[0], ds.Tables[1], ds.Tables[2]);
                        updatePaymentType();
                    }
                    // Tables[3] carries the totals. If it has no row, transCount and transAmount
                    // keep the values the caller passed in.
                    if (ds.Tables[3].Rows.Count > 0)
                    {
                        // Columns are read by name and converted. A DBNull here would make Convert
                        // throw before Commit is called.
                        transCount = Convert.ToInt32(ds.Tables[3].Rows[0]["transCount"]);
                        transAmount = Convert.ToDouble(ds.Tables[3].Rows[0]["transAmount"]);
                    }

                    transaction.Commit();
                    saved = true;
                }
            }
            catch (FeesDatabaseExceptionInstalment ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.ERROR);
                saved = false;
            }
            return saved;
        }


        /// <summary>
        /// Writes the bank submission file(s) for newPayerLinks into the configured BACS directory.
        /// The layout depends on the BacsFileType setting: "STANDARD" gives one file with labelled
        /// header, data, contra and trailer records; anything else gives plain data records with no
        /// headers. fileNo names the file and is embedded in the records. pType only affects the
        /// non-standard branch.
        /// </summary>
        public void GenerateBACS(FeesDirectDebitPayerLinks newPayerLinks, int fileNo, string pType)
        {
            String newLine;
            String vol1Line, hdr1Line, hdr2Line;

            // Code is compared exactly, so any value other than "STANDARD" falls through to the
            // plain-record format.
            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsFileTypeAttribute.Value.Code.ToString() == "STANDARD")
            {
                //============================================= 
                //Standard BACS File Format.
                //==============================================
                String file = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsDirectoryAttribute.Value +
                                        "/BACS" +
                                        SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSIDAttribute.Value +
                                        "." + fileNo.ToString("000");
                // The second argument, false, means an existing file of the same name is replaced,
                // not appended to.
                StreamWriter sw = new StreamWriter(file.Trim(), false);
                
                {
                    //RECORD 1 - VOL1 
                    newLine = "VOL1"; 
                    // For a three-digit fileNo the record is 80 characters: 4+3+3+27+4+6+4+28+1.
                    newLine = newLine + "000";
                    newLine = newLine + fileNo.ToString("000"); 
                    newLine = newLine + "".PadRight(27);
                    newLine = newLine + "".PadRight(4);
                    // An empty bureau setting falls back to the BACS number. Either value is
                    // zero-padded or cut to six characters, so "1234" becomes "001234".
                    newLine = newLine + (SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSBureauAttribute.Value == "" ? getAppendedValue(SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsNoAttribute.Value.ToString(), 6) : getAppendedValue(SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSBureauAttribute.Value, 6));
                    newLine = newLine + "".PadRight(4);
                    newLine = newLine + "".PadRight(28);
                    newLine = newLine + "1";
                    sw.WriteLine(newLine);
                    vol1Line = newLine;
                }
                {
                    //RECORD 2 - HDR1
                    newLine = "HDR1";
                    // HDR1 reaches 80 characters only when BacsNo is six characters long; EOF1
                    // below depends on that length.
                    newLine = newLine + "A" + SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsNoAttribute.Value + "S";
                    newLine = newLine + "".PadRight(2);
                    newLine = newLine + "1";
                    // Characters 41 to 46 of VOL1 are the six-character bureau-or-number field
                    // (4+3+3+27+4 = 41), which is copied here.
                    newLine = newLine + vol1Line.Substring(41, 6);
                    newLine = newLine + "000" + fileNo.ToString("000");
                    newLine = newLine + "0001" + "0001";
                    newLine = newLine + "".PadRight(6);
                    newLine = newLine + "".PadRight(1);
                    // Creation date in yyddd form; the next field adds DaysKept days to the
                    // processing date and writes that in the same form.
                    newLine = newLine + getDateJulianFormat(DateTime.Today.Date.ToString());
                    newLine = newLine + "".PadRight(1);
                    // ProcessingDateAttribute.Value must be set; the result is formatted with
                    // ToString and then parsed back by getDateJulianFormat.
                    newLine = newLine + getDateJulianFormat((currentBACSSummary.ProcessingDateAttribute.Value.AddDays(SYMETRO.Entities.FeesCache.ParameterDirectDebit.DaysKeptAttribute.Value)).ToString());
                    newLine = newLine + "".PadRight(1);
                    newLine = newLine + "000000";
                    newLine = newLine + "".PadRight(20);
                    sw.WriteLine(newLine);
                    hdr1Line = newLine;
                }
                {
                    //RECORD 3 - HDR2
                    newLine = "HDR2F";
                    // HDR2 is 80 characters: 5+5+5+35+2+28.
                    newLine = newLine + "00100";
                    newLine = newLine + "00100";
                    newLine = newLine + "".PadRight(35);
                    newLine = newLine + "00";
                    newLine = newLine + "".PadRight(28);
                    sw.WriteLine(newLine);
                    hdr2Line = newLine;
                }
                {
                    //RECORD 4 - UHL1
                    newLine = "UHL1";
                    newLine = newLine + "".PadRight(1);
                    // The processing date is written in the same two-digit-year, three-digit-day
                    // form as in HDR1.
                    newLine = newLine + getDateJulianFormat(currentBACSSummary.ProcessingDateAttribute.Value.ToString());
                    newLine = newLine + "999999";//PER NUMBER
                    newLine = newLine + "".PadRight(4);
                    newLine = newLine + "00000000";
                    newLine = newLine + "1";
                    newLine = newLine + "".PadRight(1);
                    newLine = newLine + "DAILY";
                    newLine = newLine + "".PadRight(2);
                    newLine = newLine + fileNo.ToString("000");
                    newLine = newLine + "".PadRight(7);
                    // The audit field is always seven characters: "AUD" plus a four-digit
                    // frequency, so 12 gives "AUD0012", or seven spaces when auditing is off.
                    if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.AuditCheckAttribute.Value == true)
                        newLine = newLine + "AUD" + currentBACSSummary.AuditFrequencyAttribute.Value.ToString("0000");
                    else
                        newLine = newLine + "".PadRight(7);

                    newLine = newLine + "".PadRight(26);
                    sw.WriteLine(newLine);
                }
                // The debit records and the debit contra are written only when the summary's debit
                // contra amount is positive.
                if (currentBACSSummary.DebitContraAmountAttribute.Value > 0)
                {
                    foreach (FeesDirectDebitPayerLink o in newPayerLinks.Value)
                    {
                        // Links that are not refunds and have a non-zero instalment schedule are
                        // written here as debits; the other links are left for the credit pass
                        // below.
                        if (o.Refund == false && o.InstalmentScheduleIdAttribute.Value != 0)
                        {
                                //RECORD 5 - DATA
                                newLine = "";
                                newLine = newLine + getAppendedValue(o.SortCodeAttribute.Value, 6);
                                newLine = newLine + getAppendedValue(o.AccountNoAttribute.Value, 8);
                                newLine = newLine + "0";
                                newLine = newLine + o.TransactionCodeAttribute.Value;
                                // The three bank sort-code parts are concatenated unpadded; the
                                // 100-character record length holds only if they total six
                                // characters.
                                newLine = newLine + SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
                                newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
                                newLine = newLine + "".PadRight(4);
                                // The amount is converted to pence and written as eleven digits,
                                // so 12.50 becomes "00000001250".
                                newLine = newLine + getTotalAmount(o.TotalAmountAttribute.Value).ToString("00000000000");
                                // Text fields are padded with spaces or cut to exactly 18
                                // characters, which keeps every later field at a fixed offset.
                                newLine = newLine + getAppendedSpaces(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18);
                                // The reference mode picks the reference text. PUPIL repeats the
                                // pupil reference, PAYER repeats the payer reference, and any
                                // other code uses the payer reference followed by the pupil
                                // reference; in each case the result is cut to 18 characters.
                                if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                                    newLine = newLine + getAppendedSpaces(o.PupilRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//pupil ref
                                else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                                    newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PayerRefAttribute.Value + " ", 18);//payer ref
                                else
                                    newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//payer ref + pupil ref
                                // This is the last field; with a six-character bank sort code and
                                // a two-character transaction code the record is 100 characters
                                // long.
                                newLine = newLine + getAppendedSpaces(o.AccountNameAttribute.Value, 18);
                                sw.WriteLine(newLine);
                        }
                    }
                    // A single contra record follows all the debit records and carries the
                    // summary's debit contra amount.
                    newLine = setContraLine(currentBACSSummary.DebitContraAmountAttribute.Value, "DEBIT", fileNo);
                    sw.WriteLine(newLine);
                }
                // The credit pass takes the complement of the debit filter: refunds, plus any link
                // with instalment schedule 0.
                if (currentBACSSummary.CreditContraAmountAttribute.Value > 0)
                {
                    foreach (FeesDirectDebitPayerLink o in newPayerLinks.Value)
                    {
                        // A link meets this condition exactly when it fails the debit condition
                        // above, so each link appears in at most one section.
                        if (o.Refund == true || o.InstalmentScheduleIdAttribute.Value == 0)
                        {

                            //RECORD 5 - DATA
                            newLine = "";
                            newLine = newLine + getAppendedValue(o.SortCodeAttribute.Value, 6);
                            newLine = newLine + getAppendedValue(o.AccountNoAttribute.Value, 8);
                            newLine = newLine + "0";
                            // The credit records always use the literal code "99" instead of the
                            // link's own transaction code.
                            newLine = newLine + "99";//txnCode
                            newLine = newLine + SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
                            newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
                            newLine = newLine + "".PadRight(4);
                            newLine = newLine + getTotalAmount(o.TotalAmountAttribute.Value).ToString("00000000000");
                            newLine = newLine + getAppendedSpaces(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18);
                            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                                newLine = newLine + getAppendedSpaces(o.PupilRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//pupil ref
                            else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PayerRefAttribute.Value + " ", 18);//payer ref
                            else
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//payer ref + pupil ref
                            newLine = newLine + getAppendedSpaces(o.AccountNameAttribute.Value, 18);
                            sw.WriteLine(newLine);
                        }
                    }

                    // The credit contra follows the credit records and carries the summary's
                    // credit contra amount.
                    newLine = setContraLine(currentBACSSummary.CreditContraAmountAttribute.Value, "CREDIT", fileNo);
                    sw.WriteLine(newLine);
                }


                {
                    //EOF1 Trailer
                    newLine = "EOF1"; //RecordID 4
                    // EOF1 copies HDR1's characters 4 to 53, writes six zeros where HDR1
                    // characters 54 to 59 were, then copies characters 60 to 79. If HDR1 is
                    // shorter than 80 characters, Substring throws.
                    newLine = newLine + hdr1Line.Substring(4, 50);
                    newLine = newLine + "000000";//block count
                    newLine = newLine + hdr1Line.Substring(60, 20);
                    sw.WriteLine(newLine);
                }
                {
                    //EOF2 trailer
                    newLine = "EOF2"; //RecordID 4
                    // EOF2 is HDR2 with only the label changed; this relies on HDR2 being exactly
                    // 80 characters.
                    newLine = newLine + hdr2Line.Substring(4, 76);
                    sw.WriteLine(newLine);
                }
                {
                    //Image Trailer - UTL1
                    newLine = "UTL1";
                    // The totals are in pence as 13 digits and the counts as 7 digits, giving
                    // 4+13+13+7+7+36 = 80 characters.
                    newLine = newLine + getTotalAmount(currentBACSSummary.DebitTotalAttribute.Value).ToString("0000000000000");
                    newLine = newLine + getTotalAmount(currentBACSSummary.CreditTotalAttribute.Value).ToString("0000000000000");
                    // The counts and totals come from the summary, not from counting the records
                    // written above.
                    newLine = newLine + currentBACSSummary.DebitCountAttribute.Value.ToString("0000000");
                    newLine = newLine + currentBACSSummary.CreditCountAttribute.Value.ToString("0000000");
                    newLine = newLine + "".PadRight(36);
                    sw.WriteLine(newLine);
                }
                // The standard branch ends here. The return keeps execution out of the
                // plain-format code.
                sw.Close();
                return;
            }
            else
            {
                //============================================= 
                //SUN Sytems Format.
                //==============================================


                //Create new debit file for instalment collection...
                if (currentBACSSummary.DebitContraAmountAttribute.Value > 0 || pType == "Instalment")
                {
                    // getAppendedValue zero-pads the number to three characters, so file number 7
                    // gives the extension "007".
                    String file = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsDirectoryAttribute.Value +
                                        "/BACS" +
                                        SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSIDAttribute.Value +
                                        "." + getAppendedValue(fileNo.ToString(), 3);
                    // An existing file with this name is overwritten.
                    StreamWriter sw = new StreamWriter(file.Trim(), false);

                    // This pass has no header or trailer records. It writes the same 100-character
                    // data record as the standard format's debit section.
                    foreach (FeesDirectDebitPayerLink o in newPayerLinks.Value)
                    {
                        // The debit filter is the same as in the standard branch: non-refund links
                        // with a non-zero instalment schedule.
                        if (o.Refund == false && o.InstalmentScheduleIdAttribute.Value != 0)
                        {
                            //data
                            newLine = "";
                            newLine = newLine + getAppendedValue(o.SortCodeAttribute.Value, 6);
                            newLine = newLine + getAppendedValue(o.AccountNoAttribute.Value, 8);
                            newLine = newLine + "0";
                            newLine = newLine + o.TransactionCodeAttribute.Value;
                            newLine = newLine + SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
                            newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
                            newLine = newLine + "".PadRight(4);
                            newLine = newLine + getTotalAmount(o.TotalAmountAttribute.Value).ToString("00000000000");
                            newLine = newLine + getAppendedSpaces(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18);
                            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                                newLine = newLine + getAppendedSpaces(o.PupilRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//pupil ref
                            else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PayerRefAttribute.Value + " ", 18);//payer ref
                            else
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//payer ref + pupil ref
                            newLine = newLine + getAppendedSpaces(o.AccountNameAttribute.Value, 18);

                            sw.WriteLine(newLine);
                        }
                    }
                    sw.Close();
                }


                //Create new credit file for refund payment...   
                if (currentBACSSummary.CreditContraAmountAttribute.Value > 0 || pType == "Refund")
                {
                    // The file name is built the same way as the debit file's, with the same
                    // directory, BACSID and padded fileNo.
                    String file = SYMETRO.Entities.FeesCache.ParameterDirectDebit.BacsDirectoryAttribute.Value +
                                        "/BACS" +
                                        SYMETRO.Entities.FeesCache.ParameterDirectDebit.BACSIDAttribute.Value +
                                        "." + getAppendedValue(fileNo.ToString(), 3);
                    // append is false here too, so any file already at this path is replaced.
                    StreamWriter sw = new StreamWriter(file.Trim(), false);

                    foreach (FeesDirectDebitPayerLink o in newPayerLinks.Value)
                    {
                        // The credit filter is the same as in the standard branch: refunds, plus
                        // links with instalment schedule 0.
                        if (o.Refund == true || o.InstalmentScheduleIdAttribute.Value == 0)
                        {

                            //data
                            newLine = "";
                            newLine = newLine + getAppendedValue(o.SortCodeAttribute.Value, 6);
                            newLine = newLine + getAppendedValue(o.AccountNoAttribute.Value, 8);
                            newLine = newLine + "0";
                            newLine = newLine + "99";
                            newLine = newLine + SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
                            newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
                            newLine = newLine + "".PadRight(4);
                            newLine = newLine + getTotalAmount(o.TotalAmountAttribute.Value).ToString("00000000000");
                            newLine = newLine + getAppendedSpaces(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18);
                            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PUPIL")
                                newLine = newLine + getAppendedSpaces(o.PupilRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//pupil ref
                            else if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PayerRefAttribute.Value + " ", 18);//payer ref
                            else
                                newLine = newLine + getAppendedSpaces(o.PayerRefAttribute.Value + " " + o.PupilRefAttribute.Value + " ", 18);//payer ref + pupil ref
                            newLine = newLine + getAppendedSpaces(o.AccountNameAttribute.Value, 18);

                            sw.WriteLine(newLine);
                        }
                    }
                    sw.Close();
                }
            }
        }


        /// <summary>
        /// Builds the 100-character contra record. The bank's own sort code and account fill both
        /// the origin and destination fields, and the narrative holds the run number and processing
        /// date.
        /// </summary>
        private string setContraLine(Double contraAmount, String type, int fileNo)
        {
            string newLine;

            newLine = SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
            newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
            newLine = newLine + "0";
            // "17" is written when type is "CREDIT"; any other type string, including "DEBIT",
            // gets "99".
            newLine = newLine + (type == "CREDIT" ? "17" : "99");
            newLine = newLine + SYMETRO.Entities.FeesCache.ParameterBank.SortCode1 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode2 + SYMETRO.Entities.FeesCache.ParameterBank.SortCode3;
            newLine = newLine + getAppendedValue(SYMETRO.Entities.FeesCache.ParameterBank.AccountNo, 8);
            newLine = newLine + "".PadRight(4);
            newLine = newLine + getTotalAmount(contraAmount).ToString("00000000000");
            // The narrative is exactly 18 characters: "BACS Run" (8), a space, a three-digit file
            // number, a space and a five-character yyddd date. For example, run 4 on day 36 of a
            // year ending in 07 gives "BACS Run 004 07036".
            newLine = newLine + getAppendedSpaces("BACS Run" + "".PadRight(1) + fileNo.ToString("000") + "".PadRight(1) + getDateJulianFormat(currentBACSSummary.ProcessingDateAttribute.Value.ToString()), 18);
            newLine = newLine + "CONTRA";
            newLine = newLine + "".PadRight(12);
            newLine = newLine + getAppendedSpaces(SYMETRO.Entities.FeesCache.ParameterBank.AccountName, 18);
            return newLine;

        }


        /// <summary>
        /// Parses a date string and returns the last two digits of the year followed by the day of
        /// the year as three digits. Parsing uses the current culture, which is the same culture
        /// the callers' ToString calls used.
        /// </summary>
        private string getDateJulianFormat(string currentDate)
        {
            DateTime currDate = DateTime.Parse(currentDate);
            string dateString;
            dateString = currDate.Year.ToString();
            // The year string must have at least four characters, or Substring(2, 2) throws; day 5
            // of a year ending in 11 gives "11005".
            return dateString.Substring(2, 2) + (currDate.DayOfYear).ToString("000");
        }

        /// <summary>
        /// Turns an amount into pence as a decimal. The caller's format string drops any fraction.
        /// </summary>
        private decimal getTotalAmount(Double totalAmount)
        {
            // For example, 12.5 becomes 1250 and 0.1 becomes 10.
            decimal amt = Convert.ToDecimal(totalAmount * 100);
            amt = Math.Round(amt, 2);
            return amt;
        }

 
        /// <summary>
        /// Fits a value to a fixed width: shorter values get leading zeros and longer values are
        /// cut from the right. With width 6, "123" becomes "000123" and "1234567" becomes "123456".
        /// A null value throws.
        /// </summary>
        public string getAppendedValue(string nValue, int Length)
        {
            // An empty string becomes all zeros, for example "000000" at width 6.
            if (nValue.Length < Length)
                return "".PadLeft(Length - nValue.Length, '0') + nValue;
            else if (nValue.Length > Length)
                return nValue.Substring(0, Length);
            else
                return nValue;
        }


        /// <summary>
        /// The text counterpart of getAppendedValue: it pads on the right with spaces or keeps the
        /// first Length characters. At width 18, "SMITH" gets 13 trailing spaces.
        /// </summary>
        private string getAppendedSpaces(string nValue, int Length)
        {
            if (nValue.Length < Length)
                return nValue + "".PadRight(Length - nValue.Length, ' ');
            else if (nValue.Length > Length)
                return nValue.Substring(0, Length);
            else
                return nValue;
        }


        /// <summary>
        /// Appends the ADHOC (-1) and Refund (-2) payment types after a load. Each one starts
        /// checked only if some link with instalment schedule 0 has the matching refund flag. Both
        /// entries are always added, so calling this twice on one summary would add duplicates.
        /// </summary>
        private void updatePaymentType()
        {
            bool addInstalment, addRefund; 

            addInstalment = false; 
            addRefund = false;

            // Only links with InstalmentScheduleId 0 affect the flags; scheduled links are
            // ignored.
            foreach (FeesDirectDebitPayerLink link in currentBACSSummary.PayerLinks.Value)
            {
                //Refund ... 
                if (link.Refund && link.InstalmentScheduleId == 0)
                    addRefund = true; 
                
                //ADHOC ... 
                if (!link.Refund && link.InstalmentScheduleId == 0)
                    addInstalment = true; 
            }

            // For example, one non-refund link with schedule 0 checks ADHOC; Refund stays
            // unchecked unless a refund link with schedule 0 also exists.
            if (addInstalment)
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-1, "ADHOC", true));
            else
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-1, "ADHOC", false));

            if (addRefund)
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-2, "Refund", true));
            else
                currentBACSSummary.PaymentTypes.Add(newPaymentType(-2, "Refund", false));
        }

        // When new FeesPaymentType 
        private FeesDirectDebitPaymentType newPaymentType(int paymentId, string type, bool check)
        {
            // A new object is created on every call, so each list entry is distinct, even though
            // the field keeps only the latest one.
            paymentType = new FeesDirectDebitPaymentType();
            paymentType.PaymentTypeId = paymentId;
            // Every pseudo type gets CategoryId 2.
            paymentType.CategoryId = 2;
            paymentType.Description = type;
            paymentType.IsChecked = check;

            return paymentType;
        }

        /// <summary>
        /// Accepts an audit frequency from 0 up to the number of links, inclusive. With 5 links, 0
        /// to 5 pass, while -1 and 6 fail.
        /// </summary>
        public bool CheckAuditFrequency(int auditfrq, FeesDirectDebitPayerLinks links)
        {
            bool check = true;
            int minimum = 0; 

            // A null links collection would throw here rather than return false.
            if (auditfrq < minimum || auditfrq > links.Value.Count)
                check = false;

            return check; 
        }

        /// <summary>
        /// Cancels a BACS file in the database and deletes the file from disk. It returns true only
        /// when the procedure reports success and no IO or database exception occurs.
        /// </summary>
        [DatabaseCommand("symetro.Fees_pix_DirectDebit_BACS_InstallmentDetail_Cancel")]
        public bool CancelBACS(int ddBacsFileID, string BACSFileName)
        {
            bool cancel = false;

            IDbCommand sqlStatement = createDatabaseCommandFromAttribute();
            sqlStatement.CommandType = System.Data.CommandType.StoredProcedure;

            // The parameter name uses "file_id", unlike the "fileid" used by the other procedures.
            addCommandParameter(sqlStatement, "@dd_bacs_file_id", ddBacsFileID);
            addCommandParameter(sqlStatement, "@user_id", Cache.CurrentUser.UserID);

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    // ExecuteNoResult's result decides whether deletion and commit happen at all.
                    cancel = database.ExecuteNoResult(sqlStatement);

                    // When the procedure reports failure, nothing is deleted, Commit is never
                    // called and false is returned.
                    if (cancel)
                    {
                        //Check whether bacs file exist, delete bacs file...
                        if (File.Exists(BACSFileName))
                            File.Delete(BACSFileName);

                        // The file is deleted before Commit, so an IOException from the delete
                        // skips the commit and the method returns false after showing the message.
                        transaction.Commit();
                        // After a successful cancel the summary is reset to a blank instance, with
                        // no payment types.
                        currentBACSSummary = new FeesDirectDebitBACSSummary();
                    }
                }
            }
            catch (IOException ex)
            {
                // Both catch blocks show the message and return false. Other exception types are
                // not caught here.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.ERROR);
                cancel = false;
            }
            catch (DatabaseException ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.ERROR);
                cancel = false;
            }
            return cancel;
        }


        /// <summary>
        /// Serialises payer/pay-for link and instalment id pairs into the XML parameter for the
        /// preview procedure. The source depends on whether the batch already has a BACS id.
        /// </summary>
        private string getPayerPupilLinks()
        {
            String XMLContent;

            DatabaseXMLParameter papLinks = new DatabaseXMLParameter();

            // A positive BacsId means the file already exists, so every link in the summary is
            // sent; zero or a negative value sends only the filtered selection.
            if (currentBACSSummary.BacsId > 0)
            {
                generatePayerPupilLinkXMLPostBACSGeneration(papLinks);
            }
            else
            {
                generatePayerPupilLinkXMLPreBACSGeneration(papLinks);
            }

            // The column names must match the order in which AppendData receives its two values.
            XMLContent = papLinks.XMLContent(getXmlColumnName());
            return XMLContent;
        }

        /// <summary>
        /// Appends a pair for each checked link and each checked payment type it matches. A type
        /// matches when the link's PaymentTypeId equals it and the link is not a refund, when it is
        /// "Refund" and the link is a refund with instalment schedule 0, or when it is "ADHOC" and
        /// the link is not a refund with instalment schedule 0.
        /// </summary>
        private void generatePayerPupilLinkXMLPreBACSGeneration(DatabaseXMLParameter xmlParam)
        {
            // Restricts the outer loop to the checked links of the summary's own PayerLinks.
            foreach (FeesDirectDebitPayerLink link in currentBACSSummary.PayerLinks.GetCheckedInstalment(currentBACSSummary.PayerLinks).Value)
            {
                foreach (FeesDirectDebitPaymentType payType in currentBACSSummary.PaymentTypes.Value)
                {
                    // Because && binds tighter than ||, the last two clauses are separate
                    // alternatives: a checked Refund type matching a refund link with schedule 0,
                    // or a checked ADHOC type matching a non-refund link with schedule 0.
                    if (//Instalment
                        (link.PaymentTypeId == payType.PaymentTypeId && payType.IsChecked && !link.Refund)
                        //refund
                        || (payType.PaymentTypeId == payType.PaymentTypeId && payType.IsChecked && link.Refund && payType.Description == "Refund" && link.InstalmentScheduleId == 0 || payType.PaymentTypeId == payType.PaymentTypeId && payType.IsChecked && !link.Refund && payType.Description == "ADHOC" && link.InstalmentScheduleId == 0)
                        )
                    {
                        xmlParam.AppendData(link.PayerPayForLinkId, link.InstalmentId);
                    }
                }
            }
        }

        /// <summary>
        /// Sends every link regardless of checked state or payment type, in collection order.
        /// </summary>
        private void generatePayerPupilLinkXMLPostBACSGeneration(DatabaseXMLParameter xmlParam)
        {
            foreach (FeesDirectDebitPayerLink link in currentBACSSummary.PayerLinks.Value)
            {
                xmlParam.AppendData(link.PayerPayForLinkId, link.InstalmentId);
            }           
        }


        /// <summary>
        /// Column order matches the argument order of AppendData: PayerPayForLinkId first, then
        /// InstalmentId.
        /// </summary>
        private String[] getXmlColumnName()
        {
            return new string[] {"PayerPayForLinkId","InstalmentId"};
        }

        /// <summary>
        /// Numbers the checked links before a save. In PAYER reference mode, links that share
        /// payer, bank account and refund flag get one number; in every other mode each checked
        /// link gets its own number. Numbers start at 1 and follow collection order.
        /// </summary>
        private void updatePaymentNo()
        { 
            int paymentNo = 1; //= Payer ref 
            bool newRef = false;

            // The mode string is compared exactly, so any other reference code takes the per-link
            // branch below.
            if (SYMETRO.Entities.FeesCache.ParameterDirectDebit.UserReference.CodeAttribute.Value == "PAYER")
            {
                //Set payment no based on payer. 
                foreach (FeesDirectDebitPayerLink link in currentBACSSummary.PayerLinks.Value)
                {
                    // Unchecked links never trigger numbering and never receive a number.
                    if (link.IsChecked)
                    {
                        newRef = false;

                        foreach (FeesDirectDebitPayerLink finallink in currentBACSSummary.PayerLinks.Value)
                        {
                            // Only links still at PaymentNo 0 are numbered, so a link numbered by
                            // an earlier call keeps its number. For checked links A (payer 1,
                            // account 1), B (payer 2) and C (payer 1, account 1), A and C get 1
                            // and B gets 2.
                            if (link.PayerId == finallink.PayerId && link.BankAccountId == finallink.BankAccountId && link.Refund == finallink.Refund && finallink.PaymentNo == 0 && finallink.IsChecked)
                            {                                
                                finallink.PaymentNo = paymentNo; 
                                newRef = true;
                            }                               
                        }
                        // The counter moves on only when this pass numbered something. When the
                        // loop reaches C in the example, its group is already numbered and the
                        // counter stays put.
                        if (newRef)
                        {
                            paymentNo++; 
                        }
                    }
                }
            }
            else
            {
                //Set payment no based on links. 
                foreach (FeesDirectDebitPayerLink link in currentBACSSummary.PayerLinks.Value)
                {
                    // Here every checked link is renumbered regardless of its previous value, so
                    // three checked links get 1, 2 and 3.
                    if (link.IsChecked)
                    {
                        link.PaymentNo = paymentNo;
                        paymentNo++;
                    }
                }
            }
        }

        /// <summary>
        /// Discards the current summary and reloads the defaults for a new batch from base data.
        /// </summary>
        public void Undo(int bacsId)
        {
            LoadBacsBaseData();
        }

        /// <summary>
        /// Validation is delegated to the summary collection, not to currentBACSSummary.
        /// </summary>
        public bool Valid()
        {
            return currentBASCSummarys.Valid();
        }

        /// <summary>
        /// Clears the change flags on the summary collection only.
        /// </summary>
        public void ClearChangeFlags()
        {
            currentBASCSummarys.ClearChangeFlag();
        }

        /// <summary>
        /// Returns false only when the summary collection is null; otherwise the answer comes from
        /// the single current summary's Changed.
        /// </summary>
        public bool Changed()
        {
            // A null currentBACSSummary while the collection is non-null would throw on the else
            // branch.
            if (currentBASCSummarys == null)
                return false;
            else
                return currentBACSSummary.Changed();
        }
    }
}
