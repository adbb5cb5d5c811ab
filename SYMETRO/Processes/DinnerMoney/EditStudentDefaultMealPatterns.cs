/*
 * Loads and saves default meal patterns for the students matched by a set of search criteria. Load
 * keeps the criteria, sends them as parameters to a stored procedure and builds the patterns from
 * the returned table. Save sends the same criteria again along with the edited patterns as XML, so
 * Load must first have run with non-null criteria. The selected student status decides which XML
 * is saved. Undo, Valid, Changed and ClearChangeFlags all delegate to the loaded patterns and do
 * nothing harmful when none are loaded.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public class EditStudentDefaultMealPatterns : AbstractBrowseStudent
    {
        public const string PROCESS_NAME = "DinnerMoney.EditStudentDefaultMealPatterns";

        private StudentDefaultMealPatterns defaultMealPatterns;
        /// <summary>
        /// These are the criteria from the last Load call. Save reuses them so that it addresses
        /// the same set of students.
        /// </summary>
        private SelectStudentsEventArgs selectStudentsArgs;

        public EditStudentDefaultMealPatterns()
        {
            Processes.LookupCache.Populate();         
        }

        public bool CanUpdate
        {
            get { return Entities.Cache.InformationDomains.UpdatePermitted((int)InformationDomainEnum.StudentMealPattern); }
        }

        public StudentDefaultMealPatterns DefaultMealPatterns
        {
            get { return defaultMealPatterns; }
        }

        public SelectStudentsEventArgs SelectStudentsArgs
        {
            get { return selectStudentsArgs; }
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditStudentDefaultMealPatterns_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(SelectStudentsEventArgs args)
        {
            bool success = false;

            // The criteria are stored even when null, and Load then returns false without querying
            // the database.
            selectStudentsArgs = args;
            if (args != null)
            {
                // Get the command created as in the attribute.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addSharedCommandParameters(command);

                // Get the data.
                DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                defaultMealPatterns = new StudentDefaultMealPatterns(dataTable);
                ClearChangeFlags();
                success = true;
            }

            return success;
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditStudentDefaultMealPatterns_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool success = false;
            // A read-only process or invalid patterns skip the save, and Save returns false.
            if (!base.ReadOnly && Valid())
            {
                // Get the command created as in the attribute.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addSharedCommandParameters(command);
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
                // A null status, or status code C, sends both the last and the current pattern
                // XML. Any other status sends only the applicant pattern XML, under the same
                // default parameter name.
                if (selectStudentsArgs.Status == null ||selectStudentsArgs.Status.Code == "C")
                {
                    DatabaseCommandCreator.addCommandParameter(command, "@last_meal_pattern_XML", defaultMealPatterns.LastMealSaveXmlContent());
                    DatabaseCommandCreator.addCommandParameter(command, "@default_meal_pattern_XML", defaultMealPatterns.CurrentMealSaveXmlContent());
                }
                else
                {
                    DatabaseCommandCreator.addCommandParameter(command, "@default_meal_pattern_XML", defaultMealPatterns.ApplicantMealSaveXmlContent());
                }

                // No exception is caught here, so a failing procedure reaches the caller. The
                // edited patterns stay in place because they are replaced only after the commit.
                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    // Execute the process.
                    DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                    t.Commit();

                    defaultMealPatterns = new StudentDefaultMealPatterns(dataTable);
                    ClearChangeFlags();
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Reverts edits in place and returns true, or returns false when nothing has been loaded.
        /// </summary>
        public bool Undo()
        {
            if (defaultMealPatterns != null)
            {
                defaultMealPatterns.UndoChanges();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies each criterion out of the stored arguments into a local, so that fillArguments
        /// can replace the locals by reference without replacing the stored criteria.
        /// </summary>
        private void addSharedCommandParameters(IDbCommand command)
        {
            string surname = selectStudentsArgs.Surname;
            string forename = selectStudentsArgs.Forename;
            bool useDoubleMetaphone = selectStudentsArgs.UseDoubleMetaphone;
            StudentStatus status = selectStudentsArgs.Status;
            Entities.DinnerMoney.Tier tier = selectStudentsArgs.Tier;
            Entities.DinnerMoney.YearGroup yearGroup = selectStudentsArgs.YearGroup;
            Entities.DinnerMoney.RegistrationGroup registrationGroup = selectStudentsArgs.RegistrationGroup;
            Entities.DinnerMoney.House house = selectStudentsArgs.House;
            DateTime? effectiveDate = selectStudentsArgs.EffectiveDate;

            fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup, ref house);
            // A missing effective date means today. For example, a null date sends the current
            // date at midnight.
            if (effectiveDate == null) effectiveDate = DateTime.Today;

            // Codes are read from status, tier, year group, registration group and house, so each
            // of these must be non-null after fillArguments. Each text value passes through
            // ReplaceWildcards before it is sent.
            DatabaseCommandCreator.addCommandParameter(command, "@surname", ReplaceWildcards(surname));
            DatabaseCommandCreator.addCommandParameter(command, "@forename", ReplaceWildcards(forename));
            DatabaseCommandCreator.addCommandParameter(command, "@status", ReplaceWildcards(status.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@tier", ReplaceWildcards(tier.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@year_group", ReplaceWildcards(yearGroup.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@registration_group", ReplaceWildcards(registrationGroup.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@house", ReplaceWildcards(house.Code));
            DatabaseCommandCreator.addCommandParameter(command, "@effective_date", effectiveDate);
            // The double metaphone flag is sent as 1 or 0, not as a boolean.
            DatabaseCommandCreator.addCommandParameter(command, "@use_dm", useDoubleMetaphone ? 1 : 0);
        }

        public bool Valid()
        {
            return defaultMealPatterns != null && defaultMealPatterns.Valid();
        }

        public bool Changed()
        {
            return defaultMealPatterns != null && defaultMealPatterns.Changed();
        }

        public void ClearChangeFlags()
        {
            // This runs after each load and save so that fresh database data counts as unchanged.
            // It does nothing when no patterns are loaded.
            if (defaultMealPatterns != null) defaultMealPatterns.ClearChangeFlags();
        }
    }
}
