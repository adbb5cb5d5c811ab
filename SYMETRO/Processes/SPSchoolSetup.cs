/*
 * Loads, holds and saves the school-level appraisal setup: periods, objectives, standards and a
 * show-salary-values flag, all held in an entity from SYMETRO.Entities. The constructor checks
 * process rights and registers four database exception types whose messages say a referenced item
 * cannot be deleted. LoadSPSetupDetails fills the entity from a seven-table result, and callers
 * edit it through SPSetUp. Save sends the entity's XML back in a transaction and refills it from
 * the returned tables. Undo, Valid, Changed and ClearChangeFlags pass straight through to the
 * entity.
 */
using System.Data;
using SYMETRO.Entities;
using System;
//
//	SPSchoolSetup.cs
//	Provides the domain logic for the SPM school Setup SSP
//

namespace SYMETRO.Processes
{
    public sealed class SPSchoolSetup : ProcessBase
    {
        #region private classes

        /// <summary>
        /// Each nested exception replaces the message with a user-interface label and pairs its
        /// type with one error number through the static ExceptionID; the constructor ignores
        /// errorParameters.
        /// </summary>
        private class DatabaseExceptionAppraisalPeriodIsReferenced : DatabaseException
        {
            public DatabaseExceptionAppraisalPeriodIsReferenced(string[] errorParameters)
            {
            }

            public override string Message
            {
                get
                {
                    return Cache.UserInterfaceLabel("An Appraisal Period that is referenced can not be deleted");
                }
            }

            public static int ExceptionID = EXCEPTION_APPRAISALPERIOD_REFERENCED;
        }

        private class DatabaseExceptionSchoolObjectiveIsReferenced : DatabaseException
        {
            public DatabaseExceptionSchoolObjectiveIsReferenced(string[] errorParameters)
            {
            }

            public override string Message
            {
                get
                {
                    return Cache.UserInterfaceLabel("A Whole School Objective that is referenced can not be deleted.");
                }
            }

            public static int ExceptionID = EXCEPTION_SCHOOLOBJECTIVE_REFERENCED;
        }

        private class DatabaseExceptionStandardAspectIsReferenced : DatabaseException
        {
            public DatabaseExceptionStandardAspectIsReferenced(string[] errorParameters)
            {
            }

            public override string Message
            {
                get
                {
                    return Cache.UserInterfaceLabel("A standard aspect that is referenced can not be deleted.");
                }
            }

            public static int ExceptionID = EXCEPTION_STANDARDASPECT_REFERENCED;
        }

        private class DatabaseExceptionProfessionalStandardIsReferenced : DatabaseException
        {
            public DatabaseExceptionProfessionalStandardIsReferenced(string[] errorParameters)
            {
            }

            public override string Message
            {
                get
                {
                    return Cache.UserInterfaceLabel("A professional standard that is referenced can not be deleted.");
                }
            }

            public static int ExceptionID = EXCEPTION_PROFESSIONALSTANDARD_REFERENCED;
        }

        #endregion

        #region private constants
        //exceptions
        const int EXCEPTION_APPRAISALPERIOD_REFERENCED = 130611;
        const int EXCEPTION_SCHOOLOBJECTIVE_REFERENCED = 130612;
        const int EXCEPTION_STANDARDASPECT_REFERENCED = 130613;
        const int EXCEPTION_PROFESSIONALSTANDARD_REFERENCED = 130614;

        /// <summary>
        /// Save throws unless the procedure returns exactly this many tables, and
        /// LoadSPSetupDetails populates nothing when the count differs.
        /// </summary>
        const int TABLE_SETUP_POPULATE_COUNT = 7; //FIXED for tables returned SPSchoolSetup_Load/Save

        const string PROCEDURE_LOAD_SETUPDETAILS = "symetro.spm_pix_Setup_Load";
        const string PROCEDURE_SAVE_SETUPDETAILS = "symetro.spm_pix_Setup_Save";
        const string PROCESS_EXCEPTION = "You do not have rights to setup SP Defaults";

        public const string PROCESS_NAME_EDIT = "SPEditSchoolSetup";
        public const string PROCESS_NAME_VIEW = "SPViewSchoolSetup";
        #endregion

        #region private variables

        /// <summary>
        /// True when the edit process is available to the current user; Save does nothing without
        /// it.
        /// </summary>
        private bool m_EditingPermitted;

        /// <summary>
        /// Set once in the constructor; true unless an edit permission exists, that permission is
        /// not read-only, and editing is permitted.
        /// </summary>
        private readonly bool m_ReadOnly;

        /// <summary>
        /// The entity used by load, save and the pass-through methods; replacing it through SPSetUp
        /// makes later calls work on the new instance.
        /// </summary>
        private SYMETRO.Entities.SPSchoolSetup m_SpmSchoolSetup = new SYMETRO.Entities.SPSchoolSetup();

        #endregion

        #region public properties/methods

        public SPSchoolSetup()
        {
            // Either the view or the edit process is enough to construct this class; with neither,
            // ProcessUnavailableException is thrown before anything is registered.
            if (!Cache.ProcessAvailable(PROCESS_NAME_VIEW) && !Cache.ProcessAvailable(PROCESS_NAME_EDIT))
            {
                throw (new ProcessUnavailableException(PROCESS_EXCEPTION));
            }

            // Registers the nested exception types with DatabaseException each time an instance is
            // constructed.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionAppraisalPeriodIsReferenced));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionSchoolObjectiveIsReferenced));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionStandardAspectIsReferenced));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionProfessionalStandardIsReferenced));

            m_EditingPermitted = Cache.ProcessAvailable(PROCESS_NAME_EDIT);
            ProcessPermission permission = Cache.ProcessPermissions.Item(PROCESS_NAME_EDIT);
            m_ReadOnly = Cache.ProcessAvailable(PROCESS_NAME_EDIT);
            // Final value: read-only when there is no edit permission entry, when that entry is
            // read-only, or when the edit process is unavailable.
            m_ReadOnly = permission == null || permission.ReadOnly || !m_EditingPermitted;
        }

        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
        }

        public bool IsEditPermitted
        {
            get
            {
                return m_EditingPermitted;
            }
        }

        /// <summary>
        /// Runs the load procedure with today's date as the effective date and fills the entity
        /// from the returned tables by position.
        /// </summary>
        [DatabaseCommandAttribute(PROCEDURE_LOAD_SETUPDETAILS)]
        public void LoadSPSetupDetails()
        {
            DataSet dataSet = null;

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@effective_date", DateTime.Today);
            dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
            // Nothing is populated unless exactly seven tables come back; table 0 must then hold
            // at least one row for the default period.
            if (dataSet.Tables.Count == TABLE_SETUP_POPULATE_COUNT)
            {
                //default setup
                m_SpmSchoolSetup.PopulateDefaultPeriod(dataSet.Tables[0].Rows[0]);

                //periods
                m_SpmSchoolSetup.PopulatePeriods(dataSet.Tables[2]);

                //objectives
                m_SpmSchoolSetup.PopulateObjectives(dataSet.Tables[3]);

                //Show salary values
                if (dataSet.Tables[6].Rows.Count == 1)
                {
                    // Only a single row in table 6 sets the flag from data; no rows or several
                    // rows reset it to false.
                    m_SpmSchoolSetup.PopulateShowSalaryValues(dataSet.Tables[6].Rows[0]);
                }
                else
                {
                    m_SpmSchoolSetup.ShowSalaryValuesAttribute.Value = false;
                }

                //standards
                m_SpmSchoolSetup.PopulateStandards(dataSet.Tables[4], dataSet.Tables[5]);
            }
        }

        /// <summary>
        /// Saves only when the entity has changes, passes validation and editing is permitted;
        /// otherwise it returns false without calling the database.
        /// </summary>
        [DatabaseCommandAttribute(PROCEDURE_SAVE_SETUPDETAILS)]
        public bool Save()
        {
            bool success = false;
            if (m_SpmSchoolSetup.Changed() && m_SpmSchoolSetup.Valid() && m_EditingPermitted)
            {

                try
                {
                    // The procedure runs inside the transaction, which is committed before the
                    // returned tables are checked.
                    using (DatabaseTransaction transAction = new DatabaseTransaction())
                    {
                        IDbCommand dbCommand = createDatabaseCommandFromAttribute();
                        dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
                        addCommandParameter(dbCommand, "@appraisalPeriodsXML", m_SpmSchoolSetup.SPAppraisalPeriods.GetXMLForSaving());
                        addCommandParameter(dbCommand, "@objectivesXML", m_SpmSchoolSetup.SPObjectives.GetXMLForSaving());
                        addCommandParameter(dbCommand, "@standardsXML", m_SpmSchoolSetup.SPStandards.GetXMLForSaving());
                        addCommandParameter(dbCommand, "@show_salary_values", m_SpmSchoolSetup.ShowSalaryValuesAttribute.Value ? 1 : 0);
                        DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

                        transAction.Commit();

                        // A wrong table count raises ArgumentException after the commit; it is not
                        // a DatabaseException, so it propagates out of Save instead of appearing
                        // as a status message.
                        if (dataSet.Tables.Count != TABLE_SETUP_POPULATE_COUNT)
                        {
                            throw new ArgumentException(TABLE_SETUP_POPULATE_COUNT.ToString() + " tables must be returned from the stored procedure.");
                        }

                        // Refills the entity from the returned tables in the same layout as
                        // LoadSPSetupDetails, except that the default period in table 0 is not
                        // re-read, then refreshes SPCache.
                        if (dataSet.Tables.Count == TABLE_SETUP_POPULATE_COUNT)
                        {
                            //periods
                            m_SpmSchoolSetup.PopulatePeriods(dataSet.Tables[2]);

                            //objectives
                            m_SpmSchoolSetup.PopulateObjectives(dataSet.Tables[3]);

                            //Show salary values
                            if (dataSet.Tables[6].Rows.Count == 1)
                            {
                                m_SpmSchoolSetup.PopulateShowSalaryValues(dataSet.Tables[6].Rows[0]);
                            }
                            else
                            {
                                m_SpmSchoolSetup.ShowSalaryValuesAttribute.Value = false;
                            }

                            //standards
                            m_SpmSchoolSetup.PopulateStandards(dataSet.Tables[4], dataSet.Tables[5]);

                            SPCache.Repopulate();
                        }
                        success = true;
                    }
                }
                catch (DatabaseException ex)
                {
                    // Database errors, including the registered referenced-item exceptions, are
                    // shown as an error status message, and Save returns false.
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }

            }
            return success;
        }

        public SYMETRO.Entities.SPSchoolSetup SPSetUp
        {
            get
            {
                return m_SpmSchoolSetup;
            }
            set
            {
                m_SpmSchoolSetup = value;
            }
        }

        /// <summary>
        /// Reverts the entity's unsaved changes and posts an empty information status message.
        /// </summary>
        public void Undo()
        {
            m_SpmSchoolSetup.UndoChanges();
            Cache.StatusMessage("", UserMessageEventEnum.Information);
        }

        public bool Valid()
        {
            return m_SpmSchoolSetup.Valid();
        }

        public void ClearChangeFlags()
        {
            m_SpmSchoolSetup.ClearChangeFlags();
        }

        /// <summary>
        /// Changed and Valid are the same checks Save applies before it writes.
        /// </summary>
        public bool Changed()
        {
            return m_SpmSchoolSetup.Changed();
        }

        #endregion
    }//end class SPSchoolSetup

}//end namespace
