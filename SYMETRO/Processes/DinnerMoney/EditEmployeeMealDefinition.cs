using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// The process implementation for the edit employee meal definition process.
    /// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.FullInterface)]
	public sealed class EditEmployeeMealDefinition : AbstractProcess
	{
		/// <summary>
		/// Process name.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditEmployeeMealDefinition";

		/// <summary>
		/// Runs once per type, before first use, so these exception types are registered before any
		/// Load or Save can hit the database.
		/// </summary>
		static EditEmployeeMealDefinition()
		{
			// Register exception in the order that the messages need to take priority
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
            // Kept after the other two; the existing comment says registration order decides which
            // message takes priority when several apply.
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateMealType));
		}		


		private EmployeeMealDefinition mealDefinition;
		
		/// <summary>
		/// Constructor for the edit employee meal definition process.
		/// </summary>
		public EditEmployeeMealDefinition()
		{
            // Populated up front because CanUpdate, Load and Save all read from Cache.
            Cache.Populate();
		}
		

		/// <summary>
		/// The employee meal definition currently loaded.
		/// </summary>
        public EmployeeMealDefinition MealDefinition
		{
			get { return mealDefinition; }
		}
		
		
		/// <summary>
		/// Indicates whether user is allowed to use this process.
		/// </summary>
		public bool CanUpdate
		{
			get 
			{
				return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoney);
			}
		}
		
		
		/// <summary>
		/// Loads the process with an instance of an employee meal definition object.
		/// </summary>
		/// <param name="iidEntity">If this has an ID greater than 0, then the relevant employee meal definition is loaded.
		///                         If this has an ID less than 0, then a new employee meal definition object is created.</param>
		/// <returns>True if the load was successful, otherwise false.</returns>
		[DatabaseCommandAttribute("symetro.dyn_pix_EditEmployeeMealDefinition_Load")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Load(IIDEntity iidEntity)
		{
			bool loaded = false;
			
			if (iidEntity != null && iidEntity.ID > 0)
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(command, "@employee_meal_definition_id", iidEntity.ID);
				DataSet data = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                // The definition is rebuilt from the returned DataSet, so any edits held on the
                // old instance are dropped.
                mealDefinition = new EmployeeMealDefinition(data);
				// Flags are cleared after loading so Changed() reports only edits made after this
				// point.
				ClearChangeFlags();
				loaded = true;
			}
			else if (iidEntity != null && iidEntity.ID < 0) // new
			{
                mealDefinition = new EmployeeMealDefinition();
                // A new definition always starts with one default charge; CreateNewMealCharge
                // reads mealDefinition, so it must be assigned first.
                mealDefinition.MealCharges.Add(CreateNewMealCharge());
				// Clearing here also clears the default charge's flags, so an untouched new
				// definition reports no changes.
				ClearChangeFlags();
				loaded = true;
			}
            
            // An ID of zero or a null entity falls through here, leaving an empty definition
            // rather than null and returning false.
            if (!loaded)
            {
                mealDefinition = new EmployeeMealDefinition();
            }
            
            return loaded;
		}


		/// <summary>
		/// Persists the currently loaded employee meal definition.
		/// </summary>
		/// <returns>True if the save was successful, false otherwise.</returns>
		[DatabaseCommandAttribute("symetro.dyn_pix_EditEmployeeMealDefinition_Save")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Save()
		{
            bool saved = false;
		    
		    // ReadOnly and CanUpdate are checked before Valid(), so validation errors are only
		    // produced when a save could actually go ahead.
		    if (!ReadOnly && CanUpdate && Valid())
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(command, "@employee_meal_definition_id",
                                              mealDefinition.MealDefinitionIDAttribute);
				DatabaseCommandCreator.addCommandParameter(command, "@description",mealDefinition.DescriptionAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@employee_meal_type_id", mealDefinition.MealTypeAttribute);
                // All charges go to the procedure as one XML parameter, so adds, changes and
                // deletes are saved in a single call.
                DatabaseCommandCreator.addCommandParameter(command, "@employee_meal_charges_XML",
                                              mealDefinition.MealCharges.GetMealChargesSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(command,"@user_id",Entities.Cache.CurrentUser.UserID);

                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // If this throws, Commit is never reached and the transaction is disposed
                        // without committing.
                        DataSet data = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                        transaction.Commit();
                        // Replaced only after Commit, so a failed save keeps the user's edits on
                        // the existing instance.
                        mealDefinition = new EmployeeMealDefinition(data);
                        ClearChangeFlags();
                        saved = true;
                    }
                }
                catch (DatabaseExceptionDuplicateDescription ex)
                {
                    // Known database errors become validation errors on the definition and Save
                    // returns false; any other exception propagates.
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
                catch (DatabaseExceptionDeleteEverUsed ex)
                {
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
                catch (DatabaseExceptionDuplicateMealType ex)
                {
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
			}

            return saved;
		}


		/// <summary>
		/// Reload the data, reverting back to last saved state.
		/// </summary>
		/// <returns>True if the load was successful, otherwise false.</returns>
		public bool Undo()
		{
		    bool undone = false;
            
            if (mealDefinition != null)
            {
				// Reloads by the current ID; for an unsaved definition (negative ID) this rebuilds
				// a fresh default rather than restoring edits.
				undone = Load(mealDefinition);
            }
            
            return undone;
		}


		/// <summary>
		/// Determine if the instance is still valid.
		/// </summary>
		/// <returns>True if valid, otherwise false.</returns>
		public bool Valid()
		{
			return mealDefinition != null && mealDefinition.Valid();
        }
		
		
		/// <summary>
		/// Determine if any changes have been made since the last load.
		/// </summary>
		/// <returns>True if changes made, otherwise false.</returns>
		public bool Changed()
		{
			return mealDefinition != null && mealDefinition.Changed();  
		}


		/// <summary>
		/// Clears the changed flags for the employee meal definition.
		/// </summary>
		public void ClearChangeFlags()
		{
			if (mealDefinition != null)
			{
				mealDefinition.ClearChangeFlags();
			}
		}


        /// <summary>
        /// Create a default new meal charge.
        /// </summary>
        /// <returns>The default new meal charge.</returns>
	    public EmployeeMealCharge CreateNewMealCharge()
		{
            // Start the new meal charge the day after the greatest last used date if that is not in the past,
            // otherwise today.
            EmployeeMealCharge newMealCharge = new EmployeeMealCharge(mealDefinition.MealDefinitionID);

            DateTime? greatestLastUsedDate = mealDefinition.MealCharges.GreatestLastUsedDate;
            // Example: today 10 March, last used 15 March gives a start of 16 March; last used 5
            // March, or none, gives 10 March.
            newMealCharge.StartDate = greatestLastUsedDate != null && greatestLastUsedDate >= DateTime.Today
                                          ? greatestLastUsedDate.Value.Date.AddDays(1)
                                          : DateTime.Today;
            newMealCharge.Charge = 0.0;
            // Flags are cleared before Status is set to New, so the charge keeps its New status
            // for saving.
            newMealCharge.ClearChangeFlags();
            newMealCharge.Status = StatusEnum.New;
            return newMealCharge;
		}


		/// <summary>
		/// Adds a new employee meal charge to the current collection, using old values to replace 
		/// or modify the new values where applicable.
		/// </summary>
		/// <param name="newMealCharge">The employee meal charge to add.</param>
		/// <exception cref="ArgumentNullException">If newMealCharge is null.</exception>
		public void AddMealCharge(EmployeeMealCharge newMealCharge)
		{
			if (newMealCharge == null)
			{
				throw new ArgumentNullException("newMealCharge");
			}			
			
			string messageCode;
            // Other charges are adjusted before the new one is added, so the adjustment never
            // treats the new charge as an existing entry.
            mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, EmployeeMealCharge.ENTITY_NAME, false, out messageCode);
            mealDefinition.MealCharges.Add(newMealCharge);
            // Re-sorted so the collection keeps its order after the insert.
            mealDefinition.MealCharges.Sort();
		}


        /// <summary>
        /// Update an existing employee meal charge in the collection.
        /// </summary>
        /// <param name="existingMealCharge">The employee meal charge to be updated.</param>
        /// <param name="newMealCharge">New meal charge.</param>
		public void UpdateMealCharge(EmployeeMealCharge existingMealCharge, EmployeeMealCharge newMealCharge)
		{
			if (existingMealCharge == null)
			{
				throw new ArgumentNullException("existingMealCharge");
			}
			
			if (newMealCharge == null)
			{
                throw new ArgumentNullException("newMealCharge");
			}
			
			string messageCode;
            // Adjustments are worked out from the incoming values before they are copied onto the
            // existing charge.
            mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, EmployeeMealCharge.ENTITY_NAME, false, out messageCode);
			existingMealCharge.Assign(newMealCharge);
			mealDefinition.MealCharges.Sort();
            // New and Deleted statuses are left alone; only an unchanged saved charge is marked
            // Changed.
            if (existingMealCharge.Status == StatusEnum.Unchanged)
            {
                existingMealCharge.Status = StatusEnum.Updated;
            }
		}


		/// <summary>
		/// Deletes an existing employee meal charge from the collection.
		/// </summary>
		/// <param name="existingMealCharge">The employee meal charge to be deleted.</param>
        public void DeleteMealCharge(EmployeeMealCharge existingMealCharge)
		{
			if (existingMealCharge == null)
			{
				throw new ArgumentNullException("existingMealCharge");
			}
			
			mealDefinition.MealCharges.ConsequentialChangesDelete(existingMealCharge, EmployeeMealCharge.ENTITY_NAME);
            // A charge that was never saved is simply removed; a saved one stays in the list
            // marked Deleted so the save can delete it in the database.
            if (existingMealCharge.Status == StatusEnum.New)
            {
                // Only delete a meal charge if it has not been saved already.
                mealDefinition.MealCharges.Remove(existingMealCharge);
            }
            else
            {
                existingMealCharge.Status = StatusEnum.Deleted;
            }
		}


	}
}
