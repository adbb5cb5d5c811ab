namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using System.Data;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Process BrowseOtherSalesDefinition returns a list of Meals that match the specified search criteria.
	/// Methods are also present for other processes to delete.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class BrowseOtherSalesDefinition : AbstractProcess {
		public const string PROCESS_NAME = "DinnerMoney.BrowseOtherSalesDefinition";

		private OtherSalesTypes			mealTypes;
		private OtherSalesType			mealTypeAny;

		/// <summary>
		/// Optional handler; when absent, refused deletes are only visible as a false return.
		/// </summary>
		public OtherSalesDefinitionDeleteExceptionDelegate OtherSalesDefinitionDeleteException;

		public OtherSalesTypes MealTypes {
			get {
				return this.mealTypes;
			}
		}

		public OtherSalesType MealTypeAny {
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

		private void onOtherSalesDefinitionDeleteException(DatabaseException caught) {
			if (this.OtherSalesDefinitionDeleteException != null) {
				this.OtherSalesDefinitionDeleteException(caught);
			}
		}

		/// <summary>
		/// Static constructor, registering all possible exceptions this
		/// process can return.
		/// </summary>
		static BrowseOtherSalesDefinition() {
			// Only in-use and ever-used refusals are registered; both are caught in Delete.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BrowseOtherSalesDefinition() {
			Cache.Populate();
			this.fillLookups();
		}

		private void fillLookups() {
			mealTypes = SYMETRO.Entities.DinnerMoney.Cache.OtherSalesTypes;

			this.mealTypeAny = new OtherSalesType();
			// int.MaxValue keeps this synthetic "Any" entry's ID apart from real sales type IDs.
			this.mealTypeAny.OtherSalesTypeIDAttribute.Value = int.MaxValue;
			this.mealTypeAny.Code = SYMETRO.Entities.Cache.WildcardAny;
			this.mealTypeAny.Description = SYMETRO.Entities.DinnerMoney.Cache.AnyText;
			this.mealTypeAny.Active = true;
		}

		/// <summary>
		/// Browse Dinner Meal Definitions.
		/// </summary>
		/// <param name="description">Description, can be wildcarded.</param>
		/// <param name="mealType">Meal Type, null implies "Any".</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseOtherSalesDefinition_Browse")]
		public OtherSalesDefinitionSummarys Browse(string description, OtherSalesType mealType) {
			// Null or empty description becomes the wildcard, matching all descriptions.
			if (string.IsNullOrEmpty(description)) {
				description = SYMETRO.Entities.Cache.WildcardAny;
			}

			if (mealType == null) {
				mealType = this.mealTypeAny;
			}

			IDbCommand command = this.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			addCommandParameter(command, "@description", ReplaceWildcards(description));
			addCommandParameter(command, "@meal_type", ReplaceWildcards(mealType.Code));

			DataTable result = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			return new OtherSalesDefinitionSummarys(result);
		}

		/// <summary>
		/// Delete Dinner Meal Definitions.
		/// </summary>
		/// <param name="otherSalesDefinitionSummary">The definition to delete.</param>
		[DatabaseCommand("symetro.dyn_pix_BrowseOtherSalesDefinition_Delete")]
		public bool Delete(OtherSalesDefinitionSummary otherSalesDefinitionSummary) {
			bool deleted = false;

			// Null summary, read-only process or no update permission: returns false without a
			// database call.
			if (!this.ReadOnly && this.CanUpdate && (otherSalesDefinitionSummary != null)) {
				IDbCommand command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				addCommandParameter(command, "@other_sales_definition_id", otherSalesDefinitionSummary.MealDefinitionIDAttribute);
				addCommandParameter(command, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
				try {
					using (DatabaseTransaction transaction = new DatabaseTransaction()) {
						SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
						transaction.Commit();
						// Set only after Commit, so true means the delete was committed.
						deleted = true;
					}
				}
				catch (DatabaseExceptionDeleteInUse caught) {
					this.onOtherSalesDefinitionDeleteException(caught);
				}
				catch (DatabaseExceptionDeleteEverUsed caught) {
					this.onOtherSalesDefinitionDeleteException(caught);
				}
			}

			return deleted;
		}
	}
}
