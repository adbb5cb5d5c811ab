using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Xml;
using iTextSharp.text.pdf;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Turns fees documents (receipts, statements, bills, schedule letters) into PDF files from
    /// report templates (version 2 templates): each data document is rendered with the template
    /// last fetched from the document server into downloadedDocuments, the PDFs of a run are
    /// joined into one file, written to the temp folder, printed or e-mailed. A stored bill is a
    /// zip holding its data document and its template, so it can be rendered again later.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.YesWithinProduct)]
    public sealed class FeesCustomReportDetailNew : ProcessBase
    {
        private const string DMS_FAILURE = "The Document Management Server is not working. Please ensure that it is started.";
        private const string DMS_FILE_NOT_EXIST = "A requested bill does not exist in the Document Management Server.";
        private const string DATA_ENTRY_NAME = "data.xml";
        private const string TEMPLATE_ENTRY_NAME = "template.rdl";

        /// <summary>The PDFs rendered in this run, in order; Concatpdf joins them.</summary>
        public List<byte[]> pdfsToBeProcessed = new List<byte[]>();
        /// <summary>Temp files the callers delete when the run is over.</summary>
        public ArrayList BillsToDelete = new ArrayList();
        public ArrayList ReceiptsToDelete = new ArrayList();
        /// <summary>One entry for each document that could not be e-mailed.</summary>
        public FeesErrors EmailExceptionErrors = new FeesErrors(InformationDomainEnum.Notification);
        /// <summary>The extra attachments the user picked for the e-mails of a run.</summary>
        public FeesEmailDocuments EmailFeesDocuments = new FeesEmailDocuments();
        public FeesEmailDocuments EmailDocuments = new FeesEmailDocuments();
        /// <summary>Documents fetched from the document server, by bill or receipt number.</summary>
        public Dictionary<string, byte[]> downloadedDocuments = new Dictionary<string, byte[]>();
        private FeesCustomReport customReport;
        /// <summary>The PDF file CopyOrReprintBills wrote for each bill number, for ReEmailBills.</summary>
        private Dictionary<string, string> reprintedBills = new Dictionary<string, string>();

        /// <summary>
        /// The report the run is for (made on first use, once the document cache is filled).
        /// </summary>
        public FeesCustomReport CustomReport
        {
            get
            {
                if (customReport == null)
                {
                    DocManagementCache.Populate();
                    customReport = new FeesCustomReport(false);
                }
                return customReport;
            }
        }

        /// <summary>
        /// Renders a statement (or any fees data document) with the current template and adds the
        /// PDF to pdfsToBeProcessed.
        /// </summary>
        public void ProcessStatements(XmlDocument document)
        {
            pdfsToBeProcessed.Add(render(document, currentTemplate()));
        }

        /// <summary>
        /// Renders a receipt with the current template and adds the PDF to pdfsToBeProcessed.
        /// </summary>
        public void ProcessReceipts(XmlDocument document)
        {
            pdfsToBeProcessed.Add(render(document, currentTemplate()));
        }

        /// <summary>
        /// The PDFs of pdfsToBeProcessed joined into one document, pages in order.
        /// </summary>
        public byte[] Concatpdf()
        {
            using (MemoryStream output = new MemoryStream())
            {
                iTextSharp.text.Document joined = new iTextSharp.text.Document();
                PdfCopy copy = new PdfCopy(joined, output);
                joined.Open();
                foreach (byte[] pdf in pdfsToBeProcessed)
                {
                    PdfReader reader = new PdfReader(pdf);
                    for (int page = 1; page <= reader.NumberOfPages; page++)
                    {
                        copy.AddPage(copy.GetImportedPage(reader, page));
                    }
                    copy.FreeReader(reader);
                    reader.Close();
                }
                joined.Close();
                return output.ToArray();
            }
        }

        /// <summary>
        /// Writes a PDF to the temp folder as prefix + suffix + ".pdf"; false, with a message,
        /// when the file can't be written (in use).
        /// </summary>
        public bool WriteDataToPDFFiles(byte[] pdf, string suffix, string prefix)
        {
            return writeFile(Path.GetTempPath() + prefix + suffix + ".pdf", pdf);
        }

        /// <summary>
        /// Writes a PDF of templates (letters, forms) to the folder given as FeesTemplate + suffix
        /// + ".pdf".
        /// </summary>
        public bool WriteTemplatestoPDFFiles(byte[] pdf, string suffix, string folder)
        {
            return writeFile(Path.Combine(folder, "FeesTemplate" + suffix + ".pdf"), pdf);
        }

        /// <summary>
        /// Sends a PDF file to the default printer through the program the system prints PDFs
        /// with.
        /// </summary>
        public void Print(string file)
        {
            ProcessStartInfo info = new ProcessStartInfo(file);
            info.Verb = "print";
            info.UseShellExecute = true;
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(info);
        }

        /// <summary>
        /// Builds the e-mail request the fees e-mail process reads, for the payer's first e-mail
        /// address in the table: the subject and signature are the statement ones for the
        /// statement screen (Fees_20), the receipt ones for the transaction screen (Fees_23),
        /// and the bill ones otherwise. False when the payer has no address or no sender is set.
        /// </summary>
        public bool GetXMLStringForSendingMail(StringBuilder XMLString, DataTable datatableEmail, int payerId, string PathOfDestFile, string screenName)
        {
            string emailTo = string.Empty;
            foreach (DataRow row in datatableEmail.Select("person_id = '" + payerId + "'"))
            {
                emailTo = row["email_address"].ToString();
                break;
            }
            if (emailTo.Length == 0)
            {
                return false;
            }

            FeesParameterEmailSetting settings = SYMETRO.Entities.FeesCache.ParameterEmailSetting;
            string subject = settings.FeesEmailSubjectAttribute.Value;
            string signature = settings.FeesEmailBodySignatureAttribute.Value;
            if (screenName == "Fees_20")
            {
                subject = settings.FeesStatementEmailSubjectAttribute.Value;
                signature = settings.FeesStatementEmailBodySignatureAttribute.Value;
            }
            else if (screenName == "Fees_23")
            {
                subject = settings.FeesReceiptEmailSubjectAttribute.Value;
                signature = settings.FeesReceiptEmailBodySignatureAttribute.Value;
            }

            string emailFrom = settings.FeesEmailFromAttribute.Value;
            if (emailFrom.Length == 0)
            {
                return false;
            }
            XMLString.Remove(0, XMLString.Length);
            XMLString.Append("<EmailRecipients>");
            XMLString.Append("<EmailDetails EmailServer='" + settings.FeesEmailServerAttribute.Value + "'");
            XMLString.Append(" EmailTo='" + SecurityElement.Escape(emailTo) + "'");
            XMLString.Append(" EmailBody = '" + SecurityElement.Escape(signature)
                             + "' EmailFrom = '" + emailFrom
                             + "' EmailBcc = '" + settings.FeesEmailBccAttribute.Value
                             + "' EmailAttachmentPath = '" + PathOfDestFile
                             + "' EmailSubject = '" + SecurityElement.Escape(subject)
                             + "' EmailServerUserName = '" + settings.FeesEmailServerUserNameAttribute.Value
                             + "' EmailServerPwd = '" + settings.FeesEmailServerPasswordAttribute.Value
                             + "' emailPortNumber = '" + settings.FeesEmailPortNumberAttribute.Value
                             + "' emailUseEncryption = '" + settings.FeesEmailUseSTARTTLSAttribute.Value
                             + "' /> </EmailRecipients>");
            return true;
        }

        /// <summary>
        /// Fetches a stored document (a template, or a stored bill or receipt) from the document
        /// server into the collection given, under the number given.
        /// </summary>
        public bool DownLoadXMLDocument(string storedFilename, int number, Dictionary<string, byte[]> documents)
        {
            DocumentServers servers = new DocumentServers();
            if (!servers.Ping())
            {
                Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                return false;
            }
            byte[] contents = servers.Download(storedFilename);
            if (contents == null)
            {
                Cache.StatusMessage(DMS_FILE_NOT_EXIST, UserMessageEventEnum.Error);
                return false;
            }
            documents[number.ToString()] = contents;
            return true;
        }

        /// <summary>The text of a document held as bytes (UTF-8, with or without a byte order mark).</summary>
        public string convertBytesToString(byte[] contents)
        {
            return Encoding.UTF8.GetString(contents).TrimStart('\uFEFF');
        }

        /// <summary>
        /// A zip of a receipt's data document and the template it was rendered with, to store on
        /// the document server so the receipt can be produced again.
        /// </summary>
        public byte[] createZipForReceipts(XmlDocument data, XmlDocument template, int receiptNo)
        {
            return createZip(data, template);
        }

        /// <summary>
        /// Records a document stored on the document server against the bill or receipt number.
        /// </summary>
        [DatabaseCommand("symetro.fees_pix_fees_Save_uploaded_billname")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDocument(string storedFilename, bool isTemplate, bool isNew, bool isBaseTemplate, bool isXML, int number)
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@file_name", storedFilename);
            addCommandParameter(command, "@number", number);
            addCommandParameter(command, "@isTemplate", isTemplate ? 1 : 0);
            addCommandParameter(command, "@isXML", isXML ? 1 : 0);
            addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
            Cache.CurrentDatabase.ExecuteNoResult(command);
        }

        /// <summary>
        /// Uploads the attachments the user added (not yet on the server, not deleted) to the
        /// document server.
        /// </summary>
        public void UploadEmailAttachments(FeesEmailDocuments attachments)
        {
            foreach (FeesDocument document in attachments.Documents)
            {
                if (document.State != DocumentState.Deleted && document.AttachmentName == "" && document.LocalFilename != "")
                {
                    if (!DocumentManagement.UploadDocument(document, false))
                    {
                        Cache.StatusMessage(DMS_FAILURE, UserMessageEventEnum.Error);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Renders again the stored bills fetched into downloadedDocuments (each a zip of data and
        /// template) into pdfsToBeProcessed, one PDF a bill, for a reprint or a copy.
        /// </summary>
        public void CopyOrReprintBills(DataSet DataSetBills, bool email, string kind)
        {
            pdfsToBeProcessed = new List<byte[]>();
            foreach (DataRow bill in DataSetBills.Tables[0].Rows)
            {
                byte[] stored;
                if (!downloadedDocuments.TryGetValue(bill["bill_number"].ToString(), out stored))
                {
                    continue;
                }
                XmlDocument data;
                XmlDocument template;
                readZip(stored, out data, out template);
                byte[] pdf = render(data, template);
                pdfsToBeProcessed.Add(pdf);
                if (email)
                {
                    string file = kind + "Bill" + bill["bill_number"];
                    if (WriteDataToPDFFiles(pdf, "", file))
                    {
                        BillsToDelete.Add(Path.GetTempPath() + file + ".pdf");
                        reprintedBills[bill["bill_number"].ToString()] = Path.GetTempPath() + file + ".pdf";
                    }
                }
            }
        }

        /// <summary>
        /// E-mails each payer the reprinted bills CopyOrReprintBills wrote; a payer whose mail
        /// fails gets an entry in EmailExceptionErrors. True when every mail went.
        /// </summary>
        public bool ReEmailBills(DataSet DataSetBills, string kind)
        {
            EmailExceptionErrors = new FeesErrors(InformationDomainEnum.Notification);
            Dictionary<string, string> payers = new Dictionary<string, string>();
            foreach (DataRow bill in DataSetBills.Tables[0].Rows)
            {
                string file;
                if (!reprintedBills.TryGetValue(bill["bill_number"].ToString(), out file))
                {
                    continue;
                }
                string payerId = bill["payer_id"].ToString();
                payers[payerId] = payers.ContainsKey(payerId) ? payers[payerId] + ";" + file : file;
            }

            foreach (KeyValuePair<string, string> payer in payers)
            {
                StringBuilder mail = new StringBuilder();
                if (!GetXMLStringForSendingMail(mail, DataSetBills.Tables[DataSetBills.Tables.Count - 1], Convert.ToInt32(payer.Key), payer.Value, kind))
                {
                    continue;
                }
                ValidationErrors errors = new ValidationErrors();
                new FeesEmailProcess().ReadFromXMLStringAndSendMail(mail.ToString(), ref errors);
                if (errors.Count > 0)
                {
                    FeesError error = new FeesError();
                    error.ErrorDescription = kind + " " + payer.Value + " were not emailed. Reason: " + errors.Item(0).Message;
                    EmailExceptionErrors.Add(error);
                }
            }
            return EmailExceptionErrors.Value.Count == 0;
        }

        /// <summary>
        /// Saves the run's e-mail failures and the entries given to the fees audit log under the
        /// screen named, and, after e-mailing, the user's extra attachments to the document
        /// server.
        /// </summary>
        public void SaveAuditDetailsAndEmailAttach(bool emailed, string screenName, FeesErrors auditEntries)
        {
            FeesErrors entries = new FeesErrors(InformationDomainEnum.Notification);
            foreach (FeesError error in EmailExceptionErrors.Value)
            {
                entries.Add(error);
            }
            foreach (FeesError entry in auditEntries.Value)
            {
                entries.Add(entry);
            }
            if (entries.Value.Count > 0)
            {
                new FeesUtilities().SaveDetailsToAuditLog(entries, screenName);
            }
            if (emailed)
            {
                UploadEmailAttachments(EmailFeesDocuments);
            }
        }

        private XmlDocument currentTemplate()
        {
            XmlDocument template = new XmlDocument();
            foreach (KeyValuePair<string, byte[]> document in downloadedDocuments)
            {
                template.LoadXml(convertBytesToString(document.Value));
            }
            return template;
        }

        private static byte[] render(XmlDocument data, XmlDocument template)
        {
            using (Stream pdf = new Symetro.Entities.Renderer().RenderTemplates(data, template))
            using (MemoryStream bytes = new MemoryStream())
            {
                pdf.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        private bool writeFile(string path, byte[] contents)
        {
            try
            {
                File.WriteAllBytes(path, contents);
                return true;
            }
            catch (IOException)
            {
                Cache.StatusMessage(Cache.UserInterfaceLabel("File is in use by another process."), UserMessageEventEnum.Error);
                return false;
            }
        }

        private static byte[] createZip(XmlDocument data, XmlDocument template)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    writeEntry(zip, DATA_ENTRY_NAME, data);
                    writeEntry(zip, TEMPLATE_ENTRY_NAME, template);
                }
                return output.ToArray();
            }
        }

        private static void writeEntry(ZipArchive zip, string name, XmlDocument document)
        {
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                document.Save(entry);
            }
        }

        private static void readZip(byte[] stored, out XmlDocument data, out XmlDocument template)
        {
            data = new XmlDocument();
            template = new XmlDocument();
            using (ZipArchive zip = new ZipArchive(new MemoryStream(stored), ZipArchiveMode.Read))
            {
                using (Stream entry = zip.GetEntry(DATA_ENTRY_NAME).Open())
                {
                    data.Load(entry);
                }
                using (Stream entry = zip.GetEntry(TEMPLATE_ENTRY_NAME).Open())
                {
                    template.Load(entry);
                }
            }
        }
    }
}
