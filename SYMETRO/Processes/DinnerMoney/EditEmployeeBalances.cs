using System;
using System.Data;


using SYMETRO;
using SYMETRO.Processes;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process used to retrieve/update employee balances.
	/// </summary>
	[ThirdPartyPublicationAttribute (ThirdPartyPublicationAttribute.enumType.Builder)]
	public class EditEmployeeBalances : AbstractBrowseEmployee
	{
		/// <summary>
		/// The unique identifying name for this process.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditEmployeeBalances";

		private EmployeeBalances employeeBalances = null;									
		private SelectEmployeesEventArgs currentRequestArgs = null;

		static EditEmployeeBalances()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
		}
		#region Constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public EditEmployeeBalances () : base ()
		{
			LookupCache.Populate ();
			Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
		}
		#endregion

		#region Properties
		/// <summary>
		/// User is able to make modifications.
		/// </summary>
		public bool CanUpdate
		{
			get
			{
				return Entities.Cache.InformationDomains.UpdatePermitted((int) InformationDomainEnum.PAProcess);
			}
		}

		/// <summary>
		/// The employee balances
		/// </summary>
		public EmployeeBalances EmployeeBalances
		{
			get
			{
				return employeeBalances;
			}
		}

		/// <summary>
		/// The arguments that the current EmployeeBalances was found from
		/// </summary>
		public SelectEmployeesEventArgs CurrentRequestArgs
		{
			get
			{
				return currentRequestArgs;
			}
		}
		#endregion
		#region Validation
		/// <summary>
		/// validates the emmployee balances object since the Process class is the controller in MVCP
		/// </summary>
		public bool Valid()
		{
			return (currentRequestArgs != null 
				&& employeeBalances != null
				&& employeeBalances.Valid());
		}

		/// <summary>
		/// Checks for any changes to be saved
		/// </summary>
		public bool Changed()
		{
			// changed if employee Balances available and has any changes based on any property
			// binding with datagrid
			return (employeeBalances != null && employeeBalances.Changed());
		}
		#endregion

		#region Database Methods
		/// <summary>
		/// Returns the employeeBalances for the supplied search args, if any
		/// </summary>
		/// <param name="args">the employee search arguments</param>
		/// <returns>false if no arguments were supplied</returns>
		[DatabaseCommand("symetro.dyn_pix_EditEmployeeBalances_Load")]
		public bool Load(SelectEmployeesEventArgs args)
		{
			// remember current request for viewing
			currentRequestArgs = args;

			if (args == null)
			{
				return false;
			}

			// load information
			using (IDbCommand dbCommand = createDatabaseCommandFromAttribute())
			{
				dbCommand.CommandType = CommandType.StoredProcedure;
				addSharedCommandParameters(dbCommand, args);
			
				DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
				employeeBalances = new EmployeeBalances(dataTable);

				employeeBalances.ClearChangeFlag();
			}
			return true;

		}
		/// <summary>
		/// Save the modified employee balances information.
		/// </summary>
		/// <returns>bool indicating success</returns>
		[DatabaseCommand("symetro.dyn_pix_EditEmployeeBalances_Save")]
		public bool Save()
		{
			if (this.ReadOnly == true || this.Valid() == false)
			{
				return false;
			}

			bool success = false;

			// Get xml content containing details to be saved
			string xml = employeeBalances.GetEmployeeBalanceSaveXMLContent();

			// save the information
			using (IDbCommand dbCommand = createDatabaseCommandFromAttribute())
			{
				dbCommand.CommandType = CommandType.StoredProcedure;
				addSharedCommandParameters(dbCommand, currentRequestArgs);

				DatabaseCommandCreator.addCommandParameter(dbCommand, "@balances_xml", xml);
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);

				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{

						DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

						transaction.Commit();
					
						employeeBalances = new EmployeeBalances(dataTable);
						employeeBalances.ClearChangeFlag();

						success = true;
					}
				}
				catch (DataBaseExceptionArithmeticOverflow aexception)
				{
					employeeBalances.ValidationErrors.Add(new ValidationError(aexception.Message, String.Empty, null));
				}
			}

			return success;
		}

		#endregion

		#region Utility
		/// <summary>
		/// fill in the information that can be shared between Load/Save
		/// </summary>
		/// <param name="command">the command to fill</param>
		/// <param name="args">the employee search arguments</param>
		private void addSharedCommandParameters(IDbCommand command, SelectEmployeesEventArgs args)
		{
			string surname = args.Surname;
			string forename = args.Forename;
			bool useDoubleMetaphone = args.UseDoubleMetaphone;
			EmployeeStatus status = args.Status;
			string staffCode = args.StaffCode;
			
			fillArguments(ref surname, ref forename, ref status, ref staffCode);

			DatabaseCommandCreator.addCommandParameter(command, "@surname", ReplaceWildcards(surname));
			DatabaseCommandCreator.addCommandParameter(command, "@forename", ReplaceWildcards(forename));
			DatabaseCommandCreator.addCommandParameter(command, "@status", ReplaceWildcards(status.Code));
			DatabaseCommandCreator.addCommandParameter(command, "@staff_code", ReplaceWildcards(staffCode));
			DatabaseCommandCreator.addCommandParameter(command, "@use_dm", useDoubleMetaphone == true ? 1 : 0);
		}

		/// <summary>
		/// Implementation detail - undo any changes that have been made without a save
		/// </summary>
		/// <returns>false if no balances are loaded</returns>
		public bool Undo()
		{
			if (employeeBalances != null)
				{
				employeeBalances.UndoChanges(); 
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deregister this process - allowing the user to start another edit process independently of this one.
		/// </summary>
		public void UnRegisterProcessFromCache()
		{
			Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
		}

		#endregion
	}

}
