/*
 * Loads a filtered set of students' FSM transitional-protection data through one stored procedure
 * and saves bulk changes through another, keeping the loaded rows as a change-tracked
 * StudentFSMTPs collection. Load must run before Save, because it records the request arguments
 * that Valid requires and builds the collection from the returned table. Save sends a collection's
 * XML with a meal date range and user ID, then copies the flag returned for each person back onto
 * the loaded collection and clears its change flag. Construction adds PROCESS_NAME to the dinner
 * money cache's processes in use, and UnRegisterProcessFromCache removes it.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// A class to encapsulate the editing process for global FSM/TP updates.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Required)]

    public class EditStudentFSMTPs : AbstractBrowseStudent
    {
        /// <summary>
        /// Set only by Load; while it is null Valid returns false, so Save does nothing before a
        /// successful Load.
        /// </summary>
        private SelectStudentsEventArgs currentRequestArgs;

        public DataTable DataTableFSMTP { get; private set; }

        public const String
          PROCESS_NAME = "DinnerMoney.EditStudentFSMTPs";


        /// <summary>
        /// Perform a static initialisation
        /// </summary>
        static EditStudentFSMTPs()
        {
            // Runs once per type load; Save catches this exception type and turns it into a
            // validation error instead of letting it propagate.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
        }


        /// <summary>
        /// Constructor filling all required elements
        /// </summary>
        public EditStudentFSMTPs()
        {
            LookupCache.Populate();

            // Every instance adds the same name, so the page is expected to call
            // UnRegisterProcessFromCache before it is destroyed.
            SYMETRO.Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
        }

        /// <summary>
        /// Are we allowed to execute?
        /// </summary>
        public static bool CanExecute
        {
            // Reads the same FSM update permission as CanUpdate, so both always give the same
            // answer; this one needs no instance.
            get { return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted((InformationDomainEnum)PersonInformationDomainName.FSM); }
        }

        /// <summary>
        /// Is the logged in user allowed to update?
        /// </summary>
        public bool CanUpdate
        {
            get { return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted((InformationDomainEnum)PersonInformationDomainName.FSM); }
        }

        /// <summary>
        /// The student FSM/TP data loaded for editing.
        /// </summary>
        public StudentFSMTPs StudentFSMTPs { get; private set; }
        

        /// <summary>
        /// Get the currently associated request (so as to refresh a list
        /// with save triggered from within the editing page)
        /// </summary>
        public SelectStudentsEventArgs CurrentRequestArgs
        {
            get { return currentRequestArgs; }
        }

        /// <summary>
        /// Are we valid?
        /// </summary>
        public bool Valid()
        {
            // All three must hold: a recorded request, a loaded collection, and that collection
            // passing its own validation.
            return (currentRequestArgs != null
                  && StudentFSMTPs != null
                  && StudentFSMTPs.Valid());
        }


        /// <summary>
        /// Have there been any changes?
        /// </summary>
        public Boolean Changed()
        {
            return (StudentFSMTPs != null
                  && StudentFSMTPs.Changed());
        }

        /// <summary>
        /// Load StudentFSMTPs as a CBE root by retrieving via a stored procedure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditStudentFSMTP_Load")]
        public Boolean Load(SelectStudentsEventArgs args)
        {
            // A null request returns false and leaves the previous request, table and collection
            // unchanged.
            if (args == null)
            {
                return false;
            }
            // Recorded before the query runs, so if retrieval throws, CurrentRequestArgs already
            // names the new request while StudentFSMTPs still holds the earlier data.
            currentRequestArgs = args;

            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = CommandType.StoredProcedure;

                addSharedCommandParameters(command, args);

                DataTableFSMTP = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

                StudentFSMTPs = new StudentFSMTPs(DataTableFSMTP);
                // Freshly loaded data counts as unchanged, so Changed reports only edits made
                // after this point.
                StudentFSMTPs.ClearChangeFlag();

                return true;
            }
        }

        /// <summary>
        /// Attempt to save our changes to the database.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_UnprocessFSM_Execute")]
        public Boolean Save(DateTime fromMealDate, DateTime toMealDate, StudentFSMTPs studentfsmtps, Boolean flgRemoveFSMTP)
        {
            Boolean success = false;
            // When read-only or invalid, no command is built and false is returned.
            if (!ReadOnly && Valid())
            {
                using (IDbCommand command = createDatabaseCommandFromAttribute())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    // Allows the bulk update up to 600 seconds rather than the provider's default
                    // timeout.
                    command.CommandTimeout = 600;


                    // The XML comes from the studentfsmtps argument, whereas Valid and the
                    // write-back below use the StudentFSMTPs property filled by Load.
                    DatabaseCommandCreator.addCommandParameter(command, "@student_xml", studentfsmtps.GetStudentFSMTPSaveXMLContent());
                    DatabaseCommandCreator.addCommandParameter(command, "@from_meal_date", fromMealDate);
                    DatabaseCommandCreator.addCommandParameter(command, "@to_meal_date", toMealDate);
                    DatabaseCommandCreator.addCommandParameter(command, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
                    DatabaseCommandCreator.addCommandParameter(command, "@remove_FSM_TP", flgRemoveFSMTP);

                    try
                    {
                        using (DatabaseTransaction transaction = new DatabaseTransaction())
                        {
                            DataTable returnedResults = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

                            // The returned rows are applied to the in-memory collection only after
                            // the commit has succeeded.
                            transaction.Commit();


                            // Each returned row is matched by person_id with a linear search of
                            // the loaded collection; only the first match is updated, and rows
                            // with no matching student are ignored.
                            foreach (DataRow drStudent in returnedResults.Rows)
                            {
                                foreach (StudentFSMTP studentfsmtp in StudentFSMTPs)
                                {
                                    if (studentfsmtp.ID == Convert.ToInt32(drStudent["person_id"]))
                                    {
                                        // Any value other than "F" sets the flag: "F" gives false,
                                        // while "T", an empty string or a DBNull value (whose
                                        // ToString is empty) all give true.
                                        studentfsmtp.FSMTransitionalProtection = (drStudent["fsm_transitional_protection"].ToString() == "F" ? false : true);
                                        break;
                                    }
                                }
                            }

                            // Marks the saved state as the new baseline, so Changed returns false
                            // after a successful save.
                            StudentFSMTPs.ClearChangeFlag();
                            success = true;
                        }
                    }
                    catch (DataBaseExceptionArithmeticOverflow exArithmeticOverflow)
                    {
                        // Commit was never reached; the overflow message becomes a validation
                        // error with an empty second argument and success stays false. Other
                        // exceptions propagate to the caller.
                        StudentFSMTPs.ValidationErrors.Add(new ValidationError(exArithmeticOverflow.Message, "", null));
                        
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Private helper that performs passing the default and search filter parameters.
        /// </summary>
        private void addSharedCommandParameters(IDbCommand command, SelectStudentsEventArgs args)
        {
            // Copied into locals because fillArguments takes each by ref and may replace them; the
            // request object itself is left unmodified.
            string surname = args.Surname;
            string forename = args.Forename;
            Boolean useDoubleMetaphone = args.UseDoubleMetaphone;
            StudentStatus status = args.Status;
            Entities.DinnerMoney.Tier tier = args.Tier;
            Entities.DinnerMoney.YearGroup yearGroup = args.YearGroup;
            Entities.DinnerMoney.RegistrationGroup registrationGroup = args.RegistrationGroup;
            Entities.DinnerMoney.House house = args.House;

            fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup,
                          ref house);

            // Each filter goes through ReplaceWildcards before binding, and the double-metaphone
            // flag is sent as 1 or 0 rather than a boolean.
            DatabaseCommandCreator.addCommandParameter(command, "@surname", ReplaceWildcards(surname));
            DatabaseCommandCreator.addCommandParameter(command, "@forename", ReplaceWildcards(forename));
            DatabaseCommandCreator.addCommandParameter(command, "@status", ReplaceWildcards(status.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@tier", ReplaceWildcards(tier.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@year_group", ReplaceWildcards(yearGroup.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@registration_group", ReplaceWildcards(registrationGroup.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@house", ReplaceWildcards(house.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@use_dm", (useDoubleMetaphone) ? 1 : 0);
        }

        /// <summary>
        /// Alter the current versions of the data structures to
        /// what they were when we loaded.
        /// </summary>
        public bool Undo()
        {
            // With nothing loaded there is nothing to restore, so false is returned.
            if (StudentFSMTPs != null)
            {
                StudentFSMTPs.UndoChanges();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove the process <see cref="PROCESS_NAME"/> from the
        /// global cache, this is used prior to destorying the page.
        /// </summary>
        public void UnRegisterProcessFromCache()
        {
            SYMETRO.Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
        }
    }
}
