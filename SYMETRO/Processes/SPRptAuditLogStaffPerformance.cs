/*
 * Builds the appraisal data audit log report: it loads audit rows and result-index rows from one
 * stored procedure, writes them as XML, and turns that XML into HTML with an embedded XSLT
 * stylesheet. GenerateReportTitleFromFilters and LoadSPAuditLog must both run before GenerateXml
 * or GenerateHtmlReport. The first sets the filter texts, the hide flags and the trimmed column
 * lists, and the second fills m_Dataset, which the XML writers read by table index. GenerateXml
 * drives private writers that share one XmlTextWriter, and each of them closes only the elements
 * it opens. Two lookup helpers turn person summaries into active SPCodeDescription lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;   
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Each instance holds the state of one report run: filter texts, hide flags, column lists and
    /// the loaded data set are shared by the load, filter and XML methods.
    /// </summary>
    public sealed class SPRptAuditLogStaffPerformance : AbstractProcess
    {
        /// <summary>
        /// Named in the DatabaseCommand attribute on LoadSPAuditLog.
        /// </summary>
        const String SP_AUDIT_LOG_REPORT_GET = "symetro.spm_pix_AuditLog_AppraisalData_Report_Get";

        /// <summary>
        /// Positions in m_Dataset.Tables: audit rows come from the first result table, result-index
        /// rows from the second; the value 0 is also used as the index into m_Reports.
        /// </summary>
        const int TABLE_DATA_STAFF_PERFORMANCE = 0;
        const int TABLE_DATA_RESULT_INDEX = 1;

        const String XML_STAFF_PERFORMANCE_REPORT = "StaffPerformanceReport";
        const String XML_REPORT_HEADER = "ReportHeader";
        const String XML_REPORT_HEADER_NAME = "ReportHeaderName";

		const String XML_STAFFPERFORMANCE_FILTER_LIST = "StaffPerformanceFilterList";
		const String XML_COL_NAME = "Name"; 
		const String XML_COL_VALUE = "Value";
		const String XML_REPORT_FILTERS = "Selection Criteria:";
        const String XML_REPORT_FILTERAPPRAISALPERIOD = "Appraisal period:";
        const String XML_REPORT_FILTERDATEFROM = "From:";
        const String XML_REPORT_FILTERDATETO = "To:";
		const String XML_REPORT_FILTERSTAFFFILTER = "For:";
        const String XML_REPORT_FILTERUSERFILTER = "Updated by:";
        const String XML_REPORT_FILTERAUDITAREAFILTER = "Audit Area:";

		const String XML_STAFF_PERFORMANCE_LIST = "StaffPerformanceList";
		const String XML_NOTE_LIST = "NoteList";
        const String m_Report_Title = "Appraisal Data Audit Log Report";
		const String m_Report_Filters = "Selection Criteria:";
        readonly String m_report_header_name = "Appraisal Data Audit Log Report";
		
        /// <summary>
        /// Column names read from each audit row, in output order; xmlHeaders holds the display
        /// heading for the same position, so the two lists must stay the same length and aligned,
        /// because GenerateReportTitleFromFilters removes entries from both by position.
        /// </summary>
        List<String> xmlTAGs = new List<string>{"ActivityDatetime", "UserName", "AuditLogID", "StaffCode", "StaffMember", "AuditArea", "AppraisalPeriod", "Activity", "Description", "FieldName", "OldValue", "NewValue"};
        List<String> xmlHeaders = new List<string> { "Date Time", "User", "Audit Log ID", "Staff Code", "Staff Member", "Audit Area", "Appraisal Period", "Activity", "Description", "Field Name", "Old Value", "New Value" };
        /// <summary>
        /// Paired by position with xmlResultIndexTAGs: writeDynamicColumnHeadersForResultIndex
        /// walks both with one index, so they must have equal length.
        /// </summary>
        List<String> xmlResultIndexHeaders = new List<string> { "Result Index", "Standard Id", "Aspect Id", "Summary"};
        List<String> xmlResultIndexTAGs = new List<string> { "ResultIndex", "StandardId", "AspectId", "Summary"};
        const int TEACHER_EMPLOYEE_ROLE = 65544;//Any Teacher && Employee Role

        /// <summary>
        /// Filter texts shown in the Selection Criteria block; they stay empty until
        /// GenerateReportTitleFromFilters assigns them.
        /// </summary>
        String m_Report_FilterAppraisalPeriod = "";
        String m_Report_FilterDateFrom = "";
        String m_Report_FilterDateTo = "";
        String m_Report_FilterStaffFilter = "";
        String m_Report_FilterUserFilter = "";
        String m_Report_FilterAuditAreaFilter = "";

        /// <summary>
        /// Each name is appended to "SYMETRO.Processes.StaffReports." to find an embedded resource, so
        /// the file must be compiled into this assembly under that namespace.
        /// </summary>
        readonly String[] m_Reports = { "ExportSPAuditLogStaffPerformance.xslt"};

		/// <summary>
		/// Filled by LoadSPAuditLog and null until then, so the XML writers throw
		/// NullReferenceException if they run first.
		/// </summary>
		DataSet m_Dataset;
        /// <summary>
        /// Set by GenerateReportTitleFromFilters and written as True/False attributes on
        /// StaffPerformanceList for the stylesheet.
        /// </summary>
        bool m_HideUser;
        bool m_HideArea;
        bool m_HidePeriod;

        public const String PROCESS_NAME_VIEW = "SPRptAuditLogStaffPerformance";

        #region Constructors

        public SPRptAuditLogStaffPerformance()
        {
            // The rights check runs before anything else; a caller without the process gets
            // ProcessUnavailableException and no instance.
            if (!Cache.ProcessAvailable(PROCESS_NAME_VIEW))
                throw new ProcessUnavailableException("You do not have enough rights to access Appraisal Data Audit Log Report");
        }

        #endregion

        public AbstractCollection GetSPLineManagersAppraisers(DateTime startDate, DateTime endDate, string spManCode)
        {
            BrowseEmployee staffBrowser = new BrowseEmployee();
            PersonSummaryCollection pSummary = new PersonSummaryCollection();

            pSummary = staffBrowser.GetSPLineManagersAppraisers(startDate, endDate, spManCode);
            AbstractCollection SPCodelookup = new AbstractCollection();
            // Each person summary becomes an active entry whose Code is the person ID as text and
            // whose Description is the chosen list name.
            foreach (PersonSummary ps in pSummary)
                SPCodelookup.Add(new SPCodeDescription { ID = ps.ID, Code = ps.ID.ToString(), Description = ps.ChosenListName, Active = true });

            return SPCodelookup;
        }

        public AbstractCollection GetCurrentStaff(int exemployee_person_id, int person_id)
        {
            PersonBrowse personBrowser = new PersonBrowse();
            Role role = new Role("<Any suitable>", TEACHER_EMPLOYEE_ROLE);//Any Teacher && Employee Role
            PersonSummaryCollection pSummary = new PersonSummaryCollection();

            // Empty strings for the first two arguments and today's date go with the role, and
            // exemployee_person_id is forwarded unchanged; the loop then drops person_id, and if
            // it matches no one every returned person is kept.
            pSummary = personBrowser.GetPersons("", "", role, DateTime.Today, exemployee_person_id);
            AbstractCollection SPCodelookup = new AbstractCollection();
            foreach (PersonSummary ps in pSummary)
                if(person_id != ps.ID)
                    SPCodelookup.Add(new SPCodeDescription { ID = ps.ID, Code = ps.ID.ToString(), Description = ps.ChosenListName, Active = true });

            return SPCodelookup;
        }

        #region Load data

        [DatabaseCommand(SP_AUDIT_LOG_REPORT_GET)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadSPAuditLog(int appraisalPeriodId, DateTime startDate, DateTime endDate, int userId, int auditAreaId, int myStaffTypeId)
        {
            // All six caller arguments go to the stored procedure as given, plus the logged-in
            // user's person ID, which is taken from Cache.CurrentUser rather than from the caller.
            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = CommandType.StoredProcedure;

                addCommandParameter(command, "@appraisal_period_id", appraisalPeriodId);
                addCommandParameter(command, "@start_date", startDate);
                addCommandParameter(command, "@end_date", endDate);
                addCommandParameter(command, "@users_person_id", userId);
                addCommandParameter(command, "@login_user_person_id", Cache.CurrentUser.PersonID);
                addCommandParameter(command, "@audit_area_id", auditAreaId);
                addCommandParameter(command, "@myStaff_type_id", myStaffTypeId);

                using (DataSet M_Dataset = Cache.CurrentDatabase.RetrieveDataSet(command)) 
                {
                    // The returned set is kept for the XML writers; each later call replaces the
                    // previous result.
                    m_Dataset = M_Dataset; 
                }
            }
        }

        #endregion

        #region XML

        public void GenerateXml(XmlTextWriter writer)
        {
            // Formatting and Indentation are set after the root start tag is opened and apply to
            // the output from there on. Sections follow in a fixed order (parameters, filters,
            // audit rows, notes), and the final WriteEndElement closes StaffPerformanceReport.
            writer.WriteStartElement(XML_STAFF_PERFORMANCE_REPORT);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_NAME, m_report_header_name);
            // Short date and short time come from two separate reads of DateTime.Now and use the
            // current culture's formats.
            writer.WriteAttributeString("Date", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());

            writeLocalParameters(writer);

            generateXML_StaffPerformanceFilters(writer, m_Report_Filters);

            // The section title embeds the current user's short name and today's short date.
            generateXML_StaffPerformanceAuditLog(writer, "Appraisal Data Audit Log Report, run by " + Cache.CurrentUser.ShortName + " on " + System.DateTime.Now.ToShortDateString());

            generateXML_AuditLogNotes(writer);
            writer.WriteEndElement();
        }

        #region Information

        void generateXML_StaffPerformanceFilters(XmlTextWriter writer, String title)
        {
            writer.WriteStartElement(XML_STAFFPERFORMANCE_FILTER_LIST);
            // Heading entry: a Criteria element with the label text as Name and an empty Value.
            writer.WriteStartElement("Selection");

            writer.WriteStartElement("Criteria");
            writeElement(writer, XML_COL_NAME, XML_REPORT_FILTERS);
            writeElement(writer, XML_COL_VALUE, "");
            writer.WriteEndElement();
            writer.WriteEndElement();

            //write parameters
            writer.WriteStartElement("StaffPerformanceFilters");

            // Six filters are written in this order every time, even when their text is empty; the
            // staff-type text appears under the For: label.
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERAPPRAISALPERIOD, m_Report_FilterAppraisalPeriod);
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERDATEFROM, m_Report_FilterDateFrom);
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERDATETO, m_Report_FilterDateTo);
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERSTAFFFILTER, m_Report_FilterStaffFilter);
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERUSERFILTER, m_Report_FilterUserFilter);
            writeStaffPerformanceFilter(writer, XML_REPORT_FILTERAUDITAREAFILTER, m_Report_FilterAuditAreaFilter);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        void writeStaffPerformanceFilter(XmlTextWriter writer, String name, String value)
        {
            writer.WriteStartElement("StaffPerformanceFilter");
            writeElement(writer, XML_COL_NAME, name);
            writeElement(writer, XML_COL_VALUE, value);
            writer.WriteEndElement();
        }

        #endregion

        #region Staff Performance details

        void generateXML_StaffPerformanceAuditLog(XmlTextWriter writer, String title)
        {
            writer.WriteStartElement(XML_STAFF_PERFORMANCE_LIST);

            // bool.ToString gives True or False; these flags match the columns removed from
            // xmlTAGs, so the stylesheet's layout agrees with the row data.
            writer.WriteAttributeString("HideArea", m_HideArea.ToString());
            writer.WriteAttributeString("HidePeriod", m_HidePeriod.ToString());
            writer.WriteAttributeString("HideUser", m_HideUser.ToString());

            writer.WriteAttributeString("Title", title);
            writeDynamicColumnHeadersForReport(writer);
            // Each field named in xmlTAGs is read by column name, so the first result table must
            // contain every listed column, or the DataRow indexer throws; DBNull values become
            // empty strings through ToString.
            using (DataTable auditLogDataTable = m_Dataset.Tables[TABLE_DATA_STAFF_PERFORMANCE])
            {
                writer.WriteStartElement("StaffPerformances");

                foreach (DataRow row in auditLogDataTable.Rows)
                {
                    writer.WriteStartElement("StaffPerformance");
                    foreach (String field in xmlTAGs)
                    {
                        writeElement(writer, field, row[field].ToString());
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion

        #region result index

        void generateXML_AuditLogNotes(XmlTextWriter writer)
        {
            using (DataTable resultIndexDatatable = m_Dataset.Tables[TABLE_DATA_RESULT_INDEX])
            {
                writer.WriteStartElement(XML_NOTE_LIST);
                // ShowResultIndex is True only when the second result table has at least one row;
                // with no rows, NoteList holds just a Notes: note with an empty value and no
                // headers or StandardAspects.
                bool showResultIndex = (resultIndexDatatable.Rows.Count > 0);
                writer.WriteAttributeString("ShowResultIndex", showResultIndex.ToString());

                //Result Index notes title
                writer.WriteStartElement("Notes");
                writer.WriteStartElement("Note");
                if (showResultIndex)
                {
                    // The label changes to introduce the key table written below it.
                    writeElement(writer, XML_COL_NAME, "Notes: Keys");
                    writeElement(writer, XML_COL_VALUE, "");
                }
                else
                {
                    writeElement(writer, XML_COL_NAME, "Notes:");
                    writeElement(writer, XML_COL_VALUE, "");
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                if (showResultIndex)
                {
                    //Describe the data row column header
                    writeDynamicColumnHeadersForResultIndex(writer);

                    generateXML_AuditLogResultIndex(writer, resultIndexDatatable);
                }

                writer.WriteEndElement();
            }
        }

        void generateXML_AuditLogResultIndex(XmlTextWriter writer, DataTable dataTable)
        {
            // Both arguments are checked up front, so a missing writer or table fails with
            // ArgumentNullException before StandardAspects is opened.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            writer.WriteStartElement("StandardAspects");

            // Each row becomes one StandardAspect with four children named after
            // xmlResultIndexTAGs, so the second result table must have all four columns.
            foreach (DataRow row in dataTable.Rows)
            {
                writer.WriteStartElement("StandardAspect");
                foreach (String field in xmlResultIndexTAGs)
                {
                    writeElement(writer, field, row[field].ToString());
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion

        #region Write XML

        void writeElement(XmlTextWriter writer, String tagName, String value)
        {
            // WriteString escapes markup characters, so column values are always written as text,
            // not as XML.
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        void writeDynamicColumnHeadersForReport(XmlTextWriter writer)
        {
            // One ColumnHeader per entry of xmlHeaders, so the count follows any removals: with
            // period, area and user all set, 9 of the 12 headings remain.
            writer.WriteStartElement("ColumnHeaders");
            foreach (String header in xmlHeaders)
            {
                writer.WriteStartElement("ColumnHeader");
                writer.WriteString(header);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        void writeDynamicColumnHeadersForResultIndex(XmlTextWriter writer)
        {
            // Unlike the report headers, this writes a single ColumnHeader whose children are
            // named by tag and hold the display text, for example a ResultIndex element containing
            // Result Index.
            writer.WriteStartElement("ColumnHeaders");
            writer.WriteStartElement("ColumnHeader");
            for (int i = 0; i < xmlResultIndexHeaders.Count; i++)
            {
                writeElement(writer, xmlResultIndexTAGs[i], xmlResultIndexHeaders[i]);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        void writeLocalParameters(XmlTextWriter writer)
        {
            // Repeats the title, header name, filter label and run time as attributes of one
            // Parameter element.
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_NAME, m_report_header_name);
            writer.WriteAttributeString("ReportFilters", m_Report_Filters);
            writer.WriteAttributeString("Date", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());
            writer.WriteEndElement();
        }

        #endregion

        #endregion

        #region Generate Report based on filter parameters

        public void GenerateReportTitleFromFilters( string appraisalPeriod, string startDate, string endDate, 
                                                    string user, string auditarea, string myStaffType)
        {
            //reset column headers and tags for each report
            xmlTAGs = new List<string> { "ActivityDatetime", "UserName", "AuditLogID", "StaffCode", "StaffMember", "AuditArea", "AppraisalPeriod", "Activity", "Description", "FieldName", "OldValue", "NewValue" };
            xmlHeaders = new List<string> { "Date Time", "User", "Audit Log ID", "Staff Code", "Staff Member", "Audit Area", "Appraisal Period", "Activity", "Description", "Field Name", "Old Value", "New Value" };

            // A filter counts as set when it is not null, not empty and not the literal <Any>; a
            // set filter removes its column.
            m_HidePeriod = ((!String.IsNullOrEmpty(appraisalPeriod)) && (appraisalPeriod != "<Any>"));
            if (m_HidePeriod)
            {
                // Removals run from the highest index to the lowest (6, 5, then 1) so that no
                // removal shifts a position still to be removed. With all three set, removing 1
                // first would move AuditArea to 4, and index 5 would then hit AppraisalPeriod.
                xmlTAGs.RemoveAt(6);
                xmlHeaders.RemoveAt(6);
            }
            m_HideArea = ((!String.IsNullOrEmpty(auditarea)) && (auditarea != "<Any>"));
            if (m_HideArea)
            {
                xmlTAGs.RemoveAt(5);
                xmlHeaders.RemoveAt(5);
            }
            m_HideUser = ((!String.IsNullOrEmpty(user)) && (user != "<Any>"));
            if (m_HideUser)
            {
                xmlTAGs.RemoveAt(1);
                xmlHeaders.RemoveAt(1);
            }

            // Texts are stored as given, including <Any>, for the Selection Criteria block; the
            // dates and myStaffType affect only that block, never the columns.
            m_Report_FilterAppraisalPeriod = appraisalPeriod;
            m_Report_FilterDateFrom = startDate;
            m_Report_FilterDateTo = endDate;
            m_Report_FilterUserFilter = user;
            m_Report_FilterAuditAreaFilter = auditarea;
            m_Report_FilterStaffFilter = myStaffType;
        }

        #endregion

        #region Generate Report for viewing (Html reports)

        /// Generate html report for viewing
        public Byte[] GenerateHtmlReport()
        {
            // Index 0 selects the only stylesheet in m_Reports.
            XslCompiledTransform xslt = getPredefinedReport(TABLE_DATA_STAFF_PERFORMANCE);    //Default to index 0

            // The XML is serialised to bytes and parsed back into an XPathDocument for the
            // transform; the transform writes its output as UTF-16 into a memory stream, whose
            // bytes are returned.
            Byte[] xmldocument = generateXmlBytes();

            XPathDocument xpath = new XPathDocument(new MemoryStream(xmldocument, 0, xmldocument.Length));
            MemoryStream msr = new MemoryStream();
            XmlTextWriter xmlw = new XmlTextWriter(msr, Encoding.Unicode);
            xslt.Transform(xpath, null, xmlw, null);
            return msr.ToArray();
        }

		/// Get Predeinfed Reports
		private XslCompiledTransform getPredefinedReport(int iIndex)
		{
			System.Reflection.Assembly templatedll = GetType().Assembly;
			// A new XslCompiledTransform is loaded from the embedded resource on every call, and
			// the stream is disposed after Load has read it.
			using (Stream stream = templatedll.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
			{
				XslCompiledTransform result = new XslCompiledTransform();
				result.Load(new XmlTextReader(stream));
				return result;
			}
		}

        /// Generate XML bytes of the data report
        private Byte[] generateXmlBytes()
        {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter xmlw = new XmlTextWriter(ms, Encoding.Unicode);
            // The report element wraps GenerateXml's output and records the class name in its
            // source attribute; WriteEndDocument closes it.
            xmlw.WriteStartDocument();
            xmlw.WriteStartElement("report");
            xmlw.WriteAttributeString("source", GetType().Name);

            GenerateXml(xmlw);

            xmlw.WriteEndDocument();
            // Flushing before ToArray puts everything the writer has buffered into the stream
            // before its bytes are copied.
            xmlw.Flush();
            ms.Flush();
            ms.Position = 0;
            Byte[] rep = ms.ToArray();
            ms.Close();
            xmlw.Close();
            return rep;
        }        
        #endregion
	}
}
