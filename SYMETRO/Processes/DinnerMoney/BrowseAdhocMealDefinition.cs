namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Data;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    #region AdhocMealDefinitionDeleteExceptionDelegate
    /// <summary>
    /// Defines the method that is called when a meal definiton delete exception is thrown.
    /// </summary>
    /// <param name="caught">The caught DatabaseException.</param>
    /// <remarks>
    /// This delegate method is optional, clients may listen to the meal definition 
    /// delete exception raised by this instance.  Use and appropriate database
    /// exception event args class to present the database exception.
    /// </remarks>
    public delegate void AdhocMealDefinitionDeleteExceptionDelegate(DatabaseException caught);
    #endregion

    #region BrowseAdhocMealDefinition
    /// <summary>
    /// BrowseAdhocMealDefinition Class, implements the IProcess Interface
    /// </summary>
    /// <remarks>
    /// A process that allows browseing adhoc meal definitions.
    /// </remarks>
    [ThirdPartyPublication()]
    public sealed class BrowseAdhocMealDefinition : AbstractProcess
    {
        #region Class Members

        /// <summary>
        /// IProcess Name
        /// </summary>
        public const string  PROCESS_NAME = "DinnerMoney.BrowseAdhocMealDefinition";

        /// <summary>
        /// Holds this instance's meal types.
        /// </summary>
        private AdhocMealTypes mealTypes;

        /// <summary>
        /// Holds this instance's meal type any member.
        /// </summary>
        private AdhocMealType mealTypeAny;

        #endregion
        #region Class Events
        /// <summary>
        /// Delegate invoked when the a meal definition is being deleted and one of the following
        /// database exceptions is thrown:
        ///     DatabaseExceptionDeleteInUse
        ///     DatabaseExceptionDeleteEverUsed
        /// </summary>
        public AdhocMealDefinitionDeleteExceptionDelegate AdhocMealDefinitionDeleteException;
        #endregion
        #region Class Properties

        /// <summary>
        /// Returns this instance's meal types.
        /// </summary>
        public AdhocMealTypes MealTypes
        {
            get { return this.mealTypes; }
        }

        /// <summary>
        /// Returns this instance's meal type any member.
        /// </summary>
        public AdhocMealType MealTypeAny
        {
            get { return this.mealTypeAny; }
        }

        /// <summary>
        /// Returns whether the current user may udpate Adhoc Meal Definitons.
        /// </summary>
        public bool CanUpdate
        {
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Functionality_AdhocMealDefDetails); }
        }

        #endregion
        #region Class Event Callerm Methods

        /// <summary>
        /// Consolidate the invoking of the adhocMealDefinitionDeleteException delegate.
        /// </summary>
        /// <param name="caught">The caught DatabaseException.</param>
        private void onAdhocMealDefinitionDeleteException(DatabaseException caught)
        {
            // Listeners are optional; with none attached, a delete failure is swallowed and only
            // shows as Delete returning false.
            if (this.AdhocMealDefinitionDeleteException != null)
            {
                this.AdhocMealDefinitionDeleteException(caught);
            }
        }

        #endregion
        #region Class Constructors

        /// <summary>
        /// Static BrowseAdhocMealDefinition Constructor.
        /// </summary>
        /// <remarks>
        /// Add database specific exceptions to the registered database exceptions.
        /// </remarks>
        static BrowseAdhocMealDefinition()
        {
            //Add our specific database exceptions to the static registered database exceptions.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteInUse));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
        }

        /// <summary>
        /// BrowseAdhocMealDefinition Constructor.
        /// </summary>
        /// <remarks>
        /// Populate the Cache and fill this instances lookups.
        /// </remarks>
        public BrowseAdhocMealDefinition()
        {
            // The cache must be populated before fillLookups reads the meal types and wildcard
            // text from it.
            Cache.Populate();
            this.fillLookups();
        }
        #endregion


        /// <summary>
        /// Fill this instance's lookups with the data from its specified sources.
        /// </summary>
        private void fillLookups()
        {
            // The meal types are taken from the cache as they stand, not reloaded from the
            // database.
            this.mealTypes = Entities.DinnerMoney.Cache.AdhocMealTypes;

            this.mealTypeAny = new AdhocMealType();
            // Int32.MaxValue gives the Any entry an ID that sits apart from the stored meal types.
            this.mealTypeAny.AdhocMealTypeIDAttribute.Value = Int32.MaxValue;
            // The Any entry's code is the wildcard, so passing it to Browse places no limit on
            // meal type.
            this.mealTypeAny.Code = Entities.Cache.WildcardAny;
            this.mealTypeAny.Description = Entities.DinnerMoney.Cache.AnyText;
            this.mealTypeAny.Active = true;
        }

        /// <summary>
        /// Browse the adhoc meal definition based on the search criteria.
        /// </summary>
        /// <param name="description">The description to search for.</param>
        /// <param name="mealType">The meal type to search for.</param>
        /// <returns>AdhocMealDefinitionSummarys that correspond to the search criteria.</returns>
        /// <remarks>
        /// ReplaceWildcards is a protected method defined in this instance's abstract base
        /// class AbstractProcess.  Ensure the wildcards are converted to SQL wilcards prior
        /// to sending the addCommandParameter.
        /// </remarks>
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_BrowseAdhocMealDefinition_Browse")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AdhocMealDefinitionSummarys Browse(string description, AdhocMealType mealType)
        {
            // A null or empty description is widened to the wildcard, so an empty search returns
            // every definition.
            if (String.IsNullOrEmpty(description))
            {
                description = Entities.Cache.WildcardAny;
            }

            // A null meal type falls back to the Any entry, so every meal type matches.
            if (mealType == null)
            {
                mealType = this.mealTypeAny;
            }

            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            // Wildcards are converted to the SQL form here, just before the values are sent, so
            // callers always pass the cache wildcard form.
            DatabaseCommandCreator.addCommandParameter(command, "@description", this.ReplaceWildcards(description));
            DatabaseCommandCreator.addCommandParameter(command, "@meal_type", this.ReplaceWildcards(mealType.Code));

            DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

            return (new AdhocMealDefinitionSummarys(dataTable));
        }

        /// <summary>
        /// Delete the specified adhoc meal definition.
        /// </summary>
        /// <param name="adhocMealDefinitionSummary">The adhoc meal definition to be deleted.</param>
        /// <returns>True if the delete was successful, False otherwise.</returns>
        /// <remarks>
        /// This method wraps database exception handling as follows:
        ///     DatabaseExceptionDeleteInUse
        ///     DatabaseExceptionDeleteEverUsed
        /// </remarks>
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_BrowseAdhocMealDefinition_Delete")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Delete(AdhocMealDefinitionSummary adhocMealDefinitionSummary)
        {
            bool deleted = false;

            // A read-only process, a user without permission or a null summary returns false
            // without touching the database.
            if (!base.ReadOnly && this.CanUpdate && adhocMealDefinitionSummary != null)
            {
                IDbCommand command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(command, "@adhoc_meal_definition_id", adhocMealDefinitionSummary.MealDefinitionIDAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // Commit runs only if the command succeeds; otherwise the transaction is
                        // disposed without a commit.
                        Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
                        transaction.Commit();
                        deleted = true;
                    }
                }
                catch (DatabaseExceptionDeleteInUse e)
                {
                    // In-use and ever-used failures are passed to listeners and Delete returns
                    // false; other exceptions propagate.
                    this.onAdhocMealDefinitionDeleteException(e);
                }
                catch (DatabaseExceptionDeleteEverUsed e)
                {
                    this.onAdhocMealDefinitionDeleteException(e);
                }
            }

            return deleted;
        }
    }
    #endregion
}
