using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// The process implementation for the edit student meal definition process.
    /// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.FullInterface)]
	public sealed class EditStudentMealDefinition : AbstractProcess
	{
		/// <summary>
		/// Process name.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditStudentMealDefinition";
		
		/// <summary>
		/// Runs once before first use; the existing comment says these are listed in the order the
		/// database returns its messages.
		/// </summary>
		static EditStudentMealDefinition()
		{
			// Register exception in the order that the database returns the messages
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateBaseGroup));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUpdateExternal));
		}


        /// <summary>
        /// Captured at construction so Save can detect whether the mapping setup has changed since
        /// this process started.
        /// </summary>
        private string mealChargesMappingCode;
		
		private StudentMealDefinition mealDefinition;

		
		/// <summary>
		/// Constructor for the edit student meal definition process.
		/// </summary>
		public EditStudentMealDefinition()
		{
            Cache.Populate();
            // This reads DinnerMoney.Cache.Setup, so it must follow Cache.Populate().
            mealChargesMappingCode = Entities.DinnerMoney.Cache.Setup.MealChargesMapping.Code;
		}
		

		/// <summary>
		/// Indicates whether user is allowed to use this process.
		/// </summary>
		public bool CanUpdate
		{
			get 
			{
				// Editing is refused for everyone while menu charging applies, whatever their
				// permission.
				return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoney)
                    && !Entities.DinnerMoney.Cache.MenuChargingApplies;
			}
		}


		/// <summary>
		/// The student meal definition currently loaded.
		/// </summary>
		public StudentMealDefinition MealDefinition
		{
			get { return mealDefinition; }
		}
		
        
        /// <summary>
        /// Indicates whether the meal charges mapping has been changed or not.
        /// If changed, need to reload the setup with new setting to enable other dependent fields updated.
        /// </summary>
        /// <returns>True is changed or False not.</returns>
        public bool MealChargesMappingChanged()
        {
            // An ordinal comparison; any difference, including a null on one side only, counts as
            // changed.
            return String.Compare(mealChargesMappingCode, Entities.DinnerMoney.Cache.Setup.MealChargesMapping.Code) != 0;                
        }
	
		
		/// <summary>
		/// Loads the process with an instance of a student meal definition object.
		/// </summary>
		/// <param name="iidEntity">If this has an ID greater than 0, then the relevant student meal definition is loaded.
		///                         If this has an ID less than 0, then a new student meal definition object is created.</param>
		/// <returns>True if the load was successful, otherwise false.</returns>
		[DatabaseCommandAttribute("symetro.dyn_pix_EditStudentMealDefinition_Load")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Load(IIDEntity iidEntity)
		{
			bool loaded = false;
			
			if (iidEntity != null && iidEntity.ID > 0)
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(command, "@student_meal_definition_id", iidEntity.ID);
				DataSet data = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                // The definition is rebuilt from the returned DataSet, and any edits held on the
                // old instance are dropped.
                mealDefinition = new StudentMealDefinition(data);
				ClearChangeFlags();
				loaded = true;
			}
			else if (iidEntity != null && iidEntity.ID < 0) // new
			{
                mealDefinition = new StudentMealDefinition();
                // A new definition always starts with one default charge; CreateNewMealCharge
                // reads mealDefinition, so it must be assigned first.
                mealDefinition.MealCharges.Add(CreateNewMealCharge());
				ClearChangeFlags();
				loaded = true;
			}
            
            // An ID of zero or a null entity ends up here, giving an empty definition and a false
            // result.
            if (!loaded)
            {
                mealDefinition = new StudentMealDefinition();
            }
            
            return loaded;
		}


		/// <summary>
		/// Persists the currently loaded student meal definition.
		/// </summary>
		/// <returns>True if the save was successful, false otherwise.</returns>
		[DatabaseCommandAttribute("symetro.dyn_pix_EditStudentMealDefinition_Save")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Save()
		{
            bool saved = false;
		    
		    // A changed mapping blocks the save; the setup needs reloading first so that dependent
		    // fields are up to date.
		    if (!ReadOnly && CanUpdate && !MealChargesMappingChanged() && Valid())
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(command, "@student_meal_definition_id",
                                              mealDefinition.MealDefinitionIDAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@description", mealDefinition.DescriptionAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@student_meal_type_id", mealDefinition.MealTypeAttribute);
                // Base groups and charges are each sent as one XML parameter, so they are all
                // saved in a single call.
                DatabaseCommandCreator.addCommandParameter(command, "@base_groups_XML",
                                              mealDefinition.BaseGroups.GetBaseGroupIDsSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@student_meal_charges_XML",
                                              mealDefinition.MealCharges.GetMealChargesSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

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
                        mealDefinition = new StudentMealDefinition(data);
                        ClearChangeFlags();
                        saved = true;
                    }
                }
                catch (DatabaseExceptionDuplicateDescription ex)
                {
                    // Known database errors become validation errors and Save returns false; other
                    // exceptions propagate.
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
                catch (DatabaseExceptionDeleteEverUsed ex)
                {
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
                catch (DatabaseExceptionDuplicateBaseGroup ex)
                {
                    mealDefinition.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
                }
                catch (DatabaseExceptionUpdateExternal ex)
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
				// Reloads by the current ID; an unsaved definition (negative ID) comes back as a
				// fresh default.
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
		/// Clears the changed flags for the student meal definition.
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
        public StudentMealCharge CreateNewMealCharge()
		{
            // Start the new meal charge the day after the greatest last used date if that is not in the past,
            // otherwise today.
            StudentMealCharge newMealCharge = new StudentMealCharge(mealDefinition.MealDefinitionID);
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
		/// Adds a new student meal charge to the current collection, using old values to replace 
		/// or modify the new values where applicable.
		/// </summary>
		/// <param name="newMealCharge">The student meal charge to add.</param>
		/// <exception cref="ArgumentNullException">If newMealCharge is null.</exception>
		public void AddMealCharge(StudentMealCharge newMealCharge)
		{
			if (newMealCharge == null)
			{
				throw new ArgumentNullException("newMealCharge");
			}			
			
			string messageCode;
            // Other charges are adjusted before the new one is added, so the new charge is not
            // treated as an existing entry.
            mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, StudentMealCharge.ENTITY_NAME, false, out messageCode);
            mealDefinition.MealCharges.Add(newMealCharge);
            mealDefinition.MealCharges.Sort();
		}


        /// <summary>
        /// Update an existing student meal charge in the collection.
        /// </summary>
        /// <param name="existingMealCharge">The student meal charge to be updated.</param>
        /// <param name="newMealCharge">New meal charge.</param>
		public void UpdateMealCharge(StudentMealCharge existingMealCharge, StudentMealCharge newMealCharge)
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
            // Adjustments use the incoming values before they are copied onto the existing charge.
            mealDefinition.MealCharges.ConsequentialChangesAddUpdate(newMealCharge, StudentMealCharge.ENTITY_NAME, false, out messageCode);
			existingMealCharge.Assign(newMealCharge);
			mealDefinition.MealCharges.Sort();
            // New and Deleted statuses are kept; only an unchanged charge is marked Changed.
            if (existingMealCharge.Status == StatusEnum.Unchanged)
            {
                existingMealCharge.Status = StatusEnum.Updated;
            }
		}


		/// <summary>
		/// Deletes an existing student meal charge from the collection.
		/// </summary>
		/// <param name="existingMealCharge">The student meal charge to be deleted.</param>
        public void DeleteMealCharge(StudentMealCharge existingMealCharge)
		{
			if (existingMealCharge == null)
			{
				throw new ArgumentNullException("existingMealCharge");
			}
			
			mealDefinition.MealCharges.ConsequentialChangesDelete(existingMealCharge, StudentMealCharge.ENTITY_NAME);
            // Unsaved charges are removed outright; saved ones stay in the list marked Deleted so
            // the save deletes them in the database.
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
