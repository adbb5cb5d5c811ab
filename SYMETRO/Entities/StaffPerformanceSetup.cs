using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A value of the school's staff performance setup (an appraisal period, a whole school
    /// objective, a professional standard or one of its aspects).
    /// </summary>
    public class SPSetupItem : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute parentId = new IntegerAttribute(DOMAIN);
        private StringAttribute code = new StringAttribute(1, 20, DOMAIN);
        private StringAttribute description = new StringAttribute(1, 200, DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private EmployeeRecords<SPSetupItem> items = new EmployeeRecords<SPSetupItem>(DOMAIN);

        public SPSetupItem()
        {
        }

        /// <summary>A value from its row: its ID column, the parent ID column (when given), code, description and dates.</summary>
        public SPSetupItem(DataRow row, string idColumn, string parentIdColumn) : this()
        {
            SqlBinding.BindAttribute(row, idColumn, id);
            if (parentIdColumn != null)
            {
                SqlBinding.BindAttribute(row, parentIdColumn, parentId);
            }
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public IntegerAttribute ParentIDAttribute { get { return parentId; } }
        public StringAttribute CodeAttribute { get { return code; } }
        public StringAttribute DescriptionAttribute { get { return description; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        /// <summary>The values under this one (a standard's aspects).</summary>
        public EmployeeRecords<SPSetupItem> Items { get { return items; } }
    }

    /// <summary>
    /// Values of the staff performance setup of one kind, and the XML the setup save takes for
    /// those with something to save.
    /// </summary>
    public class SPSetupItems : EmployeeRecords<SPSetupItem>
    {
        private readonly string idColumn;

        public SPSetupItems(string idColumn) : base(InformationDomainEnum.Personnel)
        {
            this.idColumn = idColumn;
        }

        public void Load(DataTable table)
        {
            Value.Clear();
            foreach (DataRow row in table.Rows)
            {
                Add(new SPSetupItem(row, idColumn, null));
            }
        }

        /// <summary>
        /// Rows (id, parent id, code, description, start and end date, status) for the values, and
        /// the values under them, with something to save.
        /// </summary>
        public string GetXMLForSaving()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (SPSetupItem item in this)
            {
                append(xmlParameter, item, null);
                foreach (SPSetupItem child in item.Items)
                {
                    append(xmlParameter, child, item.ID);
                }
            }
            return xmlParameter.XMLContent(idColumn, "parent_id", "code", "description", "start_date", "end_date", "status");
        }

        private static void append(DatabaseXMLParameter xmlParameter, SPSetupItem item, object parentId)
        {
            if (item.State != EmployeeState.Unchanged)
            {
                xmlParameter.AppendData(item.ID, parentId, item.CodeAttribute, item.DescriptionAttribute,
                    item.StartDateAttribute, item.EndDateAttribute, item.StateToString());
            }
        }
    }

    /// <summary>
    /// The school's staff performance setup: the default appraisal period, the appraisal
    /// periods, whole school objectives, professional standards (with their aspects), and
    /// whether salary values are shown.
    /// </summary>
    public class SPSchoolSetup
    {
        private IntegerAttribute defaultPeriod = new IntegerAttribute(InformationDomainEnum.Personnel);
        private BoolAttribute showSalaryValues = new BoolAttribute(InformationDomainEnum.Personnel);
        private SPSetupItems periods = new SPSetupItems("appraisal_period_id");
        private SPSetupItems objectives = new SPSetupItems("school_objective_id");
        private SPSetupItems standards = new SPSetupItems("standard_id");

        public void PopulateDefaultPeriod(DataRow row)
        {
            SqlBinding.BindAttribute(row, "appraisal_period_id", defaultPeriod);
            defaultPeriod.ClearChangeFlag();
        }

        public void PopulatePeriods(DataTable table)
        {
            periods.Load(table);
            periods.ClearChangeFlag();
        }

        public void PopulateObjectives(DataTable table)
        {
            objectives.Load(table);
            objectives.ClearChangeFlag();
        }

        public void PopulateShowSalaryValues(DataRow row)
        {
            SqlBinding.BindAttribute(row, "show_salary_values", showSalaryValues);
            showSalaryValues.ClearChangeFlag();
        }

        /// <summary>The standards, each with the aspect rows that name it.</summary>
        public void PopulateStandards(DataTable standardTable, DataTable aspectTable)
        {
            standards.Load(standardTable);
            foreach (SPSetupItem standard in standards)
            {
                foreach (DataRow row in ChildRows.Of(aspectTable, "standard_id", standard.ID))
                {
                    standard.Items.Add(new SPSetupItem(row, "aspect_id", "standard_id"));
                }
            }
            standards.ClearChangeFlag();
        }

        /// <summary>The appraisal period in use (as loaded).</summary>
        public IntegerAttribute DefaultPeriodAttribute { get { return defaultPeriod; } }
        public BoolAttribute ShowSalaryValuesAttribute { get { return showSalaryValues; } }
        public SPSetupItems SPAppraisalPeriods { get { return periods; } }
        public SPSetupItems SPObjectives { get { return objectives; } }
        public SPSetupItems SPStandards { get { return standards; } }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }
    }

    /// <summary>
    /// Who manages (or appraises) a member of staff from a date: the reportee, their manager and
    /// the period.
    /// </summary>
    public class SPLineManagement : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personnel;

        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private StringAttribute name = new StringAttribute(DOMAIN);
        private IntegerAttribute managerId = new IntegerAttribute(DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);

        /// <summary>A row naming the reportee (person_id, name) and the manager in the column given.</summary>
        public SPLineManagement(DataRow row, string managerColumn)
        {
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "name", name);
            SqlBinding.BindAttribute(row, managerColumn, managerId);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            ClearChangeFlag();
        }

        public int PersonId { get { return personId.Value; } }
        public string Name { get { return name.Value; } }
        /// <summary>The line manager (or appraiser); null when none is set.</summary>
        public IntegerAttribute ManagerIdAttribute { get { return managerId; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
    }

    /// <summary>
    /// The line management (or appraisal) structure: each member of staff with their manager.
    /// </summary>
    public abstract class SPManagementStructure : EmployeeRecords<SPLineManagement>
    {
        private readonly string managerColumn;

        protected SPManagementStructure(string managerColumn) : base(InformationDomainEnum.Personnel)
        {
            this.managerColumn = managerColumn;
        }

        protected SPManagementStructure(DataTable table, string managerColumn) : this(managerColumn)
        {
            foreach (DataRow row in table.Rows)
            {
                Add(new SPLineManagement(row, managerColumn));
            }
            ClearChangeFlag();
        }

        public bool IsChanged()
        {
            return Changed();
        }

        /// <summary>Rows (person, manager, start and end date, status) for the assignments changed.</summary>
        protected string getSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (SPLineManagement management in this)
            {
                if (management.State != EmployeeState.Unchanged)
                {
                    xmlParameter.AppendData(management.PersonId, management.ManagerIdAttribute, management.StartDateAttribute,
                        management.EndDateAttribute, management.StateToString());
                }
            }
            return xmlParameter.XMLContent("person_id", managerColumn, "start_date", "end_date", "status");
        }
    }

    /// <summary>Each member of staff with their line manager.</summary>
    public class SPLineManagers : SPManagementStructure
    {
        public SPLineManagers() : base("line_manager_id")
        {
        }

        public SPLineManagers(DataTable table) : base(table, "line_manager_id")
        {
        }

        public string GetLineManagersSaveXMLContent()
        {
            return getSaveXMLContent();
        }
    }

    /// <summary>Each member of staff with their appraiser.</summary>
    public class SPAppraisers : SPManagementStructure
    {
        public SPAppraisers() : base("appraiser_id")
        {
        }

        public SPAppraisers(DataTable table) : base(table, "appraiser_id")
        {
        }

        public string GetAppraisersSaveXMLContent()
        {
            return getSaveXMLContent();
        }
    }

    /// <summary>
    /// The hours a week that count as full time (FTE) for teachers and for other staff.
    /// </summary>
    public class FTEhourSetting
    {
        private DoubleAttribute teacherFTEhpw = new DoubleAttribute(0, 100, 3);
        private DoubleAttribute nonTeacherFTEhpw = new DoubleAttribute(0, 100, 3);

        public FTEhourSetting()
        {
            teacherFTEhpw.Required = true;
            nonTeacherFTEhpw.Required = true;
        }

        /// <summary>Takes the hours of a row (teacher T/F, hours_per_week) for teachers or for other staff.</summary>
        public void Populate(DataRow row)
        {
            bool teacher = SqlBinding.ToBool(row["teacher"]);
            SqlBinding.BindAttribute(row, "hours_per_week", teacher ? teacherFTEhpw : nonTeacherFTEhpw);
        }

        public DoubleAttribute TeacherFTEhpwAttribute { get { return teacherFTEhpw; } }
        public DoubleAttribute NonTeacherFTEhpwAttribute { get { return nonTeacherFTEhpw; } }

        /// <summary>A row (teacher, hours_per_week) for teachers and one for other staff.</summary>
        public string GetXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            xmlParameter.AppendData(1, teacherFTEhpw);
            xmlParameter.AppendData(0, nonTeacherFTEhpw);
            return xmlParameter.XMLContent("teacher", "hours_per_week");
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }
    }
}
