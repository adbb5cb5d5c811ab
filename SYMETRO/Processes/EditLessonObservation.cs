/*
 * Loads, saves and prints one lesson observation record for a staff member. Load, or the lazy
 * LessonObservation property, supplies the observation. LoadStandardsAspects,
 * LoadMainObserverData, LoadEmployeeClassData and LoadClassAttendanceDetails fill in lookup data
 * and class counts, which are held in public fields for the caller. Save checks permission and
 * validity, uploads attached documents, then sends the details, other staff, other observers,
 * graded results and changed documents as XML parameters to one stored procedure inside a
 * transaction, and keeps the returned summary. GenerateXml writes the observation as report XML,
 * PredefinedReport loads the embedded XSLT stylesheet that renders it, and ApplicableGrades
 * decides the grade columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using SYMETRO.XMLServices;
using System.Xml.Xsl;
using System.IO;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    /// <summary>
    /// Implements IXmlReport through GenerateXml, PredefinedReports and PredefinedReport. The one
    /// observation in the lessonObservation field is shared by the save, XML-building and report
    /// methods, so it must exist before any of them runs.
    /// </summary>
    public sealed class EditLessonObservation:ProcessBase, IXmlReport
    {
        #region Members

        /// <summary>
        /// Role number that LoadMainObserverData passes, through a Role, to PersonBrowse.GetPersons
        /// to narrow the candidate observer list.
        /// </summary>
        private const int TEACHER_EMPLOYEE_ROLE= 65544;
        public const string PROCESS_NAME = "LessonObservationEdit";
        /// <summary>
        /// Added to the observation's validation errors when the document upload step fails, before
        /// any database call is made.
        /// </summary>
        private const string DOCUMENTS_FAILED_TO_SAVE = "Documents failed to save.";

        #region XML Constants
        
        /// <summary>
        /// Element and attribute names of the report XML; renaming one changes the structure that
        /// GenerateXml produces.
        /// </summary>
        private const string XML_STAFF_OBSERVATION_FORM = "SPStaffObservationForm";

        private const string XML_REPORT_HEADER1 = "ReportHeader";
        private const string XML_REPORT_HEADER2 = "SchoolDetails";
        private const string XML_REPORT_HEADER3 = "FormName";

        private const string XML_OBSERVATION_FORM = "ObservationForm";
        private const string XML_OBSERVATION_FORM_STAFF = "ObservationFormStaffs";
        private const string XML_OBSERVATION_FORM_OBSERVERS = "ObservationFormObservers";
        private const string XML_OBSERVATION_FORM_EVIDENCES = "ObservationFormEvidences";

        private const string XML_OBSERVATION_FORM_GRADE_DETAILS = "ObservationFormGradeDetails";

        #endregion

        /// <summary>
        /// Employee whose leaver status, own-details flag and admin flag decide CanUpdateRecord. It
        /// is null when the parameterless constructor is used, which makes CanUpdateRecord false
        /// and so blocks Save.
        /// </summary>
        private Employee m_Employee;

        private string m_StaffMemberName = string.Empty;
        /// <summary>
        /// Caps how many applicable grades become report columns and key entries. With ten grades,
        /// only the first seven are printed, and every row loop stops at the same count so cells
        /// stay under their headers.
        /// </summary>
        private const int MAXIMUM_GRADE_PRINT_COUNT = 7;

        /// <summary>
        /// Date used to select candidate main observers. It defaults to the day the object was
        /// built and is replaced by the observation date in LoadMainObserverData when that date is
        /// set.
        /// </summary>
        public DateTime effectivedate = DateTime.Today;
        private string className;

        /// <summary>
        /// Grades the caller supplies for the report; their order sets the column order of the
        /// results grid and of the key to grades.
        /// </summary>
        private AbstractCollection applicableGrades = new AbstractCollection();
        private LessonObservation lessonObservation;
        private LessonObservationSummary lessonObservationSummary;
        private PersonSummaryCollection mainObservers;

        /// <summary>
        /// Single-slot array returned by PredefinedReports; its index 0 lines up with m_Reports[0].
        /// </summary>
        private string[] m_ReportNames = new string[1];

        /// <summary>
        /// Embedded stylesheet file names, looked up by index in PredefinedReport.
        /// </summary>
        private readonly string[] m_Reports = new string[] { "ExportSPStaffObservationForm.xslt" };  
        private readonly string m_Report_Title = "Observation Form";
        /// <summary>
        /// Read from the cache when the object is constructed, so a later change of current school
        /// does not alter this report header.
        /// </summary>
        private readonly string m_School_Details = Cache.CurrentSchool.SchoolName;

        /// <summary>
        /// Set only by LoadEmployeeClassData, and only when the person id is above 0.
        /// </summary>
        public EmployeeClasses EmployeeClasses;
        /// <summary>
        /// Class counts filled by LoadClassAttendanceDetails; they stay 0 until a lookup returns
        /// exactly one row.
        /// </summary>
        public int ClassPresentCount = 0;
        public int ClassNORCount = 0;
        public int ClassMaleCount = 0;
        public int ClassFemaleCount = 0;
        public int ClassFSMCount = 0;
        public int ClassSENCount = 0;
        public int ClassPPICount = 0;

        #endregion
        public EditLessonObservation()
        {
        }

        public EditLessonObservation(Employee employee)
        {
            this.m_Employee = employee;
        }

        #region Properties

        /// <summary>
        /// True for an admin, or for a non-leaver whose process permissions hold the matching edit
        /// key: the own-record key when OwnDetails is set, otherwise the general one. With no
        /// employee it is false. Example: a leaver who is not an admin gets false, while the same
        /// leaver with IsSPAdmin gets true.
        /// </summary>
        public bool CanUpdateRecord
        {
            get
            {
                if (this.m_Employee != null)
                {
                    // The negated OR reads as "not a leaver and the permission key is present";
                    // IsSPAdmin then overrides both conditions.
                    return !(this.m_Employee.IsLeaver || !Cache.ProcessPermissions.Contains(this.m_Employee.OwnDetails ? "SPEditOwnLessonObservation" : "SPEditLessonObservation")) || this.m_Employee.IsSPAdmin;
                }
                return false;
            }
        }
        /// <summary>
        /// Printed in the form-name header and in the StaffMember element; it is empty until the
        /// caller sets it.
        /// </summary>
        public string StaffMemberName
        {
            get
            {
                return this.m_StaffMemberName;
            }
            set
            {
                m_StaffMemberName = value;
            }
        }

        /// <summary>
        /// Feeds only the Class element of the report, where null prints as empty.
        /// </summary>
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
            }
        }

        public AbstractCollection ApplicableGrades
        {
            get
            {
                return applicableGrades;
            }
            set
            {
                applicableGrades = value;
            }
        }

        /// <summary>
        /// Creates an empty observation on first access, so callers that never load one still get a
        /// non-null object to work with.
        /// </summary>
        public LessonObservation LessonObservation
        {
            get
            {
                if (this.lessonObservation == null)
                {
                    this.lessonObservation = new LessonObservation();
                }
                return this.lessonObservation; 
            }
        }

        /// <summary>
        /// Stays null until Save succeeds and reads the first row the stored procedure returns.
        /// </summary>
        public LessonObservationSummary LessonObservationSummary
        {
            get
            {
                return lessonObservationSummary;
            }
        }

        /// <summary>
        /// Null until LoadMainObserverData runs.
        /// </summary>
        public PersonSummaryCollection MainObservers
        {
            get
            {
                return this.mainObservers;
            }
        }

       

        #endregion

        #region Database Methods

        /// <summary>
        /// Replaces the current observation either way. An id above 0 builds it from the stored
        /// procedure's data set and returns true, while 0 or a negative id leaves a new empty
        /// observation and returns false. Example: Load(0) gives an empty record and false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_LessonObservation_Get")]
        public bool Load(int observationId)
        {
            bool success = false;

            if (observationId > 0)
            {
                IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_id", observationId);
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                this.lessonObservation = new LessonObservation(ds);

                success = true;
            }
            
            if (!success)
            {
                this.lessonObservation = new LessonObservation();
            }

            return success;
        }

        /// <summary>
        /// Fills the standard and aspect rows for a standard type from the first two result tables
        /// plus the cached performance grades. It creates an observation first if none exists and
        /// returns true whenever no exception is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.spm_pix_GetStandardsAspects")]
        public bool LoadStandardsAspects(int standard_Type)
        {
            bool success = false;
            
                IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@standard_type", standard_Type);
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                if (this.lessonObservation == null)
                {
                    this.lessonObservation = new LessonObservation();
                }
                // Expects at least two tables in the data set; indexing a missing second table
                // throws.
                this.lessonObservation.StandardObservations.Populate(ds.Tables[0].Select(), ds.Tables[1].Select(), SYMETRO.Entities.SPCache.GetPerformanceGrades());
                success = true;

                return success;
        }

        /// <summary>
        /// Reads the lessonObservation field directly rather than the lazy property, so an
        /// observation must already exist (through Load, LoadStandardsAspects or the property) or
        /// this throws. When the observation date is set, it becomes the effective date for the
        /// observer lookup.
        /// </summary>
        public void LoadMainObserverData(int exemployee_person_id)
        {
            if(!this.lessonObservation.ObservationDateAttribute.IsNull)
                effectivedate = Convert.ToDateTime(lessonObservation.ObservationDateAttribute.Value);
             
            PersonBrowse personbrowse = new PersonBrowse();
            Role rl=new Role("<Any suitable>",TEACHER_EMPLOYEE_ROLE);
            mainObservers = new PersonSummaryCollection();
            // Empty strings go in the first two search arguments, and the passed person id is
            // handed through unchanged.
            mainObservers = personbrowse.GetPersons("", "", rl, effectivedate, exemployee_person_id);
        }

        /// <summary>
        /// Runs the lookup for any id but replaces EmployeeClasses only when personID is above 0.
        /// Otherwise the field keeps whatever it held, which is null on a fresh object. The rows
        /// and columns of the first table go to Populate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_get_employee_class_data")]
        public void LoadEmployeeClassData(int personID, DateTime effectivDate)
        {
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", personID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectivDate);
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
            if (personID > 0)
            {
                EmployeeClasses = new EmployeeClasses();
                EmployeeClasses.Populate(ds.Tables[0].Rows, ds.Tables[0].Columns);
            }
        }

        /// <summary>
        /// Copies the seven counts from the single returned row into the public Class*Count fields.
        /// With no row, more than one row, or a personID of 0 or less, all counts keep their
        /// earlier values. A DBNull count column makes Convert.ToInt32 throw InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.sta_pix_get_employee_selected_class_details")]
        public void LoadClassAttendanceDetails(int personID, DateTime effective_date, int baseGroupId, int eventInstanceId)
        {
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", personID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effective_date);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_group_id", baseGroupId);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@event_instance_id", eventInstanceId);
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
            if (personID > 0 && ds.Tables[0].Rows.Count == 1)
            {
                ClassPresentCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_present"]);
                ClassNORCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_NOR"]);
                ClassMaleCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_male"]);
                ClassFemaleCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_female"]);
                ClassSENCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_SEN"]);
                ClassFSMCount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_FSM"]);
                ClassPPICount = Convert.ToInt32(ds.Tables[0].Rows[0]["count_PPI"]);
            }
        }

        

        /// <summary>
        /// Returns true only after the stored procedure ran, the transaction committed and the
        /// summary row was read. Failures are reported through lessonObservation.ValidationErrors
        /// rather than thrown: a failed upload adds the documents message, and any exception from
        /// the database step adds its own message. When ReadOnly, CanUpdateRecord or Valid stops
        /// it, it returns false without adding an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_LessonObservationEdit_Save")]
        public bool Save()
        {
            bool success = false;

            // Valid also confirms that lessonObservation is not null, so the member accesses below
            // only run with an observation present.
            if (!this.ReadOnly && this.CanUpdateRecord && this.Valid())
            {
                // Documents are uploaded before the database call, so a failed upload stops the
                // save and no XML is sent.
                if (!this.uploadObservationDocuments())
                {
                    this.lessonObservation.ValidationErrors.Add(new ValidationError(DOCUMENTS_FAILED_TO_SAVE, String.Empty, null));
                    return false;
                }

                IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_id", this.lessonObservation.ID);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", this.lessonObservation.PersonID);
                // Each XML builder returns null when its part is unchanged, so untouched sections
                // reach the procedure as null parameters.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_details_XML", this.getObservationSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_other_staff_XML", this.getObservationOtherStaffSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_other_observers_XML", this.getObservationOtherObserverSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_results_XML", this.getObservationResultsSaveXML());
                
                // The documents parameter is added only when documents changed; otherwise it is
                // left off the command entirely.
                if (this.lessonObservation.Documents.Changed())
                {
                    DatabaseXMLParameter documentsXmlValue = new DatabaseXMLParameter();
                    this.lessonObservation.Documents.GetSaveXMLContent(documentsXmlValue);
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@observation_staff_documents_XML", documentsXmlValue.XMLContent(Document.GetXMLColumnNames()));
                }

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);

                try
                {
                    // The stored procedure runs inside this transaction, which is committed before
                    // the returned summary row is read.
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
                        transaction.Commit();
                        // Expects at least one row in the first result table; an empty table
                        // throws and is caught below.
                        this.lessonObservationSummary = new LessonObservationSummary(ds.Tables[0].Rows[0]);
                        success = true;
                    }                        
                }

                catch (Exception ex)
                {
                    // The exception message itself becomes the validation error the caller sees.
                    this.lessonObservation.ValidationErrors.Add(new ValidationError(ex.Message, string.Empty, null));
                }
            }

            return success;
        }

        /// <summary>
        /// Always false here, so the ReadOnly check in Save never blocks a save.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region document upload

        /// <summary>
        /// Starts from true so the &amp;= leaves exactly the result of UploadDocuments. On failure
        /// it raises a warning status message with the interface-labelled text and returns false to
        /// Save.
        /// </summary>
        private bool uploadObservationDocuments()
        {
            bool uploadOk = true;
            string uploadFail = Cache.UserInterfaceLabel("Could not upload observation documents, save failed");
            uploadOk &= DocumentManagement.UploadDocuments(this.lessonObservation.Documents);

            if (!uploadOk)
            {
               Cache.StatusMessage(uploadFail, UserMessageEventEnum.Warning);

            }

            return uploadOk;
        }

    	#endregion
        #region Observation XML

        /// <summary>
        /// False when no observation has been created or loaded; otherwise defers to the
        /// observation's own validation.
        /// </summary>
        public bool Valid()
        {
            return this.lessonObservation != null && this.lessonObservation.Valid();
        }

        /// <summary>
        /// Returns null when the observation is Unchanged and reports no changes, so an untouched
        /// header sends no details. Otherwise it appends one row of 23 values whose order must
        /// match the 23 column names passed to XMLContent; adding or moving a value without its
        /// matching name shifts every later column.
        /// </summary>
        private string getObservationSaveXML()
        {
            DatabaseXMLParameter xmlValue = new DatabaseXMLParameter();

            if (this.lessonObservation.State != EmployeeState.Unchanged || this.lessonObservation.Changed())
            {
                 // Zero and null both map to null for the base group and event instance ids.
                 // Example: a base group of 0 is sent as null, while 12 is sent as 12.
                 xmlValue.AppendData(
                    this.lessonObservation.ObservationTypeAttribute.Value.ID,
                    this.lessonObservation.AppraisalPeriodAttribute.Value.ID,
                    this.lessonObservation.ObservationDateAttribute.Value,
                    this.lessonObservation.ObservationDurationAttribute.Value,
                    (this.lessonObservation.BaseGroupIdAttribute.IsNull) ? null: this.lessonObservation.BaseGroupIdAttribute.Value == 0 ? null:(int?)this.lessonObservation.BaseGroupIdAttribute.Value,
                    (this.lessonObservation.EventInstanceIdAttribute.IsNull)  ? null:this.lessonObservation.EventInstanceIdAttribute.Value == 0 ?null:(int?)this.lessonObservation.EventInstanceIdAttribute.Value,
                    (this.lessonObservation.SubjectsAttribute.IsNull) ? null : (int?)this.lessonObservation.SubjectsAttribute.Value.ID,
                    (this.lessonObservation.CountPresentAttribute.IsNull) ? null : (int?)this.lessonObservation.CountPresentAttribute.Value,
                    (this.lessonObservation.CountNORAttribute.IsNull) ? null : (int?)this.lessonObservation.CountNORAttribute.Value,
                    (this.lessonObservation.CountMaleAttribute.IsNull) ? null : (int?)this.lessonObservation.CountMaleAttribute.Value,
                    (this.lessonObservation.CountFemaleAttribute.IsNull) ? null : (int?)this.lessonObservation.CountFemaleAttribute.Value,
                    (this.lessonObservation.CountSENAttribute.IsNull) ? null : (int?)this.lessonObservation.CountSENAttribute.Value,
                    (this.lessonObservation.CountFSMAttribute.IsNull) ? null : (int?)this.lessonObservation.CountFSMAttribute.Value,
                    (this.lessonObservation.CountPPIAttribute.IsNull) ? null : (int?)this.lessonObservation.CountPPIAttribute.Value,
                    (this.lessonObservation.AbilityGroupAttribute.Value == null) ? (int?)null : this.lessonObservation.AbilityGroupAttribute.Value.ID,
                    (this.lessonObservation.MainObserverIdAttribute.IsNull) ? null : (int?)this.lessonObservation.MainObserverIdAttribute.Value,
                    (this.lessonObservation.ExternalObserverNameAttribute.Value == null) ? null : this.lessonObservation.ExternalObserverNameAttribute.Value,
                    this.lessonObservation.ExternalIdAttribute.Value,
                    (this.lessonObservation.AppraisalStatusAttribute.Value == null) ? null : (int?)this.lessonObservation.AppraisalStatusAttribute.Value.ID,
                    (this.lessonObservation.OverallGradeAttribute.Value == null) ? null : (int?)this.lessonObservation.OverallGradeAttribute.Value.ID,
                    (this.lessonObservation.ObservationSummaryAttribute.Value == null) ? null : this.lessonObservation.ObservationSummaryAttribute.Value,
                    this.lessonObservation.StandardTypeIdAttribute.Value,
                    EmployeeUtilities.ConvertStateToString(this.lessonObservation.State));

                return xmlValue.XMLContent("observation_type_id",
                    "appraisal_period_id",
                    "observation_date",
                    "observation_duration",
                    "base_group_id",
                    "event_instance_id",
                    "subject_id",
                    "present_count",
                    "NOR_count",
                    "male_count",
                    "female_count",
                    "SEN_count",
                    "FSM_count",
                    "PPI_count",
                    "ability_group_id",
                    "main_observer_id",
                    "external_observer",
                    "external_id",
                    "status_id",
                    "grade_id",
                    "observation_summary",
                    "standard_type_id",
                    "status");
            }

            return null;
        }

        /// <summary>
        /// Writes only other-staff rows whose state is neither Unchanged nor Modified. Each row
        /// carries the transaction id and guid, the staff id and the state as a status string.
        /// Returns null when the collection reports no change.
        /// </summary>
        private string getObservationOtherStaffSaveXML()
        {
            DatabaseXMLParameter xmlValue = new DatabaseXMLParameter();

            if (this.lessonObservation.OtherStaffs.Changed())
            {
                foreach (OtherPerson staff in this.lessonObservation.OtherStaffs.Value)
                {
                    if (staff.State != EmployeeState.Unchanged && staff.State != EmployeeState.Modified)
                    {
                        xmlValue.AppendData(
                            staff.TransactionIdAttribute.Value,
                            staff.TransactionGuidAttribute.Value,
                            staff.ID,
                            EmployeeUtilities.ConvertStateToString(staff.State));
                    }
                }


                return xmlValue.XMLContent("observation_id",
                        "observation_external_id",
                        "staff_id",
                        "status");
            }

            return null;
        }

        /// <summary>
        /// Follows the same pattern as the other-staff builder, with observer_id as the third
        /// column.
        /// </summary>
        private string getObservationOtherObserverSaveXML()
        {
            DatabaseXMLParameter xmlValue = new DatabaseXMLParameter();

            if (this.lessonObservation.OtherObservers.Changed())
            {
                foreach (OtherPerson observer in this.lessonObservation.OtherObservers.Value)
                {
                    if (observer.State != EmployeeState.Unchanged && observer.State != EmployeeState.Modified)
                    {
                        xmlValue.AppendData(
                            observer.TransactionIdAttribute.Value,
                            observer.TransactionGuidAttribute.Value,
                            observer.ID,
                            EmployeeUtilities.ConvertStateToString(observer.State));
                    }
                }
       
                return xmlValue.XMLContent("observation_id",
                        "observation_external_id",
                        "observer_id",
                        "status");
            }

            return null;
        }

        /// <summary>
        /// Flattens standards and their aspects into one table: a standard row carries aspect_id 0,
        /// and an aspect row carries its own standard and aspect ids. On a new observation every
        /// row is written; otherwise only changed rows are. The status column always takes the
        /// observation's state, not the row's.
        /// </summary>
        private string getObservationResultsSaveXML()
        {
            if (!this.isObservationResultSummaryChanged())
            {
                return null;
            }

            DatabaseXMLParameter xmlValue = new DatabaseXMLParameter();
            
            // Example: a new observation with two standards of three aspects each produces eight
            // rows, two with aspect_id 0 and six aspect rows.
            foreach(StandardObservation standardObservation in this.lessonObservation.StandardObservations)
            {
                object[] values = new object[5];

                if (standardObservation.State != EmployeeState.Unchanged || this.lessonObservation.State == EmployeeState.New)
                {
                    values[0] = standardObservation.EntityIDAttribute.Value;
                    values[1] = standardObservation.IDAttribute.Value;
                    values[2] = 0;
                    // A missing grade is sent as null so the grade column can be empty.
                    values[3] = (standardObservation.PerformanceGradeAttribute.Value == null)
                        ? null : (object)standardObservation.PerformanceGradeAttribute.Value.ID;
                    values[4] = EmployeeUtilities.ConvertStateToString(this.lessonObservation.State);
                    
                    xmlValue.AppendData(values);
                }

                foreach (AspectObservation aspectObservation in standardObservation.AspectObservations)
                {
                    if (aspectObservation.State != EmployeeState.Unchanged || this.lessonObservation.State == EmployeeState.New)
                    {
                        // A fresh array is created for each aspect row rather than refilling the
                        // standard's array.
                        values = new object[5];
                        values[0] = aspectObservation.EntityIDAttribute.Value;
                        values[1] = aspectObservation.StandardIdAttribute.Value;
                        values[2] = aspectObservation.IDAttribute.Value;                        
                        values[3] = (aspectObservation.PerformanceGradeAttribute.Value == null) 
                            ? null : (object)aspectObservation.PerformanceGradeAttribute.Value.ID;
                        values[4] = EmployeeUtilities.ConvertStateToString(this.lessonObservation.State);

                        xmlValue.AppendData(values);
                    }
                }
            }

            return xmlValue.XMLContent("entity_id",
                    "standard_id",
                    "aspect_id",
                    "grade_id",
                    "status");
        }

        /// <summary>
        /// Answers true as soon as any level changed: a new observation, the collection itself, any
        /// standard or any aspect. It returns false only after checking every row.
        /// </summary>
        private bool isObservationResultSummaryChanged()
        {
            if (this.lessonObservation.State == EmployeeState.New || this.lessonObservation.StandardObservations.State != EmployeeState.Unchanged)
            {
                return true;
            }

            foreach (StandardObservation standardObservation in this.lessonObservation.StandardObservations)
            {
                if (standardObservation.State != EmployeeState.Unchanged)
                {
                    return true;
                }

                foreach (AspectObservation aspectObservation in standardObservation.AspectObservations)
                {
                    if (aspectObservation.State != EmployeeState.Unchanged)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }


        #endregion

        #region IXmlReport Members

        #region write main XML for report

        /// <summary>
        /// Writes the root element with title, school and form-name attributes, then a Parameter
        /// element repeating them, then the observation form. Formatting is set on the caller's
        /// writer here, so it stays in effect for anything written with that writer afterwards.
        /// </summary>
        public void GenerateXml(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_STAFF_OBSERVATION_FORM);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteAttributeString(XML_REPORT_HEADER1, m_Report_Title);
        	writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
        	// m_StaffMemberName should be set before this call; otherwise the form name ends with
        	// an empty name.
        	writer.WriteAttributeString(XML_REPORT_HEADER3, "Observation Details for " + m_StaffMemberName);

        	writeLocalParameters(writer);
			generateXML_ObservationForm(writer, "Staff Observation Form");

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the sections inside ObservationForm in a fixed order: details, staff, observers,
        /// results with evidence, authorship, then the grade key.
        /// </summary>
        private void generateXML_ObservationForm(XmlTextWriter writer, string title)
        {
            writer.WriteStartElement(XML_OBSERVATION_FORM);
            writeDetails(writer);
            writeStaff(writer);
            writeObservers(writer);
            writeObservationResults(writer);
            writeAuthorDetails(writer);
			 writeGradeDetails(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Wraps a value in start and end tags. WriteString escapes markup characters, and a null
        /// value gives an empty element.
        /// </summary>
        private void writeElement(XmlTextWriter writer, string tagName, string value)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        #endregion
        #region predefined reports

        /// <summary>
        /// Puts the report title into the single slot and returns the shared array, so the caller
        /// sees one report, and index 0 selects m_Reports[0].
        /// </summary>
        public string[] PredefinedReports()
        {
            m_ReportNames.SetValue(m_Report_Title, 0);
            return m_ReportNames;
        }

        /// <summary>
        /// Loads the embedded stylesheet whose name is the resource namespace prefix plus the file
        /// name at iIndex. Any index other than 0 throws IndexOutOfRangeException, because
        /// m_Reports has one entry. XslTransform.Load reads the whole stylesheet, so the transform
        /// is complete before the using block disposes the stream.
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {
            Assembly myAssembly = GetType().Assembly;
            using (Stream myResourceStream = myAssembly.GetManifestResourceStream("SYMETRO.Processes.StaffReports."+m_Reports[iIndex]))
            {
                XslTransform myXslTransform = new XslTransform();
                myXslTransform.Load(new XmlTextReader(myResourceStream));
                return myXslTransform;
            }
        }

        #endregion
        #region private routine
        /// <summary>
        /// Text fields are word-wrapped at 35 characters, and missing lookups print as empty
        /// strings. A date of DateTime.MinValue also prints empty.
        /// </summary>
        private void writeDetails(XmlTextWriter writer)
        {
            writeElement(writer, "Type", this.lessonObservation.ObservationTypeAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.ObservationTypeAttribute.Value.Description, 35) : string.Empty);
            writeElement(writer, "AppraisalPeriod", this.lessonObservation.AppraisalPeriodAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.AppraisalPeriodAttribute.Value.Description, 35) : string.Empty);
            writeElement(writer, "ObservationDate", this.lessonObservation.ObservationDate != DateTime.MinValue ? this.lessonObservation.ObservationDate.ToShortDateString() : string.Empty);
            writeElement(writer, "Duration", ProcessUtilities.WordWrap(this.lessonObservation.ObservationDuration, 35));
            writeElement(writer, "Class", className != null ? ProcessUtilities.WordWrap(className, 35) : string.Empty);
            writeElement(writer, "Subject", this.lessonObservation.SubjectsAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.SubjectsAttribute.Value.Description, 35) : string.Empty);
            // A zero count prints blank only on a new record; a saved record prints its zero.
            // Example: a new record with CountPresent 0 gives an empty element, while an existing
            // one gives 0.
            writeElement(writer, "PresentCount", this.lessonObservation.CountPresent == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountPresent.ToString());
            writeElement(writer, "NORCount", this.lessonObservation.CountNOR == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountNOR.ToString());
            writeElement(writer, "MaleCount", this.lessonObservation.CountMale == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountMale.ToString());
            writeElement(writer, "FemaleCount", this.lessonObservation.CountFemale == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountFemale.ToString());
            writeElement(writer, "SENCount", this.lessonObservation.CountSEN == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountSEN.ToString());
            writeElement(writer, "FSMCount", this.lessonObservation.CountFSM == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountFSM.ToString());
            writeElement(writer, "PPICount", this.lessonObservation.CountPPI == 0 && this.lessonObservation.State == EmployeeState.New ? "" : this.lessonObservation.CountPPI.ToString());
            writeElement(writer, "Ability", this.lessonObservation.AbilityGroupAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.AbilityGroupAttribute.Value.Description, 35) : string.Empty);
        }

        /// <summary>
        /// Lists non-deleted other staff by chosen full name after the observed staff member's
        /// name.
        /// </summary>
        private void writeStaff(XmlTextWriter writer)
        {
            writeElement(writer, "StaffMember", m_StaffMemberName);

            writer.WriteStartElement(XML_OBSERVATION_FORM_STAFF);

            // Checks first for at least one non-deleted entry. When none exists, three empty rows
            // are written instead, so the section is never empty.
            if (this.lessonObservation.OtherStaffs.Cast<OtherPerson>().FirstOrDefault(o => o.State != EmployeeState.Deleted) != null)
            {

                foreach (OtherPerson person in this.lessonObservation.OtherStaffs.Cast<OtherPerson>().Where(o => o.State != EmployeeState.Deleted))
                {
                    writer.WriteStartElement("ObservationFormStaff");
                    writeElement(writer, "OtherStaffName", person.ChosenFullName);
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteStartElement("ObservationFormStaff");
                writeElement(writer, "OtherStaffName", string.Empty);
                writer.WriteEndElement();

                writer.WriteStartElement("ObservationFormStaff");
                writeElement(writer, "OtherStaffName", string.Empty);
                writer.WriteEndElement();

                writer.WriteStartElement("ObservationFormStaff");
                writeElement(writer, "OtherStaffName", string.Empty);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The main observer name is printed as is, and the external observer is wrapped at 40
        /// characters. Other observers follow the same rule as writeStaff: non-deleted entries, or
        /// three blank rows when there are none.
        /// </summary>
        private void writeObservers(XmlTextWriter writer)
        {
            writeElement(writer, "MainObserver", this.lessonObservation.MainObserverName != null ? this.lessonObservation.MainObserverName : string.Empty);
            writeElement(writer, "ExternalObserver", this.lessonObservation.ExternalObserverNameAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.ExternalObserverNameAttribute.Value, 40) : string.Empty);

            writer.WriteStartElement(XML_OBSERVATION_FORM_OBSERVERS);

            if (this.lessonObservation.OtherObservers.Cast<OtherPerson>().FirstOrDefault(o => o.State != EmployeeState.Deleted) != null)
            {
                foreach (OtherPerson person in this.lessonObservation.OtherObservers.Cast<OtherPerson>().Where(o => o.State != EmployeeState.Deleted))
                {
                    writer.WriteStartElement("ObservationFormObserver");
                    writeElement(writer, "OtherObserverName", person.ChosenFullName);
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteStartElement("ObservationFormObserver");
                writeElement(writer, "OtherObserverName", string.Empty);
                writer.WriteEndElement();

                writer.WriteStartElement("ObservationFormObserver");
                writeElement(writer, "OtherObserverName", string.Empty);
                writer.WriteEndElement();

                writer.WriteStartElement("ObservationFormObserver");
                writeElement(writer, "OtherObserverName", string.Empty);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a grid with a header row of Standard/Aspect plus up to seven grade codes. Below
        /// it come one DataRow per standard and a nested AspectDataRow per aspect, each with one
        /// cell per printed grade, holding a tick where the row's grade ID matches. The overall
        /// grade, evidence table and status follow the grid.
        /// </summary>
        private void writeObservationResults(XmlTextWriter writer)
        {
            writeElement(writer, "Summary", this.lessonObservation.ObservationSummaryAttribute.Value != null ? ProcessUtilities.WordWrap(this.lessonObservation.ObservationSummaryAttribute.Value, 90) : string.Empty);

            writer.WriteStartElement("ObservationResults");
            writeElement(writer, "ColumnHeader", "Standard/Aspect");
            int cnt = 0;

            foreach (PerformanceGrade performanceGrade in this.applicableGrades)
            {
                // Codes longer than four characters are cut. Example: a code of Outstanding prints
                // as Outs, while a code of Good prints unchanged.
                writeElement(writer, "ColumnHeader", performanceGrade.Code.Length>4?performanceGrade.Code.Substring(0,4):performanceGrade.Code);
                cnt++;
                if (cnt == MAXIMUM_GRADE_PRINT_COUNT)
                    break;
            }

            writer.WriteEndElement();

            writer.WriteStartElement("StandardAspects");
            foreach (StandardObservation standardObservation in this.lessonObservation.StandardObservations)
            {
                writer.WriteStartElement("DataRow");
                writeElement(writer, "StandardAspect", standardObservation.Name);
                // cnt is reset for each row so every row stops at the same grade as the header,
                // keeping cells under their columns.
                cnt = 0;
                foreach (PerformanceGrade performanceGrade in this.applicableGrades)
                {
                    // A standard with no grade gets an empty cell in every column.
                    if (standardObservation.PerformanceGrade !=null && standardObservation.PerformanceGrade.ID == performanceGrade.ID)
                    {
                        writeElement(writer, "StandardAspect", ProcessUtilities.TAG_FOR_HTML_TICK_STRING);
                    }
                    else
                    {
                        writeElement(writer, "StandardAspect", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                    }
                    cnt++;
                    if (cnt == MAXIMUM_GRADE_PRINT_COUNT)
                        break;
                }

                // The Aspects wrapper is written only when the standard has aspects.
                if (standardObservation.AspectObservations.Count > 0)
                {
                    writer.WriteStartElement("Aspects");

                    foreach (AspectObservation aspectObservation in standardObservation.AspectObservations)
                    {
                        writer.WriteStartElement("AspectDataRow");
                        writeElement(writer, "Aspect", aspectObservation.Name);
                        cnt = 0;
                        foreach (PerformanceGrade performanceGrade in this.applicableGrades)
                        {
                            if (aspectObservation.PerformanceGrade != null && aspectObservation.PerformanceGrade.ID == performanceGrade.ID)
                            {
                                writeElement(writer, "Aspect", ProcessUtilities.TAG_FOR_HTML_TICK_STRING);
                            }
                            else
                            {
                                writeElement(writer, "Aspect", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                            }
                            cnt++;
                            if (cnt == MAXIMUM_GRADE_PRINT_COUNT)
                                break;
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // The overall grade prints the grade's description, whereas the grid headers use the
            // codes.
            writeElement(writer, "OverallGrade", this.lessonObservation.OverallGradeAttribute.Value != null ? this.lessonObservation.OverallGradeAttribute.Value.Description : string.Empty);
            writeEvidences(writer);
            writeElement(writer, "ObservationStatus", this.lessonObservation.AppraisalStatusAttribute.Value != null ? this.lessonObservation.AppraisalStatusAttribute.Value.Description : string.Empty);
        }

        /// <summary>
        /// Writes five header cells, then five matching cells for each visible, non-deleted
        /// document: attachment name, summary, type, last modifier's name and last modification
        /// date. Missing values print as the empty tag.
        /// </summary>
        private void writeEvidences(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_OBSERVATION_FORM_EVIDENCES);

            writeElement(writer, "ColumnHeaderEvidence", "Attachment");
            writeElement(writer, "ColumnHeaderEvidence", "Summary");
            writeElement(writer, "ColumnHeaderEvidence", "Type");
            writeElement(writer, "ColumnHeaderEvidence", "Owner");
            writeElement(writer, "ColumnHeaderEvidence", "LastModifiedOn");

            writer.WriteEndElement();

            writer.WriteStartElement("EvidenceDocuments");

            foreach (Document document in this.lessonObservation.Documents.Cast<Document>().Where(d => d.Visible && !d.Deleted))
            {
                writer.WriteStartElement("DataRowEvidence");
                string fileName = document.AttachmentNameAttribute.Value != null ? document.AttachmentNameAttribute.Value : string.Empty;

                if (fileName != string.Empty)
                {
                    // Drops everything up to and including the first underscore, then wraps at 16.
                    // Example: 42_plan.docx prints as plan.docx; with no underscore, IndexOf gives
                    // -1, so the whole name is kept.
                    writeElement(writer, "EvidenceDocument", ProcessUtilities.WordWrap(fileName.Substring(fileName.IndexOf("_") + 1), 16));
                }
                else
                {
                    writeElement(writer, "EvidenceDocument", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                }

                // A null or whitespace-only summary prints the empty tag; otherwise the untrimmed
                // summary is wrapped at 15.
                writeElement(writer, "EvidenceDocument", document.SummaryAttribute.Value != null ? document.SummaryAttribute.Value.Trim()!=string.Empty? ProcessUtilities.WordWrap(document.SummaryAttribute.Value, 15): ProcessUtilities.TAG_FOR_EMPTY_STRING : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writeElement(writer, "EvidenceDocument", document.DocumentTypeAttribute.Value != null ? document.DocumentTypeAttribute.Value.Description : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                writeElement(writer, "EvidenceDocument", document.LastModifiedByNameAttribute.Value != null ? document.LastModifiedByNameAttribute.Value != string.Empty ? document.LastModifiedByNameAttribute.Value : ProcessUtilities.TAG_FOR_EMPTY_STRING : ProcessUtilities.TAG_FOR_EMPTY_STRING);
                if ((document.LastModificationDate).ToShortDateString() != string.Empty)
                {
                    writeElement(writer, "EvidenceDocument", document.LastModificationDate.ToShortDateString());
                }
                else
                {
                    writeElement(writer, "EvidenceDocument", ProcessUtilities.TAG_FOR_EMPTY_STRING);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Builds the key line as "code : description" pairs joined by semicolons, stopping at the
        /// same seven-grade limit as the columns. Example: grades A Good and B Fair give "A : Good;
        /// B : Fair".
        /// </summary>
        private void writeGradeDetails(XmlTextWriter writer)
        {
            int cnt = 0;
            StringBuilder sb = new StringBuilder();
            foreach (PerformanceGrade performanceGrade in this.applicableGrades)
            {
                if (cnt > 0)
                {
                    sb.Append("; ");
                }
                sb.Append(performanceGrade.Code + " : " + performanceGrade.Description.Trim());
                cnt++; 
                if (cnt == MAXIMUM_GRADE_PRINT_COUNT)
                    break;
            }
            writeElement(writer, "KeyToGrades", sb.ToString());
        }
        /// <summary>
        /// Created and updated dates are written as the strings the attributes hold, and null names
        /// print as empty.
        /// </summary>
        private void writeAuthorDetails(XmlTextWriter writer)
        {
            writeElement(writer, "CreatedBy", this.lessonObservation.CreatedByAttribute.Value != null ? this.lessonObservation.CreatedByAttribute.Value : string.Empty);
            writeElement(writer, "CreatedOn", this.lessonObservation.CreatedOnAttribute.Value);
            writeElement(writer, "LastUpdatedBy", this.lessonObservation.LastUpdatedByAttribute.Value != null ? this.lessonObservation.LastUpdatedByAttribute.Value : string.Empty);
            writeElement(writer, "LastUpdatedOn", this.lessonObservation.LastUpdatedOnAttribute.Value);
        }

        /// <summary>
        /// Writes a Parameter element carrying the same title, school and form name as the root
        /// attributes, with the title under ReportTitle rather than ReportHeader.
        /// </summary>
        private void writeLocalParameters(XmlTextWriter writer)
        {
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("ReportTitle", m_Report_Title);
            writer.WriteAttributeString(XML_REPORT_HEADER2, m_School_Details);
            writer.WriteAttributeString(XML_REPORT_HEADER3, "Observation Details for " + m_StaffMemberName);
            writer.WriteEndElement();
        }
        #endregion
        #endregion
    }
}
