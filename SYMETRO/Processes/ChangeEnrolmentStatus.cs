/*
 * Loads one student's enrolment status for editing, saves a changed status together with a log
 * entry, and loads or saves the student's enrolment status log. Populate fills Student from a
 * stored procedure and makes the personal fields read-only, so only the status-related fields can
 * be edited. Save then writes the status and a log row in one transaction. LoadLog must run before
 * SaveLog, since SaveLog reads Log. Undo, Valid, ClearChangeFlags and Changed all act on Student,
 * so Student must be set before they are called.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication]
    public sealed class ChangeEnrolmentStatus: AbstractProcess, IValidateable
    {
        //public variables
        public StudentEnrolmentStatus Student;
        public EnrolmentStatusLogEntries Log { get; private set; }

        /// <summary>
        /// Status list taken from the second result table of Populate. It is filled only when the
        /// system is deemed to be a PRU, and getPruEnrolmentStatusList hands it out.
        /// </summary>
        private AbstractCollection _pruEnrolmentStatusList;

        //constructors
        public ChangeEnrolmentStatus()
            : base()
        {
            initialise();
            Student = new StudentEnrolmentStatus();
        }

        public ChangeEnrolmentStatus(IIDEntity student)
            : base()
        {
            initialise();
            // Student is null until Populate finds a row, and it stays null if no row comes back.
            Populate(student);
        }

        private void initialise()
        {
            LookupCache.Populate();
        }

        #region Public methods

        [DatabaseCommand("symetro.sta_pix_ChangeEnrolmentStatus_Populate")]
        public void Populate(IIDEntity des)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@PersonID", des.ID);

            DataSet res = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // A student is built only when the procedure returns at least two tables and the first
            // table has a row. Otherwise Student keeps what it held before: null after the
            // IIDEntity constructor, or an empty entity after the parameterless one.
            if (res.Tables.Count > 1 && res.Tables[0].Rows.Count > 0)
            {
                Student = new StudentEnrolmentStatus();
                if (SystemConfigurationCache.IsDeemedToBePRU)
                {
                    _pruEnrolmentStatusList = new DRAVITECEnrolmentStatuses(res.Tables[1]);
                    // For a PRU, the allowed status values come from the second table through this
                    // delegate. The delegate is wired before the row is loaded into Student.
                    Student.EnrolStatusAttribute.ValidValuesDelegate = getPruEnrolmentStatusList;
                }
                Student.Populate(res.Tables[0].Rows[0]);
            }
            if (Student != null)
            {
                // The loaded values count as unchanged, so Changed reports only edits made after
                // this point.
                Student.ClearChangeFlags();
                setReadOnlyAttributes();
            }
        }

        private AbstractCollection getPruEnrolmentStatusList()
        {
            return _pruEnrolmentStatusList;
        }
        private void setReadOnlyAttributes()
        {
            Student.SurnameAttribute.ReadOnly = true;
            Student.LegalSurnameAttribute.ReadOnly = true;
            Student.ForenameAttribute.ReadOnly = true;
            Student.ChosenNameAttribute.ReadOnly = true;
            Student.MiddleNameAttribute.ReadOnly = true;
            Student.DateOfBirthAttribute.ReadOnly = true;
            Student.BirthCertSeenAttribute.ReadOnly = true;
            Student.GenderAttribute.ReadOnly = true;
            Student.PhotoAttribute.ReadOnly = true;
            Student.PhotoIDAttribute.ReadOnly = true;
            Student.DateOfChangeAttribute.ReadOnly = true;
            Student.NoteAttribute.ReadOnly = true;
            Student.ProtectFromBulkDeletionAttribute.ReadOnly = true;
            Student.TitleAttribute.ReadOnly = true;
        }

        /// <summary>
        /// This method declares two commands, and each is picked by its ID when it is built.
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_ChangeEnrolmentStatus_Save", ID = "SAVE")]
        [DatabaseCommand("symetro.sta_pix_ChangeEnrolmentStatuslog_Save", ID = "WRITELOG")]
        public void Save()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute("SAVE");
            cmd.CommandType = CommandType.StoredProcedure;

            IDbCommand logCmd = createDatabaseCommandFromAttribute("WRITELOG");
            logCmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@PersonID", Student.ID);
            DatabaseCommandCreator.addCommandParameter(cmd, "@enrolStatus", Student.EnrolStatus.IDAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@reasonForDualRegistration",
                Student.ReasonForDualEnrolmentAttribute);

            DatabaseCommandCreator.addCommandParameter(logCmd, "@PersonID", Student.ID);
            DatabaseCommandCreator.addCommandParameter(logCmd, "@user_id", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(logCmd, "@changed_to_status", Student.EnrolStatus.Description);
            // The log records the transition: the attribute's previous value is the from-status
            // and the current status is the to-status.
            DatabaseCommandCreator.addCommandParameter(logCmd, "@changed_from_status",
                Student.EnrolStatusAttribute.PreviousValue.Description);
            DatabaseCommandCreator.addCommandParameter(logCmd, "@notes", Student.NoteAttribute);
            DatabaseCommandCreator.addCommandParameter(logCmd, "@studentDateOfChange", Student.DateOfChangeAttribute);

            try
            {
                // Both writes share one transaction, so the status change and its log row are
                // committed together. Change flags are cleared only after the commit succeeds.
                using (DatabaseTransaction trans = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(cmd, true);
                    Cache.CurrentDatabase.ExecuteNoResult(logCmd, true);
                    trans.Commit();
                    Student.ClearChangeFlags();
                }
            }
            catch (DatabaseException exDb)
            {
                // On a database failure the error is shown and Student's edits are rolled back
                // through Undo. Exception types other than DatabaseException are not caught here.
                Cache.StatusMessage(exDb.Message, UserMessageEventEnum.Error);
                Undo();
            }
        }

        public bool IsOnRollStatus(IIDCodeDescriptionEntity status)
        {
            // This is an exact, case-sensitive comparison against six codes. For example, a code
            // of Main returns true, while main or an empty code returns false.
            return status.Code == "On Roll" || status.Code == "Main"
                || status.Code == "Subsid" || status.Code == "F"
                || status.Code == "O" || status.Code == "Prev";
        }

        [DatabaseCommand("symetro.sta_pix_EnrolmentStatusLog_Load")]
        public void LoadLog(bool canEdit)
        {
            // Nothing is loaded when Populate found no student, and Log then keeps its previous
            // value.
            if (Student != null)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@student_id", Student.PersonIDAttribute);
                DataTable logData = Cache.CurrentDatabase.RetrieveDataTable(cmd);
                Log = new EnrolmentStatusLogEntries(logData);
                // When canEdit is false, the whole log is made read-only.
                Log.SetReadOnly(!canEdit);
            }
        }

        [DatabaseCommand("symetro.sta_pix_EnrolmentStatusLog_Save")]
        public void SaveLog()
        {
            // Log must already be set by LoadLog. The whole log is sent as one XML parameter, and
            // only when it validates.
            if (Log.Valid())
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@student_id", Student.ID);
                DatabaseCommandCreator.addCommandParameter(cmd, "@log_xml", Log.GetSaveXML());
                try
                {
                    using (DatabaseTransaction trans = new DatabaseTransaction())
                    {
                        Cache.CurrentDatabase.ExecuteNoResult(cmd);
                        trans.Commit();
                        Log.ClearChangeFlags();
                    }
                }
                catch (DatabaseException exDb)
                {
                    // Unlike Save, a failure here only reports the message and leaves the log's
                    // edits and change flags in place.
                    Cache.StatusMessage(exDb.Message, UserMessageEventEnum.Error);
                }
            }
        }

        #region SummaryObject overrides

        public void Undo()
        {
            Student.UndoChanges();
        }

        public bool Valid()
        {
            return Student.Valid();
        }

        public void ClearChangeFlags()
        {
            Student.ClearChangeFlags();
        }

        public bool Changed()
        {
            return Student.Changed();
        }

        #endregion

        #endregion
    }
}
