/*
 * Loads, validates, saves and prints one staff objective on behalf of the employee given to the
 * constructor. Load checks view rights, runs the get procedure and builds the objective with a
 * list of selectable staff from GetCurrentStaff. Save needs edit rights and a valid objective. It
 * uploads documents first, then sends the objective XML, and document XML when documents changed,
 * to the save procedure inside a transaction, keeping the returned summary. GenerateXml writes the
 * report XML, and PredefinedReport loads the embedded XSLT for it. Save, Valid and the writers all
 * share the staffObjective field, which Load or the StaffObjective property must set first.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Xsl;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{
    public sealed class EditStaffObjective : ProcessBase, IXmlReport
    {
        /// <summary>
        /// Runs once per type, before first use, adding the duplicate-summary exception type to
        /// DatabaseException.RegisteredDatabaseExceptions; Save has its own catch for this type.
        /// </summary>
        static EditStaffObjective()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateObjectiveSummary));
        }
        /// <summary>
        /// Leaves m_Employee null, so canViewByPermissionAndDomain returns false and Load only
        /// produces a blank objective.
        /// </summary>
        public EditStaffObjective() : base() { }
        /// <summary>
        /// The employee supplies the rights flags and PersonID used by the permission checks, the
        /// edit properties and the staff list.
        /// </summary>
        public EditStaffObjective(Employee employee)
            : base()
        {
            m_Employee = employee;
        }
        /// <summary>
        /// Save goes ahead when either this or CanUpdateEvidence is true.
        /// </summary>
        public bool CanUpdateRecord { get { return m_Employee.CanEditStaffObjective; } }
        public bool CanUpdateEvidence { get { return m_Employee.CanEditStaffObjectiveEvidence; } }
        public String StaffMemberName
        {
            get { return m_StaffMemberName; }
            set { m_StaffMemberName = value; }
        }
        public StaffObjective StaffObjective
        {
            get
            {
                // Stores the blank objective it creates, so later Save and GenerateXml calls work
                // on the same instance rather than a fresh one each time.
                if (staffObjective == null)
                {
                    staffObjective = new StaffObjective();
                }
                return staffObjective;
            }
        }
        public StaffObjectiveSummary StaffObjectiveSummary
        {
            get
            {
                // Stays null until a Save commits, then holds the summary built from the first
                // returned row.
                return staffObjectiveSummary;
            }
        }
        /// <summary>
        /// NoInlining keeps this method as its own stack frame, next to the DatabaseCommand
        /// attribute naming the stored procedure that createDatabaseCommandFromAttribute uses.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_StaffObjective_Get")]
        public bool Load(int objectiveId)
        {
            bool l_valueReturned = false;

            // A zero or negative id skips the database and the permission check entirely, so the
            // method falls through to a blank objective and returns false.
            if (objectiveId > 0 &&
                canViewByPermissionAndDomain("SPViewOwnStaffObjective", "SPViewStaffObjective", "SPViewLeaversStaffObjective", InformationDomainEnum.Personnel))
            {
                IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@objective_id", objectiveId);

                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                // Expects at least one row in the first table; its set_by_id is passed to
                // GetCurrentStaff so that person can appear in the staff list, while the viewing
                // employee's own PersonID is left out.
                staffObjective = new StaffObjective(dataSet, GetCurrentStaff((int)dataSet.Tables[0].Rows[0]["set_by_id"], m_Employee.PersonID), m_Employee);
                l_valueReturned = true;
            }
            // A failed permission check or bad id replaces any objective loaded earlier with a
            // blank one.
            if (!l_valueReturned)
            {
                staffObjective = new StaffObjective();
            }
            return l_valueReturned;
        }

        /// <summary>
        /// Picks one permission name: viewOwnPermission when m_Employee.OwnDetails is true, else
        /// viewLeaversPermission when IsLeaver is true, else viewPermission. Access is granted only
        /// if the information domain permits some viewing and that permission is in
        /// Cache.ProcessPermissions. For example, a leaver's record viewed by someone else needs
        /// "SPViewLeaversStaffObjective".
        /// </summary>
        private bool canViewByPermissionAndDomain(string viewOwnPermission, string viewPermission, string viewLeaversPermission, InformationDomainEnum informationDomainEnum)
        {
            // With no employee the answer is false, even before the admin fallback.
            if (m_Employee == null)
            {
                return false;
            }

            if (Cache.InformationDomains.AnyViewPermitted(informationDomainEnum) &&
                Cache.ProcessPermissions.Contains(m_Employee.OwnDetails ? viewOwnPermission : m_Employee.IsLeaver ? viewLeaversPermission : viewPermission))
            {
                return true;
            }

            // Admins get through even when the domain or permission test fails.
            return m_Employee.IsSPAdmin;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_StaffObjectiveEdit_Save")]
        public bool Save()
        {
            bool l_valueReturned = false;
            // ReadOnly is always false, so this gate never blocks.
            if (!ReadOnly)
            {
                if (CanUpdateRecord || CanUpdateEvidence)
                {
                    // Valid is false when no objective has been set, so Save then returns false
                    // without touching the database.
                    if (Valid())
                    {
                        try
                        {
                            // Documents are uploaded before the objective row is written; if the
                            // upload fails, nothing is sent to the procedure and the failure is
                            // recorded as a validation error.
                            if (!uploadObjectiveDocuments())
                            {
                                staffObjective.ValidationErrors.Add(new ValidationError(DOCUMENTS_FAILED_TO_SAVE, "", null));
                            }
                            else
                            {
                                IDbCommand l_dbCommand = createDatabaseCommandFromAttribute();
                                l_dbCommand.CommandType = CommandType.StoredProcedure;
                                DatabaseCommandCreator.addCommandParameter(l_dbCommand, "@Objective_id", staffObjective.ID);
                                DatabaseCommandCreator.addCommandParameter(l_dbCommand, "@person_id", staffObjective.PersonID);
                                // Receives null when the objective is in the Unchanged state and
                                // reports no changes.
                                DatabaseCommandCreator.addCommandParameter(l_dbCommand, "@objective_details_XML", getObjectiveSaveXML());
                                DatabaseCommandCreator.addCommandParameter(l_dbCommand, "@user_id", Cache.CurrentUser.UserID);

                                // The documents parameter is added only when the collection
                                // reports changes.
                                if (staffObjective.Documents.Changed())
                                {
                                    DatabaseXMLParameter documentsXml = new DatabaseXMLParameter();
                                    staffObjective.Documents.GetSaveXMLContent(documentsXml);
                                    DatabaseCommandCreator.addCommandParameter(l_dbCommand, "@staff_objective_documents_XML", documentsXml.XMLContent(Document.GetXMLColumnNames()));
                                }

                                // If RetrieveDataSet throws, Commit is skipped and the using block
                                // disposes the transaction; a true result is set only after Commit
                                // succeeds.
                                using (DatabaseTransaction l_transaction = new DatabaseTransaction()) { 
                                    DataSet l_returnValue = Cache.CurrentDatabase.RetrieveDataSet(l_dbCommand);
                                    l_transaction.Commit();
                                    staffObjectiveSummary = new StaffObjectiveSummary(l_returnValue.Tables[0].Rows[0]);
                                    l_valueReturned = true;
                                }
                            }
                        }
                        catch (DatabaseExceptionDuplicateObjectiveSummary l_ex)
                        {
                            // The duplicate-summary message becomes a validation error on the
                            // objective, so Save returns false instead of throwing.
                            staffObjective.ValidationErrors.Add(new ValidationError(l_ex.Message, string.Empty, null));
                        }
                        catch (Exception l_ex)
                        {
                            // Every other failure is handled the same way, so callers read errors
                            // from ValidationErrors rather than catching exceptions.
                            staffObjective.ValidationErrors.Add(new ValidationError(l_ex.Message, string.Empty, null));
                        }
                    }
                }
            }
            return l_valueReturned;
        }
        //Need to filter out Exemployee back onto the list of Staff
        public AbstractCollection GetCurrentStaff(int exemployee_person_id, int person_id)
        {
            // Asks for people in the employee role as of today, passing exemployee_person_id to
            // the browse so that person is part of the result. Everyone except person_id becomes
            // an active code entry with the ID as both ID and Code and ChosenListName as
            // Description. For example, people 12, 15 and 20 with person_id 15 give entries 12 and
            // 20.
            PersonBrowse personBrowse = new PersonBrowse();
            Role employeeRole = new Role("<Any suitable>",
                                TEACHER_EMPLOYEE_ROLE);
            PersonSummaryCollection personSummary = new PersonSummaryCollection();
            personSummary = personBrowse.GetPersons("", "", employeeRole,
                             DateTime.Today, exemployee_person_id);
            AbstractCollection personnel = new AbstractCollection();
            foreach (PersonSummary item in personSummary)
            {
                if (person_id != item.ID)
                {
                    personnel.Add(new SPCodeDescription()
                    {
                        ID = item.ID,
                        Code = item.ID.ToString(),
                        Description = item.ChosenListName,
                        Active = true
                    });
                }
            }
            return personnel;
        }
        public bool ReadOnly
        {
            get 
            {
                // Fixed at false, so Save's ReadOnly check always passes.
                return false; 
            }
        }

        private bool uploadObjectiveDocuments()
        {
            bool l_returnValue = true;
            // The label is looked up before the upload so it is ready for the failure branch.
            string l_errorMessage = Cache.UserInterfaceLabel("Could not upload objective documents, save failed");
            // Starting from true, &= leaves exactly the upload result.
            l_returnValue &= DocumentManagement.UploadDocuments(staffObjective.Documents);

            if (l_returnValue == false)
            {
                // Besides returning false, shows the error label to the user as a status message.
                Cache.StatusMessage(l_errorMessage, UserMessageEventEnum.Error);
            }
            return l_returnValue;
        }

        public bool Valid()
        {
            // A null objective counts as invalid, which lets Save call this before any other use
            // of staffObjective.
            return (staffObjective != null && staffObjective.Valid());
        }

        private string getObjectiveSaveXML()
        {
            DatabaseXMLParameter l_objectiveXMLParameter = new DatabaseXMLParameter();
            // Builds XML only when the state is not Unchanged or the objective reports changes;
            // otherwise returns null.
            if ((staffObjective.State != EmployeeState.Unchanged || staffObjective.Changed()))
            {
                // One row of 15 values whose positions must line up with the 15 column names
                // passed to XMLContent below; unset optional lookups and MinValue dates leave
                // their slot null. For example, a PlannedReviewDate of DateTime.MinValue leaves
                // slot 8, planned_review_date, null.
                Object[] l_xmlColumnValues = new Object[15];
                // Slots 0 and 1 read Value.ID without a null check, so the appraisal period and
                // set-by lookups must be filled before saving.
                l_xmlColumnValues[0] = staffObjective.AppraisalPeriodAttribute.Value.ID;
                l_xmlColumnValues[1] = staffObjective.SetByStaffAttribute.Value.ID;
                l_xmlColumnValues[2] = staffObjective.SetOnDateAttribute.Value;
                l_xmlColumnValues[3] = staffObjective.ObjectiveSummaryAttribute.Value;
                l_xmlColumnValues[4] = staffObjective.ObjectiveDetailAttribute.Value;
                l_xmlColumnValues[5] = staffObjective.SuccessCriteriaAttribute.Value;
                if (staffObjective.SchoolObjectiveAttribute.Value != null)
                {
                    l_xmlColumnValues[6] = staffObjective.SchoolObjectiveAttribute.Value.ID;
                }
                if (staffObjective.ProfessionalStandardAttribute.Value != null)
                {
                    l_xmlColumnValues[7] = staffObjective.ProfessionalStandardAttribute.Value.ID;
                }
                if (staffObjective.PlannedReviewDateAttribute.Value != DateTime.MinValue)
                {
                    l_xmlColumnValues[8] = staffObjective.PlannedReviewDateAttribute.Value;
                }
                if (staffObjective.ActualReviewDateAttribute.Value != DateTime.MinValue)
                {
                    l_xmlColumnValues[9] = staffObjective.ActualReviewDateAttribute.Value;
                }
                if (staffObjective.AchievementStatusAttribute.Value != null)
                {
                    l_xmlColumnValues[10] = staffObjective.AchievementStatusAttribute.Value.ID;
                }
                l_xmlColumnValues[11] = staffObjective.ObjectiveReviewCommentAttribute.Value;
                l_xmlColumnValues[12] = staffObjective.StandardTypeIdAttribute.Value;
                l_xmlColumnValues[13] = staffObjective.ExternalIdAttribute.Value;
                // The status column carries the objective's state as text from
                // ConvertStateToString.
                l_xmlColumnValues[14] = EmployeeUtilities.ConvertStateToString(staffObjective.State);
                l_objectiveXMLParameter.AppendData(l_xmlColumnValues);
                return l_objectiveXMLParameter.XMLContent(
                        "appraisal_period_id",
                        "set_by_id",
                        "set_on_date",
                        "objective_summary",
                        "objective_detail",
                        "success_criteria",
                        "school_objective_id",
                        "standard_id",
                        "planned_review_date",
                        "actual_review_date",
                        "achievement_status_id",
                        "objective_review_comment",
                        "standard_type_id",
                        "external_id",
                        "status");
            }

            return null;
        }
        public void GenerateXml(XmlTextWriter writer)
        {
            // Expects StaffMemberName and the objective to be set first; the root element carries
            // the title, school name and form name.
            writer.WriteStartElement(XML_STAFF_OBJECTIVE_FORM);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteAttributeString(XML_REPORT_HEADER1, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
            writer.WriteAttributeString(XML_REPORT_HEADER3, "Objective Details for " + m_StaffMemberName);
            // The same header values are written again under a Parameter element.
            writeLocalParameters(writer);
            generateXML_ObjectiveForm(writer, "Staff Objective Form");
            writer.WriteEndElement();
        }

        private void generateXML_ObjectiveForm(XmlTextWriter writer, string title)
        {
            // Sections are written in a fixed order: details, evidence documents with linked CPD
            // entries, review, and author details.
            writer.WriteStartElement(XML_OBJECTIVE_FORM);
            writeDetails(writer);
            writeEvidences(writer);
            writeObjectiveReview(writer);
            writeAuthorDetails(writer);
            writer.WriteEndElement();
        }

        private void writeElement(XmlTextWriter writer, string tagName, string value)
        {
            writer.WriteStartElement(tagName);
            // WriteString escapes the text, and a null or empty value leaves the element with no
            // content.
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        public string[] PredefinedReports()
        {
            // Puts the title into the single slot on every call and returns the same array
            // instance each time.
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }

        /// <summary>
        /// iIndex must be 0, because m_Reports holds a single entry. The resource name is the
        /// namespace prefix plus the file name, for example
        /// "SYMETRO.Processes.StaffReports.ExportSPStaffObjectiveForm.xslt".
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {
            // Get the assembly containing the transform to load
            Assembly assembly = this.GetType().Assembly;
            // Open the transform XSLT file as a stream
            using (System.IO.Stream xsltStream = assembly.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
            {
                // Load the XSLT file from the stream
                System.Xml.Xsl.XslTransform xslTransform = new System.Xml.Xsl.XslTransform();
                // Load reads the whole stylesheet before the using block closes the resource
                // stream.
                xslTransform.Load(new XmlTextReader(xsltStream));
                return xslTransform;
            }
        }

        private void writeDetails(XmlTextWriter writer)
        {
            // Missing lookups and MinValue dates become empty strings; free text wraps at 85
            // characters and the set-by name at 30.
            writeElement(writer, "AppraisalPeriod", staffObjective.AppraisalPeriodAttribute.Value != null ?
                        staffObjective.AppraisalPeriodAttribute.Value.Description : string.Empty);
            writeElement(writer, "SetBy", staffObjective.SetByStaffAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.SetByStaffAttribute.Value.Description, 30) : string.Empty);
            writeElement(writer, "SetOnDate", staffObjective.SetOnDateAttribute.Value != DateTime.MinValue ?
                        staffObjective.SetOnDateAttribute.Value.ToShortDateString() : string.Empty);
            writeElement(writer, "Summary", staffObjective.ObjectiveSummaryAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.ObjectiveSummaryAttribute.Value, 85) : string.Empty);
            writeElement(writer, "ObjectiveDetail", staffObjective.ObjectiveDetailAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.ObjectiveDetailAttribute.Value, 85) : string.Empty);
            writeElement(writer, "SuccessCriteria", staffObjective.SuccessCriteriaAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.SuccessCriteriaAttribute.Value, 85) : string.Empty);
            writeElement(writer, "SchoolObjective", staffObjective.SchoolObjectiveAttribute.Value != null ?
                        staffObjective.SchoolObjectiveAttribute.Value.Description : string.Empty);
            writeElement(writer, "ProfessionalStandard", staffObjective.ProfessionalStandardAttribute.Value != null ?
                        staffObjective.ProfessionalStandardAttribute.Value.Description : string.Empty);
            writeElement(writer, "PlannedReviewDate", staffObjective.PlannedReviewDateAttribute.Value != DateTime.MinValue ?
                        staffObjective.PlannedReviewDateAttribute.Value.ToShortDateString() : string.Empty);
        }

        private void writeEvidences(XmlTextWriter writer)
        {
            // Write column headings
            writer.WriteStartElement(XML_OBJECTIVE_FORM_EVIDENCES);
            writeElement(writer, "ColumnHeaderEvidence", "Attachment");
            writeElement(writer, "ColumnHeaderEvidence", "Summary");
            writeElement(writer, "ColumnHeaderEvidence", "Type");
            writeElement(writer, "ColumnHeaderEvidence", "Owner");
            writeElement(writer, "ColumnHeaderEvidence", "LastModifiedOn");
            writer.WriteEndElement();

            // Write Evidence Document records
            writer.WriteStartElement("EvidenceDocuments");
            // Only documents that are visible and not deleted get a row.
            foreach (Document document in staffObjective.Documents.Cast<Document>().Where(d => d.Visible && !d.Deleted))
            {
                writer.WriteStartElement("DataRowEvidence");
                string l_fileName = document.AttachmentNameAttribute.Value != null ? document.AttachmentNameAttribute.Value : string.Empty;
                if(l_fileName != string.Empty)
                {
                    // Keeps the text after the first underscore; with no underscore IndexOf gives
                    // -1, so the whole name is kept. For example, "123_report.pdf" becomes
                    // "report.pdf", then wraps at 16.
                    writeElement(writer, "EvidenceDocument",
                            ProcessUtilities.WordWrap(l_fileName.Substring(l_fileName.IndexOf("_") + 1), 16));
                }
                else 
                {
                     // Empty cells in this table use TAG_FOR_EMPTY_STRING rather than an empty
                     // string, unlike the detail fields.
                     writeElement(writer, "EvidenceDocument",
                           ProcessUtilities.TAG_FOR_EMPTY_STRING);
                }
                // A null or blank summary gives the empty tag; otherwise the untrimmed summary
                // wraps at 15.
                writeElement(writer, "EvidenceDocument",
                            document.SummaryAttribute.Value != null ?
                            document.SummaryAttribute.Value.Trim() != string.Empty ? ProcessUtilities.WordWrap(document.SummaryAttribute.Value, 15) : ProcessUtilities.TAG_FOR_EMPTY_STRING
                            : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writeElement(writer, "EvidenceDocument",
                              document.DocumentTypeAttribute.Value != null ?
                              document.DocumentTypeAttribute.Value.Description
                              : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                // Both a null and an empty last-modified name fall back to the empty tag.
                writeElement(writer, "EvidenceDocument",
                             document.LastModifiedByNameAttribute.Value != null ?
                             document.LastModifiedByNameAttribute.Value != string.Empty ? document.LastModifiedByNameAttribute.Value : ProcessUtilities.TAG_FOR_EMPTY_STRING
                             : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                if (document.LastModificationDate.ToShortDateString() != string.Empty)
                {
                    writeElement(writer, "EvidenceDocument",
                           document.LastModificationDate.ToShortDateString());
                }
                else
                {
                    writeElement(writer, "EvidenceDocument",
                           ProcessUtilities.TAG_FOR_EMPTY_STRING);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Write linked CPD summaries
            writeLinkedCPDEntries(writer);
        }
        private void writeLinkedCPDEntries(XmlTextWriter writer)
        {
            // Write column headings
            writer.WriteStartElement(XML_OBJECTIVE_FORM_LINKED_CPD);
            writeElement(writer, "ColumnHeaderLinkedCPD", "Type");
            writeElement(writer, "ColumnHeaderLinkedCPD", "Summary");
            writeElement(writer, "ColumnHeaderLinkedCPD", "Date");
            writeElement(writer, "ColumnHeaderLinkedCPD", "Author");
            writer.WriteEndElement();

            // Write linked CPD Summarys
            writer.WriteStartElement("LinkedCPDs");
            // Rows are ordered newest result date first, with ties broken by the higher CPDId; for
            // two entries on the same date with ids 7 and 9, id 9 comes first.
            foreach (CPDSummary cpdSummary in staffObjective.CPDSummarys.OrderByDescending(c => c.CPDResultDate).ThenByDescending(c => c.CPDId))
            {
                writer.WriteStartElement("DataRowLinkedCPD");
                writeElement(writer, "LinkedCPD",
                            cpdSummary.CPDTypeNameAttribute.Value != null ?
                            ProcessUtilities.WordWrap(cpdSummary.CPDTypeNameAttribute.Value, 16) : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writeElement(writer, "LinkedCPD",
                            cpdSummary.CPDSummaryTextAttribute.Value != null ?
                            ProcessUtilities.WordWrap(cpdSummary.CPDSummaryTextAttribute.Value, 15) : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                // A MinValue result date is shown as the empty tag.
                writeElement(writer, "LinkedCPD",
                            cpdSummary.CPDResultDateAttribute.Value != DateTime.MinValue ?
                            cpdSummary.CPDResultDateAttribute.Value.ToShortDateString() : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writeElement(writer, "LinkedCPD",
                            cpdSummary.AuthorNameAttribute.Value != null ?
                            ProcessUtilities.WordWrap(cpdSummary.AuthorNameAttribute.Value, 15) : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        private void writeObjectiveReview(XmlTextWriter writer)
        {
            // Review fields follow the detail-field rules: MinValue date or null lookup gives an
            // empty string, the status wraps at 30 and the comment at 85.
            writeElement(writer, "ActualReviewDate", staffObjective.ActualReviewDateAttribute.Value != DateTime.MinValue ?
                        staffObjective.ActualReviewDateAttribute.Value.ToShortDateString() : string.Empty);
            writeElement(writer, "AchievementStatus", staffObjective.AchievementStatusAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.AchievementStatusAttribute.Value.Description, 30) : string.Empty);
            writeElement(writer, "Comments", staffObjective.ObjectiveReviewCommentAttribute.Value != null ?
                        ProcessUtilities.WordWrap(staffObjective.ObjectiveReviewCommentAttribute.Value, 85) : string.Empty);
        }
        private void writeAuthorDetails(XmlTextWriter writer)
        {
            writeElement(writer, "CreatedBy", staffObjective.CreatedByAttribute.Value != null ?
                        staffObjective.CreatedByAttribute.Value : string.Empty);
            // CreatedOn and LastUpdatedOn are passed through unchanged, so a null value leaves the
            // element empty.
            writeElement(writer, "CreatedOn", staffObjective.CreatedOnAttribute.Value);
            writeElement(writer, "LastUpdatedBy", staffObjective.LastUpdatedByAttribute.Value != null ?
                        staffObjective.LastUpdatedByAttribute.Value : string.Empty);
            writeElement(writer, "LastUpdatedOn", staffObjective.LastUpdatedOnAttribute.Value);
        }
        private void writeLocalParameters(XmlTextWriter writer)
        {
            writer.WriteStartElement("Parameter");
            // Same values as the root header attributes, but the title goes under the
            // "ReportTitle" attribute.
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
            writer.WriteAttributeString(XML_REPORT_HEADER3, "Objective Details for " + m_StaffMemberName);
            writer.WriteEndElement();
        }

        const int TEACHER_EMPLOYEE_ROLE = 65544;
        public const string PROCESS_NAME = "SPEditStaffObjective";
        /// <summary>
        /// Used as the validation message when the document upload fails.
        /// </summary>
        const string DOCUMENTS_FAILED_TO_SAVE = "Documents failed to save.";
        /// <summary>
        /// Element and attribute names written into the report XML.
        /// </summary>
        const string XML_STAFF_OBJECTIVE_FORM = "SPStaffObjectiveForm";
        const string XML_REPORT_HEADER1 = "ReportHeader";
        const string XML_REPORT_HEADER2 = "SchoolDetails";
        const string XML_REPORT_HEADER3 = "FormName";
        const string XML_OBJECTIVE_FORM = "ObjectiveForm";
        const string XML_OBJECTIVE_FORM_EVIDENCES = "ObjectiveFormEvidences";
        const string XML_OBJECTIVE_FORM_LINKED_CPD = "ObjectiveFormLinkedCPDs";
        private Employee m_Employee;
        private StaffObjective staffObjective;
        private StaffObjectiveSummary staffObjectiveSummary;
        private string m_StaffMemberName = string.Empty;
        /// <summary>
        /// Its single slot is filled with the title by PredefinedReports.
        /// </summary>
        private string[] m_ReportNames = new string[1];
        /// <summary>
        /// File names indexed by PredefinedReport and appended to the resource namespace prefix.
        /// </summary>
        private readonly string[] m_Reports = {"ExportSPStaffObjectiveForm.xslt"};
        private readonly string m_Report_Title = "Objective Form";
        /// <summary>
        /// The school name is read from Cache.CurrentSchool once, when each instance is
        /// constructed.
        /// </summary>
        private readonly string m_School_Details = Cache.CurrentSchool.SchoolName;
    }
}
