/*
 * Edits a single training course held in one field, which Load, CreateTraining or Clear sets and
 * the staff methods then change in place. Save checks ReadOnly, validity and whether anything
 * changed. It then copies the course's absences onto newly added staff and calls insert or update,
 * depending on the entity's state. Insert and update send the course as stored-procedure
 * parameters plus XML, then reload the entity from the returned rows. Create and edit permissions
 * are worked out on first use and kept in static fields shared by every instance. The constructor
 * makes sure the employee cache is filled first.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class EditTraining : AbstractProcess
    {
        #region Private Fields

        /// <summary>
        /// The entity being edited, shared by every method here. It is null until Load, Clear or
        /// CreateTraining runs, and Save, Delete and Valid use it directly, so one of those must be
        /// called first. A successful insert or update may replace it with a freshly loaded
        /// instance.
        /// </summary>
        private SYMETRO.Entities.Training training;

        #endregion


        #region Static Constructor

        /// <summary>
        /// Adds the two exception types that Delete and update catch to the static registry on
        /// DatabaseException. This runs once, before the class is first used, not once per
        /// instance.
        /// </summary>
        static EditTraining()
        {
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionConcurrenceUpdate));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteTrainingCourse));
        }
        #endregion [Static Constructor]


        #region Constructors

        /// <summary>
        /// EmployeeCache.Populate only queries the database while the shared cache is not yet
        /// initialised, so creating many EditTraining instances costs one cache load.
        /// </summary>
        public EditTraining()
        {
            EmployeeCache.Populate();
        }

        #endregion [Constructors]


        #region Public Propterties

        /// <summary>
        /// Gets the Training.
        /// </summary>
        public SYMETRO.Entities.Training Training
        {
            get
            {
                // Returns the live instance held by the process, so edits made through it are what
                // Save later persists.
                return this.training;
            }
        }
        #endregion [Public Propterties]


        #region Public Methods

        /// <summary>
        /// Create a new Training.
        /// </summary>
        /// <param name="training">Training to create.</param>
        public void CreateTraining(SYMETRO.Entities.Training training)
        {
            // The instance is stored as given, with no validation or flag reset. Save later
            // chooses insert when its State is New and update otherwise.
            this.training = training;
        }


        /// <summary>
        /// Clears the Training to a default state.
        /// </summary>
        public void Clear()
        {
            // A blank Training with default values; its change flags are left as the constructor
            // sets them.
            this.training = new SYMETRO.Entities.Training();
        }


        /// <summary>
        /// Load the Training data with the given ID.
        /// </summary>
        /// <param name="trainingCourseID">ID of the Training to load.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditTraining_Load")]
        public void Load(int trainingCourseID)
        {
            // The command text comes from the DatabaseCommand attribute on this method, not from a
            // literal in the body.
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;


            DatabaseCommandCreator.addCommandParameter(command, "@training_course_id", trainingCourseID);

            // The procedure runs for any ID, including zero or negative ones, but its result is
            // only used further down when the ID is positive.
            DataSet resultSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

            this.training = new SYMETRO.Entities.Training();

            // For example, Load(0) discards the data set and leaves an empty Training, which works
            // like Clear followed by a flag reset.
            if (trainingCourseID > 0)
            {
                this.training.Load(resultSet.Tables);
                // The absence list follows the process's own ReadOnly setting, so a read-only
                // process also presents read-only absences.
                this.training.AbsencesAttribute.ReadOnly = base.ReadOnly;
            }
            // Marks freshly loaded data as unchanged. Calling Save straight after Load therefore
            // hits the "There are no changes to save" branch and returns false.
            this.training.ClearChangeFlags();
        }

        /// <summary>
        /// Deletes the current Training (if it has been loaded).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditTraining_Delete")]
        public void Delete()
        {
            // Without edit permission the call returns quietly, with no validation error and no
            // database call.
            if (!CanEditTraining())
                return;

            // Build up the SQL command.
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // Uses the ID of the training currently held, so a training must have been loaded
            // first.
            DatabaseCommandCreator.addCommandParameter(command, "@training_course_id", this.training.ID);
            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // Commit is only reached if the procedure returns without throwing.
                    SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                }
            }
            catch (DatabaseExceptionDeleteTrainingCourse e)
            {
                // A refusal from the delete procedure becomes a validation error on the entity,
                // and the training stays in memory. Any other exception propagates to the caller.
                training.ValidationErrors.Add(new SYMETRO.Entities.ValidationError(e.ErrorMessage, "", null));
            }
        }

        /// <summary>
        /// Saves the Training.
        /// </summary>
        /// <returns>True if saved, false otherwise.</returns>
        public bool Save()
        {
            bool res = false;

            // If the process is read-only or validation fails, Save returns false without adding a
            // message here. Any errors come from the entity's own Valid.
            if (!this.ReadOnly && this.Valid())
            {
                // Checked only after validation, so an unchanged but invalid training reports its
                // validation errors rather than "no changes".
                if (!Training.Changed())
                {
                    training.ValidationErrors.Add(new SYMETRO.Entities.ValidationError("There are no changes to save", "", null));
                    return false;
                }
                // Update Trainings Staff Absences
                UpdateStaffTrainingAbsences();

                // Only the New state inserts. Every other state, including None, goes to update,
                // which needs an ID and row version.
                if (SYMETRO.Entities.EmployeeState.New == Training.State)
                {
                    res = insert();
                }
                else
                {
                    res = update();
                }
            }

            return res;
        }

        #endregion [Public Methods]


        #region Private Methods

        /// <summary>
        /// Inserts this instance.
        /// </summary>
        /// <returns>True if saved, false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditTraining_Insert")]
        private bool insert()
        {
            // Without create permission this returns false with no message, so Save also returns
            // false.
            if (!CanCreateTraining())
                return false;

            bool res = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(command, "@title", this.training.Title);
            DatabaseCommandCreator.addCommandParameter(command, "@organiser", this.training.Organiser);
            DatabaseCommandCreator.addCommandParameter(command, "@description", this.training.Description);
            DatabaseCommandCreator.addCommandParameter(command, "@venue", this.training.Venue);
            // Null when the absence list as a whole is unchanged; otherwise it holds only the
            // absences that changed.
            DatabaseCommandCreator.addCommandParameter(command, "@xml_training_course_absence", getTrainingAbsencesSaveXML());



            // Optional values are added only when set, so an unset date or number leaves its
            // parameter off the command instead of sending a value.
            if (!this.training.StartDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@start_date", this.training.StartDate);

            if (!this.training.EndDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@end_date", this.training.EndDate);

            if (!this.training.RenewalDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@renewal_date", this.training.RenewalDate);

            DatabaseCommandCreator.addCommandParameter(command, "@full_time", this.training.FullTime);

            // A level whose ID is -1 is treated the same as no level, and the parameter is
            // omitted.
            if (this.training.Level != null)
                if (this.training.Level.IDAttribute.Value != -1)
                    DatabaseCommandCreator.addCommandParameter(command, "@training_level_id", this.training.Level.IDAttribute.Value);

            if (!this.training.NumberOfDayAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@number_of_days", this.training.NumberOfDay);

            if (!this.training.CourseFeeAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@course_fees", this.training.CourseFee);

            // Unlike the optional fields above, this parameter is always added, with null when the
            // training has no staff collection.
            string xmlStaffSaveString = this.training.Staffs == null ? null : this.training.Staffs.GetTrainingSaveXml();
            DatabaseCommandCreator.addCommandParameter(command, "@xml_staff_training", xmlStaffSaveString);

            string xmlStaffAbsenceSaveString = this.training.Staffs == null ? null : this.training.Staffs.GetTrainingAbsenceSaveXml();
            DatabaseCommandCreator.addCommandParameter(command, "@xml_staff_training_absence", xmlStaffAbsenceSaveString);

            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                DataSet resultset = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command, false);
                transaction.Commit();

                // When the procedure returns rows, the entity is rebuilt from them, which picks up
                // values such as the ID set by the database. With no rows, the existing object is
                // kept as it was.
                if (resultset.Tables[0].Rows.Count > 0)
                {
                    this.training = new SYMETRO.Entities.Training();
                    this.training.Load(resultset.Tables);
                    this.training.AbsencesAttribute.ReadOnly = base.ReadOnly;
                }

                // Clearing the flags makes a second Save without further edits report "no changes"
                // instead of inserting again.
                this.training.ClearChangeFlags();

                res = true;
            }


            return res;
        }


        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <returns>True if saved, false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditTraining_Update")]
        private bool update()
        {
            // Update needs edit permission, which is a looser rule than create (see
            // initialisePermission). A user may therefore be able to save an existing course but
            // not a new one.
            if (!CanEditTraining())
                return false;

            bool res = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(command, "@title", this.training.Title);
            // Unlike insert, update also sends the course ID and, further down, the row version.
            DatabaseCommandCreator.addCommandParameter(command, "@training_course_id", this.training.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@organiser", this.training.Organiser);
            DatabaseCommandCreator.addCommandParameter(command, "@description", this.training.Description);
            DatabaseCommandCreator.addCommandParameter(command, "@venue", this.training.Venue);
            DatabaseCommandCreator.addCommandParameter(command, "@xml_training_course_absence", getTrainingAbsencesSaveXML());



            if (!this.training.StartDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@start_date", this.training.StartDate);

            if (!this.training.EndDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@end_date", this.training.EndDate);

            if (!this.training.RenewalDateAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@renewal_date", this.training.RenewalDate);

            DatabaseCommandCreator.addCommandParameter(command, "@full_time", this.training.FullTime);

            if (this.training.Level != null)
                if (this.training.Level.IDAttribute.Value != -1)
                    DatabaseCommandCreator.addCommandParameter(command, "@training_level_id", this.training.Level.IDAttribute.Value);

            if (!this.training.NumberOfDayAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@number_of_days", this.training.NumberOfDay);

            if (!this.training.CourseFeeAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@course_fees", this.training.CourseFee);

            // Sent alongside the ID. A DatabaseExceptionConcurrenceUpdate raised by the call is
            // handled below rather than propagated.
            DatabaseCommandCreator.addCommandParameter(command, "@rowversion", this.training.RowVersion);

            string xmlStaffSaveString = this.training.Staffs == null ? null : this.training.Staffs.GetTrainingSaveXml();
            DatabaseCommandCreator.addCommandParameter(command, "@xml_staff_training", xmlStaffSaveString);

            string xmlStaffAbsenceSaveString = this.training.Staffs == null ? null : this.training.Staffs.GetTrainingAbsenceSaveXml();
            DatabaseCommandCreator.addCommandParameter(command, "@xml_staff_training_absence", xmlStaffAbsenceSaveString);

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    DataSet resultset = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command, false);
                    transaction.Commit();

                    // Same reload rule as insert: rows returned replace the entity, and no rows
                    // keep the current object.
                    if (resultset.Tables[0].Rows.Count > 0)
                    {
                        this.training = new SYMETRO.Entities.Training();
                        this.training.Load(resultset.Tables);
                        this.training.AbsencesAttribute.ReadOnly = base.ReadOnly;
                    }

                    this.training.ClearChangeFlags();

                    res = true;
                }
            }
            catch (DatabaseExceptionConcurrenceUpdate e)
            {
                // The user gets a warning status message and Save returns false. Because the
                // exception skips the reload and ClearChangeFlags, the in-memory edits and their
                // change flags are kept.
                SYMETRO.Entities.Cache.StatusMessage(e.ErrorMessage, SYMETRO.Entities.UserMessageEventEnum.Warning);
            }

            return res;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        public bool Valid()
        {

            // Validity is decided entirely by the entity; the process adds no checks of its own.
            if (!this.training.Valid())
            {
                return false;
            }

            return true;
        }
        #endregion [Private Methods]

        #region Permission control

        /// <summary>
        /// Static state shared by every EditTraining instance. Once initialised is true, no code in
        /// this class recomputes the two flags.
        /// </summary>
        private static bool initialised = false;
        private static bool canCreateTraining;
        private static bool canEditTraining;

        private static void initialisePermission()
        {
            SYMETRO.Entities.ProcessPermission pp = SYMETRO.Entities.Cache.ProcessPermissions.Item("EditTraining");

            // Access is denied when there is no permission entry, when the entry is read-only, or
            // when either the EditTraining or the ManageTraining process is unavailable.
            bool accessDenied = (pp == null || pp.ReadOnly || !SYMETRO.Entities.Cache.ProcessAvailable("EditTraining") || !SYMETRO.Entities.Cache.ProcessAvailable("ManageTraining"));
            // Both information domains must be viewable for either flag to be true.
            bool visiblePermitted = SYMETRO.Entities.Cache.InformationDomains.ViewPermitted(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining) && SYMETRO.Entities.Cache.InformationDomains.ViewPermitted(SYMETRO.Entities.InformationDomainEnum.TrainingCourse);

            // Creating needs update rights on both domains. For example, a user who can view both
            // but update only TrainingCourse gets canCreateTraining false.
            canCreateTraining = (!accessDenied && visiblePermitted && SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining) && SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.TrainingCourse));

            if ((pp != null) && (!pp.ReadOnly))
            {
                bool processPermitted = SYMETRO.Entities.Cache.ProcessAvailable("EditTraining");
            }
            // Editing needs update rights on either domain, so the same user as above gets
            // canEditTraining true.
            canEditTraining = (!accessDenied && visiblePermitted && (SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining) || SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.TrainingCourse)));
            // Set last, so the flag only reports initialised after both values have been assigned.
            initialised = true;

        }

        public static bool CanCreateTraining()
        {
            // Lazy initialisation: the first call from either check computes both flags.
            if (!initialised)

                initialisePermission();

            return canCreateTraining;


        }

        public static bool CanEditTraining()
        {

            // Shares the initialised flag with CanCreateTraining, so whichever check runs first
            // fills in both values.
            if (!initialised)

                initialisePermission();

            return canEditTraining;


        }

        private string getTrainingAbsencesSaveXML()
        {
            // A status of None on the list means nothing was added, changed or removed, so null is
            // returned and the parameter is sent as null.
            if (this.training.AbsencesAttribute.Status == SYMETRO.Entities.EmployeeState.None)
                return null;

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.TrainingAbsence absence in this.training.AbsencesAttribute.Value)
            {
                // Unchanged absences are skipped, so the XML carries only new, modified or deleted
                // rows.
                if (absence.Status != SYMETRO.Entities.EmployeeState.None)
                {
                    // Deleted rows send null for working days lost. Other rows send the current
                    // value, and an unset end date is sent as null in both cases.
                    if(absence.Status == SYMETRO.Entities.EmployeeState.Deleted)
                        xmlParameter.AppendData(absence.ID, absence.TrainingCourseId, absence.StartDate, absence.EndDateAttribute.IsNull ? null : (object)absence.EndDate, SYMETRO.Entities.EmployeeUtilities.ConvertStateToString(absence.Status),null);
                    else
                        xmlParameter.AppendData(absence.ID, absence.TrainingCourseId, absence.StartDate, absence.EndDateAttribute.IsNull ? null : (object)absence.EndDate, SYMETRO.Entities.EmployeeUtilities.ConvertStateToString(absence.Status), absence.WorkingDaysLost);

                }
            }

            // The six column names match, in order, the six values appended for each row above.
            return xmlParameter.XMLContent("training_course_absence_id", "training_course_id", "start_date", "end_date", "status", "working_days_lost");
        }

        private string getStaffTrainingAbsencesSaveXML(SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            foreach (SYMETRO.Entities.TrainingAbsence absence in this.training.AbsencesAttribute.Value)
            {
                // Appends each changed absence, including its person, to the caller's XML
                // parameter. The six values line up with the six column names passed to
                // XMLContent.
                if (absence.Status != SYMETRO.Entities.EmployeeState.None)
                    xmlParameter.AppendData(absence.ID, absence.TrainingCourseId, absence.PersonId, absence.StartDate, absence.EndDateAttribute.IsNull ? null : (object)absence.EndDate, SYMETRO.Entities.EmployeeUtilities.ConvertStateToString(absence.Status));
            }

            return xmlParameter.XMLContent("staff_training_absence_id", "staff_training_id", "person_id", "start_date", "end_date", "status");
        }
        #endregion

        #region Staff Related

        /// <summary>
        /// Add a EmployeeSummaryCollection to the Other Staff section
        /// </summary>
        /// <param name="staffs">EmployeeSummaryCollection to add.</param>        
        public void AddTrainingStaff(SYMETRO.Entities.EmployeeSummaryCollection staffs)
        {
            // A null or empty collection, or no current training, makes this a no-op with no
            // error.
            if (staffs == null)
                return;
            if (staffs.Count == 0)
                return;
            if (training == null)
                return;

            // The staff collection is created on demand, so a freshly cleared training can take
            // staff.
            if (training.Staffs == null)
                training.Staffs = new SYMETRO.Entities.TrainingStaffs(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining);

            foreach (SYMETRO.Entities.EmployeeSummary item in staffs)
            {
                // Each member goes through the single-staff overload, which skips anyone already
                // present.
                AddTrainingStaff(item);
            }
        }

        /// <summary>
        /// Add an EmployeeSummary to the Other Staff section
        /// </summary>
        public void AddTrainingStaff(SYMETRO.Entities.EmployeeSummary staff)
        {
            if (staff == null)
                return;

            if (training == null)
                return;

            if (training.Staffs == null)
                training.Staffs = new SYMETRO.Entities.TrainingStaffs(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining);

            // Duplicates are ignored quietly, so adding the same employee twice leaves one entry.
            if (training.Staffs.Exist(staff))
                return;

            //Create a new Employee Training record for the selected staff
            SYMETRO.Entities.EmployeeTraining employeeTraining = new SYMETRO.Entities.EmployeeTraining();
            employeeTraining.Status = SYMETRO.Entities.EmployeeState.New;
            employeeTraining.PersonId = staff.PersonID;
            // Linked to the course by its current ID, which a training not yet inserted takes from
            // its own default.
            employeeTraining.TrainingCourseID = training.ID;
            employeeTraining.Completed = false;
            employeeTraining.RowVersion = training.RowVersion;
            // An empty absence list, filled later by UpdateStaffTrainingAbsences when Save runs.
            employeeTraining.Absences = new SYMETRO.Entities.TrainingAbsences(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining);


            SYMETRO.Entities.EmployeeTrainings staffTraining = new SYMETRO.Entities.EmployeeTrainings(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining);
            staffTraining.Add(employeeTraining);
            training.Staffs.Add(new SYMETRO.Entities.TrainingStaff(staff, staffTraining));
        }

        /// <summary>
        /// Remove the selected staffs from Other Staff list
        /// </summary>
        public void RemoveTrainingStaff(SYMETRO.Entities.TrainingStaffs staffsToRemove)
        {
            if (staffsToRemove == null)
                return;
            // An empty removal list returns before the training or its staff are touched.
            if (staffsToRemove.Value.Count == 0)
                return;
            if (training == null)
                return;
            if (training.Staffs == null)
                return;

            // Nothing happens when the training or its staff collection is missing.
            training.Staffs.Remove(staffsToRemove);
        }
        #endregion Staff Related

        /// <summary>
        /// Update the Absences for Staff
        /// </summary>
        public void UpdateStaffTrainingAbsences()
        {
            // Each guard returns when there is nothing to copy: no training, no course absences,
            // or no staff.
            if (training == null)
                return;
            if (training.AbsencesAttribute.Value == null)
                return;
            if (training.AbsencesAttribute.Value.Count == 0)
                return;
            if (training.Staffs == null)
                return;
            if (training.Staffs.Value.Count == 0)
                return;

            bool found = false;

            // For each course absence, every staff member in the New state is checked. Each of
            // their trainings on the same course either has a matching absence updated or gets a
            // new copy. For example, two course absences and one new staff member with no absences
            // leaves that member with two new absences.
            foreach (SYMETRO.Entities.TrainingAbsence tAbsence in training.AbsencesAttribute.Value)
            {
                foreach (SYMETRO.Entities.TrainingStaff trainingStaff in training.Staffs.Value)
                {
                    // Only staff in the New state are synchronised; staff already saved keep their
                    // absences untouched.
                    if (trainingStaff.Status == SYMETRO.Entities.EmployeeState.New)
                    {
                        if (trainingStaff.StaffDetail != null && trainingStaff.StaffTrainingDetail != null &&
                            trainingStaff.StaffTrainingDetail.Value.Count > 0)
                        {
                            foreach (SYMETRO.Entities.EmployeeTraining empTraining in trainingStaff.StaffTrainingDetail.Value)
                            {
                                if (empTraining.TrainingCourseID == tAbsence.TrainingCourseId)
                                {
                                    // Reset for each matching employee training, so a match found
                                    // for one does not stop a copy being added to another.
                                    found = false; // Reset found - for multiple absences for the same staff

                                    if (empTraining.Absences != null && empTraining.Absences.Value.Count > 0)
                                    {
                                        foreach (SYMETRO.Entities.TrainingAbsence absence in empTraining.Absences.Value)
                                        {
                                            // A match needs the same course, the same person and
                                            // the same absence ID.
                                            if (absence.TrainingCourseId == tAbsence.TrainingCourseId &&
                                                absence.PersonId == empTraining.PersonId &&
                                                absence.ID == tAbsence.ID)
                                            {
                                                // After Assign copies the course absence's values,
                                                // the link to this staff training is set again and
                                                // the status is copied, so a deleted course absence
                                                // also marks the staff copy as deleted.
                                                absence.Assign(tAbsence);

                                                absence.StaffTrainingId = empTraining.ID;

                                                absence.Status = tAbsence.Status;

                                                found = true;
                                            }
                                        }
                                    }

                                    if (!found)
                                    {
                                        // Create new absence record for staff
                                        SYMETRO.Entities.TrainingAbsence newAbsence = new SYMETRO.Entities.TrainingAbsence();
                                        int tempId = newAbsence.ID;

                                        newAbsence.Assign(tAbsence);

                                        newAbsence.ID = tempId;

                                        newAbsence.StaffTrainingId = empTraining.ID;
                                        // Person and staff training are set after Assign so the
                                        // copy belongs to this employee rather than keeping the
                                        // course absence's values.
                                        newAbsence.PersonId = empTraining.PersonId;
                                        newAbsence.Status = SYMETRO.Entities.EmployeeState.New;

                                        // Covers staff trainings built elsewhere without an
                                        // absence list; AddTrainingStaff always supplies one.
                                        if (empTraining.Absences == null)
                                            empTraining.Absences = new SYMETRO.Entities.TrainingAbsences(SYMETRO.Entities.InformationDomainEnum.EmployeeTraining);

                                        empTraining.Absences.Add(newAbsence);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
