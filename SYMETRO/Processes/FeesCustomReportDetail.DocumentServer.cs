using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// The document-server half of the Word XML bill templates: storing templates and bills on the
    /// document server, fetching a report type's default template, and sending stored bills
    /// again.
    /// </summary>
    public sealed partial class FeesCustomReportDetail : ProcessBase, IValidateable
    {
        /// <summary>
        /// Uploads a template or bill file to the document server and returns the documents XML
        /// the save procedures take, or "" when the server could not store it. A file that
        /// replaces the report's stored template keeps its stored name.
        /// </summary>
        private string UploadDocument(string localFile, bool isTemplate, bool isNew)
        {
            Document document = new Document();
            document.LocalFilename = localFile;
            if (!isNew && isTemplate && this.CustomReport.PayerTemplate != null && this.CustomReport.PayerTemplate.AttachmentName != "")
            {
                document.AttachmentName = this.CustomReport.PayerTemplate.AttachmentName;
            }
            if (!DocumentManagement.UploadDocument(document, false))
            {
                return "";
            }
            templateDocument = document;

            Documents documents = new Documents();
            documents.Add(document);
            DatabaseXMLParameter param = new DatabaseXMLParameter();
            documents.GetSaveXMLContent(param);
            return param.XMLContent(Document.GetXMLColumnNames());
        }

        /// <summary>
        /// Uploads a file to the document server and records it under the name given; false when
        /// the upload or the record fails.
        /// </summary>
        [DatabaseCommand(UPLOAD_DMS)]
        private bool UpdateDocument(string localFile, bool isTemplate, bool isNew, bool isBaseTemplate, bool isXML, string name)
        {
            string documentsXML = UploadDocument(localFile, isTemplate, isNew);
            if (documentsXML == "")
            {
                Errors.Add(new ValidationError(DMS_FAILURE, null, null));
                Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                return false;
            }

            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@documents_xml", documentsXML);
            DatabaseCommandCreator.addCommandParameter(cmd, "@name", name);
            DatabaseCommandCreator.addCommandParameter(cmd, "@isTemplate", isTemplate ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(cmd, "@isBaseTemplate", isBaseTemplate ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(cmd, "@isXML", isXML ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
            Cache.CurrentDatabase.ExecuteNoResult(cmd);
            return true;
        }

        /// <summary>
        /// Removes a stored file from the document server.
        /// </summary>
        private bool DeleteDocument(string attachmentName)
        {
            return new DocumentServers().Delete(attachmentName);
        }

        /// <summary>
        /// Loads the default report of the report type named, fetches its template and runs the
        /// report on the bills given (previewed when the action is preview).
        /// </summary>
        [DatabaseCommand(GET_DEFAULT_REPORT)]
        public bool GetDefaultReport(string reportTypeName, DataSet DataSetBills, bool isSingleBillPerPayer, string action, int reportType)
        {
            IDbCommand cmd = this.createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@report_type", reportTypeName);
            DataSet data = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            if (data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0)
            {
                string message = Cache.UserInterfaceLabel("No default template is set for " + reportTypeName);
                Errors.Add(new ValidationError(message, null, null));
                Cache.StatusMessage(message, UserMessageEventEnum.Error);
                return false;
            }
            this.CustomReport = new FeesCustomReport(false);
            this.CustomReport.Populate(data.Tables[0].Rows[0]);

            if (!DownloadDocument(template_file, true, reportTypeName))
            {
                return false;
            }
            return PreviewReport(DataSetBills, isSingleBillPerPayer, reportType, action == PREVIEW, false, "");
        }

        /// <summary>
        /// Fetches a stored Word XML bill from the document server to the local path given; the
        /// stored name is the file's name.
        /// </summary>
        public bool DownLoadBillXMLDocument(string localFileWithPath)
        {
            DocumentServers servers = new DocumentServers();
            if (!servers.Ping())
            {
                Errors.Add(new ValidationError(DMS_FAILURE, null, null));
                Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                return false;
            }
            bool result = servers.DownloadFile(Path.GetFileName(localFileWithPath), localFileWithPath);
            if (result)
            {
                ArrayPreviousBills.Add(localFileWithPath);
            }
            else
            {
                Errors.Add(new ValidationError(DMS_FILE_NOT_EXIST, null, null));
            }
            return result;
        }

        /// <summary>
        /// Sends each payer the Word XML bills fetched by DownLoadBillXMLDocument again, as .rtf
        /// attachments (as copies when asked). A payer whose mail fails is recorded in
        /// EmailExceptionErrors; true when every mail went.
        /// </summary>
        public bool ReEmailBills(DataSet DataSetBills, bool isCopyBill)
        {
            EmailExceptionErrors = new FeesErrors(InformationDomainEnum.Notification);
            Hashtable payers = new Hashtable();
            foreach (DataRow bill in DataSetBills.Tables[0].Rows)
            {
                string fileName = bill["bill_file_name"].ToString();
                string localFile = Path.GetTempPath() + fileName;
                if (fileName == "" || fileName.IndexOf("zip") >= 0 || !ArrayPreviousBills.Contains(localFile))
                {
                    continue;
                }
                string attachment = Path.GetTempPath() + (isCopyBill ? "SchoolBillCopy-" : "SchoolBill-") + bill[COLUMN_NAME_FOR_BILL_ID].ToString() + ".rtf";
                File.Copy(localFile, attachment, true);
                string payerId = bill[COLUMN_NAME_FOR_PAYER_ID].ToString();
                payers[payerId] = payers.ContainsKey(payerId) ? payers[payerId] + ";" + attachment : attachment;
            }

            foreach (DictionaryEntry payer in payers)
            {
                StringBuilder mail = new StringBuilder();
                if (!GetXMLStringForSendingMail(mail, DataSetBills.Tables[DataSetBills.Tables.Count - 1], Convert.ToInt32(payer.Key), payer.Value.ToString()))
                {
                    continue;
                }
                ValidationErrors errors = new ValidationErrors();
                FeesEmailProcess process = new FeesEmailProcess();
                process.ReadFromXMLStringAndSendMail(mail.ToString(), ref errors);
                if (errors.Count > 0)
                {
                    FeesError error = new FeesError();
                    error.ErrorDescription = "Bill(s) " + payer.Value + " were not emailed. Reason: " + errors.Item(0).Message;
                    EmailExceptionErrors.Add(error);
                }
            }
            return EmailExceptionErrors.Value.Count == 0;
        }
    }
}
