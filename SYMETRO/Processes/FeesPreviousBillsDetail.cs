/*
 * Finds previously issued bills for selected students, filtered by date range, billing term and
 * bill-number range, then fetches bill documents and can email them again. Preview runs the
 * procedure in a transaction and stores the result in DataSetBills. When emailing is requested, it
 * removes payers without an email address, then downloads documents through the processBills path
 * and through a separate FeesCustomReportDetail path. EmailBills then reprints and re-emails the
 * remaining bills with both template processes and builds a summary message. The filter attributes
 * are exposed as properties and checked by valid(), and emailSelected carries Preview's choice
 * into the email check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute((ThirdPartyPublicationAttribute.enumType)1)]
    public sealed class FeesPreviousBillsDetail
        : ProcessBase

    {
        public FeesStudentSummarys Students = new FeesStudentSummarys();
        /// <summary>
        /// Both bill dates are bounded by the database's minimum and maximum dates.
        /// </summary>
        private DateAttribute billDateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, (InformationDomainEnum)0);
        private DateAttribute billDateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, (InformationDomainEnum)0);
        /// <summary>
        /// The term choices are supplied by the GetBillingTerms delegate rather than a fixed list,
        /// so the first entry is the "&lt;Any&gt;" term with ID -1.
        /// </summary>
        private EntityAttribute billingTerms = new EntityAttribute((InformationDomainEnum)0, new AbstractCollectionReference(GetBillingTerms));
        /// <summary>
        /// Bill numbers in the from/to range must fall between 1 and 999999.
        /// </summary>
        private IntegerAttribute billNoFrom = new IntegerAttribute(1, 999999, (InformationDomainEnum)0);
        private IntegerAttribute billNoTo = new IntegerAttribute(1, 999999, (InformationDomainEnum)0);

        public DataSet DataSetBills = new DataSet();      
        public ArrayList ArrayPreviousBills = new ArrayList();
        /// <summary>
        /// Used by Preview's document download and by EmailBills; its own downloadedDocuments
        /// collection is passed back to it on each download, and its EmailExceptionErrors feed the
        /// summary.
        /// </summary>
        public FeesCustomReportDetailNew processBills = new FeesCustomReportDetailNew();

        /// <summary>
        /// Set by Preview so that ValidateEmailAddress, which takes no arguments, knows whether to
        /// drop payers without an email address.
        /// </summary>
        private bool emailSelected;
        /// <summary>
        /// Rebuilt on every Preview, with one entry per payer lacking an email address; it stays
        /// empty when emailing was not requested.
        /// </summary>
        private ValidationErrors invalidEmailAddress = new ValidationErrors();

        #region Properties

        public EntityAttribute BillingTermsAttribute
        {
            get
            {
                return billingTerms;
            }
        }

        public IntegerAttribute BillNoFromAttribute
        {
            get
            {
                return billNoFrom;
            }
            set
            {
                billNoFrom = (value);
            }
        }

        public IntegerAttribute BillNoToAttribute
        {
            get
            {
                return billNoTo;
            }
            set
            {
                billNoTo = (value);
            }
        }

        public DateAttribute BillDateFromAttribute
        {
            get
            {
                return billDateFrom;
            }
            set
            {
                billDateFrom = (value);
            }
        }

        public DateAttribute BillDateToAttribute
        {
            get
            {
                return billDateTo;
            }
            set
            {
                billDateTo = (value);
            }
        }
        
        public ValidationErrors InvalidEmailAddress
        {
            get
            {
                return invalidEmailAddress;
            }
        }
        #endregion Properties

        #region Constructors
        public FeesPreviousBillsDetail()
        {
            FeesCache.Populate();
            // Both dates default to today; the from date is then moved back to the creation date
            // of the current billing term when the term parameters and the term itself can be
            // found.
            this.billDateFrom.Value = DateTime.Today;
            this.billDateTo.Value = DateTime.Today;
            if ((SYMETRO.Entities.FeesCache.ParametersBillingTerms != null) && (SYMETRO.Entities.FeesCache.ParameterSetting != null))
            {
                FeesBillingTerm currenbillingTerm = SYMETRO.Entities.FeesCache.ParametersBillingTerms.ItemByDescription(SYMETRO.Entities.FeesCache.ParameterSetting.CurrentTerm) as FeesBillingTerm;
                if (currenbillingTerm != null)
                {
                    billDateFrom.Value = currenbillingTerm.DateCreated;
                }
            }
        }
        #endregion Constructors

        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesPreviousBillsDetail_Preview")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Preview(bool email)
        {
            // A null date becomes DBMinDate, which then means "no bound": the date parameters
            // below are added only when a date is later than DBMinDate.
            this.billDateFrom.Value = billDateFrom.IsNull ? Cache.DBMinDate : billDateFrom.Value;
            this.billDateTo.Value = billDateTo.IsNull ? Cache.DBMinDate : billDateTo.Value;

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_xml", Students.GetSaveXMLContent());
            if (this.billDateFrom.Value > Cache.DBMinDate)
            {
                DatabaseCommandCreator.addCommandParameter(cmd, "@startdate", this.billDateFrom);
            }
            if (this.billDateTo.Value > Cache.DBMinDate)
            {
                // Stretches the To date to the last minute of that day, so a To date at midnight
                // becomes 23:59 and bills from the whole day are included.
                DatabaseCommandCreator.addCommandParameter(cmd, "@endDate", this.billDateTo.Value.AddDays(1).AddMinutes(-1));
            }
            // Term and bill-number filters are always sent; choosing "<Any>" sends the term with
            // ID -1.
            DatabaseCommandCreator.addCommandParameter(cmd, "@billingTermId", this.billingTerms);
            DatabaseCommandCreator.addCommandParameter(cmd, "@billNoFrom", this.billNoFrom);
            DatabaseCommandCreator.addCommandParameter(cmd, "@billNoTo", this.billNoTo);
            DatabaseCommandCreator.addCommandParameter(cmd, "@email", email);
            emailSelected = email;      
            
            // Retrieval, email filtering and both document downloads run inside one transaction,
            // which is committed only if none of them throws.
            using (DatabaseTransaction txn = new DatabaseTransaction())
            {
                DataSetBills = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmd);
                // Must run before the downloads so bills for payers without an email address are
                // already removed from DataSetBills.
                ValidateEmailAddress();
                // The overload taking templateV2 runs first, and then the parameterless one; both
                // read the same filtered first table.
                GetBillsFromDocumentServer(true);
                GetBillsFromDocumentServer();
                txn.Commit();
            }            
        }

        /// <summary>
        /// For each bill row with a non-empty bill_file_name, builds a path in the system temp
        /// folder and downloads it unless the path contains "zip". The result is that of the last
        /// attempted download, or false when nothing was attempted.
        /// </summary>
        public bool GetBillsFromDocumentServer()
        {
            ArrayPreviousBills.Clear();
            bool success = false;
            string tempPath = "";
            FeesCustomReportDetail billProcesses = new FeesCustomReportDetail();
            for (int index = 0; index < DataSetBills.Tables[0].Rows.Count; index++)
            {
                if (DataSetBills.Tables[0].Rows[index]["bill_file_name"].ToString() != "")
                {
                    tempPath = System.IO.Path.GetTempPath() + DataSetBills.Tables[0].Rows[index]["bill_file_name"].ToString();
                    if (tempPath.IndexOf("zip") < 0)
                    {
                        success = billProcesses.DownLoadBillXMLDocument(tempPath);
                    }
                }
            }

            return success;

        }

        /// <summary>
        /// For each bill row with a file name, asks processBills to download by file name and bill
        /// number into its downloadedDocuments collection. As in the overload above, the result is
        /// that of the last row tried.
        /// </summary>
        public bool GetBillsFromDocumentServer(bool templateV2)
        {
            ArrayPreviousBills.Clear();
            bool success = false;
            string tempPath = "";
            for (int index = 0; index < DataSetBills.Tables[0].Rows.Count; index++)
            {
                if (DataSetBills.Tables[0].Rows[index]["bill_file_name"].ToString() != "")
                {
                    tempPath = DataSetBills.Tables[0].Rows[index]["bill_file_name"].ToString();
                    // The unboxing cast needs bill_number to be a 32-bit integer column; any other
                    // numeric type throws InvalidCastException.
                    success = processBills.DownLoadXMLDocument(tempPath, (int) DataSetBills.Tables[0].Rows[index]["bill_number"], processBills.downloadedDocuments);
                }
            }

            return success;

        }

        /// <summary>
        /// Both date attributes must be valid, the from date must not be after the to date, and
        /// both bill-number attributes must be valid. A date clash also posts an error status
        /// message.
        /// </summary>
        public bool valid()
        {
            bool success = false;
            if (this.billDateFrom.Valid() && this.billDateTo.Valid())
            {
                success = true;
            }

            // The string is built from month, month and year, so it equals "1/1/1" for a To date
            // in January of year 1; that value skips the ordering check.
            string date = billDateTo.Value.Month.ToString() + "/" + billDateTo.Value.Month.ToString() + "/" + billDateTo.Value.Year.ToString();
            if (date != "1/1/1")
            {
                if (billDateFrom.Value > billDateTo.Value)
                {
                    Cache.StatusMessage("From Date is greater than To Date", global::SYMETRO.Entities.UserMessageEventEnum.Error);
                    success = false;
                }
            }

            success = success && billNoFrom.Valid();
            success = success && billNoTo.Valid();
            return success;
        }

        /// <summary>
        /// Table 0 holds bills and table 1 holds persons. When emailing, each bill's payer_id is
        /// matched, trimmed, against every person_id, and the payer counts as valid if any matching
        /// row has a non-blank email_address. A payer lacking one is recorded once, however many
        /// bills they have; two bills for one such payer give one entry.
        /// </summary>
        private void ValidateEmailAddress()
        {
            invalidEmailAddress.Clear();
            StringDictionary arrayPersonId = new StringDictionary();
            DataTable dataTableBill = DataSetBills.Tables[1];

            foreach (DataRow dataRowBill in DataSetBills.Tables[0].Rows)
            {
                if (emailSelected)
                {
                    bool isValidEmail = false;
                    foreach (DataRow dataRowPerson in dataTableBill.Rows)
                    {
                        if (dataRowBill["payer_id"].ToString().Trim() == dataRowPerson["person_id"].ToString().Trim())
                        {
                            if (dataRowPerson["email_address"].ToString().Trim().Length > 0)
                            {
                                isValidEmail = true;
                            }
                        }
                    }

                    if (!isValidEmail && !arrayPersonId.ContainsKey(dataRowBill["payer_id"].ToString()))
                    {
                        arrayPersonId.Add(dataRowBill["payer_id"].ToString(), "Valid email address not found");
                    }
                }
            }

            foreach (DictionaryEntry person in arrayPersonId)
            {
                // Every error carries the same fixed message and no payer id, so
                // InvalidEmailAddress tells how many payers failed but not which ones.
                ValidationError validationError = new ValidationError(person.Value.ToString(), "", "");
                invalidEmailAddress.Add(validationError);
            }


            // Walks backwards so that removing a row does not shift rows not yet visited; when
            // emailing is off the dictionary is empty and nothing is removed.
            for (int index = DataSetBills.Tables[1].Rows.Count - 1; index >= 0; index--)
            {
                if (arrayPersonId.ContainsKey(DataSetBills.Tables[1].Rows[index]["person_id"].ToString()))
                {
                    DataRow personDataRow = DataSetBills.Tables[1].Rows[index];
                    DataSetBills.Tables[1].Rows.Remove(personDataRow);
                }
            }

            if (emailSelected)
            {
                // Drops the bills of payers without an email address, so later downloads and
                // EmailBills only see bills that can be sent.
                for (int index = DataSetBills.Tables[0].Rows.Count - 1; index >= 0; index--)
                {
                    DataRow billDataRow = DataSetBills.Tables[0].Rows[index];
                    if (arrayPersonId.ContainsKey(billDataRow["payer_id"].ToString()))
                    {
                        DataSetBills.Tables[0].Rows.Remove(billDataRow);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the report type to "Email Bills", reprints, then re-emails with the processBills
        /// template and with the given FeesCustomReportDetail process. The success count is the row
        /// count minus both error counts; for example, 10 bills with 1 and 2 errors give "7/10
        /// Bill(s) have been emailed successfully." The audit is saved before any early return.
        /// </summary>
        public string EmailBills(FeesCustomReportDetail v1TemplateProcess)
        {
            bool emailBillswithV2Template = false;
            bool emailBillswithV1Template = false;
            processBills.CustomReport.CustomReportTypeAttrib = SYMETRO.Entities.FeesCache.CustomReportTypes.ItemByCode("Email Bills") as FeesCustomReportType;
            processBills.CopyOrReprintBills(DataSetBills, true, "Reprint");
            emailBillswithV2Template = processBills.ReEmailBills(DataSetBills, "Previous Bills");
            emailBillswithV1Template = v1TemplateProcess.ReEmailBills(DataSetBills, false);
            StringBuilder message = new StringBuilder();
            int billEmailed = DataSetBills.Tables[0].Rows.Count - (
                processBills.EmailExceptionErrors.Value.Count + v1TemplateProcess.EmailExceptionErrors.Value.Count);
            message.Append(billEmailed + "/" + DataSetBills.Tables[0].Rows.Count + " Bill(s) have been emailed successfully.");
            processBills.SaveAuditDetailsAndEmailAttach(true, "Fees_18", new FeesErrors((InformationDomainEnum)0));
            if (!emailBillswithV2Template || !emailBillswithV1Template)
            {
                // The errors from processBills are checked first, and the other process's errors
                // only when processBills has none. A "remote server" connection error is returned
                // alone, in place of the summary.
                if(processBills.EmailExceptionErrors.Value.Count > 0)
                {
                    if (processBills.EmailExceptionErrors.Item(0).ErrorDescription.IndexOf("Unable to connect to the remote server") > -1)
                    {
                        return processBills.EmailExceptionErrors.Item(0).ErrorDescription;
                    }
                }
                else if (v1TemplateProcess.EmailExceptionErrors.Value.Count > 0)
                {
                    if (v1TemplateProcess.EmailExceptionErrors.Item(0).ErrorDescription.IndexOf("Unable to connect to the remote server") > -1)
                    {
                        return v1TemplateProcess.EmailExceptionErrors.Item(0).ErrorDescription;
                    }
                }

                message.Append("\n\n");
                // Otherwise the combined failure count is appended to the summary, separated by a
                // blank line.
                message.Append(processBills.EmailExceptionErrors.Value.Count + v1TemplateProcess.EmailExceptionErrors.Value.Count + " Bill(s) have not been emailed." + "Please check Changes Log for details.");
            }
            return message.ToString();
        }
    

        /// <summary>
        /// Puts an "&lt;Any&gt;" term with ID -1 first, followed by every billing term from the
        /// fees cache; the cache's term list must not be null here.
        /// </summary>
        private static AbstractCollection GetBillingTerms()
        {
            AbstractCollection terms = new AbstractCollection();

            FeesBillingTerm noneTerm = new FeesBillingTerm();
            noneTerm.Description = "<Any>";
            noneTerm.ID = -1;
            terms.Add(noneTerm);

            foreach (FeesBillingTerm term in SYMETRO.Entities.FeesCache.ParametersBillingTerms)
            {
                terms.Add(term);
            }
            return terms;
        }
    }
}
