/*
 * Builds a staff-analysis-by-professional-standard report. It loads four result tables from a
 * stored procedure and writes them as XML for an embedded XSLT stylesheet. Callers first pass
 * display text for the selection criteria and the output mode to GenerateReportTitleFromFilters,
 * then run LoadStaffAnalysisStandardsData to fill m_Dataset, and then call GenerateXml.
 * GenerateXml writes the header, the selection criteria and a summary grid, plus an optional
 * detail grid. Each grid is pivoted so that every standard becomes a row and every applicable
 * grade a column. PredefinedReports and PredefinedReport expose the single report title and its
 * stylesheet.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using SYMETRO.Entities;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes
{



    public sealed class SPRptStaffAnalysisByStandard : AbstractProcess, IXmlReport
    {

        /// <summary>
        /// Stored procedure bound to LoadStaffAnalysisStandardsData through the attribute; the
        /// table indexes below are positions in the result it returns.
        /// </summary>
        private const string SP_STAFF_ANALYSIS_STANDARDS_REPORT_GET = "symetro.per_pix_StaffAnalysisbyStandard_Report_Get";

        /// <summary>
        /// Positions of the result tables in m_Dataset: 0 feeds the summary grid, 1 supplies the
        /// grades used as columns, 2 feeds the detail grid and 3 holds the row with the hasLeaver
        /// flag.
        /// </summary>
        private const int TABLE_SUMMARY_DATA_STAFF_ANALYSIS_STANDARDS = 0;
        private const int TABLE_APPLICABLE_GRADES = 1;
        private const int TABLE_DETAIL_DATA_STAFF_ANALYSIS_STANDARDS = 2;
        private const int TABLE_DATA_HAS_LEAVER = 3;

        private DataSet m_Dataset;
        /// <summary>
        /// Returned by PredefinedReports; its one slot is filled with the report title on each
        /// call.
        /// </summary>
        private string[] m_ReportNames = new string[1];
        /// <summary>
        /// Stylesheet file names looked up as embedded resources by PredefinedReport; the index
        /// passed there selects from this array, so only 0 is valid.
        /// </summary>
        private readonly string[] m_Reports =  {"ExportSPStaffAnalysisByProfessionalStandards.xslt"};

        private const string XML_STAFF_ANALYSIS_BY_PROFESSIONAL_STANDARD_REPORT = "StaffAnalysisByProfessionalStandardReport";
        private const string XML_REPORT_HEADER = "ReportHeader";
        private const string XML_REPORT_HEADER_SCHOOLDETAILS = "SchoolDetails";
        private const string XML_ANALYSIS_STANDARDS_FILTER_LIST = "StaffAnalysisStandardsFilterList";
        private const string XML_COL_NAME = "Name";
        private const string XML_COL_VALUE = "Value";

        /// <summary>
        /// Labels written as the Name of each Filter element in the selection criteria; the Value
        /// comes from the matching m_Report_Filter field.
        /// </summary>
        private const string XML_REPORT_FILTERS = "Selection Criteria:";
        private const string XML_REPORT_FILTERAPPRAISALPERIOD = "Appraisal period:";
        private const string XML_REPORT_FILTERDATEFROM = "From:";
        private const string XML_REPORT_FILTERDATETO = "To:";
        private const string XML_REPORT_FILTERREPORTTYPE = "Report Based on:";
        private const string XML_REPORT_FILTERSTAFFFILTER = "Staff filter:";
        private const string XML_REPORT_MODE_OF_CALCULATION = "Mode of Calculation:";
        private const string XML_REPORT_REVIEW_TYPE = "Review Type:";
        private const string XML_REPORT_OBSERVATION_TYPE = "Observation Type:";
        private const string XML_REPORT_OBSERVATION_SUBJECT = "Subject:";
        private const string XML_REPORT_OBSERVATION_ABILITY = "Ability:";
        private const string XML_REPORT_STATUS = "Status:";
        private const string XML_REPORT_STANDARD_TYPE = "Standard Type:";
        private const string XML_REPORT_OUTPUT_MODE = "Output Mode:";
        private const string XML_REPORT_DISPLAY_SUMMARY_DATA_ONLY = "Display Summary data Only:";
        private const string XML_REPORT_PROFESSIONAL_STANDARDS = "Professional Standards:";

        private const string XML_STAFF_ANALYSIS_STANDARDS_LIST = "StaffAnalysisStandardsList";
        /// <summary>
        /// Read from the cache once when the instance is created, so a later change of current
        /// school does not reach this report.
        /// </summary>
        private readonly string m_School_Details = Cache.CurrentSchool.SchoolName;

        private const string m_Report_Title = "Staff Analysis by Professional Standards";
        private const string m_Report_Type_Summary = "Summary";
        private const string m_Report_Type_Detail = "Detail";

        public const string PROCESS_NAME_VIEW = "SPRptStaffAnalysisByStandard";

        private PerformanceGrades performanceGrades = new PerformanceGrades();

        /// <summary>
        /// Display text for the selection criteria, set only by GenerateReportTitleFromFilters;
        /// until then they stay empty, so the criteria show From/To, the review type and a
        /// summary-only report.
        /// </summary>
        private string m_Report_FilterAppraisalPeriod = "";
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
        private string m_Report_FilterProfessionalStandards = "";

        /// <summary>
        /// 0 selects percentages in the summary grid and its zero cells; any other value selects
        /// staff counts.
        /// </summary>
        private int _outputMode;


        public SPRptStaffAnalysisByStandard()
        {
            m_ReportNames = new string[1];
        }


        /// <summary>
        /// Runs the stored procedure with the selection and keeps the returned tables in m_Dataset;
        /// GenerateXml reads those tables, so it needs this call first.
        /// </summary>
        [DatabaseCommandAttribute(SP_STAFF_ANALYSIS_STANDARDS_REPORT_GET)]
        public void LoadStaffAnalysisStandardsData(int appraisalPeriodId, DateTime startDate, DateTime endDate, int reportType, int observationTypeId, int reviewTypeId, int subjectId, int abilityGroupId, int statusId, bool displaySummaryOnly, int modeOfcalculation, int standardTypeId, int staffFilterId, string ProfessionalStandardsIds)
        {
            using (IDbCommand c = createDatabaseCommandFromAttribute())
            {
                c.CommandType = CommandType.StoredProcedure;
                // A positive appraisal period id is sent instead of the dates; with 0 or a
                // negative id only the start and end dates are sent.
                if (appraisalPeriodId > 0)
                {
                    addCommandParameter(c, "@appraisal_period_id", appraisalPeriodId);
                }
                else
                {
                    addCommandParameter(c, "@start_date", startDate);
                    addCommandParameter(c, "@end_date", endDate);

                }
                addCommandParameter(c, "@report_type", reportType);
                addCommandParameter(c, "@observation_type_id", observationTypeId);
                addCommandParameter(c, "@review_type_id", reviewTypeId);
                addCommandParameter(c, "@subject_id", subjectId);
                addCommandParameter(c, "@ability_group_id", abilityGroupId);
                addCommandParameter(c, "@status_id", statusId);
                addCommandParameter(c, "@display_summary_only", displaySummaryOnly ? 1 : 0);
                addCommandParameter(c, "@mode_of_calculation", modeOfcalculation);
                addCommandParameter(c, "@standard_type_id", standardTypeId);
                // The current user's person id comes from the cache, not from the caller.
                addCommandParameter(c, "@users_person_id", Cache.CurrentUser.PersonID);
                addCommandParameter(c, "@staff_filter_id", staffFilterId);
                // The comma separated standard ids are turned into an XML parameter by
                // getStandardSXML.
                addCommandParameter(c, "@standards_ids_XML", getStandardSXML(ProfessionalStandardsIds));
                using (DataSet d = Cache.CurrentDatabase.RetrieveDataSet(c))
                    m_Dataset = d;
            }
 
        }

        //  method that generates xml for all reporting
        public void GenerateXml(XmlTextWriter writer)
        {



            
            // The root attributes have to be written before writeLocalParameters opens the first
            // child element, because XmlTextWriter accepts attributes only while a start tag is
            // still open.
            writer.WriteStartElement(XML_STAFF_ANALYSIS_BY_PROFESSIONAL_STANDARD_REPORT);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;

            writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);

            // Children follow in a fixed order: the Parameter element, the selection criteria
            // list, then the grid list.
            writeLocalParameters(writer);
            generateXML_Filters(writer);
            generateXML_AnalysisReport(writer);
            writer.WriteEndElement();





        }




        /// <summary>
        /// Writes a StaffAnalysisStandardsFilterList containing one SelectionCriteria element with
        /// a Filter per criterion, choosing which criteria appear from the stored display strings.
        /// </summary>
        private void generateXML_Filters(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_ANALYSIS_STANDARDS_FILTER_LIST);
            writer.WriteStartElement("SelectionCriteria");


            // A non-empty appraisal period replaces the From/To pair, matching the way
            // LoadStaffAnalysisStandardsData sends either a period id or dates.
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
            // Only the exact text Observation shows observation type, subject and ability; any
            // other report type shows the review type instead.
            if (m_Report_FilterType == "Observation")
            {
                writeFilter(writer, XML_REPORT_OBSERVATION_TYPE, m_Report_FilterObservation_Type);
                writeFilter(writer, XML_REPORT_OBSERVATION_SUBJECT, m_Report_FilterObservation_Subject);
                writeFilter(writer, XML_REPORT_OBSERVATION_ABILITY, m_Report_FilterObservation_Ability);

            }
            else
            {
                writeFilter(writer, XML_REPORT_REVIEW_TYPE, m_Report_FilterReview_Type);

            }


            writeFilter(writer, XML_REPORT_STATUS, m_Report_FilterStatus);

            writeFilter(writer, XML_REPORT_MODE_OF_CALCULATION, m_Report_FilterModeOfCalculation);
            writeFilter(writer, XML_REPORT_FILTERSTAFFFILTER, m_Report_FilterStaffFilter);
            writeFilter(writer, XML_REPORT_STANDARD_TYPE, m_Report_FilterStandardType);
            writeFilter(writer, XML_REPORT_DISPLAY_SUMMARY_DATA_ONLY, m_Report_FilterDisplaySummaryDataOnly);

            // Output mode 0 is shown as Percentage and every other value as Count of Staff, the
            // same split writeReport uses for summary cells.
            if (_outputMode == 0)
            {
                writeFilter(writer, XML_REPORT_OUTPUT_MODE, "Percentage");
            }
            else
            {
                writeFilter(writer, XML_REPORT_OUTPUT_MODE, "Count of Staff");
            }
            writeFilter(writer, XML_REPORT_PROFESSIONAL_STANDARDS, m_Report_FilterProfessionalStandards);



            // Closes SelectionCriteria and then the filter list.
            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes one Filter element with Name and Value children; a Value element is written even
        /// when the value is empty.
        /// </summary>
        private void writeFilter(XmlTextWriter writer, string name, string value)
        {
            writer.WriteStartElement("Filter");
            writeElement(writer, XML_COL_NAME, name);
            writeElement(writer, XML_COL_VALUE, value);
            writer.WriteEndElement();


        }

        /// <summary>
        /// Builds the grade columns from table 1, then writes the grid list with its titles and the
        /// summary grid; the detail grid is added only when summary-only is exactly No.
        /// </summary>
        private void generateXML_AnalysisReport(XmlTextWriter writer)
        {
            //Get the column Labels
            performanceGrades = new PerformanceGrades(m_Dataset.Tables[TABLE_APPLICABLE_GRADES].Rows, m_Dataset.Tables[TABLE_APPLICABLE_GRADES].Columns);

            // The order of performanceGrades, taken from table 1, fixes the column order of both
            // grids written below.
            writer.WriteStartElement(XML_STAFF_ANALYSIS_STANDARDS_LIST);

            //Write Summary Report Title
            writer.WriteAttributeString("SummaryTitle", "Staff Analysis by Professional Standards (Summary Report) run by " + Cache.CurrentUser.ShortName + " on " + DateTime.Now.ToShortDateString());
            // The detail title and the leaver note are written only for the exact text No; any
            // other value writes empty DetailTitle and Notes attributes and skips the detail grid.
            if (m_Report_FilterDisplaySummaryDataOnly == "No")
            {
                //Write Detail Report Title
                writer.WriteAttributeString("DetailTitle", "Staff Analysis by Professional Standards (Detail Report)");

                // Reads row 0 of table 3, so that table must have at least one row whenever detail
                // data is requested; a hasLeaver value of 1 adds the leaver note.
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
                writer.WriteAttributeString("DetailTitle", "");
                writer.WriteAttributeString("Notes", "");
            }



            // The summary grid is always written, and always before the optional detail grid.
            writeReport(writer, m_Report_Type_Summary);

            if (m_Report_FilterDisplaySummaryDataOnly == "No")
            {
                writeReport(writer, m_Report_Type_Detail);
            }

            writer.WriteEndElement();



        }


        /// <summary>
        /// Writes a header row, then pivots the summary or detail table into one DataRow per
        /// standard: a Standard description cell followed by one cell per grade in
        /// performanceGrades order. Rows must arrive grouped by Standard_Id, with grades in that
        /// same order, or cells land under the wrong column.
        /// </summary>
        private void writeReport(XmlTextWriter writer, string type)
        {

            //Write Headers
            if (type == m_Report_Type_Summary)
            {
                writer.WriteStartElement("SummaryColumnHeaders");
            }
            else
            {
                writer.WriteStartElement("DetailColumnHeaders");
            }

            //Write a blank column header
            if (type == m_Report_Type_Summary)
            {
                // The first header cell names the description column; grade descriptions follow.
                writeElement(writer, "SummaryColumn", "Standard");
            }
            else
            {
                writeElement(writer, "DetailColumn", "Standard");
            }

            foreach (PerformanceGrade pg in performanceGrades)
            {
                if (type == m_Report_Type_Summary)
                {
                    writeElement(writer, "SummaryColumn", pg.Description.ToString());
                }
                else
                {
                    writeElement(writer, "DetailColumn", pg.Description.ToString());
                }
            }
            writer.WriteEndElement();



            //Write Records
            DataTable data;

            if (type == m_Report_Type_Summary)
            {
                writer.WriteStartElement("SummaryAnalysisStandardsRecords");
                data = m_Dataset.Tables[TABLE_SUMMARY_DATA_STAFF_ANALYSIS_STANDARDS];
            }
            else
            {
                writer.WriteStartElement("DetailAnalysisStandardsRecords");
                data = m_Dataset.Tables[TABLE_DETAIL_DATA_STAFF_ANALYSIS_STANDARDS];
            }
            using (data)
            {
                // setValue holds the Standard_Id of the open DataRow and is empty before the first
                // row. lastValue holds the grade id of the last cell written. matchGradeId holds
                // the grade after which the next row of the same standard resumes filling.
                string setValue = "";
                int lastValue = 0;
                int matchGradeId = 0;

                bool read = false;
                foreach (DataRow row in data.Rows)
                {
                    // A new Standard_Id first pads the open DataRow: each grade after lastValue in
                    // column order gets a zero cell ("0%" or "0" in the summary, the empty tag in
                    // the detail). The row is then closed and a new one is opened with the
                    // description.
                    if (setValue != "" && setValue != row["Standard_Id"].ToString())
                    {
                        //write tag for no data
                        read = false;
                        foreach (PerformanceGrade pg in performanceGrades)
                        {
                            if (read)
                            {
                                if (type == m_Report_Type_Summary)
                                {
                                    writeElement(writer, "Standard", _outputMode == 0 ? "0%" : "0");
                                }
                                else
                                {
                                    writeElement(writer, "Standard", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                                }

                            }
                            if (pg.ID == lastValue)
                            {
                                read = true;
                            }


                        }
                        writer.WriteEndElement();
                        writer.WriteStartElement("DataRow");
                        writeElement(writer, "Standard", row["Standard_desc"].ToString());
                        matchGradeId = 0;

                    }
                    else if (setValue == "")
                    {
                        // First data row: there is no open DataRow to close yet.
                        writer.WriteStartElement("DataRow");
                        writeElement(writer, "Standard", row["Standard_desc"].ToString());
                        matchGradeId = 0;
                    }

                    // A DBNull grade_id becomes an empty string here, and Convert.ToInt32 then
                    // throws a FormatException.
                    lastValue = Convert.ToInt32(row["grade_id"].ToString());
                    setValue = row["Standard_Id"].ToString();

                    // Grades already written for this standard are skipped up to matchGradeId,
                    // gaps are padded, and then the value is written. Example, with grades 1,2,3,4
                    // and rows for one standard with grade 2 then grade 4: the first row pads 1
                    // and writes 2; the second skips 1 and 2, pads 3 and writes 4.
                    foreach (PerformanceGrade pg in performanceGrades)
                    {

                        if (pg.ID == lastValue)
                        {
                            if (type == m_Report_Type_Summary)
                            {
                                // Summary cells show percentage followed by " % " in mode 0 and
                                // grade_count otherwise; detail cells show the staff column.
                                writeElement(writer, "Standard", _outputMode == 0 ? row["percentage"].ToString() + " % " : row["grade_count"].ToString());
                            }
                            else
                            {
                                writeElement(writer, "Standard", row["staff"].ToString());
                            }
                            matchGradeId = lastValue;
                            break;
                        }
                        else
                        {
                            // Grades up to and including the previously written one are skipped;
                            // matchGradeId is cleared on passing that grade so that later gaps get
                            // padded.
                            if (matchGradeId > 0)
                            {
                                if (pg.ID == matchGradeId)
                                {
                                    matchGradeId = 0;
                                }
                                continue;
                            }
                            if (type == m_Report_Type_Summary)
                            {
                                writeElement(writer, "Standard", _outputMode == 0 ? "0%" : "0");
                            }
                            else
                            {
                                writeElement(writer, "Standard", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                            }

                        }

                    }
                }
                //write the final row
                read = false;
                // Pads the last open DataRow after its final grade; with no rows lastValue is
                // still 0, so nothing is padded unless a grade has ID 0.
                foreach (PerformanceGrade pg in performanceGrades)
                {
                    if (read)
                    {
                        if (type == m_Report_Type_Summary)
                        {
                            writeElement(writer, "Standard", _outputMode == 0 ? "0%" : "0");
                        }
                        else
                        {
                            writeElement(writer, "Standard", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                        }

                    }
                    if (pg.ID == lastValue)
                    {
                        read = true;
                    }


                }
                // A DataRow was opened only if the table had rows, so it is closed only then; the
                // records element is closed in every case.
                if (data.Rows.Count > 0)
                {
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// WriteString escapes markup characters in the value.
        /// </summary>
        private void writeElement(XmlTextWriter writer, String tagName, String value)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the same array instance on every call, with the title written into its only
        /// slot.
        /// </summary>
        public string[] PredefinedReports()
        {
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }

        /// <summary>
        /// Loads the embedded stylesheet named by m_Reports[iIndex] under the
        /// SYMETRO.Processes.StaffReports prefix; Load reads it before the using block disposes the
        /// stream.
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {

            System.Type t = GetType();
            Assembly a = t.Assembly;

            using (Stream xsltStream = a.GetManifestResourceStream("SYMETRO.Processes.StaffReports." + m_Reports[iIndex]))
            {
                XslTransform xl = new XslTransform();
                xl.Load(new XmlTextReader(xsltStream));

                return xl;
            }
        }

        /// <summary>
        /// Writes a Parameter element carrying the title and the school name as attributes,
        /// repeating the values placed on the root element.
        /// </summary>
        private void writeLocalParameters(XmlTextWriter writer)
        {
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER_SCHOOLDETAILS, m_School_Details);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only stores the display text and output mode used by generateXML_Filters,
        /// generateXML_AnalysisReport and writeReport; it writes nothing, and it must run before
        /// GenerateXml for these choices to apply.
        /// </summary>
        public void GenerateReportTitleFromFilters(string stringAppraisalPeriod, string stringStartDate, string stringEndDate, string stringReportType, string stringObservationType, string stringReviewType, string stringSubject, string stringAbilityGroup, string stringStaus, string stringModeOfcalculation, string stringStandardType, string myStaffType, string displaySummaryOnly, int outputMode, string standards)
        {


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
            m_Report_FilterDisplaySummaryDataOnly = displaySummaryOnly;
            _outputMode = outputMode;
            m_Report_FilterProfessionalStandards = standards;

        }

        /// <summary>
        /// Splits the comma separated ids and appends each piece to a DatabaseXMLParameter, then
        /// returns XMLContent with standard_id; "1,5" gives the pieces 1 and 5. Pieces are not
        /// trimmed, and a null string throws NullReferenceException at Split.
        /// </summary>
        private string getStandardSXML(string strStandards)
        {
            DatabaseXMLParameter standardParam = new DatabaseXMLParameter();
            string[] standards = strStandards.Split(',');
            foreach (string standard in standards)
            {
                standardParam.AppendData(standard);

            }
            return standardParam.XMLContent("standard_id");
        }
    }

}
