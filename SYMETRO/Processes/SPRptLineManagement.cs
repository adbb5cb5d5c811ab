/*
 * Builds the line management report, which lists line managers with their reportees and appraisers
 * with their appraisees, as XML for an embedded XSLT stylesheet, and exposes it through the
 * IXmlReport members. LoadSPLineManagement must run first. It records the effective date and
 * management type, then fills m_Dataset from one stored procedure whose first three result tables
 * hold line managers, appraisers and a leaver flag. GenerateXml then writes parameters and
 * filters, one section per selected management type, and a leaver note when the flag is set, all
 * through one shared XmlTextWriter.
 */
using System;
using System.Data;
using System.IO;  
using System.Xml;
using System.Xml.Xsl;  
using System.Xml.XPath;

using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Instance state (the loaded data set and the filter choices) is shared by the load method and
    /// the XML writers, so one instance serves one report run.
    /// </summary>
    public sealed class SPRptLineManagement : AbstractProcess, IXmlReport
    {
        #region Procedure Name

        const String SP_LINE_MANAGEMENT_REPORT_GET = "symetro.per_pix_LineManagement_Report_Get";

        #endregion

        #region XML
        const String XML_LINE_MANAGEMENT_REPORT = "LineManagementReport";
        /// <summary>
        /// Result table positions; index 0 also chooses the line manager headings in
        /// writeDynamicColumnHeadersForReport, and any other index chooses the appraiser headings.
        /// </summary>
        const int TABLE_DATA_LINE_MANAGEMERS = 0;
        const int TABLE_DATA_APPRAISERS = 1;
        const int TABLE_DATA_HAS_LEAVER = 2;

		const String XML_LINE_MANAGEMENT_FILTER_LIST = "LineManagementFilterList";
		const String XML_LINE_MANAGERS_REPORT = "LineManagersReport";
		const String XML_APPRAISERS_REPORT = "AppraisersReport";
		const String XML_LINE_MANAGEMENT_NOTE_LIST = "NoteList";

        const String XML_REPORT_HEADER = "ReportHeader";
        const String XML_REPORT_HEADER_SCHOOLDETAILS = "SchoolDetails";

		const String XML_COL_NAME = "Name"; 
		const String XML_COL_VALUE = "Value";
		const String XML_REPORT_FILTERS = "Selection Criteria:";
        const String XML_REPORT_FILTER_EFFECTIVE_DATE = "Effective Date:";
        const String XML_REPORT_FILTER_LINEMANAGEMENT_TYPE = "Run Report for:";

        const String XML_TAG_NAME = "Name";
        const String XML_TAG_REPORTEE = "Reportee";
        const String XML_TAG_START_DATE = "StartDate";
        const String XML_TAG_END_DATE = "EndDate";

		/// <summary>
		/// Both heading arrays have four entries matching the Name, Reportee, StartDate and EndDate
		/// elements written for each row; only the second heading differs.
		/// </summary>
		readonly String[] columnHeadersLineManager = { "Name", "Reportee", "Start Date", "End Date" };
		readonly String[] columnHeadersAppraiser = { "Name", "Appraisee", "Start Date", "End Date" };
		const String m_Report_Title = "Line Management Report";
		const String m_Report_Filters = "Selection Criteria:";
        /// <summary>
        /// Member names are sent to the stored procedure as text, so renaming a member changes the
        /// parameter value.
        /// </summary>
        private enum enumManagementType
        {
            Any,
            LineManager,
            Appraiser
        }
        #endregion
        /// <summary>
        /// Read from Cache.CurrentSchool when the field initializer runs, which happens before the
        /// rights check in the constructor body.
        /// </summary>
        readonly String m_School_Details = Cache.CurrentSchool.SchoolName;

        String m_ReportFilterEffectiveDate = "";
        /// <summary>
        /// On a new instance this holds Any, the enum's first member, until LoadSPLineManagement
        /// sets it.
        /// </summary>
        enumManagementType m_ReportFilterManagementType;

        public const String PROCESS_NAME_VIEW = "SPRptLineManagement";
        
        #region Constructors

        DataSet m_Dataset;

        public SPRptLineManagement()
        {
            if (!Cache.ProcessAvailable(PROCESS_NAME_VIEW))
                throw new ProcessUnavailableException("You do not have enough rights to access Line Management Report");

            m_ReportNames = new String[1];
        }
        
        #endregion

        #region Load data

        [DatabaseCommand(SP_LINE_MANAGEMENT_REPORT_GET)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadSPLineManagement(DateTime effectiveDate, String managementType)
        {
            // The effective date is kept as a short date string only for the Selection Criteria
            // block.
            m_ReportFilterEffectiveDate = effectiveDate.ToShortDateString();
            // Recognised codes are Any, LineMan and Appraiser; any other text leaves the current
            // value unchanged, which is Any on a fresh instance.
            if (managementType == "Any")
            {
                m_ReportFilterManagementType = enumManagementType.Any;
            }
            if (managementType == "LineMan")
            {
                m_ReportFilterManagementType = enumManagementType.LineManager;
            }
            else if (managementType == "Appraiser")
            {
                m_ReportFilterManagementType = enumManagementType.Appraiser;
            }
            
            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = CommandType.StoredProcedure;

                addCommandParameter(command, "@effective_date", effectiveDate);
                // The enum name (Any, LineManager or Appraiser) is sent, not the caller's string,
                // so the input LineMan reaches the procedure as LineManager.
                addCommandParameter(command, "@management_Type", m_ReportFilterManagementType.ToString());

                using (DataSet m_ResultsDataset = Cache.CurrentDatabase.RetrieveDataSet(command))
                {
                    // Kept for GenerateXml, which reads tables 0 to 2 by index.
                    m_Dataset = m_ResultsDataset;
                }
            }
        }

        #endregion

        #region Predefined Reports

        readonly String[]               m_Reports = { "ExportSPLineManagement.xslt"};
        String[]                        m_ReportNames = new String[1]; 

        #endregion

        #region XML Method
        public void GenerateXml(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_LINE_MANAGEMENT_REPORT);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
            writer.WriteAttributeString("Date", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());

            writeLocalParameters(writer);

            generateXML_LineManagementFilters(writer);

            // Any writes both sections, while LineManager or Appraiser writes only its own, so the
            // output holds one or two report sections.
            if (m_ReportFilterManagementType == enumManagementType.Any || m_ReportFilterManagementType == enumManagementType.LineManager)
            {
                var reportName = "Line Managers Report, run by " + Cache.CurrentUser.ShortName + " on " + System.DateTime.Now.ToShortDateString();
                generateXML_AppraisersLineManagers(writer, XML_LINE_MANAGERS_REPORT, reportName, "LineManagers", "LineManager", TABLE_DATA_LINE_MANAGEMERS);
            }
            if (m_ReportFilterManagementType == enumManagementType.Any || m_ReportFilterManagementType == enumManagementType.Appraiser)
            {
                var reportName = "Appraisers Report, run by " + Cache.CurrentUser.ShortName + " on " + System.DateTime.Now.ToShortDateString();
                generateXML_AppraisersLineManagers(writer, XML_APPRAISERS_REPORT, reportName, "Appraisers", "Appraiser", TABLE_DATA_APPRAISERS);
            }

            // Requires a third result table with at least one row; the leaver note is added only
            // when hasLeaver reads as the text 1, and any other value, including DBNull, skips it.
            if (m_Dataset.Tables[TABLE_DATA_HAS_LEAVER].Rows[0]["hasLeaver"].ToString() == "1")
            {
                generateXML_LineManagementNotes(writer);
            }

            writer.WriteEndElement();
        }

        #region Information

        void generateXML_LineManagementFilters(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_LINE_MANAGEMENT_FILTER_LIST);
            writer.WriteStartElement("Selection");
            writer.WriteStartElement("Criteria");
            writeElement(writer, XML_COL_NAME, XML_REPORT_FILTERS);
            writeElement(writer, XML_COL_VALUE, "");
            writer.WriteEndElement();
            writer.WriteEndElement();

            //write parameters
            writer.WriteStartElement("LineManagementFilters");
            
            writeLineManagementFilter(writer, XML_REPORT_FILTER_EFFECTIVE_DATE, m_ReportFilterEffectiveDate);
            // The display text starts as both types, so Any shows Line Managers and Appraisers.
            String managementType = "Line Managers and Appraisers";
            if (m_ReportFilterManagementType == enumManagementType.Appraiser)
            {
                managementType = "Appraisers";
            }
            else if (m_ReportFilterManagementType == enumManagementType.LineManager)
            {
                managementType = "Line Managers";
            }
            writeLineManagementFilter(writer, XML_REPORT_FILTER_LINEMANAGEMENT_TYPE, managementType);

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        void writeLineManagementFilter(XmlTextWriter writer, String name, String value)
        {
            writer.WriteStartElement("LineManagementFilter");
            writeElement(writer, XML_COL_NAME, name);
            writeElement(writer, XML_COL_VALUE, value);
            writer.WriteEndElement();
        }
        #endregion

        #region Line Management details

        void generateXML_AppraisersLineManagers(XmlTextWriter writer, String reportTag, String tableTitle, String entityMembers, String entityMember, int dataTableIndex)
        {
            writer.WriteStartElement(reportTag);
            writer.WriteAttributeString("Title", tableTitle);
            // The table index also picks the heading set, so callers pass 0 for line managers and
            // 1 for appraisers.
            writeDynamicColumnHeadersForReport(writer, dataTableIndex);

            writer.WriteStartElement(entityMembers);
            // Rows are written only when the data set has a table at this index.
            if (dataTableIndex < m_Dataset.Tables.Count)
            {
                using (DataTable dataTable = m_Dataset.Tables[dataTableIndex])
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        writer.WriteStartElement(entityMember);

                        // Both sections use the same element names, Name and Reportee; only the
                        // headings say Appraisee for appraisers.
                        writeElement(writer, XML_COL_NAME, row[XML_TAG_NAME].ToString());
                        writeElement(writer, XML_TAG_REPORTEE, row[XML_TAG_REPORTEE].ToString());

                        String startDateString = row[XML_TAG_START_DATE].ToString();
                        // Date text longer than 10 characters is cut to its first 10, so a
                        // 19-character value keeps 10; shorter text, including the empty string
                        // from DBNull, passes unchanged.
                        if (!String.IsNullOrEmpty(startDateString) && startDateString.Length > 10)
                        {
                            writeElement(writer, XML_TAG_START_DATE, startDateString.Substring(0, 10));
                        }
                        else
                        {
                            writeElement(writer, XML_TAG_START_DATE, startDateString);
                        }

                        String endDateString = row[XML_TAG_END_DATE].ToString();
                        if (!String.IsNullOrEmpty(endDateString) && endDateString.Length > 10)
                        {
                            writeElement(writer, XML_TAG_END_DATE, endDateString.Substring(0, 10));
                        }
                        else
                        {
                            writeElement(writer, XML_TAG_END_DATE, endDateString);
                        }

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        void generateXML_LineManagementNotes(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_LINE_MANAGEMENT_NOTE_LIST);

            writer.WriteStartElement("Notes");
            writer.WriteStartElement("Note");
            // The first note is blank in both Name and Value; the second carries the legend for
            // the (*) marker.
            writeElement(writer, XML_COL_NAME, "");
            writeElement(writer, XML_COL_VALUE, "");
            writer.WriteEndElement();   // End "Note"
            writer.WriteStartElement("Note");
            writeElement(writer, XML_COL_NAME, "where (*) denotes the person is a leaver.");
            writeElement(writer, XML_COL_VALUE, "");
            writer.WriteEndElement();   // End "Note"

            writer.WriteEndElement();   // End "Notes"

            writer.WriteEndElement();   // End XML_LINE_MANAGEMENT_NOTE_LIST
        }
        #endregion

        #region Write XML

        void writeElement(XmlTextWriter writer, String tagName, String value)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        void writeDynamicColumnHeadersForReport(XmlTextWriter writer, int lineManagementIndicator) //if lineManagementsIndicator=0 then Line Management Report; if lineManagementsIndicator=1 then appraiser report
        {
            String[] columnHeaders;

            // 0 selects the Reportee headings and every other value the Appraisee ones.
            if (lineManagementIndicator == 0)
            {
                columnHeaders = columnHeadersLineManager;
            }
            else
            {
                columnHeaders = columnHeadersAppraiser;
            }

            writer.WriteStartElement("ColumnHeaders");
            foreach (String header in columnHeaders)
            {
                writer.WriteStartElement("ColumnHeader");
                writer.WriteString(header);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion

        public String[] PredefinedReports()
        {
            // Writes the title into the single slot and returns the field's own array, so every
            // caller receives the same instance.
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }

        /// <summary>
        /// Loads the stylesheet embedded under "SYMETRO.Processes.StaffReports.". iIndex must be a
        /// valid index into m_Reports, which has one entry.
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {
            System.Reflection.Assembly templatedll = GetType().Assembly;
            // Each call builds a new XslTransform from the embedded resource and disposes the
            // stream once Load has read it.
            using (Stream stream = templatedll.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
            {
                XslTransform result = new XslTransform();
                result.Load(new XmlTextReader(stream));
                return result;
            }
        }

        void writeLocalParameters(XmlTextWriter writer)
        {
            // Mirrors the root element's attributes in one Parameter element, with the school name
            // in place of a header name.
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
            writer.WriteAttributeString("ReportFilters", m_Report_Filters);
            writer.WriteAttributeString("Date", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());
            writer.WriteEndElement();
        }

        #endregion 
   }
}
