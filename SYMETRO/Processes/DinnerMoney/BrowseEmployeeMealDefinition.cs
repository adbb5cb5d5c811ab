/*
 * Lets a caller search employee meal definitions by description and meal type and delete one of
 * them, through the stored procedures named in each method's DatabaseCommand attribute. The
 * constructor calls Cache.Populate and then fills the meal type list and an "Any" placeholder
 * type, which Browse puts in place of a null meal type. Delete runs only when the process is not
 * ReadOnly and CanUpdate holds. It reports the two registered delete exceptions through the
 * EmployeeMealDefinitionDeleteException delegate instead of letting them escape.
 */
namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using System.Data;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process BrowseEmployeeMealDefinition returns a list of Meals that match the specified search criteria.
	/// Methods are also present for other processes to delete.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class BrowseEmployeeMealDefinition : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseEmployeeMealDefinition";

		private EmployeeMealTypes		mealTypes;
		/// <summary>
		/// Placeholder built in fillLookups rather than read from the cache; its Code is the
		/// wildcard, so passing it to Browse sends a match-anything meal type.
		/// </summary>
		private EmployeeMealType		mealTypeAny;

		/// <summary>
		/// Optional handler; when none is attached, a caught delete exception is dropped and Delete
		/// simply returns false.
		/// </summary>
		public EmployeeMealDefinitionDeleteExceptionDelegate EmployeeMealDefinitionDeleteException;

		public EmployeeMealTypes MealTypes {
			get {
				return this.mealTypes;
			}
		}

		public EmployeeMealType MealTypeAny {
			get {
				return this.mealTypeAny;
			}
		}

		/// <summary>
		/// Whether the current user has permission to modify data in this process.
		/// </summary>
		public bool CanUpdate {
			get {
				return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyBasicSetups);
			}
		}

		private void onEmployeeMealDefinitionDeleteException(DatabaseException caught) {
			if (this.EmployeeMealDefinitionDeleteException != null) {
				this.EmployeeMealDefinitionDeleteException(caught);
			}
		}

		/// <summary>
		/// Static constructor, registering all possible exceptions this
		/// process can return.
		/// </summary>
		static BrowseEmployeeMealDefinition() {
			// Runs once, before the first instance or static member of the class is used, so both
			// delete exception types are registered before any Delete call can meet them.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BrowseEmployeeMealDefinition() {
			Cache.Populate();
			this.fillLookups();
		}

		private void fillLookups() {
			this.mealTypes = SYMETRO.Entities.DinnerMoney.Cache.EmployeeMealTypes;

			this.mealTypeAny = new EmployeeMealType();
			// Browse reads only Code from this object; the int.MaxValue ID, the description and
			// the Active flag are what callers see through MealTypeAny.
			this.mealTypeAny.EmployeeMealTypeIDAttribute.Value = int.MaxValue;
			this.mealTypeAny.Code = SYMETRO.Entities.Cache.WildcardAny;
			this.mealTypeAny.Description = SYMETRO.Entities.DinnerMoney.Cache.AnyText;
			this.mealTypeAny.Active = true;
		}

		/// <summary>
		/// Browse Dinner Meal Definitions.
		/// </summary>
		/// <param name="description">Description, can be wildcarded.</param>
		/// <param name="mealType">Meal Type, null implies "Any".</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseEmployeeMealDefinition_Browse")]
		public EmployeeMealDefinitionSummarys Browse(string description, EmployeeMealType mealType) {
			// A null or empty description is sent as the wildcard, the same as an explicit
			// match-anything search.
			if (string.IsNullOrEmpty(description)) {
				description = SYMETRO.Entities.Cache.WildcardAny;
			}

			if (mealType == null) {
				mealType = this.mealTypeAny;
			}

			IDbCommand command = this.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			// Both values pass through ReplaceWildcards before reaching the stored procedure,
			// including the placeholder's wildcard code.
			addCommandParameter(command, "@description", ReplaceWildcards(description));
			addCommandParameter(command, "@meal_type", ReplaceWildcards(mealType.Code));

			DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			return new EmployeeMealDefinitionSummarys(result);
		}

		/// <summary>
		/// Delete Dinner Meal Definitions.
		/// </summary>
		/// <param name="employeeMealDefinitionSummary">The definition to delete.</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseEmployeeMealDefinition_Delete")]
		public bool Delete(EmployeeMealDefinitionSummary employeeMealDefinitionSummary) {
			// Stays false on every path except a committed delete: read-only mode, no update
			// permission, a null summary or a caught delete exception all return false.
			bool deleted = false;

			if (!this.ReadOnly && this.CanUpdate && (employeeMealDefinitionSummary != null)) {
				IDbCommand command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				addCommandParameter(command, "@employee_meal_definition_id", employeeMealDefinitionSummary.MealDefinitionIDAttribute);
				addCommandParameter(command, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
				try {
					using (DatabaseTransaction transaction = new DatabaseTransaction()) {
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
						transaction.Commit();
						// Set only after Commit returns, so an exception thrown by Commit leaves
						// the result false.
						deleted = true;
					}
				}
				catch (DatabaseExceptionDeleteInUse caught) {
					// Only the in-use and ever-used exceptions are caught and forwarded; any other
					// exception propagates out of Delete.
					this.onEmployeeMealDefinitionDeleteException(caught);
				}
				catch (DatabaseExceptionDeleteEverUsed caught) {
					this.onEmployeeMealDefinitionDeleteException(caught);
				}
			}

			return deleted;
		}
	}
}
