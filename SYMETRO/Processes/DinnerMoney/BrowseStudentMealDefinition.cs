/*
 * Lets a caller search student meal definitions by description, meal type and base group, and
 * delete one of them, through the stored procedures named in each method's DatabaseCommand
 * attribute. The constructor captures the setup's meal charges mapping code once, and fillLookups
 * uses it to choose which cached group list and which Any and None entries act as base groups.
 * MealChargesMappingChanged compares that captured code with the current setup, so callers can
 * tell when these lookups no longer match. Browse replaces null arguments with the Any
 * placeholders. Delete runs only when the process is not ReadOnly and CanUpdate holds, routing
 * three registered delete exceptions to the StudentMealDefinitionDeleteException delegate.
 */
namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process BrowseStudentMealDefinition returns a list of Meals
	/// that match the specified search criteria.
	/// Methods are also present for other processes to delete.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class BrowseStudentMealDefinition : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseStudentMealDefinition";

		private StudentMealTypes		mealTypes;
		private StudentMealType			mealTypeAny;
		private AbstractBaseGroups		baseGroups;
		private AbstractGroupLookup		baseGroupAny;
		private AbstractGroupLookup		baseGroupNone;

		public StudentMealDefinitionDeleteExceptionDelegate StudentMealDefinitionDeleteException;

		/// <summary>
		/// Readonly and set once in the constructor, so the lookups keep the mapping that was in
		/// force at construction even if the setup later changes.
		/// </summary>
		private readonly string mealChargesMappingCode;

		public StudentMealTypes MealTypes {
			get {
				return this.mealTypes;
			}
		}

		public StudentMealType MealTypeAny {
			get {
				return this.mealTypeAny;
			}
		}

		public AbstractBaseGroups BaseGroups {
			get {
				return this.baseGroups;
			}
		}

		public AbstractGroupLookup BaseGroupAny {
			get {
				return this.baseGroupAny;
			}
		}

		public AbstractGroupLookup BaseGroupNone {
			get {
				return this.baseGroupNone;
			}
		}

		/// <summary>
		/// Whether the current user has permission to modify data in this process.
		/// </summary>
		public bool CanUpdate {
			get {
				// Updates are refused while menu charging applies, even for users with update
				// permission on basic setups, and Delete checks this through CanUpdate.
				return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyBasicSetups)
					   && !SYMETRO.Entities.DinnerMoney.Cache.MenuChargingApplies;
			}
		}

		private void onStudentMealDefinitionDeleteException(DatabaseException caught) {
			if (this.StudentMealDefinitionDeleteException != null) {
				this.StudentMealDefinitionDeleteException(caught);
			}
		}

		/// <summary>
		/// Static constructor, registering all possible exceptions this
		/// process can return.
		/// </summary>
		static BrowseStudentMealDefinition() {
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
			// DeleteExternal is registered here as well, and Delete catches it alongside the other
			// two types.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteExternal));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BrowseStudentMealDefinition() {
			Cache.Populate();
			// Must be read before fillLookups, which depends on this code to pick the base group
			// source.
			this.mealChargesMappingCode = SYMETRO.Entities.DinnerMoney.Cache.Setup.MealChargesMapping.Code;
			this.fillLookups();
		}

		private void fillLookups() {
			this.mealTypes = SYMETRO.Entities.DinnerMoney.Cache.StudentMealTypes;

			// Code "T" selects Tiers, "YG" selects YearGroups and "RG" selects RegistrationGroups;
			// any other code leaves baseGroups, baseGroupAny and baseGroupNone null.
			if (this.mealChargesMappingCode == "T") {
				this.baseGroups = SYMETRO.Entities.DinnerMoney.Cache.Tiers;
			}
			else if (this.mealChargesMappingCode == "YG") {
				this.baseGroups = SYMETRO.Entities.DinnerMoney.Cache.YearGroups;
			}
			else if (this.mealChargesMappingCode == "RG") {
				this.baseGroups = SYMETRO.Entities.DinnerMoney.Cache.RegistrationGroups;
			}

			this.mealTypeAny = new StudentMealType();
			this.mealTypeAny.StudentMealTypeIDAttribute.Value = int.MaxValue;
			this.mealTypeAny.Code = SYMETRO.Entities.Cache.WildcardAny;
			this.mealTypeAny.Description = SYMETRO.Entities.DinnerMoney.Cache.AnyText;
			this.mealTypeAny.Active = true;

			// The same mapping code picks the matching Any and None entries, so for each of the
			// three codes the placeholders come from the same group kind as baseGroups.
			if (this.mealChargesMappingCode == "T") {
				this.baseGroupAny = SYMETRO.Entities.DinnerMoney.Cache.TierAny;
				this.baseGroupNone = SYMETRO.Entities.DinnerMoney.Cache.TierNone;
			}
			else if (this.mealChargesMappingCode == "YG") {
				this.baseGroupAny = SYMETRO.Entities.DinnerMoney.Cache.YearGroupAny;
				this.baseGroupNone = SYMETRO.Entities.DinnerMoney.Cache.YearGroupNone;
			}
			else if (this.mealChargesMappingCode == "RG") {
				this.baseGroupAny = SYMETRO.Entities.DinnerMoney.Cache.RegistrationGroupAny;
				this.baseGroupNone = SYMETRO.Entities.DinnerMoney.Cache.RegistrationGroupNone;
			}
		}

		/// <summary>
		/// Has the Meal Charges Mapping been changed, since this process instance was created?
		/// </summary>
		public bool MealChargesMappingChanged() {
			// string.Compare here is case-sensitive and culture-aware; any difference, such as a
			// captured "T" against a current "YG", gives true.
			return !(string.Compare(this.mealChargesMappingCode, SYMETRO.Entities.DinnerMoney.Cache.Setup.MealChargesMapping.Code) == 0);
		}

		/// <summary>
		/// Browse Dinner Meal Definitions.
		/// </summary>
		/// <param name="description">Description, can be wildcarded.</param>
		/// <param name="mealType">Meal Type, null implies "Any".</param>
		/// <param name="baseGroup">Base Group, null implies "Any".</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseStudentMealDefinition_Browse")]
		public StudentMealDefinitionSummarys Browse(string description, StudentMealType mealType, AbstractGroupLookup baseGroup) {
			if (string.IsNullOrEmpty(description)) {
				description = SYMETRO.Entities.Cache.WildcardAny;
			}

			if (mealType == null) {
				mealType = this.MealTypeAny;
			}
			// Unlike the meal type placeholder, the base group Any entry comes from the cache,
			// chosen by the mapping code.
			if (baseGroup == null) {
				baseGroup = this.BaseGroupAny;
			}

			IDbCommand command = this.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			addCommandParameter(command, "@description", ReplaceWildcards(description));
			addCommandParameter(command, "@meal_type", ReplaceWildcards(mealType.Code));
			// The group's Code, not its ID, is sent, after passing through ReplaceWildcards.
			addCommandParameter(command, "@base_group", ReplaceWildcards(baseGroup.Code));

			// A DataSet rather than a single DataTable is fetched, so every result table the
			// stored procedure returns is handed to StudentMealDefinitionSummarys.
			DataSet result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

			return new StudentMealDefinitionSummarys(result);
		}

		/// <summary>
		/// Delete Dinner Meal Definitions.
		/// </summary>
		/// <param name="studentMealDefinitionSummary">The definition to delete.</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseStudentMealDefinition_Delete")]
		public bool Delete(StudentMealDefinitionSummary studentMealDefinitionSummary) {
			bool deleted = false;

			// CanUpdate is evaluated on each call, so if menu charging is turned on after
			// construction, deletes are blocked from then on.
			if (!this.ReadOnly && this.CanUpdate && (studentMealDefinitionSummary != null)) {
				IDbCommand command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				addCommandParameter(command, "@student_meal_definition_id", studentMealDefinitionSummary.MealDefinitionIDAttribute);
				addCommandParameter(command, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
				try {
					using (DatabaseTransaction transaction = new DatabaseTransaction()) {
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
						transaction.Commit();
						// Set only after Commit returns; every other path, including each caught
						// exception, returns false.
						deleted = true;
					}
				}
				catch (DatabaseExceptionDeleteInUse caught) {
					this.onStudentMealDefinitionDeleteException(caught);
				}
				catch (DatabaseExceptionDeleteEverUsed caught) {
					this.onStudentMealDefinitionDeleteException(caught);
				}
				catch (DatabaseExceptionDeleteExternal caught) {
					// Externally created definitions are reported through the same delegate as the
					// in-use ones; with no handler attached, the exception is dropped.
					this.onStudentMealDefinitionDeleteException(caught);
				}
			}

			return deleted;
		}
	}
}
