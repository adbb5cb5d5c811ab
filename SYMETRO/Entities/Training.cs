using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A day (or days) a training course takes someone out of work; kept for the course and, for
    /// each member of staff on it, as their own absence.
    /// </summary>
    public class TrainingAbsence : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.EmployeeTraining;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute trainingCourseId = new IntegerAttribute(DOMAIN);
        private IntegerAttribute staffTrainingId = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private DoubleAttribute workingDaysLost = new DoubleAttribute(0, 1000, 2, DOMAIN);

        /// <summary>A new absence, with an ID of its own until it is saved.</summary>
        public TrainingAbsence()
        {
            id.Value = IDFactory.GetID();
        }

        /// <summary>A course's absence (training_course_absence_id) or a member of staff's (staff_training_absence_id).</summary>
        public TrainingAbsence(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "training_course_absence_id", id);
            SqlBinding.BindAttribute(row, "staff_training_absence_id", id);
            SqlBinding.BindAttribute(row, "training_course_id", trainingCourseId);
            SqlBinding.BindAttribute(row, "staff_training_id", staffTrainingId);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "working_days_lost", workingDaysLost);
            ClearChangeFlag();
        }

        /// <summary>Takes the ID, course, dates and working days lost of another absence.</summary>
        public void Assign(TrainingAbsence absence)
        {
            id.Value = absence.id.Value;
            trainingCourseId.Value = absence.trainingCourseId.Value;
            startDate.Assign(absence.startDate);
            endDate.Assign(absence.endDate);
            workingDaysLost.Assign(absence.workingDaysLost);
        }

        public int ID { get { return id.Value; } set { id.Value = value; } }
        public int TrainingCourseId { get { return trainingCourseId.Value; } set { trainingCourseId.Value = value; } }
        public int StaffTrainingId { get { return staffTrainingId.Value; } set { staffTrainingId.Value = value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        public DateTime StartDate { get { return startDate.Value; } set { startDate.Value = value; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        public DateTime EndDate { get { return endDate.Value; } set { endDate.Value = value; } }

        /// <summary>The working days lost, or null for the database to work them out.</summary>
        public double? WorkingDaysLost
        {
            get { return workingDaysLost.IsNull ? (double?)null : workingDaysLost.Value; }
            set
            {
                if (value.HasValue)
                {
                    workingDaysLost.Value = value.Value;
                }
                else
                {
                    workingDaysLost.IsNull = true;
                }
            }
        }
    }

    /// <summary>The absences of a course or of a member of staff's training.</summary>
    public class TrainingAbsences : EmployeeRecords<TrainingAbsence>
    {
        public TrainingAbsences(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }
    }

    /// <summary>
    /// A member of staff's place on a training course: whether they completed it, its other
    /// costs and their absences for it.
    /// </summary>
    public class EmployeeTraining : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.EmployeeTraining;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute trainingCourseID = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private BoolAttribute completed = new BoolAttribute(DOMAIN);
        private DoubleAttribute otherCosts = new DoubleAttribute(0, double.MaxValue, 2, DOMAIN);
        private StringAttribute notes = new StringAttribute(0, 4000, DOMAIN);
        private object rowVersion;
        private TrainingAbsences absences = new TrainingAbsences(DOMAIN);

        public EmployeeTraining()
        {
        }

        /// <summary>A place from its row; its absences are the rows of the absences table that name it.</summary>
        public EmployeeTraining(DataRow row, DataTable absencesTable)
        {
            SqlBinding.BindAttribute(row, "staff_training_id", id);
            SqlBinding.BindAttribute(row, "training_course_id", trainingCourseID);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "completed", completed);
            SqlBinding.BindAttribute(row, "other_costs", otherCosts);
            SqlBinding.BindAttribute(row, "notes", notes);
            if (row.Table.Columns.Contains("rowversion") && !(row["rowversion"] is DBNull))
            {
                rowVersion = row["rowversion"];
            }
            foreach (DataRow absenceRow in ChildRows.Of(absencesTable, "staff_training_id", ID))
            {
                absences.Add(new TrainingAbsence(absenceRow));
            }
            ClearChangeFlag();
        }

        public int ID { get { return id.Value; } }
        public int TrainingCourseID { get { return trainingCourseID.Value; } set { trainingCourseID.Value = value; } }
        public int PersonId { get { return personId.Value; } set { personId.Value = value; } }
        public bool Completed { get { return completed.Value; } set { completed.Value = value; } }
        public double OtherCosts { get { return otherCosts.Value; } set { otherCosts.Value = value; } }
        public string Notes { get { return notes.Value; } set { notes.Value = value; } }

        /// <summary>The row version the save checks against the stored place (or course).</summary>
        public object RowVersion { get { return rowVersion; } set { rowVersion = value; } }

        public TrainingAbsences Absences
        {
            get { return absences; }
            set { absences = value; }
        }

        public string StatusToString()
        {
            return StateToString();
        }
    }

    /// <summary>A member of staff's places on training courses.</summary>
    public class EmployeeTrainings : EmployeeRecords<EmployeeTraining>
    {
        public EmployeeTrainings(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }
    }

    /// <summary>A member of staff on a course, with their place(s) on it.</summary>
    public class TrainingStaff : EmployeeRecord
    {
        private readonly EmployeeSummary staffDetail;
        private EmployeeTrainings staffTrainingDetail;

        /// <summary>A member of staff added to the course.</summary>
        public TrainingStaff(EmployeeSummary staff, EmployeeTrainings staffTraining)
        {
            staffDetail = staff;
            staffTrainingDetail = staffTraining;
        }

        public EmployeeSummary StaffDetail { get { return staffDetail; } }
        public EmployeeTrainings StaffTrainingDetail { get { return staffTrainingDetail; } }
    }

    /// <summary>
    /// The members of staff on a course. Their places (and absences) are saved with the course.
    /// </summary>
    public class TrainingStaffs : EmployeeRecords<TrainingStaff>
    {
        public TrainingStaffs(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        /// <summary>Whether the member of staff is on the course (and not being taken off it).</summary>
        public bool Exist(EmployeeSummary staff)
        {
            foreach (TrainingStaff trainingStaff in this)
            {
                if (trainingStaff.State != EmployeeState.Deleted && trainingStaff.StaffDetail.PersonID == staff.PersonID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the members of staff off the course: those added since loading are dropped, the
        /// others' places are deleted at the next save.
        /// </summary>
        public void Remove(TrainingStaffs staffsToRemove)
        {
            foreach (TrainingStaff trainingStaff in staffsToRemove)
            {
                if (trainingStaff.State == EmployeeState.New)
                {
                    Remove(trainingStaff);
                }
                else
                {
                    trainingStaff.State = EmployeeState.Deleted;
                    foreach (EmployeeTraining place in trainingStaff.StaffTrainingDetail)
                    {
                        place.State = EmployeeState.Deleted;
                    }
                }
            }
        }

        /// <summary>The places with something to save, as the training save procedures take them.</summary>
        public string GetTrainingSaveXml()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (TrainingStaff trainingStaff in this)
            {
                foreach (EmployeeTraining place in trainingStaff.StaffTrainingDetail)
                {
                    if (place.State != EmployeeState.Unchanged)
                    {
                        xmlParameter.AppendData(place.ID, place.TrainingCourseID, place.PersonId, place.Completed ? 1 : 0,
                            place.OtherCosts, place.Notes, place.StatusToString(), place.RowVersion);
                    }
                }
            }
            return xmlParameter.XMLContent("staff_training_id", "training_course_id", "person_id", "completed", "other_costs", "notes", "status", "rowversion");
        }

        /// <summary>The places' absences with something to save (working days lost are not sent for a deleted one).</summary>
        public string GetTrainingAbsenceSaveXml()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (TrainingStaff trainingStaff in this)
            {
                foreach (EmployeeTraining place in trainingStaff.StaffTrainingDetail)
                {
                    foreach (TrainingAbsence absence in place.Absences)
                    {
                        if (absence.Status != EmployeeState.Unchanged)
                        {
                            xmlParameter.AppendData(absence.ID, absence.StaffTrainingId, absence.PersonId, absence.StartDate,
                                absence.EndDateAttribute.IsNull ? null : (object)absence.EndDate, EmployeeUtilities.ConvertStateToString(absence.Status),
                                absence.Status == EmployeeState.Deleted ? null : absence.WorkingDaysLost);
                        }
                    }
                }
            }
            return xmlParameter.XMLContent("staff_training_absence_id", "staff_training_id", "person_id", "start_date", "end_date", "status", "working_days_lost");
        }
    }

    /// <summary>
    /// A training course: what, where and when, its cost, the days it takes people out of work,
    /// and the members of staff on it.
    /// </summary>
    public class Training
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.TrainingCourse;

        // The tables per_pix_EditTraining_Load (and the insert and update) return.
        private const int TABLE_COURSE = 0;
        private const int TABLE_COURSE_ABSENCES = 1;
        private const int TABLE_STAFF = 2;
        private const int TABLE_STAFF_ABSENCES = 3;

        private EmployeeState state = EmployeeState.New;
        private ValidationErrors validationErrors = new ValidationErrors();
        private object rowVersion;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private StringAttribute title = new StringAttribute(1, 100, DOMAIN);
        private StringAttribute organiser = new StringAttribute(0, 100, DOMAIN);
        private StringAttribute description = new StringAttribute(0, 4000, DOMAIN);
        private StringAttribute venue = new StringAttribute(0, 100, DOMAIN);
        private DateAttribute startDate = new DateAttribute(DOMAIN);
        private DateAttribute endDate = new DateAttribute(DOMAIN);
        private DateAttribute renewalDate = new DateAttribute(DOMAIN);
        private BoolAttribute fullTime = new BoolAttribute(DOMAIN);
        private EntityAttribute level = EmployeeUtilities.LookupAttribute("TrainingLevel", DOMAIN);
        private DoubleAttribute numberOfDay = new DoubleAttribute(0, 1000, 2, DOMAIN);
        private DoubleAttribute courseFee = new DoubleAttribute(0, double.MaxValue, 2, DOMAIN);
        private TrainingAbsences absences = new TrainingAbsences(DOMAIN);
        private TrainingStaffs staffs;

        /// <summary>A new course, which the next save inserts.</summary>
        public Training()
        {
        }

        /// <summary>
        /// Loads the course as the load (or save) procedure returns it: the course, its absences,
        /// the members of staff on it (with their places) and their absences. It is then a saved
        /// course.
        /// </summary>
        public void Load(DataTableCollection tables)
        {
            DataRow row = tables[TABLE_COURSE].Rows[0];
            SqlBinding.BindAttribute(row, "training_course_id", id);
            SqlBinding.BindAttribute(row, "title", title);
            SqlBinding.BindAttribute(row, "organiser", organiser);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "venue", venue);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
            SqlBinding.BindAttribute(row, "renewal_date", renewalDate);
            SqlBinding.BindAttribute(row, "full_time", fullTime);
            SqlBinding.BindAttribute(row, "training_level_id", level);
            SqlBinding.BindAttribute(row, "number_of_days", numberOfDay);
            SqlBinding.BindAttribute(row, "course_fees", courseFee);
            rowVersion = row.Table.Columns.Contains("rowversion") && !(row["rowversion"] is DBNull) ? row["rowversion"] : null;

            absences = new TrainingAbsences(DOMAIN);
            DataTable table = Employee.Table(tables, TABLE_COURSE_ABSENCES);
            if (table != null)
            {
                foreach (DataRow absenceRow in table.Rows)
                {
                    absences.Add(new TrainingAbsence(absenceRow));
                }
            }
            staffs = new TrainingStaffs(InformationDomainEnum.EmployeeTraining);
            table = Employee.Table(tables, TABLE_STAFF);
            if (table != null)
            {
                foreach (DataRow staffRow in table.Rows)
                {
                    EmployeeTrainings places = new EmployeeTrainings(InformationDomainEnum.EmployeeTraining);
                    places.Add(new EmployeeTraining(staffRow, Employee.Table(tables, TABLE_STAFF_ABSENCES)));
                    TrainingStaff trainingStaff = new TrainingStaff(new EmployeeSummary(staffRow), places);
                    trainingStaff.ClearChangeFlag();
                    staffs.Add(trainingStaff);
                }
            }
            state = EmployeeState.Unchanged;
        }

        /// <summary>New for a course not yet saved, else Unchanged or Modified.</summary>
        public EmployeeState State
        {
            get
            {
                if (state == EmployeeState.Unchanged && Changed())
                {
                    return EmployeeState.Modified;
                }
                return state;
            }
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>Checks the course; the errors found are listed in ValidationErrors.</summary>
        public bool Valid()
        {
            validationErrors = new ValidationErrors();
            return AbstractAttribute.Valid(this, validationErrors);
        }

        public ValidationErrors ValidationErrors { get { return validationErrors; } }

        public int ID { get { return id.Value; } }
        public string Title { get { return title.Value; } set { title.Value = value; } }
        public string Organiser { get { return organiser.Value; } set { organiser.Value = value; } }
        public string Description { get { return description.Value; } set { description.Value = value; } }
        public string Venue { get { return venue.Value; } set { venue.Value = value; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateTime StartDate { get { return startDate.Value; } set { startDate.Value = value; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
        public DateTime EndDate { get { return endDate.Value; } set { endDate.Value = value; } }
        public DateAttribute RenewalDateAttribute { get { return renewalDate; } }
        public DateTime RenewalDate { get { return renewalDate.Value; } set { renewalDate.Value = value; } }
        public bool FullTime { get { return fullTime.Value; } set { fullTime.Value = value; } }
        public DataLookup Level { get { return level.Value as DataLookup; } }
        public DoubleAttribute NumberOfDayAttribute { get { return numberOfDay; } }
        public double NumberOfDay { get { return numberOfDay.Value; } set { numberOfDay.Value = value; } }
        public DoubleAttribute CourseFeeAttribute { get { return courseFee; } }
        public double CourseFee { get { return courseFee.Value; } set { courseFee.Value = value; } }

        /// <summary>The row version the update checks against the stored course.</summary>
        public object RowVersion { get { return rowVersion; } }

        /// <summary>The days the course takes people out of work.</summary>
        public TrainingAbsences AbsencesAttribute { get { return absences; } }

        public TrainingStaffs Staffs
        {
            get { return staffs; }
            set { staffs = value; }
        }
    }

    /// <summary>A training course as a search lists it.</summary>
    public class TrainingSummary
    {
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.TrainingCourse);
        private StringAttribute title = new StringAttribute(InformationDomainEnum.TrainingCourse);
        private StringAttribute venue = new StringAttribute(InformationDomainEnum.TrainingCourse);
        private DateAttribute startDate = new DateAttribute(InformationDomainEnum.TrainingCourse);
        private DateAttribute endDate = new DateAttribute(InformationDomainEnum.TrainingCourse);

        public TrainingSummary(DataRow row)
        {
            SqlBinding.BindAttribute(row, "training_course_id", id);
            SqlBinding.BindAttribute(row, "title", title);
            SqlBinding.BindAttribute(row, "venue", venue);
            SqlBinding.BindAttribute(row, "start_date", startDate);
            SqlBinding.BindAttribute(row, "end_date", endDate);
        }

        public int ID { get { return id.Value; } }
        public string Title { get { return title.Value; } }
        public string Venue { get { return venue.Value; } }
        public DateAttribute StartDateAttribute { get { return startDate; } }
        public DateAttribute EndDateAttribute { get { return endDate; } }
    }

    /// <summary>Training courses as a search lists them.</summary>
    public class TrainingSummarys : List<TrainingSummary>
    {
    }
}
