using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney

{
	/// <summary>
	/// Class and results interface for 
	/// the 'DinnerMoney.EditStudentBalances' process
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MayCall)]
	public class EditStudentBalances : AbstractBrowseStudent
	{
		public const string PROCESS_NAME = "DinnerMoney.EditStudentBalances";

		private StudentBalances studentBalances;

		/// <summary>
		/// Kept from Load and reused by Save, so Save writes back the same selection of pupils.
		/// </summary>
		private SelectStudentsEventArgs currentRequestArgs;

        /// <summary>
        /// Static constructor
        /// </summary>
        static EditStudentBalances()
        {
            // register version specific database exceptions
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
        }
		

		/// <summary>
		/// Constructor
		/// </summary>
		public EditStudentBalances()
		{
			// ensure that the cache has been populated;
			LookupCache.Populate();

			// Paired with UnRegisterProcessFromCache, which removes the entry again.
			Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
		}


        /// <summary>
        /// Query whether you are permitted to Update this process (single permission code for whole modify process)
        /// </summary>
        public bool CanUpdate
        {
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyModifyBalances); }
        }


        /// <summary>
        /// The student balances loaded by the last Load or Save - null if Load not called.
        /// </summary>
        public StudentBalances StudentBalances
        {
            get { return studentBalances; }
        }


        /// <summary>
        /// Copy of the argument of the Load method - null if Load not called.
        /// </summary>
        public SelectStudentsEventArgs CurrentRequestArgs
        {
            get { return currentRequestArgs; }
        }

        /// <summary>
        /// Is the DM Data valid?
        /// </summary>
        public bool Valid()
        {
            return currentRequestArgs != null && studentBalances != null && studentBalances.Valid();
        }

        /// <summary>
        /// Has the DM Data changed?
        /// </summary>
        public bool Changed()
        {
            return studentBalances != null && studentBalances.Changed();
        }


        /// <summary>
        /// Loads all the Balances given the argument.
        /// </summary>
        [DatabaseCommand("symetro.dyn_pix_EditStudentBalances_Load")]
        public bool Load(SelectStudentsEventArgs args)
        {
            // set up criteria
            currentRequestArgs = args;

            // currentRequestArgs is still overwritten with null here, so a following Valid()
            // returns false.
            if (args == null)
            {
                return false;
            }

            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = CommandType.StoredProcedure;

                addSharedCommandParameters(command, args);

                // retrieve the data
                DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                studentBalances = new StudentBalances(dataTable);
                // Freshly loaded balances count as unchanged.
                studentBalances.ClearChangeFlag();
            }

            return true;
        }

 
        /// <summary>
        /// Saves student balance details to the database based on the calling arguments. Clears the
        /// change flag after a successful save.
        /// </summary>
        [DatabaseCommand("symetro.dyn_pix_EditStudentBalances_Save")]
        public bool Save()
        {
            // default
            bool result = false;
            // Save is skipped while the process is read-only or invalid, including when Load has
            // not run.
            if (!ReadOnly && Valid())
            {
                String studentBalanceSaveXML = studentBalances.GetStudentBalanceSaveXMLContent();

                using (IDbCommand command = createDatabaseCommandFromAttribute())
                {
                    command.CommandType = CommandType.StoredProcedure;

                    addSharedCommandParameters(command, currentRequestArgs);
                    addCommandParameter(command, "@balances_xml", studentBalanceSaveXML);
                    addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

                    try
                    {
                        using (DatabaseTransaction transaction = new DatabaseTransaction())
                        {
                            // process the data
                            DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

                            // confirm database write
                            transaction.Commit();

                            // Rebuilt only after the commit; on overflow the edited balances stay
                            // in place with a validation error added.
                            studentBalances = new StudentBalances(dataTable);

                            // all data was updated
                            studentBalances.ClearChangeFlag();

                            result = true;
                        }
                    }
                    catch (DataBaseExceptionArithmeticOverflow ex)
                    {
                        // these database exceptions should be returned to the user in a gracefull manner
                        studentBalances.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                    }
                }
            }

            return result;
        }
		

		#region Private Methods

		/// <summary>
		/// Add parameters that are common to both Load and Save procedures
		/// </summary>
		private void addSharedCommandParameters(IDbCommand command, SelectStudentsEventArgs args)
		{
			// Get ready to pass the arguments to the stored procedure
			String surname = args.Surname;
			String forename = args.Forename;
			bool useDoubleMetaphone = args.UseDoubleMetaphone;
			StudentStatus status = args.Status;
			Entities.DinnerMoney.Tier tier = args.Tier;
			Entities.DinnerMoney.YearGroup yearGroup = args.YearGroup;
			Entities.DinnerMoney.RegistrationGroup registrationGroup = args.RegistrationGroup;
			Entities.DinnerMoney.House house = args.House;

			// fillArguments may replace the criteria values through ref before they are sent.
			fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup, ref house);
			
			// arguments for selecting students
			addCommandParameter(command, "@surname", ReplaceWildcards(surname));
			addCommandParameter(command, "@forename", ReplaceWildcards(forename));
			addCommandParameter(command, "@status", ReplaceWildcards(status.Code));
			addCommandParameter(command, "@tier", ReplaceWildcards(tier.Code));
			addCommandParameter(command, "@year_group", ReplaceWildcards(yearGroup.Code));
			addCommandParameter(command, "@registration_group", ReplaceWildcards(registrationGroup.Code));
			addCommandParameter(command, "@house", ReplaceWildcards(house.Code));
			addCommandParameter(command, "@use_dm", (useDoubleMetaphone) ? 1 : 0);
		}

		#endregion


		/// <summary>
		/// Undoes the changes made to the student balances.
		/// </summary>
		public bool Undo()
		{
			// undo changes to studentBalances
			if (studentBalances != null)
			{
				studentBalances.UndoChanges();
				return true;
			}
			else
			{
				return false;
			}
		}


		#region Updating Imterface

		/// <summary>
        /// removes this process from the ProcessesInUse table
		/// </summary>
		public void UnRegisterProcessFromCache()
		{
			Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
		}

		#endregion
	}
}
