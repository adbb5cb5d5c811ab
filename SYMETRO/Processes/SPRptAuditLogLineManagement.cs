/*
 * Produces the Line Management Audit Log report. LoadSPAuditLogLineManagement runs a stored
 * procedure for a date range, a user and a role filter, and keeps the resulting data set.
 * GenerateReportTitleFromFilters stores the filter text the report displays. GenerateXml then
 * writes a root element holding header attributes, a Parameter element, the filter list, and one
 * element per audit row. PredefinedReports and PredefinedReport expose the single embedded XSLT
 * stylesheet that renders that XML. GenerateXml reads m_Dataset, so a load must come first. The
 * displayed dates come only from GenerateReportTitleFromFilters, not from the values sent to the
 * procedure.
 */
using System;
using System.Data;

using SYMETRO.Entities;
using SYMETRO.XMLServices;

using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Reflection;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Class SPRptAuditLogLineManagement.
	/// </summary>
	public sealed class SPRptAuditLogLineManagement : AbstractProcess,IXmlReport
    {
        #region Constants

        /// <summary>
        /// Bound to LoadSPAuditLogLineManagement through its DatabaseCommand attribute.
        /// </summary>
        private const string SP_AUDITLOG_LINE_MANAGEMENT_REPORT_GET = "symetro.spm_pix_AuditLog_LineManagement_Report_Get";

        //--------- Xml Tags

        private const string XML_AUDITLOG_LINE_MANAGEMENT_REPORT                    = "LineManagementAuditLogReport";       // The root element
        /// <summary>
        /// The data element wraps the column headers and the list of row elements.
        /// </summary>
        private const string XML_AUDITLOG_LINE_MANAGEMENT_REPORT_DATA               = "LineManagementAuditLogReportData";   // Data element - in root element
        /// <summary>
        /// Index into m_Dataset of the table holding the audit rows.
        /// </summary>
        private const int TABLE_DATA_LINE_MANAGEMENT_AUDIT_LOG                      = 0;
        
        /// <summary>
        /// Outer element for the selection criteria block written by
        /// generateXML_LineManagementFilters.
        /// </summary>
        private const string XML_AUDITLOG_LINE_MANAGEMENT_FILTER_LIST              = "LineManagementAuditLogFilterList";       // ListOfSelectionCriteria - for global filters
        private const string XML_REPORT_HEADER                                      = "ReportHeader";                           // Report title
        private const string XML_REPORT_HEADER_NAME                                 = "ReportHeaderName";                       // Report HeaderName
        private const string XML_COL_NAME                                           = "Name";
        private const string XML_COL_VALUE                                          = "Value";
        /// <summary>
        /// Written as the Name of the single Criteria entry, whose Value is empty.
        /// </summary>
        private const string XML_REPORT_FILTERS                                     = "Selection Criteria:";                    // Description of filters used
        private const string XML_REPORT_FILTERDATEFROM                              = "From:";
        private const string XML_REPORT_FILTERDATETO                                = "To:";
        /// <summary>
        /// Label for the role filter, whose value is derived from m_ReportFilterManagementType.
        /// </summary>
        private const string XML_REPORT_FILTER_LINEMANAGEMENT_TYPE                  = "Roles:";
        
        //XML Node Names
            //Line Management Audit Log
        private const string XML_TAG_ACTIVITY_DATE                                  = "ActivityDatetime";          //Activity_Datetime  -> 19/06/2005 11:09 
        /// <summary>
        /// Each XML_TAG constant serves both as the column name read from the data row and as the
        /// element name written to the XML, so a renamed procedure column must be renamed here as
        /// well.
        /// </summary>
        private const string XML_TAG_USERNAME                                       = "UserName";               //User_id  -> 7100450
        private const string XML_TAG_AUDITLOG_ID                                    = "AuditLogID";             //Audit_log_id  -> 6234
        private const string XML_TAG_LINEMANAGERAPPRAISER                           = "LMAppraiser";        //Appraiser_name
        private const string XML_TAG_RELATIONSHIP                                   = "Relationship";             //Relationship  -> Appraiser Of Report
        private const string XML_TAG_APPRAISEEREPORTEE                              = "AppraiseeReportee";      //Appraisee_name
        private const string XML_TAG_START_DATE                                     = "Start_date";             //Start_date  -> 19/06/2005
        private const string XML_TAG_END_DATE                                       = "End_date";                    //End_date   -> 00:00:00:... for no end date
        private const string XML_TAG_STATUS                                         = "Status";             //Status  -> Approved, Requested Transition_type...
        
        /// <summary>
        /// Order matches the nine fields written per row in generateXML_AppraisersLineManagers;
        /// both lists have nine entries and must stay aligned for the stylesheet.
        /// </summary>
        private readonly string[] columnHeadersLineManagerAuditLog = new string[]{"Activity Date",
                                                                                  "User Name",
                                                                                  "Audit Log ID",
                                                                                  "Manager/Appraiser",
                                                                                  "Relationship",
                                                                                  "Reportee/Appraisee",
                                                                                  "Start Date",
                                                                                  "End Date",
                                                                                  "Status"};
        
        /// <summary>
        /// Used as the header attribute, as the Parameter title, as the header name, and as the
        /// only entry returned by PredefinedReports.
        /// </summary>
        private const string m_Report_Title       = "Line Management Audit Log Report";             // Report title
        private const string m_Report_Filters     = "Selection Criteria:";             // Selection criteria  -> Filters used - From:
        
        /// <summary>
        /// Role code passed into the Role that GetCurrentStaff filters by.
        /// </summary>
        private const int TEACHER_EMPLOYEE_ROLE   = 65544;
        
		/// <summary>
		/// The constructor refuses to build the report unless this process is available to the
		/// current user.
		/// </summary>
		public const string PROCESS_NAME_VIEW	= "SPRptAuditLogLineManagement";
        #endregion
        
        #region Enumerators
        private enum enumManagementType
        {
            Any,
            LineManager,
            Appraiser
        }
        #endregion

        #region Fields

        /// <summary>
        /// Null until LoadSPAuditLogLineManagement runs; each later load replaces it.
        /// </summary>
        System.Data.DataSet m_Dataset;

        /// <summary>
        /// One slot, filled with the report title by PredefinedReports.
        /// </summary>
        private string[] m_ReportNames                              = new string[1];
        /// <summary>
        /// The indices used by PredefinedReport refer to this array, and entries are resource names
        /// under SYMETRO.Processes.StaffReports.
        /// </summary>
        readonly private string[] m_Reports                         = new string[]{"ExportSPAuditLogLineManagement.xslt"};        
        
        readonly private string  m_report_header_name                = m_Report_Title;
        /// <summary>
        /// Starts as Any; an unrecognised filter string leaves whatever value it already holds.
        /// </summary>
        private enumManagementType m_ReportFilterManagementType;
        
        /// <summary>
        /// Empty until GenerateReportTitleFromFilters stores the display text.
        /// </summary>
        private string m_Report_FilterDateFrom                      = "";
        private string m_Report_FilterDateTo                        = "";
        #endregion

        #region Class constructors

        /// <summary>
        /// Construct an instance of SPRptAuditLogLineManagement.
        /// </summary>
        public SPRptAuditLogLineManagement() : base()
		{
            // Throws ProcessUnavailableException when the view process is not available, so no
            // instance exists without that right.
            if (!Cache.ProcessAvailable(PROCESS_NAME_VIEW))
                throw new ProcessUnavailableException("You do not have enough rights to access Line Management Audit Log Report");

            m_ReportNames = new string[1];
				
        }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves list of all current staff in person_summary table.
        /// </summary>
        public SYMETRO.Entities.AbstractCollection GetCurrentStaff(int exemployee_person_id, int person_id)
        {
            SYMETRO.Entities.SPCodeDescription codedes;
            PersonBrowse perbrow = new PersonBrowse();
            // Lists people holding this role as of today; exemployee_person_id is passed straight
            // through to GetPersons.
            Role currentTeacherRole = new Role("<Any suitable>", TEACHER_EMPLOYEE_ROLE);
            PersonSummaryCollection col = new PersonSummaryCollection();
            col = perbrow.GetPersons("", "", currentTeacherRole, DateTime.Today, exemployee_person_id);
            SYMETRO.Entities.AbstractCollection staffCol = new SYMETRO.Entities.AbstractCollection();

            foreach (PersonSummary person in col)
            {
                // Remove the logged Person from the dropdown list.
                if (person_id != person.ID) 
                {
                    // Each remaining person becomes an active entry whose ID and Code are both the
                    // person ID (Code as text) and whose Description is ChosenListName.
                    codedes = new SYMETRO.Entities.SPCodeDescription();
                    codedes.ID = person.ID;
                    codedes.Code = person.ID.ToString(); 
                    codedes.Description = person.ChosenListName;
                    codedes.Active = true;
                    staffCol.Add(codedes);
                }
            }            
            return staffCol;            
        }

        /// <summary>
        /// Gets main data required.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="userId"></param>
        [DatabaseCommand(SP_AUDITLOG_LINE_MANAGEMENT_REPORT_GET)]
        public void LoadSPAuditLogLineManagement(DateTime startDate, DateTime endDate, int userId, string managementType)
	    {
            // Maps the caller's string to the enum. For example, "LineMan" becomes LineManager and
            // is sent as "LineManager", while "Appraiser" is sent unchanged. Any other string
            // keeps the previous value, which is Any on a new instance.
            if (managementType == "Any")
                m_ReportFilterManagementType = enumManagementType.Any;
            if (managementType == "LineMan")
                m_ReportFilterManagementType = enumManagementType.LineManager;
            else if (managementType == "Appraiser")
                m_ReportFilterManagementType = enumManagementType.Appraiser;
		    
			using (IDbCommand cmd = createDatabaseCommandFromAttribute())
			{
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@start_date", startDate );
                addCommandParameter(cmd, "@end_date",	endDate );
                
                // The user ID is sent as the @users_person_id parameter.
                addCommandParameter(cmd, "@users_person_id", userId);
                addCommandParameter(cmd, "@management_Type", m_ReportFilterManagementType.ToString());

			    using(DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd))
			    {
                    // Only this reference survives the block; each call replaces the data from any
                    // previous load.
                    m_Dataset = ds;
			    }
            }
        }

        /// <summary>
        /// Generates Xml File to main ExportSPAuditLogLineManagement.xslt, which generates final html.
        /// </summary>
        /// <param name="writer"></param>
        public void GenerateXml(XmlTextWriter writer) 
        { 
            // The root element carries the title, header name and run timestamp as attributes.
            writer.WriteStartElement(XML_AUDITLOG_LINE_MANAGEMENT_REPORT);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteAttributeString("ReportHeader", m_Report_Title);
            writer.WriteAttributeString("ReportHeaderName", m_report_header_name);
            // Uses the local date and time in short format.
            writer.WriteAttributeString("Date", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            
            // Children are written in this order: the parameters, then the filter list, then the
            // data block.
            writeLocalParameters(writer);
            generateXML_LineManagementFilters(writer);

            // The table title names the current user's short name and today's date.
            string reportTitle = "Line Management Audit Log Report, run by " + Cache.CurrentUser.ShortName + " on " + DateTime.Now.ToShortDateString();
            
            generateXML_AppraisersLineManagers(writer, XML_AUDITLOG_LINE_MANAGEMENT_REPORT_DATA, reportTitle, "LineManagerOrAppraisers", "LineManagerOrAppraiser", TABLE_DATA_LINE_MANAGEMENT_AUDIT_LOG);
            
            writer.WriteEndElement();//SPAuditLogLineManagement.
        }

        private void generateXML_LineManagementFilters(XmlTextWriter writer) 
        { 
            // Writes a Selection/Criteria pair holding the criteria label, then a
            // LineManagementAuditLogFilters list with the From, To and Roles entries.
            writer.WriteStartElement(XML_AUDITLOG_LINE_MANAGEMENT_FILTER_LIST);
            writer.WriteStartElement("Selection");
            writer.WriteStartElement("Criteria");
            writeElement(writer, XML_COL_NAME, XML_REPORT_FILTERS);
            writeElement(writer, XML_COL_VALUE, "");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("LineManagementAuditLogFilters");
            writeLineManagementFilter(writer, XML_REPORT_FILTERDATEFROM,    m_Report_FilterDateFrom);
            writeLineManagementFilter(writer, XML_REPORT_FILTERDATETO,      m_Report_FilterDateTo);
            // Shown when the filter is Any; WriteString escapes the angle brackets in the output.
            string filterValue = "<Any>";
            
            if (m_ReportFilterManagementType == enumManagementType.Appraiser)
                filterValue = "Appraisers";
            else if (m_ReportFilterManagementType == enumManagementType.LineManager)
                filterValue = "Line Managers";

            writeLineManagementFilter(writer, XML_REPORT_FILTER_LINEMANAGEMENT_TYPE,    filterValue);

            writer.WriteEndElement();
            writer.WriteEndElement();//XML_AUDITLOG_LINE_MANAGEMENT_FILTER_LIST.
        }
        
        /// <summary>
        /// Each filter becomes a LineManagementAuditLogFilter element with Name and Value children.
        /// </summary>
        private void writeLineManagementFilter(XmlTextWriter writer, string name, string value)
        { 
            writer.WriteStartElement("LineManagementAuditLogFilter");
            
            writeElement(writer, XML_COL_NAME, name); 
            writeElement(writer, XML_COL_VALUE, value);
            writer.WriteEndElement();            
        }
        
        /// <summary>
        /// Column headers and the member list are always written; rows are added only when the
        /// requested table exists.
        /// </summary>
        private void generateXML_AppraisersLineManagers(XmlTextWriter writer, string reportTag, string tableTitle, string entityMembers, string entityMember, int dataTableIndex)
        {
            writer.WriteStartElement(reportTag);
            writer.WriteAttributeString("Title", tableTitle);
            writeDynamicColumnHeadersForReport(writer, dataTableIndex);
            writer.WriteStartElement(entityMembers);

            // An index past the last table yields an empty member list. If no load has run,
            // m_Dataset is null and this line throws.
            if (dataTableIndex < m_Dataset.Tables.Count)
            {
                // Rows are read by column name; a missing column makes the DataRow indexer throw,
                // and a DBNull value becomes an empty string through ToString.
                using(DataTable dt = m_Dataset.Tables[dataTableIndex])
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        writer.WriteStartElement(entityMember);
                        
                        // write element for each column
                        writeElement(writer, XML_TAG_ACTIVITY_DATE          , dr[XML_TAG_ACTIVITY_DATE].ToString()); // Activity Date
                        writeElement(writer, XML_TAG_USERNAME               , dr[XML_TAG_USERNAME].ToString()); // User Name
                        writeElement(writer, XML_TAG_AUDITLOG_ID            , dr[XML_TAG_AUDITLOG_ID].ToString()); // Audit log id
                        writeElement(writer, XML_TAG_LINEMANAGERAPPRAISER   , dr[XML_TAG_LINEMANAGERAPPRAISER].ToString()); // Line Manager/Appraiser
                        writeElement(writer, XML_TAG_RELATIONSHIP           , dr[XML_TAG_RELATIONSHIP].ToString()); // Relationship
                        writeElement(writer, XML_TAG_APPRAISEEREPORTEE      , dr[XML_TAG_APPRAISEEREPORTEE].ToString()); // Appraisee/Reportee
                        writeElement(writer, XML_TAG_START_DATE             , dr[XML_TAG_START_DATE].ToString()); // Start Date
                        writeElement(writer, XML_TAG_END_DATE               , dr[XML_TAG_END_DATE].ToString()); // End Date
                        writeElement(writer, XML_TAG_STATUS                 , dr[XML_TAG_STATUS].ToString()); // Status
                        writer.WriteEndElement();
                    }                        
                }
            }

            writer.WriteEndElement();//entityMembers
            writer.WriteEndElement();//reportTag
        }
        
        /// <summary>
        /// WriteString escapes the value, so markup characters coming from the data appear as text.
        /// </summary>
        private void writeElement(XmlTextWriter writer, string tagName, string value)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        private void writeDynamicColumnHeadersForReport(XmlTextWriter writer, int lineManagementIndicator)
        {  
            // The same fixed header list is written whatever index is passed in.
            string[] columnHeadersArray = columnHeadersLineManagerAuditLog;
            
            writer.WriteStartElement("ColumnHeaders");
            
            foreach (string column in columnHeadersArray)
            {
                writer.WriteStartElement("ColumnHeader");   
                writer.WriteString(column);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();//ColumnHeaders.
        }

        public string[] PredefinedReports()
        {
            // Fills slot 0 on every call and returns the same array instance; index 0 lines up
            // with m_Reports[0] in PredefinedReport.
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }
        
        public XslTransform PredefinedReport(int iIndex)
        {
            Assembly thisExe;
            thisExe = this.GetType().Assembly;

            // The resource name is built from the StaffReports prefix plus the file name; any
            // index other than 0 is outside m_Reports and throws.
            using (Stream file = thisExe.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
            {
                XslTransform xslt = new XslTransform();
                xslt.Load(new XmlTextReader(file));
                return xslt;
            }            
        }
        
        private void writeLocalParameters(XmlTextWriter writer) 
        { 
            // Repeats the title, header name, filter label and run time as attributes on a
            // Parameter element.
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle",      m_Report_Title);                       // Report title
            writer.WriteAttributeString(XML_REPORT_HEADER_NAME, m_report_header_name);
            writer.WriteAttributeString("ReportFilters",    m_Report_Filters);                     // Report filters
            writer.WriteAttributeString("Date",             DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());  // Report date
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Stores the filter values shown in the report.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="user"></param>
        /// <param name="managementType"></param>
        public void GenerateReportTitleFromFilters(string startDate, string endDate, string user, string managementType)
        {
            // Stored as given, with no formatting; these strings are what the Criteria list shows.
            m_Report_FilterDateFrom    = startDate;
            m_Report_FilterDateTo      = endDate;
            
            // Uses the same string mapping as the load method, so both calls should receive the
            // same managementType to keep the displayed role in step with the queried data.
            if (managementType == "Any")
                m_ReportFilterManagementType = enumManagementType.Any;
            if (managementType == "LineMan")
                m_ReportFilterManagementType = enumManagementType.LineManager;
            else if (managementType == "Appraiser")
                m_ReportFilterManagementType = enumManagementType.Appraiser;
        }

		#endregion Functions
	}
}
