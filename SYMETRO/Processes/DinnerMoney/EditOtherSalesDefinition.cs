namespace SYMETRO.Processes.DinnerMoney
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    #region EditOtherSalesDefinition

    /// <summary>
    /// EditOtherSalesDefinition Class, implements the IProcess Interface
    /// </summary>
    /// <remarks>
    /// A process that allows maintanence of a other sales definition.
    /// </remarks>
    [ThirdPartyPublication()]
    public sealed class EditOtherSalesDefinition : AbstractProcess
    {
        #region Class Members

        /// <summary>
        /// IProcess Name
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.EditOtherSalesDefinition";

        /// <summary>
        /// Holds this instance's meal definition member.
        /// </summary>
        private OtherSalesDefinition mealDefinition;

        #endregion

        #region Class Constructors

        /// <summary>
        /// Static EditOtherSalesDefinition Constructor.
        /// </summary>
        /// <remarks>
        /// Add database specific exceptions to the registered database exceptions.
        /// </remarks>
        static EditOtherSalesDefinition()
        {
            //Add our specific database exceptions to the static registered database exceptions.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
            // Registration happens once per type, when the class is first used, so the save below
            // can catch these exception types by name; the same type may also be registered by
            // another process.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateMealType));
        }

        /// <summary>
        /// EditOtherSalesDefinition Constructor.
        /// </summary>
        /// <remarks>
        /// Populate the Cache.
        /// </remarks>
        public EditOtherSalesDefinition()
        {
            // The cache must be populated before CanUpdate, the current database or the current
            // user are read by any method here.
            Cache.Populate();
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Returns this instance's meal definition.
        /// </summary>
        public OtherSalesDefinition MealDefinition
        {
            get { return this.mealDefinition; }
        }

        /// <summary>
        /// Returns whether the current user may udpate Other Sales Definitions.
        /// </summary>
        public bool CanUpdate
        {
            // Permission is checked on every read, so a change to the user's information domains
            // takes effect without recreating the process.
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Functionality_AdhocMealDefDetails); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Load the specified other sales definition into this instance's member.
        /// </summary>
        /// <param name="iidEntity">The other sales definition to lod.</param>
        /// <returns>True if the item is loaded, False otherwise.</returns>
        /// <remarks>
        /// Load the specified other sales definition using the database command defined by this 
        /// method's DatabaseCommandAttribute.  If iidEntity's ID is less than 0 then we are simply
        /// adding a new instance, create a new instance with a default meal charge.
        /// </remarks>
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditOtherSalesDefinition_Load")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Load(IIDEntity iidEntity)
        {
            // Load always leaves mealDefinition set: to the loaded row, to a new definition with
            // one default charge, or to an empty definition when it returns false.
            bool loaded = false;

            // The iidEntity instance must be set, and the ID must be greater than zero.
            if (iidEntity != null && iidEntity.ID > 0)
            {
                IDbCommand command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;

                // A positive ID means an existing definition, which is read back from the database
                // in full.
                DatabaseCommandCreator.addCommandParameter(command, "@other_sales_definition_id", iidEntity.ID);

                DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

                this.mealDefinition = new OtherSalesDefinition(dataSet);
                // Change flags are cleared after building from the data set, so a freshly loaded
                // definition reports Changed() as false.
                ClearChangeFlags();
                loaded = true;
            }
            else if (iidEntity != null && iidEntity.ID < 0)
            {
                // Create a new instance.
                this.mealDefinition = new OtherSalesDefinition();

                // Force a date to ensure the Valid() method validates all instances.
                this.mealDefinition.MealCharges.Add(this.CreateNewMealCharge());
                // Clearing after adding the default charge means an untouched new definition
                // counts as unchanged; the charge itself keeps the Add status set in
                // CreateNewMealCharge.
                ClearChangeFlags();
                loaded = true;
            }

            // A null entity or an ID of exactly zero falls through to here and gets an empty
            // definition with no charges.
            if (!loaded)
            {
                this.mealDefinition = new OtherSalesDefinition();
            }

            return loaded;
        }

        /// <summary>
        /// Save this instance's other sales definition to the database.
        /// </summary>
        /// <returns>True if the save was successful, False otherwise.</returns>
        /// <remarks>
        /// Save this instance's other sales definition to the database if and only if this
        /// instance is not read-only, this instance is valid, and the current user may update
        /// other sales definitions.
        /// 
        /// This method wraps database exception handling as follows:
        ///     DatabaseExceptionDuplicateDescription
        ///     DatabaseExceptionDeleteEverUsed
        ///     DatabaseExceptionDuplicateMealType
        /// </remarks>
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditOtherSalesDefinition_Save")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool saved = false;

            // If we are not read-only and we can update...
            if (!base.ReadOnly && this.CanUpdate && this.Valid())
            {
                IDbCommand command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(command, "@other_sales_definition_id", this.mealDefinition.MealDefinitionIDAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@description", mealDefinition.DescriptionAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@other_sales_type_id", mealDefinition.MealTypeAttribute);
                // Every charge change, whether added, updated or marked deleted, travels in this
                // one XML value, so the header and its charges are saved in a single call.
                DatabaseCommandCreator.addCommandParameter(command, "@other_sales_charges_XML", this.mealDefinition.MealCharges.GetMealChargesSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
                
                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // The procedure returns the saved definition; it is rebuilt only after the
                        // commit, so on failure the in-memory edits are kept for the user to
                        // correct.
                        DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                        transaction.Commit();
                        this.mealDefinition = new OtherSalesDefinition(dataSet) ;
                        // The rebuilt definition replaces the edited one, so any new IDs assigned
                        // by the database are picked up.
                        ClearChangeFlags();
                        saved = true;
                    }
                }
                catch (DatabaseExceptionDuplicateDescription e)
                {
                    // Known database rule failures become validation errors on the current
                    // definition, and Save returns false; any other exception propagates.
                    this.mealDefinition.ValidationErrors.Add(new ValidationError(e.Message, String.Empty));
                }
                catch (DatabaseExceptionDeleteEverUsed e)
                {
                    this.mealDefinition.ValidationErrors.Add(new ValidationError(e.Message, String.Empty));
                }
                catch (DatabaseExceptionDuplicateMealType e)
                {
                    this.mealDefinition.ValidationErrors.Add(new ValidationError(e.Message, String.Empty));
                }
            }

            return saved;
        }

        /// <summary>
        /// Undo any changes that have been made to this instance's other sales deinition.
        /// </summary>
        /// <returns>True if the other sales definition is restored, False otherwise.</returns>
        /// <remarks>
        /// Reload this instance's other sales definition.
        /// </remarks>
        public bool Undo()
        {
            bool undone = false;

            if (this.mealDefinition != null)
            {
                // The current definition is passed as the entity, so its ID picks the branch: a
                // saved definition is re-read, a negative ID restarts as a new one, and an ID of
                // zero leaves an empty definition.
                undone = this.Load(this.mealDefinition);
            }
             
            return undone;
        }

        /// <summary>
        /// Is this instance's other sales definition valid?
        /// </summary>
        /// <returns>True if this instance's other sales definition is valid, False otherwise.</returns>
        public bool Valid()
        {
            return this.mealDefinition != null && this.mealDefinition.Valid();
        }

        /// <summary>
        /// Has this instance's other sales definition been changed?
        /// </summary>
        /// <returns>True if this instance's other sales definition has been changed, False otherwise.</returns>
        public bool Changed()
        {
            return this.mealDefinition != null && this.mealDefinition.Changed();
        }

        /// <summary>
        /// Clear this instance's other sales definition changed flags.
        /// </summary>
        public void ClearChangeFlags()
        {
            if (this.mealDefinition != null)
            {
                this.mealDefinition.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Instantiate a new meal charge with defaults.
        /// </summary>
        /// <returns>A new meal charge.</returns>
        /// <remarks>
        /// Create a new instance setting the start date to the latest stop date + 1 day of the
        /// existing charges.  If the latest stop date is less than today or there are
        /// no existing meal charges, set the start date to the today's date.
        /// </remarks>
        public OtherSalesCharge CreateNewMealCharge()
        {
            OtherSalesCharge newMealCharge = new OtherSalesCharge(this.mealDefinition.MealDefinitionID); 
            Nullable<DateTime> latestStopDate = this.mealDefinition.MealCharges.GreatestLastUsedDate;

            // A charge ending today or later starts the new one the day after; an earlier or
            // missing end date starts it today. Example: today is 10 March and the latest end date
            // is 15 March, so the start is 16 March; with a latest end date of 1 March the start
            // is 10 March.
            newMealCharge.StartDate = latestStopDate.HasValue && latestStopDate >= DateTime.Today ? (latestStopDate.Value.Date).AddDays(1) : DateTime.Today;

            newMealCharge.Charge = 0.0;
            // Flags are cleared before the status is set, so the default values do not count as
            // user changes while the Add status survives.
            newMealCharge.ClearChangeFlags();
            newMealCharge.Status = StatusEnum.New;

            return newMealCharge;
        }

        /// <summary>
        /// Add a new meal charge.
        /// </summary>
        /// <param name="newMealCharge">The new meal charge to be added.</param>
        /// <remarks>
        /// Add the specified meal charge to this instance's other sales definition's meal charges.
        /// Ensure that consequential changes are prefromed as well as the meal charges are sorted.
        /// </remarks>
        public void AddMealCharge(OtherSalesCharge newMealCharge)
        {
            if (newMealCharge == null)
            {
                throw new ArgumentNullException("newMealCharge");
            }

            string currentPrimaryColumn;
            // Adjustments to the neighbouring charges are made before the new charge joins the
            // list, so it is not adjusted against itself.
            this.mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, 
                                                                          OtherSalesCharge.ENTITY_NAME, 
                                                                          false, 
                                                                          out currentPrimaryColumn);

            this.mealDefinition.MealCharges.Add(newMealCharge);
            // The list is re-sorted after every add, so callers can rely on its order after the
            // new charge is inserted.
            this.mealDefinition.MealCharges.Sort();
        }

        /// <summary>
        /// Update an existing meal charge.
        /// </summary>
        /// <param name="existingMealCharge">The existing meal charge.</param>
        /// <param name="newMealCharge">The new meal charge.</param>
        public void UpdateMealCharge(OtherSalesCharge existingMealCharge, OtherSalesCharge newMealCharge)
        {
            if (existingMealCharge == null)
            {
                throw new ArgumentNullException("existingMealCharge");
            }

            if (newMealCharge == null)
            {
                throw new ArgumentNullException("newMealCharge");
            }

            string currentPrimaryColumn;
            this.mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, 
                                                                          OtherSalesCharge.ENTITY_NAME, 
                                                                          false, 
                                                                          out currentPrimaryColumn);

            // The existing charge takes the new values in place, so the same object stays in the
            // list and callers holding it see the update.
            existingMealCharge.Assign(newMealCharge);
            this.mealDefinition.MealCharges.Sort();

            // If the existing meal charge was deleted, update to the new status, an existing meal charge.
            if (existingMealCharge.Status == StatusEnum.Deleted)
            {
                existingMealCharge.Status = StatusEnum.Unchanged;
            }
        }

        /// <summary>
        /// Delete an exisitng meal charge.
        /// </summary>
        /// <param name="existingMealCharge">The existing meal charge.</param>
        public void DeleteMealCharge(OtherSalesCharge existingMealCharge)
        {
            if (existingMealCharge == null)
            {
                throw new ArgumentNullException("existingMealCharge");
            }
            
            this.mealDefinition.MealCharges.ConsequentialChangesDelete(existingMealCharge, OtherSalesCharge.ENTITY_NAME);

            // A charge never saved is simply removed from the list; a saved one stays, marked
            // Delete, so the save XML can tell the database to remove it.
            if (existingMealCharge.Status == StatusEnum.New)
            {
                this.mealDefinition.MealCharges.Remove(existingMealCharge);
            }
            else
            {
                existingMealCharge.Status = StatusEnum.Deleted;
            }
        }
        #endregion  
    }
    #endregion
}
