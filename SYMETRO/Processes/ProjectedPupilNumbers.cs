/*
 * Builds the Projected Pupil Numbers report from stored-procedure results. Callers run
 * PopulateDataLookup first; it loads admission years, seasons and application status categories,
 * and creates UseApplcationStatusCategory, which later steps read. GetSchoolTierYearGroups loads
 * the tier-to-year-group rows that FilterYearGroups needs for a non-negative tier id.
 * LoadProjectedPupilNumbers sends the chosen filters, each as an XML list of ids, and keeps the
 * returned DataSet. GenerateXml then writes that DataSet as up to four tables, with one column per
 * selected year group, for the embedded XSLT that PredefinedReport returns. The comparison date is
 * checked by a validation delegate against academic years keyed by their start year.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using SYMETRO.Entities;
using System.Xml.Xsl;
using SYMETRO.XMLServices;
using System.Reflection;
using System.IO;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Holds the report's lookup collections, the user's selections and the loaded results, and
    /// acts both as a database process and as an XML report source.
    /// </summary>
    public sealed class ProjectedPupilNumbers : AbstractProcess, IXmlReport
    {
        public AdmissionYears AdmissionYears { get; private set; }
        public AbstractGroups SchoolTiers { get; private set; }
        public Entities.Admissions.Seasons AdmissionSeasons { get; private set; }
        /// <summary>
        /// Its ID is sent as the admission year, and its position in AdmissionYears picks the
        /// following year used for the promoted and current-applicant tables.
        /// </summary>
        public Entities.Admissions.AdmissionYear SelectedAdmissionYear { get; set; }
        public TrueLookupCategorys ApplicationStatusCategorys { get; set; }
        public AbstractGroups SelectedTiers { get; set; }
        /// <summary>
        /// Sets the columns of every generated table and their order, and sizes the per-column
        /// arrays, so each data row lines up with generateHeader.
        /// </summary>
        public YearGroups SelectedYearGroups { get; set; }
        public Entities.Admissions.Seasons SelectedAdmissionSeasons { get; set; }
        /// <summary>
        /// Sent to the procedure and iterated for rows only when UseApplcationStatusCategory is
        /// false.
        /// </summary>
        public ApplicationStatuses SelectedApplicationStatues { get; set; }
        [Obsolete("This property has been deprecated and will be removed in a future release of SYMETRO. Please use SelectedApplicationStatusCategories instead")]
        public GroupLookupCategorys SelectedApplicationStatusCategorys { get; set; }
        /// <summary>
        /// Sent to the procedure and iterated for rows only when UseApplcationStatusCategory is
        /// true.
        /// </summary>
        public TrueLookupCategorys SelectedApplicationStatusCategories { get; set; }
        /// <summary>
        /// Created as false by PopulateDataLookup. LoadProjectedPupilNumbers and GenerateXml read
        /// its Value, so that call must come first.
        /// </summary>
        public BoolAttribute UseApplcationStatusCategory { get; set; }
        /// <summary>
        /// Its BaseGroupID goes to the procedure, while an ID above zero adds the house to the
        /// filter text.
        /// </summary>
        public House SelectedHouse { get; set; }
        /// <summary>
        /// Its Code goes to the procedure, while an ID above zero adds the feeder type to the
        /// filter text.
        /// </summary>
        public AbstractGroup SelectedApplicantFeederType { get; set; }
        /// <summary>
        /// The constructor sets an empty instance, so the comparison table is written unless a
        /// caller sets this to null.
        /// </summary>
        public Entities.Admissions.AdmissionYear SelectedComparisonYear { get; set; }

        /// <summary>
        /// Exposes the attribute so callers can run its validation delegate and read the failure
        /// description.
        /// </summary>
        public DateAttribute ComparisonDateAttribute
        {
            get { return m_ComparisonDateAttribute; }
        }

        /// <summary>
        /// Reads and writes the attribute's value directly. The constructor starts it one year
        /// before the current time.
        /// </summary>
        public DateTime ComparisonDate
        {
            get { return m_ComparisonDateAttribute.Value; }
            set { m_ComparisonDateAttribute.Value = value; }
        }

        #region Stored procedures name and Columns
        /// <summary>
        /// The lookup procedure returns four tables in the order of the indexes below.
        /// </summary>
        private const string SP_SCHOOL_TIER_YEAR_GROUP_GET = "symetro.adm_pix_SchoolTier_YearGroups_Get";
        private const string SP_POPULATE_DATA_LOOKUP = "symetro.adm_pix_ProjectedPupil_Lookup_Populate";
        /// <summary>
        /// PopulateDataLookup loads nothing unless exactly this many tables come back.
        /// </summary>
        private const int TABLE_LOOKUPS_COUNT = 4;
        private const int TABLE_ADMISSION_YEARS = 0;
        private const int TABLE_ADMISSION_SEASONS = 1;
        private const int TABLE_ADMISSION_YEAR_LINK = 2;
        private const int TABLE_APPLICATION_STATUS_CATEGORY = 3;

        /// <summary>
        /// The numbers procedure returns its tables in the order of these indexes, which
        /// GenerateXml uses.
        /// </summary>
        private const string SP_PROJECTED_PUPIL_NUMBERS_GET = "symetro.adm_pix_ProjectedPupil_Numbers_Get";
        private const int TABLE_DATA_YEAR_GROUPS = 0;
        private const int TABLE_DATA_PROMOTED_APPLICANT = 1;
        private const int TABLE_DATA_APPLICATION_STATUS_NEXT_YEAR = 2;
        private const int TABLE_DATA_APPLICATION_STATUS_COMPARISON_YEAR = 3;
        /// <summary>
        /// Maps each academic year's start year, as text, to that year.
        /// checkIfComparisonDateIsValid looks up the year a comparison date falls in.
        /// </summary>
        private Dictionary<string, ExclusionEvent> academicYearAdmissionYearPairs = new Dictionary<string, ExclusionEvent>();
        /// <summary>
        /// Column names read from the numbers procedure's tables. Count columns are cast straight
        /// to int when summed.
        /// </summary>
        private const string COLUMN_YEAR_GROUP_ID = "year_group_id";
        private const string COLUMN_APP_STATUS_ID = "app_status_id";
        private const string COLUMN_ON_ROLL_AT_START = "on_roll_at_start";
        private const string COLUMN_ON_ROLL_AFTER_START = "on_roll_after_start";
        private const string COLUMN_LEAVERS_BEFORE_END = "leavers_before_end";
        private const string COLUMN_LEAVERS_AT_END = "leavers_at_end";
        private const string COLUMN_TOTAL = "total";

        private const string COLUMN_PROMOTED_PUPILS = "promoted_pupils";
        private const string COLUMN_PLANNED_ADMISSION = "planned_admission";
        private const string COLUMN_ACCEPTED_APPLICANTS = "accepted_applicants";

        #endregion

        #region XML document name and Node structure

        /// <summary>
        /// Element and attribute names that make up the generated report XML.
        /// </summary>
        private const string XML_PROJECTED_PUPIL = "ProjectedStudentReport";
        private const string XML_REPORT_HEADER = "ReportHeader";
        private const string XML_REPORT_FILTERS = "ReportFilters";
        private const string XML_LIST = "List";
        private const string XML_YEARGROUP_LIST = "YearGroupList";
        private const string XML_PROMOTED_STUDENT_LIST = "PromotedStudentList";
        private const string XML_TABLE_HEADER = "TableHeader";
        private const string XML_COL_NAME = "ColName";
        private const string XML_CELL_DATA = "CellData";
        private const string XML_IS_ROW_HEADER = "IsRowHeader";
        private const string XML_TABLE_ROW = "TableRow";

        #endregion

        #region Report related members
        /// <summary>
        /// One slot, filled with the current title by PredefinedReports.
        /// </summary>
        private string[] m_ReportNames;
        /// <summary>
        /// Set by LoadProjectedPupilNumbers and read by every table writer in GenerateXml.
        /// </summary>
        private DataSet m_Dataset;
        /// <summary>
        /// Tier and year group rows from GetSchoolTierYearGroups. They are searched by
        /// FilterYearGroups and stay null until that call.
        /// </summary>
        private DataTable m_SchoolTier_YearGroup;

        #endregion
        /// <summary>
        /// Embedded XSLT file names, indexed by PredefinedReport.
        /// </summary>
        private readonly string[] m_Reports = new string[] { "ExportProjectedPupilNumbers.xslt" };
        private string m_Report_Title = "Projected Pupil Numbers";
        /// <summary>
        /// Replaced by generateReportTitleFromFilters each time LoadProjectedPupilNumbers runs.
        /// </summary>
        private string m_Report_Filters = "Data filters:";
        private DateAttribute m_ComparisonDateAttribute = new DateAttribute(InformationDomainEnum.Attrib_Internal_EditDelete);

        public ProjectedPupilNumbers()
            : base()
        {
            // One slot, matching the single entry in m_Reports.
            this.m_ReportNames = new string[1];
            // Makes SelectedComparisonYear non-null from the start, so GenerateXml writes the
            // comparison section by default.
            this.SelectedComparisonYear = new Entities.Admissions.AdmissionYear();
            this.ComparisonDate = DateTime.Now.AddYears(-1);
            // Hooks the date check into the attribute's validation, so ComparisonDate is checked
            // whenever the attribute is validated.
            this.m_ComparisonDateAttribute.ValidationDelegate += new Valid(checkIfComparisonDateIsValid);

            //populate dictionary to search for academic year based on comparison date selected
            foreach (ExclusionEvent academicYear in SYMETRO.Entities.StudentCache.AcademicYears)
            {
                // Dictionary.Add throws on a duplicate key, so no two cached academic years may
                // start in the same calendar year.
                academicYearAdmissionYearPairs.Add(academicYear.StartDate.Year.ToString(), academicYear);
            }

            //Title should be changed for Secondary
            if (SystemConfigurationCache.IsSecondarySchool)
            {
                // Turns the title into "Projected Student Numbers" for secondary schools.
                m_Report_Title = m_Report_Title.Replace("Pupil", "Student");
            }

        }


        /// <summary>
        /// Loads the collections that the filter choices are made from, and resets the category
        /// switch to false each time it runs.
        /// </summary>
        [DatabaseCommandAttribute(SP_POPULATE_DATA_LOOKUP)]
        public void PopulateDataLookup()
        {
            // Creating the switch here is why this method must run before
            // LoadProjectedPupilNumbers and GenerateXml.
            UseApplcationStatusCategory = new BoolAttribute(InformationDomainEnum.Attrib_Internal_EditDelete, false);

            using (IDbCommand population_command = createDatabaseCommandFromAttribute())
            {
                population_command.CommandType = CommandType.StoredProcedure;

                // If the table count is not four, the lookup properties keep their previous
                // values, which are null on a first call.
                using (DataSet data_lookup = Cache.CurrentDatabase.RetrieveDataSet(population_command))
                {
                    if (data_lookup.Tables.Count == TABLE_LOOKUPS_COUNT)
                    {
                        //Load Admission Year Collection first and add years
                        this.AdmissionYears = new Entities.Admissions.AdmissionYears(data_lookup.Tables[TABLE_ADMISSION_YEARS]);
                        this.AdmissionSeasons = new Entities.Admissions.Seasons(data_lookup.Tables[TABLE_ADMISSION_SEASONS]);
                        // Runs after AdmissionYears exists, linking each admission year to cached
                        // year groups. FilterYearGroups uses these links for a negative tier id.
                        AdmissionYears.AssociateYearGroups(data_lookup.Tables[TABLE_ADMISSION_YEAR_LINK], SYMETRO.Entities.GroupCache.YearGroups);

                        ApplicationStatusCategorys = new TrueLookupCategorys();
                        ApplicationStatusCategorys.Populate(data_lookup.Tables[TABLE_APPLICATION_STATUS_CATEGORY]);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the tier and year group pairs for one admission year, and builds SchoolTiers with
        /// one entry per distinct tier.
        /// </summary>
        [DatabaseCommandAttribute(SP_SCHOOL_TIER_YEAR_GROUP_GET)]
        public void GetSchoolTierYearGroups(int admission_year_id)
        {

            using (IDbCommand SchoolTierYearGroupGetCommand = createDatabaseCommandFromAttribute())
            {
                SchoolTierYearGroupGetCommand.CommandType = CommandType.StoredProcedure;
                addCommandParameter(SchoolTierYearGroupGetCommand, "@admission_year_id", admission_year_id);

                using (DataTable SchoolTier_YearGroup = Cache.CurrentDatabase.RetrieveDataTable(SchoolTierYearGroupGetCommand))
                {

                    // Kept so that FilterYearGroups can later pick a tier's year groups from these
                    // rows.
                    m_SchoolTier_YearGroup = SchoolTier_YearGroup;
                    SchoolTiers = new AbstractGroups(BaseGroupTypeEnum.TIER);
                    BaseGroupType TierBaseGroup = SYMETRO.Entities.GroupCache.BaseGroupTypes.ItemByCode(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[BaseGroupTypeEnum.TIER]) as BaseGroupType;

                    Tier tier;
                    foreach (DataRow rowSchoolTier in SchoolTier_YearGroup.Rows)
                    {
                        tier = new Tier(TierBaseGroup, rowSchoolTier);
                        // The procedure returns one row per tier and year group pair. A tier with
                        // three year groups gives three rows but is added once.
                        if (!SchoolTiers.ExistsID(tier.ID))
                        {
                            SchoolTiers.Add(tier);
                        }
                    }

                }
            }


        }

        /// <summary>
        /// Runs the numbers procedure with every current selection and keeps the result for
        /// GenerateXml. The selected admission year, house, feeder type and comparison year must be
        /// set, and PopulateDataLookup must already have run.
        /// </summary>
        [DatabaseCommandAttribute(SP_PROJECTED_PUPIL_NUMBERS_GET)]
        public void LoadProjectedPupilNumbers(string gender, int boarder_status_id)
        {
            //Create a report title based on filter
            generateReportTitleFromFilters(gender, boarder_status_id);

            using (IDbCommand ProjectedPupilNumbersCommand = createDatabaseCommandFromAttribute())
            {
                ProjectedPupilNumbersCommand.CommandType = CommandType.StoredProcedure;
                addCommandParameter(ProjectedPupilNumbersCommand, "@admission_year_id", SelectedAdmissionYear.ID);
                // getXMLData turns each collection into an XML list of ids, or into the DBNull
                // text when the collection is null.
                addCommandParameter(ProjectedPupilNumbersCommand, "@school_tier_xml", getXMLData(SelectedTiers));
                addCommandParameter(ProjectedPupilNumbersCommand, "@year_groups_xml", getXMLData(SelectedYearGroups));
                addCommandParameter(ProjectedPupilNumbersCommand, "@admission_season_xml", getXMLData(SelectedAdmissionSeasons));
                // Only one of the status list and the category list carries ids. The other gets
                // the DBNull text, as mirrored further down.
                if (UseApplcationStatusCategory.Value)
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@application_status_xml", DBNull.Value.ToString());
                }
                else
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@application_status_xml", getXMLData(SelectedApplicationStatues));
                }
                addCommandParameter(ProjectedPupilNumbersCommand, "@gender", gender);
                addCommandParameter(ProjectedPupilNumbersCommand, "@boarder_status_id", boarder_status_id);
                addCommandParameter(ProjectedPupilNumbersCommand, "@house_id", SelectedHouse.BaseGroupID);

                // A date whose year is DateTime.MinValue's year is treated as unset, and no
                // comparison date is sent.
                if (m_ComparisonDateAttribute.Value.Year == DateTime.MinValue.Year)
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@comparison_date", DBNull.Value.ToString());
                }
                else
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@comparison_date", m_ComparisonDateAttribute.ToSQLCommandParameter(null));
                }

                addCommandParameter(ProjectedPupilNumbersCommand, "@comparison_year_id", SelectedComparisonYear.ID);
                addCommandParameter(ProjectedPupilNumbersCommand, "@applicant_type", SelectedApplicantFeederType.Code);

                string applicationStatusCategoryCollection = getXMLData(SelectedApplicationStatusCategories);
                if (UseApplcationStatusCategory.Value == true)
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@application_status_category_xml", getXMLData(SelectedApplicationStatusCategories));
                }
                else
                {
                    addCommandParameter(ProjectedPupilNumbersCommand, "@application_status_category_xml", DBNull.Value.ToString());
                }
                // Passed as 1 or 0, the same switch that chose which list carries ids.
                addCommandParameter(ProjectedPupilNumbersCommand, "@use_application_status_category", (UseApplcationStatusCategory.Value) ? 1 : 0);
                using (DataSet results = Cache.CurrentDatabase.RetrieveDataSet(ProjectedPupilNumbersCommand))
                {
                    m_Dataset = results;
                }
            }
        }

        /// <summary>
        /// Returns the year groups to offer for a tier. A negative id returns all year groups
        /// linked to the selected admission year.
        /// </summary>
        public YearGroups FilterYearGroups(int school_tier_id)
        {
            YearGroups filterdYearGroups = new YearGroups();
            if (school_tier_id < 0)
            {
                filterdYearGroups = SelectedAdmissionYear.GetAssociatedYearGroups() as YearGroups;
            }
            else
            {
                // Any other id takes the year groups from the stored tier rows. If
                // GetSchoolTierYearGroups has not run, the result is empty.
                filterdYearGroups.Clear();
                if (m_SchoolTier_YearGroup != null)
                {
                    IIDCodeDescriptionEntity yearGroup;
                    // Matches every row whose id column equals the tier id. Each row adds one
                    // cached year group, found through year_group_id.
                    DataRow[] foundRows = m_SchoolTier_YearGroup.Select("id=" + school_tier_id);
                    foreach (DataRow row in foundRows)
                    {
                        yearGroup = SYMETRO.Entities.GroupCache.YearGroups.ItemByID(Convert.ToInt32(row[COLUMN_YEAR_GROUP_ID]));
                        filterdYearGroups.Add(yearGroup);
                    }
                }
            }
            return filterdYearGroups;
        }

        /// <summary>
        /// Writes one XML record per entity, holding only its ID, under the single column "id". A
        /// null collection yields the DBNull text instead.
        /// </summary>
        private string getXMLData(AbstractCollection selectedList)
        {
            if (selectedList == null)
            {
                return DBNull.Value.ToString();
            }

            DatabaseXMLParameter projectedPupilXMLGet = new DatabaseXMLParameter();

            foreach (IIDCodeDescriptionEntity record in selectedList)
            {
                projectedPupilXMLGet.AppendData(new object[] { record.ID });
            }

            return projectedPupilXMLGet.XMLContent(getXMLColumns());
        }

        private string[] getXMLColumns()
        {
            return new string[] { "id" };
        }

        #region IXMLGenerator Members

        /// <summary>
        /// Writes the report root, its header attributes and up to four tables in this order: the
        /// selected year by year group, the next year's promoted pupils, the next year's
        /// applicants, and the comparison year's applicants.
        /// </summary>
        public void GenerateXml(XmlTextWriter writer)
        {
            string title = "";
            writer.WriteStartElement(XML_PROJECTED_PUPIL);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;

            // The same title, filters and timestamp are written again as a Parameter element by
            // writeLocalParameters.
            writer.WriteAttributeString(XML_REPORT_HEADER, m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_FILTERS, m_Report_Filters);
            writer.WriteAttributeString("Date", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

            writeLocalParameters(writer);

            //Title should be changed for Secondary
            if (SystemConfigurationCache.IsSecondarySchool)
            {
                title = "Student Numbers ";
            }
            else
            {
                title = "Pupil Numbers";
            }

            //1.Current BY_YEAR_GROUP
            generateXML_YearGroup(writer, title + " by Year Group (" + SelectedAdmissionYear.Description + ")");
            // The next admission year is the one after the selected year in collection order. With
            // four years and the selected year at index 2, index 3 is used. At index 3, the
            // incremented index 4 is not below the count, so the promoted and current-applicant
            // tables are skipped.
            int selectedAdmissionYearIndex = this.AdmissionYears.Index(SelectedAdmissionYear);
            selectedAdmissionYearIndex++;

            //2. PROMOTED_PUPILS
            if (selectedAdmissionYearIndex < this.AdmissionYears.Count)
            {
                Entities.Admissions.AdmissionYear nextYear = AdmissionYears.ItemByIndex(selectedAdmissionYearIndex) as Entities.Admissions.AdmissionYear;
                if (nextYear != null)
                {
                    //Title should be changed for Secondary
                    if (SystemConfigurationCache.IsSecondarySchool)
                    {
                        title = "Promoted Students for ";
                    }
                    else
                    {
                        title = "Promoted Pupils for ";
                    }

                    generateXML_PromotedStudents(writer, title + nextYear.Description);
                    //3. BY_APPLICATION_STATUS
                    if (UseApplcationStatusCategory.Value)
                    {
                        // Both branches read the next-year table. Only the row source changes:
                        // categories or single statuses.
                        generateXMLByApplicationStatusCategory(writer, m_Dataset.Tables[TABLE_DATA_APPLICATION_STATUS_NEXT_YEAR], "Current Applicants by Application Status Category (" + nextYear.Description + ")");
                    }
                    else
                    {
                        generateXML_ApplicationStatus(writer, m_Dataset.Tables[TABLE_DATA_APPLICATION_STATUS_NEXT_YEAR], "Current Applicants by Application Status (" + nextYear.Description + ")");
                    }
                }
            }

            //4. COMAPRATIVE-BY_APPLICATION_STATUS
            if (SelectedComparisonYear != null)
            {
                title = "Comparative Analysis by Application Status";
                if (UseApplcationStatusCategory.Value)
                {
                    title += " Category on " + ComparisonDate.ToShortDateString() + " for " + SelectedComparisonYear.Description;
                    generateXMLByApplicationStatusCategory(writer, m_Dataset.Tables[TABLE_DATA_APPLICATION_STATUS_COMPARISON_YEAR], title);
                }
                else
                {
                    title += " on " + ComparisonDate.ToShortDateString() + " for " + SelectedComparisonYear.Description;
                    generateXML_ApplicationStatus(writer, m_Dataset.Tables[TABLE_DATA_APPLICATION_STATUS_COMPARISON_YEAR], title);
                }
            }

            // Closes the root element opened at the start.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the column row: an empty row-header column, one column per selected year group,
        /// then Total. Three year groups give five columns, and every data row must then have five
        /// cells.
        /// </summary>
        private void generateHeader(XmlTextWriter writer)
        {
            //Table header
            writer.WriteStartElement(XML_TABLE_HEADER);
            writer.WriteStartElement(XML_COL_NAME);
            writer.WriteAttributeString(XML_IS_ROW_HEADER, "True");
            writer.WriteString("");
            writer.WriteEndElement();

            //Get the column header name 
            foreach (YearGroup yearGroup in SelectedYearGroups)
            {
                writer.WriteStartElement(XML_COL_NAME);
                writer.WriteString(yearGroup.Description);
                writer.WriteEndElement();
            }
            writer.WriteStartElement(XML_COL_NAME);
            writer.WriteString("Total");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds five rows from the year group table. Each row has one cell per selected year
        /// group, followed by a running total.
        /// </summary>
        private void generateXML_YearGroup(XmlTextWriter writer, string title)
        {
            writer.WriteStartElement(XML_YEARGROUP_LIST);
            writer.WriteAttributeString("Title", title);

            this.generateHeader(writer);
            //populate the columns with data from datatable
            string[] onRollAtStart = new string[SelectedYearGroups.Count];
            string[] onRollAfterStart = new string[SelectedYearGroups.Count];
            string[] leaversBeforeEnd = new string[SelectedYearGroups.Count];
            string[] leaversAtEnd = new string[SelectedYearGroups.Count];
            string[] total = new string[SelectedYearGroups.Count];

            int totalOnRollAtStart = 0;
            int totalOnRollAfterStart = 0;
            int totalLeaversBeforeEnd = 0;
            int totalLeaversAtEnd = 0;
            int totalTotal = 0;

            int index = 0;
            foreach (YearGroup yearGroup in SelectedYearGroups)
            {
                using (DataTable dataTable = m_Dataset.Tables[TABLE_DATA_YEAR_GROUPS])
                {
                    // Only the first row matching the year group is used.
                    DataRow[] dataRows = dataTable.Select(COLUMN_YEAR_GROUP_ID + "=" + yearGroup.ID);
                    if (dataRows.Length > 0)
                    {

                        onRollAtStart[index] = dataRows[0][COLUMN_ON_ROLL_AT_START].ToString();
                        onRollAfterStart[index] = dataRows[0][COLUMN_ON_ROLL_AFTER_START].ToString();
                        leaversBeforeEnd[index] = dataRows[0][COLUMN_LEAVERS_BEFORE_END].ToString();
                        leaversAtEnd[index] = dataRows[0][COLUMN_LEAVERS_AT_END].ToString();
                        total[index] = dataRows[0][COLUMN_TOTAL].ToString();

                        // Each count column must hold an int, since a DBNull or other type fails
                        // this cast. For example, on-roll counts of 20 and 25 give a total of 45.
                        totalOnRollAtStart += (int)dataRows[0][COLUMN_ON_ROLL_AT_START];
                        totalOnRollAfterStart += (int)dataRows[0][COLUMN_ON_ROLL_AFTER_START];
                        totalLeaversBeforeEnd += (int)dataRows[0][COLUMN_LEAVERS_BEFORE_END];
                        totalLeaversAtEnd += (int)dataRows[0][COLUMN_LEAVERS_AT_END];
                        totalTotal += (int)dataRows[0][COLUMN_TOTAL];
                    }
                }
                index++;
            }

            //generate xmlstructure for each TORT 
            generateXMLForGivenTagAndValues(writer, onRollAtStart, totalOnRollAtStart, "OnRollAtStart", "On roll at start of year");
            generateXMLForGivenTagAndValues(writer, onRollAfterStart, totalOnRollAfterStart, "OnRollAfterStart", "Joiners after start of year");
            generateXMLForGivenTagAndValues(writer, leaversBeforeEnd, totalLeaversBeforeEnd, "LeaversBeforeEnd", "Leavers before end of year");
            generateXMLForGivenTagAndValues(writer, leaversAtEnd, totalLeaversAtEnd, "LeaversAtEnd", "Leavers at end of year");
            generateXMLForGivenTagAndValues(writer, total, totalTotal, "Total", "Total moving to next year");

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one row element named by xmlTag: a row-header cell, one cell per value, and a
        /// last cell for the total.
        /// </summary>
        private static void generateXMLForGivenTagAndValues(XmlTextWriter writer, string[] cellValues, int totalValue, string xmlTag, string rowDescription)
        {
            writer.WriteStartElement(xmlTag);
            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteAttributeString(XML_IS_ROW_HEADER, "True");
            writer.WriteString(rowDescription);
            writer.WriteEndElement();

            //populate the columns with data from datatable
            for (int i = 0; i < cellValues.Length; i++)
            {
                writer.WriteStartElement(XML_CELL_DATA);
                writer.WriteString(cellValues[i]);
                writer.WriteEndElement();
            }

            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteString(totalValue.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds the promoted table. The Planned Admission row is written cell by cell inside the
        /// loop, while the promoted, accepted and total rows are buffered in arrays and written
        /// afterwards.
        /// </summary>
        private void generateXML_PromotedStudents(XmlTextWriter writer, string title)
        {
            writer.WriteStartElement(XML_PROMOTED_STUDENT_LIST);
            writer.WriteAttributeString("Title", title);

            this.generateHeader(writer);
            //Planned Admission block
            writer.WriteStartElement("PlannedAdmission");
            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteAttributeString(XML_IS_ROW_HEADER, "True");
            writer.WriteString("Planned Admission");
            writer.WriteEndElement();

            string[] promotedPupils = new string[SelectedYearGroups.Count];
            string[] acceptedApplicants = new string[SelectedYearGroups.Count];
            string[] total = new string[SelectedYearGroups.Count];

            int totalOfTotals = 0;
            int totalPlannedAdmission = 0;
            int totalPromotedPupils = 0;
            int totalAcceptedApplicants = 0;

            int index = 0;
            foreach (YearGroup yearGroup in SelectedYearGroups)
            {
                // Reads the promoted applicant table, taking the first row for each year group.
                using (DataTable dataTable = m_Dataset.Tables[TABLE_DATA_PROMOTED_APPLICANT])
                {
                    DataRow[] dataRows = dataTable.Select(COLUMN_YEAR_GROUP_ID + "=" + yearGroup.ID);
                    // One planned admission cell is written per year group. A year group with no
                    // row gets an empty cell, so later cells stay under their headers.
                    if (dataRows.Length > 0)
                    {
                        writer.WriteStartElement(XML_CELL_DATA);
                        writer.WriteString(dataRows[0][COLUMN_PLANNED_ADMISSION].ToString());
                        writer.WriteEndElement();

                        promotedPupils[index] = dataRows[0][COLUMN_PROMOTED_PUPILS].ToString();
                        acceptedApplicants[index] = dataRows[0][COLUMN_ACCEPTED_APPLICANTS].ToString();
                        total[index] = dataRows[0][COLUMN_TOTAL].ToString();

                        totalOfTotals += (int)dataRows[0][COLUMN_TOTAL];
                        totalPlannedAdmission += (int)dataRows[0][COLUMN_PLANNED_ADMISSION];
                        totalPromotedPupils += (int)dataRows[0][COLUMN_PROMOTED_PUPILS];
                        totalAcceptedApplicants += (int)dataRows[0][COLUMN_ACCEPTED_APPLICANTS];
                    }
                    else
                    {
                        writer.WriteStartElement(XML_CELL_DATA);
                        writer.WriteString("");
                        writer.WriteEndElement();
                    }
                }
                index++;
            }

            // This total cell ends the Planned Admission row, which was opened before the loop.
            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteString(totalPlannedAdmission.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
            string totalTRAX = "Total (Promoted Pupils + Accepted Applicants)";
            if (SystemConfigurationCache.IsSecondarySchool)
            { 
                totalTRAX ="Total (Promoted Students + Accepted Applicants)"; 
            }

            //promoted Pupils block
            string promotedPupilsTRAX = SystemConfigurationCache.IsSecondarySchool ? "Promoted Students" : "Promoted Pupils";
            generateXMLForGivenTagAndValues(writer, promotedPupils, totalPromotedPupils, "PromotedStudents", promotedPupilsTRAX);

            //accepted applicants block
            generateXMLForGivenTagAndValues(writer, acceptedApplicants, totalAcceptedApplicants, "AcceptedApplicants", "Accepted Applicants");
            generateXMLForGivenTagAndValues(writer, total, totalOfTotals, "Total", totalTRAX);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one row per selected application status. An inactive status is left out unless it
        /// has a row for some selected year group.
        /// </summary>
        private void generateXML_ApplicationStatus(XmlTextWriter writer, DataTable dataTable, string title)
        {
            writer.WriteStartElement(XML_LIST);
            writer.WriteAttributeString("Title", title);

            this.generateHeader(writer);

            foreach (ApplicationStatus applicationStatusRow in SelectedApplicationStatues)
            {
                // For example, an inactive status with no rows in any selected year group is
                // skipped, but one with a single matching row is kept.
                if ((applicationStatusRow.Active == false) && (applicantCheck(applicationStatusRow.ID, dataTable) == false))
                {
                    continue;
                }
                this.generateXMLByApplicationStatusGroup(writer, dataTable, applicationStatusRow.Description, applicationStatusRow.ID);
            }

            // Counts the cached active statuses. Only the number selected is compared with it, not
            // which statuses they are.
            int activeAppStatusCount = SYMETRO.Entities.LookupCache.ApplicationStatuses.Cast<ApplicationStatus>().Count(status => status.Active == true);
            //generate XML for prospective count if the user HAS selected all of the active application statuses and 
            //if InstallationType is Independent School.            
            if (SystemConfigurationCache.IsIndependentSchool == true && SelectedApplicationStatues.Count == activeAppStatusCount)
            {
                //For Independent School, Prospective Pupils applicant will not be checked.
                generateXMLForPropectiveCount(writer, dataTable);
            }
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes one row for a status or category id. Each selected year group gets the Count
        /// value of the first matching row, or "0" if there is none, and the last cell holds their
        /// sum.
        /// </summary>
        private void generateXMLByApplicationStatusGroup(XmlTextWriter writer, DataTable dataTable, string groupDescription, int groupId)
        {

            writer.WriteStartElement(XML_TABLE_ROW);
            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteAttributeString(XML_IS_ROW_HEADER, "True");
            writer.WriteString(groupDescription);
            writer.WriteEndElement();

            int total = 0;
            foreach (YearGroup yearGroup in SelectedYearGroups)
            {
                DataRow[] foundRows = dataTable.Select(COLUMN_YEAR_GROUP_ID + "=" + yearGroup.ID 
                                                    + " and " + COLUMN_APP_STATUS_ID + "=" + groupId);

                writer.WriteStartElement(XML_CELL_DATA);
                if (foundRows.Length > 0)
                {
                    foreach (DataRow row in foundRows)
                    {
                        //This loop always runs for single row. It is just to avoid index operation
                        writer.WriteString(row["Count"].ToString());
                        // The Count column must hold an int for this cast.
                        total += (int)row["Count"];
                        break;
                    }
                }
                else
                {
                    writer.WriteString("0");
                }
                writer.WriteEndElement();
            }

            writer.WriteStartElement(XML_CELL_DATA);
            writer.WriteString(total.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        /// <summary>
        /// Adds the prospective row by reading rows whose app_status_id is -1.
        /// </summary>
        private void generateXMLForPropectiveCount(XmlTextWriter writer, DataTable dataTable)
        {
            //Title should be changed for Secondary
            string title = (!SystemConfigurationCache.IsIndependentSchool && SystemConfigurationCache.IsSecondarySchool)
                           ? "Prospective Students" : "Prospective Pupils";
            generateXMLByApplicationStatusGroup(writer, dataTable, title, -1);
        }

        /// <summary>
        /// Same layout as generateXML_ApplicationStatus, but each row is a selected category,
        /// matched by its CategoryID against the app_status_id column.
        /// </summary>
        private void generateXMLByApplicationStatusCategory(XmlTextWriter writer, DataTable dataTable, string title)
        {
            writer.WriteStartElement(XML_LIST);
            writer.WriteAttributeString("Title", title);

            this.generateHeader(writer);
            foreach (TrueLookupCategory appCategory in SelectedApplicationStatusCategories)
            {
                if (appCategory.Active == false && applicantCheck(appCategory.CategoryID, dataTable) == false)
                {
                    continue;
                }
                this.generateXMLByApplicationStatusGroup(writer, dataTable, appCategory.Description, appCategory.CategoryID);
            }
            // Compared with the categories loaded by PopulateDataLookup, counting only active
            // ones. As with statuses, only the number selected is compared.
            int activeAppStatusCount = ApplicationStatusCategorys.Cast<TrueLookupCategory>().Count(status => status.Active == true);
            //generate XML for prospective count if the user HAS selected all of the active application status categories and 
            //if InstallationType is Independent School.            
            if (SystemConfigurationCache.IsIndependentSchool == true && 
                SelectedApplicationStatusCategories.Count == activeAppStatusCount)
            {
                //For Independent School, Prospective Pupils applicant will not be checked.
                generateXMLForPropectiveCount(writer, dataTable);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns true as soon as any selected year group has a row with this id. It returns false
        /// when no year groups are selected.
        /// </summary>
        private bool applicantCheck(int appStatusID, DataTable dataTable)
        {
            bool result = false;
            foreach (YearGroup yearGroup in SelectedYearGroups)
            {
                DataRow[] foundRows = dataTable.Select(COLUMN_YEAR_GROUP_ID + "=" + yearGroup.ID 
                                                    + " and " + COLUMN_APP_STATUS_ID + "=" + appStatusID);
                if (foundRows.Length > 0)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion

        #region IXmlReport Members

        /// <summary>
        /// Fills the single slot with the current title, so the name follows the secondary-school
        /// wording and any later title change.
        /// </summary>
        public string[] PredefinedReports()
        {
            this.m_ReportNames.SetValue(this.m_Report_Title, 0);//only one report in this list 
            return this.m_ReportNames;
        }

        /// <summary>
        /// Loads the embedded XSLT named by m_Reports. Only index 0 exists. The stylesheet is
        /// loaded before the stream is disposed, so the returned transform does not need the
        /// stream.
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {
            Assembly _assembly = this.GetType().Assembly;
            using (Stream _stream = _assembly.GetManifestResourceStream(string.Concat("SYMETRO.Processes.Admissions.AdmissionsReports.", this.m_Reports[iIndex])))
            {
                XslTransform _transform = new XslTransform();
                _transform.Load(new XmlTextReader(_stream));
                return _transform;
            }
        }

        #endregion
        #region validation

        /// <summary>
        /// Academic years start in month 9: a date in month 9 or later belongs to the year starting
        /// that calendar year, and an earlier date to the previous one. A date in month 3 of year Y
        /// looks up key Y-1. The check fails if no academic year has that key, or if the date falls
        /// before that year's StartDate. It also fails unless the date is strictly before today.
        /// </summary>
        private bool checkIfComparisonDateIsValid()
        {
            // Clears the message from any earlier failed check before validating again.
            this.m_ComparisonDateAttribute.ValidationFailureDescription = string.Empty;
            if (m_ComparisonDateAttribute.Value != null)
            {
                int academicYear;

                if (m_ComparisonDateAttribute.Value.Month >= 9)
                {
                    academicYear = m_ComparisonDateAttribute.Value.Year;
                }
                else
                {
                    academicYear = m_ComparisonDateAttribute.Value.Year - 1;
                }

                ExclusionEvent exEvent = null;

                //search the relative value for the given start year in the dictionary to get 
                //the end-date for that particular academic year
                if (!academicYearAdmissionYearPairs.TryGetValue(Convert.ToString(academicYear), out exEvent))
                {
                    this.m_ComparisonDateAttribute.ValidationFailureDescription = "There is no academic year defined for the given Comparison Date";
                    return false;
                }
                else if ((exEvent != null) && (m_ComparisonDateAttribute.Value < exEvent.StartDate))
                {
                    this.m_ComparisonDateAttribute.ValidationFailureDescription = "There is no academic year defined for the given Comparison Date";
                    return false;
                }
            }
            bool result = m_ComparisonDateAttribute.Value.Date < DateTime.Now.Date;
            if (!result)
            {
                this.m_ComparisonDateAttribute.ValidationFailureDescription = "Comparison Date must be in the past";
            }
            return result;
        }
        #endregion

        #region Filter XML file
        /// <summary>
        /// Writes a Parameter element repeating the title, filters and timestamp under different
        /// attribute names.
        /// </summary>
        private void writeLocalParameters(XmlTextWriter writer)
        {
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_FILTERS, m_Report_Filters);
            writer.WriteAttributeString("Date", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            writer.WriteEndElement();
        }
        #endregion

        #region Generate Report Title based on Filter
        /// <summary>
        /// Builds m_Report_Filters from the active filters, joined by "; ". One tier named Upper
        /// plus gender "F" gives "Data filters:School Tier: Upper; Gender: Female". With no filters
        /// active, it gives "Data filters:None".
        /// </summary>
        private void generateReportTitleFromFilters(string gender, int boarder_status_id)
        {
            string filterName = string.Empty;

            // A tier is named only when exactly one is selected. Zero or several tiers add
            // nothing.
            if (SelectedTiers.Count == 1)
            {
                filterName = "School Tier: ";
                filterName += SelectedTiers.ItemByIndex(0).Description;
            }

            // Only "M" and "F" add a gender. Any other value adds nothing.
            if (gender == "M")
            {
                if (!string.IsNullOrEmpty(filterName))
                {
                    filterName += "; ";
                }
                filterName += "Gender: Male";
            }
            else if (gender == "F")
            {
                if (!string.IsNullOrEmpty(filterName))
                {
                    filterName += "; ";
                }
                filterName += "Gender: Female";
            }

            // The boarder status is looked up in the cache by id, and only ids above zero are
            // named.
            if (boarder_status_id > 0)
            {
                Boarder boarderStatus = SYMETRO.Entities.GroupCache.Boarders.ItemByID(boarder_status_id) as Boarder;
                if (!string.IsNullOrEmpty(filterName))
                {
                    filterName += "; ";
                }
                filterName += "Boarder Status: " + boarderStatus.Description;
            }

            if (SelectedHouse.ID > 0)
            {
                if (!string.IsNullOrEmpty(filterName))
                {
                    filterName += "; ";
                }
                filterName += "House: " + SelectedHouse.Description;
            }

            if (SelectedApplicantFeederType.ID > 0)
            {
                if (!string.IsNullOrEmpty(filterName))
                {
                    filterName += "; ";
                }
                filterName += "Applicant Feeder: " + SelectedApplicantFeederType.Description;
            }

            //If filter is empty
            if (string.IsNullOrEmpty(filterName))
            {
                m_Report_Filters = "Data filters:" + "None";
                return;
            }
            m_Report_Filters = "Data filters:" + filterName;
        }

        #endregion
    }
}
