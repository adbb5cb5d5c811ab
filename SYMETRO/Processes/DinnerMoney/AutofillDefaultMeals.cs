namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using System.Data;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process Autofill Default Meals for the specified date.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class AutofillDefaultMeals : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.AutofillDefaultMeals";

		/// <summary>
		/// Flags: Students | Employees (value 3) fills both roles in one call.
		/// </summary>
		[Flags]
		public enum Role {
			Students	= 1,
			Employees	= 2
		}

		/// <summary>
		/// Whether the current user has permission to use this process.
		/// </summary>
		public static bool CanExecute {
			// Either role's update permission is enough; Execute itself does not check which roles
			// were requested.
			get {
				return 
					SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyStudents) ||
					SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyEmployees);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AutofillDefaultMeals() {
			Cache.Populate();
		}

		/// <summary>
		/// Autofill default meals for all students or employees - as
		/// specified by the role argument.
		/// </summary>
		/// <param name="mealDate">The date to update.</param>
		/// <param name="role">The target role - students, employees or both.</param>
		[DatabaseCommand("symetro.dyn_pix_AutofillDefaultMeals_Execute")]
		public void Execute(DateTime mealDate, Role role) {
			// A read-only process does nothing and gives no indication of it.
			if (!this.ReadOnly) {
				IDbCommand command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				addCommandParameter(command, "@meal_date", mealDate);
				// Each flag becomes a 0/1 parameter; a role value of 0 sends both as 0.
				addCommandParameter(command, "@students", ((role & Role.Students) == 0) ? 0 : 1);
				addCommandParameter(command, "@employees", ((role & Role.Employees) == 0) ? 0 : 1);

				using (DatabaseTransaction transaction = new DatabaseTransaction()) {
					SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
					transaction.Commit();
				}
			}
		}
	}
}
