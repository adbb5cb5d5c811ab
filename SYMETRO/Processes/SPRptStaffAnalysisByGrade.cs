/*
 * Builds an XML report of staff counts or percentages per overall grade, together with a list of
 * the selection criteria used, from the result sets of one stored procedure. The caller stores the
 * display text of the filters and the output mode with GenerateReportTitleFromFilters and fills
 * m_Dataset with LoadStaffAnalysisData; both must run before GenerateXml, which reads that shared
 * state. GenerateXml writes header attributes, a Parameter element, the filter list, the summary
 * records and, when summary-only is "No", the detail records. PredefinedReports and
 * PredefinedReport expose the single report title and its embedded XSLT stylesheet.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using SYMETRO.Entities;
using System.Reflection;
using System.Collections.Generic;

namespace SYMETRO.Processes
{
    /// <summary>
    /// XML report for Pix Staff Analysis by Overall Grade.
    /// </summary>
    public sealed class SPRptStaffAnalysisByGrade : AbstractProcess, XMLServices.IXmlReport
    {
        // Resultset tables
        private const int TABLE_SUMMARY_DATA_STAFF_ANALYSIS = 0;
        private const int TABLE_DETAIL_DATA_STAFF_ANALYSIS = 1;
        private const int TABLE_DATA_HAS_LEAVER = 2;

        // Stored procedure.
        private const string SP_STAFF_ANALYSIS_REPORT_GET = "symetro.per_pix_StaffAnalysisbyGrade_Report_Get";

        // XML tags
        private const string XML_STAFF_ANALYSIS_REPORT = "StaffAnalysisReport";
        private const string XML_REPORT_HEADER = "ReportHeader";
        private const string XML_REPORT_HEADER_SCHOOLDETAILS = "SchoolDetails";
        private const string XML_ANALYSIS_FILTER_LIST = "StaffAnalysisFilterList";
        private const string XML_COL_NAME = "Name";
        private const string XML_COL_VALUE = "Value";

        // Report Filters
        private const string XML_REPORT_FILTERS = "Selection Criteria:";
        private const string XML_REPORT_FILTERAPPRAISALPERIOD = "Appraisal Period:";
        private const string XML_REPORT_FILTERDATEFROM = "From:";
        private const string XML_REPORT_FILTERDATETO = "To:";
        private const string XML_REPORT_FILTERREPORTTYPE = "Report based on:";
        private const string XML_REPORT_FILTERSTAFFFILTER = "Staff Filter:";
        private const string XML_REPORT_MODE_OF_CALCULATION = "Mode of Calculation:";
        private const string XML_REPORT_REVIEW_TYPE = "Review Type:";
        private const string XML_REPORT_OBSERVATION_TYPE = "Observation Type:";
        private const string XML_REPORT_OBSERVATION_SUBJECT = "Subject:";
        private const string XML_REPORT_OBSERVATION_ABILITY = "Ability:";
        private const string XML_REPORT_STATUS = "Status:";
        private const string XML_REPORT_STANDARD_TYPE = "Standard Type:";
        private const string XML_REPORT_OUTPUT_MODE = "Output Mode:";
        private const string XML_REPORT_DISPLAY_SUMMARY_DATA_ONLY = "Display Summary Data Only:";
        private const string XML_REPORT_INCLUDE_STAFF_WITH_NO_DATA = "Include Staff With No Data:";

        // Analysis list tags
        private const string XML_STAFF_ANALYSIS_LIST = "StaffAnalysisList";
        
        /// <summary>
        /// Stays null until LoadStaffAnalysisData runs, so calling GenerateXml first throws when
        /// the tables are read.
        /// </summary>
        private DataSet m_Dataset;
        /// <summary>
        /// 0 selects percentages. Any other value selects staff counts. It is set only by
        /// GenerateReportTitleFromFilters and drives the output-mode filter, the second summary
        /// column header and each summary value.
        /// </summary>
        private int _outputMode;

        //Predefined Report details
        private string[] m_ReportNames = new string[1];
        /// <summary>
        /// Holds the stylesheet file names, indexed by PredefinedReport and matching m_ReportNames
        /// slot for slot; index 0 is the only valid entry.
        /// </summary>
        private readonly string[] m_Reports = new[] { "ExportSPStaffAnalysisByGrade.xslt" };

        //School Deatils
        private readonly String m_School_Details = Cache.CurrentSchool.SchoolName;
        /// <summary>
        /// Used as the root ReportHeader attribute, as the Parameter ReportTitle attribute and as
        /// the only predefined report name.
        /// </summary>
        private const string m_Report_Title = "Staff Analysis by Overall Grade";

        //Filter Variables
        private string m_Report_FilterAppraisalPeriod = "";
        /// <summary>
        /// These display strings start empty, and only GenerateReportTitleFromFilters replaces
        /// them. Until then each filter writes an empty Value. The summary-only check also treats
        /// the empty default as "not No", so the detail section is left out.
        /// </summary>
        private string m_Report_FilterDateFrom = "";
        private string m_Report_FilterDateTo = "";
        private string m_Report_FilterStaffFilter = "";
        private string m_Report_FilterModeOfCalculation = "";
        private string m_Report_FilterReview_Type = "";
        private string m_Report_FilterObservation_Type = "";
        private string m_Report_FilterObservation_Subject = "";
        private string m_Report_FilterObservation_Ability = "";
        private string m_Report_FilterStatus = "";
        private string m_Report_FilterStandardType = "";
        private string m_Report_FilterType = "";
        private string m_Report_FilterDisplaySummaryDataOnly = "";
        private string m_Report_FilterIncludeStaffHavingNoData = "";
        public const string PROCESS_NAME_VIEW = "SPRptStaffAnalysisByGrade";

        #region Constructor
        /// <summary>
        /// Initialize report without data. Call Load... to do that.
        /// </summary>
        public SPRptStaffAnalysisByGrade()
        {
            m_ReportNames = new string[1];
        }
        #endregion
        #region Load
        /// <summary>
        /// Load report data by calling a stored procedure.
        /// </summary>
        /// <param name="appraisalPeriodId">Id for Appraisal Period.</param>
        /// <param name="startDate">Start of the user specified date range.</param>
        /// <param name="endDate">End of the user specified date range.</param>
        /// <param name="observationTypeId">Type of Observation.</param>
        /// <param name="reviewTypeId">The selected review type.</param>
        /// <param name="subjectId">The selected observation subject.</param>
        /// <param name="abilityGroupId">The selected observation ability.</param>
        /// <param name="reportType">Report Type</param>
        /// <param name="statusId">The selected status.</param>
        /// <param name="displaySummaryOnly">Indicates whether to only display summary data.</param>
        /// <param name="modeOfcalculation">Mode Of Calculation</param>
        /// <param name="staffFilterId">The selected Staff Filter.</param>
        /// <param name="standardTypeId">The selected Standard Type.</param>
        /// <param name="includeStaffWithNoData">Indicates whether to include staff with no data.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand(SP_STAFF_ANALYSIS_REPORT_GET)]
        public void LoadStaffAnalysisData(int appraisalPeriodId,
                                          DateTime startDate, DateTime endDate,
                                          int reportType,
                                          int observationTypeId,
                                          int reviewTypeId,
                                          int subjectId,
                                          int abilityGroupId,
                                          int statusId,
                                          bool displaySummaryOnly,
                                          int modeOfcalculation,
                                          bool includeStaffWithNoData,
                                          int standardTypeId,
                                          int staffFilterId)
        {
            // The DatabaseCommand attribute on this method names the stored procedure. NoInlining
            // keeps the method as a frame of its own on the call stack.
            using (IDbCommand cmd = createDatabaseCommandFromAttribute())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // A positive period id sends only @appraisal_period_id, and the dates are not
                // sent. An id of 0 or below sends the start and end dates instead. The filter list
                // chooses between period and dates by a separate test (whether the period display
                // string is empty), so the caller has to keep the id and that string consistent.
                if (appraisalPeriodId > 0)
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@appraisal_period_id", appraisalPeriodId);
                }
                else
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@start_date", startDate);
                    DatabaseCommandCreator.addCommandParameter(cmd, "@end_date", endDate);
                }
                DatabaseCommandCreator.addCommandParameter(cmd, "@report_type", reportType);
                DatabaseCommandCreator.addCommandParameter(cmd, "@observation_type_id", observationTypeId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@review_type_id", reviewTypeId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@subject_id", subjectId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@ability_group_id", abilityGroupId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@status_id", statusId);
                // Booleans are sent as 1 or 0 integers.
                DatabaseCommandCreator.addCommandParameter(cmd, "@display_summary_only", displaySummaryOnly ? 1 : 0);
                DatabaseCommandCreator.addCommandParameter(cmd, "@mode_of_calculation", modeOfcalculation);
                DatabaseCommandCreator.addCommandParameter(cmd, "@includeStaffWithNoData", includeStaffWithNoData ? 1 : 0);
                DatabaseCommandCreator.addCommandParameter(cmd, "@standard_type_id", standardTypeId);
                // The current user's person id is always added from the cache; the caller cannot
                // override it.
                DatabaseCommandCreator.addCommandParameter(cmd, "@users_person_id", Cache.CurrentUser.PersonID);
                DatabaseCommandCreator.addCommandParameter(cmd, "@staff_filter_id", staffFilterId);
                // The returned DataSet is kept in m_Dataset; all later XML output reads its
                // tables.
                using (DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd))
                {
                    m_Dataset = ds;
                }
            }
        }
        #endregion
        #region GenerateXml
        /// <summary>
        /// Output report as xml using specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public void GenerateXml(XmlTextWriter writer)
        {
            // Write start element.
            writer.WriteStartElement(XML_STAFF_ANALYSIS_REPORT);
            // Indented output with four spaces per level takes effect for everything written after
            // this point.
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;

            // Attributes must be written before any child element. These two therefore come before
            // writeLocalParameters, which opens the first child.
            writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
            writeLocalParameters(writer);
            generateXML_Filters(writer);
            generateXML_AnalysisReport(writer);

            writer.WriteEndElement();		// StaffAnalysisReport
        }

        /// <summary>
        /// Writes StaffAnalysisFilterList containing one SelectionCriteria element, with one Filter
        /// (Name, Value) element per criterion, in a fixed order.
        /// </summary>
        private void generateXML_Filters(XmlTextWriter writer)
        {   
            writer.WriteStartElement(XML_ANALYSIS_FILTER_LIST);

            writer.WriteStartElement("SelectionCriteria");

            // A non-empty period string shows the period alone. Otherwise the From and To dates
            // are shown, even if they are empty.
            if (m_Report_FilterAppraisalPeriod != "")
            {
                writeFilter(writer, XML_REPORT_FILTERAPPRAISALPERIOD, m_Report_FilterAppraisalPeriod);
            }
            else
            {
                writeFilter(writer, XML_REPORT_FILTERDATEFROM, m_Report_FilterDateFrom);
                writeFilter(writer, XML_REPORT_FILTERDATETO, m_Report_FilterDateTo);
            }

            writeFilter(writer, XML_REPORT_FILTERREPORTTYPE, m_Report_FilterType);
            // Only an exact "Observation" report type shows observation type, subject and ability.
            // Any other text, including an empty string, shows the review type instead.
            if (m_Report_FilterType == "Observation")
            {
                writeFilter(writer, XML_REPORT_OBSERVATION_TYPE, m_Report_FilterObservation_Type);
                writeFilter(writer, XML_REPORT_OBSERVATION_SUBJECT , m_Report_FilterObservation_Subject);
                writeFilter(writer, XML_REPORT_OBSERVATION_ABILITY , m_Report_FilterObservation_Ability);
            }
            else
            {
                writeFilter(writer, XML_REPORT_REVIEW_TYPE , m_Report_FilterReview_Type);
            }
            writeFilter(writer, XML_REPORT_STATUS, m_Report_FilterStatus);
            writeFilter(writer, XML_REPORT_MODE_OF_CALCULATION, m_Report_FilterModeOfCalculation);
            writeFilter(writer, XML_REPORT_FILTERSTAFFFILTER, m_Report_FilterStaffFilter);
            writeFilter(writer, XML_REPORT_STANDARD_TYPE, m_Report_FilterStandardType);
            writeFilter(writer, XML_REPORT_DISPLAY_SUMMARY_DATA_ONLY, m_Report_FilterDisplaySummaryDataOnly);
            writeFilter(writer, XML_REPORT_INCLUDE_STAFF_WITH_NO_DATA, m_Report_FilterIncludeStaffHavingNoData);
            // This follows the same 0-versus-other rule as the summary column header and values,
            // so all three always describe the same mode.
            if (_outputMode == 0)
            {
                writeFilter(writer, XML_REPORT_OUTPUT_MODE,"Percentage");    
            }
            else
            {
                writeFilter(writer, XML_REPORT_OUTPUT_MODE, "Count of Staff");
            }

            // Closes SelectionCriteria; the next call closes StaffAnalysisFilterList.
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one Filter element whose Name child holds the label constant and whose Value
        /// child holds the display text.
        /// </summary>
        private void writeFilter(XmlTextWriter writer, string name, string value)
        {
            writer.WriteStartElement("Filter");

            writeElement(writer, XML_COL_NAME, name);
            writeElement(writer, XML_COL_VALUE, value);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes StaffAnalysisList with its title and note attributes first, then the summary
        /// section and, if asked for, the detail section.
        /// </summary>
        private void generateXML_AnalysisReport(XmlTextWriter writer)
        {
            // Write staff analysis list start element.
            writer.WriteStartElement(XML_STAFF_ANALYSIS_LIST);
            // The summary title includes the current user's short name and today's date in the
            // current culture's short date format.
            writer.WriteAttributeString("SummaryTitle", "Staff Analysis by Overall Grade (Summary Report) run by " + SYMETRO.Entities.Cache.CurrentUser.ShortName + " on " + DateTime.Now.ToShortDateString());
            // Only the exact string "No" turns on the detail title, the leaver note and the detail
            // rows. "no", an empty string or any other text is treated as summary only.
            if(m_Report_FilterDisplaySummaryDataOnly == "No")
            {
                writer.WriteAttributeString("DetailTitle", "Staff Analysis by Overall Grade (Detail Report)");
                // Expects at least one row in table 2; an empty table makes Rows[0] throw. A
                // hasLeaver value whose text is "1" adds the leaver note. Any other value,
                // including null or DBNull, writes an empty Notes attribute.
                if (m_Dataset.Tables[TABLE_DATA_HAS_LEAVER].Rows[0]["hasLeaver"].ToString() == "1")
                {
                    writer.WriteAttributeString("Notes", "where (*) denotes the person is a leaver.");
                }
                else
                {
                    writer.WriteAttributeString("Notes", "");
                }
            }
            else
            {
                // The attributes are still written, though empty, so DetailTitle and Notes are
                // present in both branches.
                writer.WriteAttributeString("DetailTitle","");
                writer.WriteAttributeString("Notes", "");
            }

            writeSummaryReport(writer);
            // Checked again because the attribute block above must finish before any child element
            // is written.
            if (m_Report_FilterDisplaySummaryDataOnly == "No")
            {
                writeDetailReport(writer);
            }

            // Write end element.
            writer.WriteEndElement();		// Staff Analysis List
        }

        /// <summary>
        /// Writes the column headers and then one DataRowSummaryAnalysis per row of table 0. Each
        /// row has two AnalysisRecord children: the grade first, then the value.
        /// </summary>
        private void writeSummaryReport(XmlTextWriter writer)
        {
            writeSummaryColumnHeadersForReport(writer);
            writer.WriteStartElement("SummaryAnalysisRecords");
            using (DataTable dtblSummaryReport = m_Dataset.Tables[TABLE_SUMMARY_DATA_STAFF_ANALYSIS])
            {
          
                foreach (DataRow drSummaryReport in dtblSummaryReport.Rows)
                {
                    writer.WriteStartElement("DataRowSummaryAnalysis");
                    writeElement(writer, "AnalysisRecord", drSummaryReport["Grade"].ToString());
                    // Both children share one tag name, so their order is what tells grade from
                    // value. In percentage mode a Percentage of 25 is written as "25 % ", with
                    // spaces around the sign. In count mode the raw Count is written. An empty
                    // table 0 yields an empty SummaryAnalysisRecords element.
                    writeElement(writer, "AnalysisRecord", _outputMode == 0 ? drSummaryReport["Percentage"].ToString() + " % " : drSummaryReport["Count"].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }   
        }

        /// <summary>
        /// Mirrors the summary section with table 1, writing Grade then Staff as two
        /// DetailAnalysisRecord children per row.
        /// </summary>
        private void writeDetailReport(XmlTextWriter writer)
        {
            writeDetailColumnHeadersForReport(writer);
            writer.WriteStartElement("DetailAnalysisRecords");

            using (DataTable dtblDetailReport = m_Dataset.Tables[TABLE_DETAIL_DATA_STAFF_ANALYSIS])
            {
                foreach (DataRow drDetailReport in dtblDetailReport.Rows)
                {
                    writer.WriteStartElement("DataRowDetailAnalysis");
                    writeElement(writer, "DetailAnalysisRecord", drDetailReport["Grade"].ToString());
                    writeElement(writer, "DetailAnalysisRecord", drDetailReport["Staff"].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a single text element. WriteString escapes XML special characters in the value.
        /// </summary>
        private void writeElement(XmlTextWriter writer, string tagName, string value)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The second header follows _outputMode so that it matches the values written by
        /// writeSummaryReport.
        /// </summary>
        private void writeSummaryColumnHeadersForReport(XmlTextWriter writer)
        {
            writer.WriteStartElement("SummaryColumnHeaders");

            writer.WriteStartElement("SummaryColumn");
            writer.WriteString("Overall Grade");
            writer.WriteEndElement();

            writer.WriteStartElement("SummaryColumn");
            if (_outputMode == 0)
            {
                writer.WriteString("% Staff");
            }
            else
            {
                writer.WriteString("Count of Staff");
            }                
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// These headers are fixed and are listed in the same order as the two values written per
        /// detail row.
        /// </summary>
        private void writeDetailColumnHeadersForReport(XmlTextWriter writer)
        {
            writer.WriteStartElement("DetailColumnHeaders");

            writer.WriteStartElement("DetailColumn");
            writer.WriteString("Overall Grade");
            writer.WriteEndElement();

            writer.WriteStartElement("DetailColumn");
            writer.WriteString("Staff");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }


        #endregion

        #region Shared Methods

        /// <summary>
        /// Get the collection of predefined reports for this process.
        /// </summary>
        /// <returns>Report names.</returns>
        public string[] PredefinedReports()
        {
            // Refills slot 0 on every call and returns the same array instance each time. A caller
            // that changes the array changes it for later callers until the next call rewrites the
            // slot.
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }

        /// <summary>
        /// Get the predefined report transform at the specified index.
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public XslTransform PredefinedReport(int iIndex)
        {
            // The stylesheet is loaded from a resource embedded in this class's assembly.
            Assembly myAssembly = this.GetType().Assembly;

            // The resource name is the StaffReports prefix plus the file name at iIndex. Any index
            // other than 0 throws IndexOutOfRangeException.
            using (Stream xsltStream = myAssembly.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
            {
                XslTransform myTransform = new XslTransform();
                // Load reads the whole stylesheet at this point, so disposing the stream when the
                // using block ends leaves the returned transform usable.
                myTransform.Load(new XmlTextReader(xsltStream));
                return myTransform;
            }
        }

        /// <summary>
        /// Repeats the title and the school name as attributes of a child Parameter element, in
        /// addition to the root attributes.
        /// </summary>
        private void writeLocalParameters(XmlTextWriter writer)
        {
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
            writer.WriteEndElement();
        }

        #endregion



        /// <summary>
        /// Stores only the display text for each filter and the output mode. It must run before
        /// GenerateXml, and the strings are expected to describe the same choices as the ids given
        /// to LoadStaffAnalysisData.
        /// </summary>
        public void GenerateReportTitleFromFilters(string stringAppraisalPeriod, string stringStartDate, string stringEndDate,
                                                  string stringReportType,
                                                  string stringObservationType,
                                                  string stringReviewType,
                                                  string stringSubject,
                                                  string stringAbilityGroup,
                                                  string stringStaus,
                                                  String stringModeOfcalculation,
                                                   String stringStandardType,
                                                   string myStaffType , string displaySummaryOnly, 
                                                   int outputMode, string includeStaffWithNoData)
        {

            // Leaving this empty makes the filter list show the From and To dates instead of the
            // period.
            m_Report_FilterAppraisalPeriod = stringAppraisalPeriod;
            m_Report_FilterDateFrom = stringStartDate;
            m_Report_FilterDateTo = stringEndDate;

            m_Report_FilterType = stringReportType;

            m_Report_FilterObservation_Type = stringObservationType;
            m_Report_FilterReview_Type = stringReviewType;
            m_Report_FilterObservation_Subject = stringSubject;
            m_Report_FilterObservation_Ability = stringAbilityGroup;
            m_Report_FilterStatus = stringStaus;
            m_Report_FilterModeOfCalculation = stringModeOfcalculation;
            m_Report_FilterStaffFilter = myStaffType;
            m_Report_FilterStandardType = stringStandardType;
            // Must be exactly "No" for GenerateXml to read table 2 and write the detail section.
            m_Report_FilterDisplaySummaryDataOnly = displaySummaryOnly;
            m_Report_FilterIncludeStaffHavingNoData = includeStaffWithNoData;
            // Stored as given. 0 means percentage, and every other value means count of staff.
            _outputMode = outputMode;

        }
    }
}
