using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    ///<summary>
    /// A class to edit, change NEW and the delete selected medical event type.
    /// </summary>
    public sealed class LookupEventTypeDetail : AbstractProcess
    {
        /// <summary>
        /// Kept so Undo can reload the same entity that the last Load was given.
        /// </summary>
        private IIDEntity UndoIIDEntity = null;

        /// <summary>
        /// Only set when Load is given a MedicalEventType; otherwise it keeps its previous value
        /// (zero on a new instance) and Save sends that.
        /// </summary>
        private int medicaleventtypeid;

        private AbstractLookupType lookupType;

        /// <summary>
        /// returns the new lookup type
        /// </summary>
        public AbstractLookupType LookupType
        {
            get
            {
                return lookupType;
            }
        }


        static LookupEventTypeDetail()
        {
            // register the lookups database exceptions with the database
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));

        }
        /// <summary>
        /// a blank lookups process class which can be used to select values from a given true or group lookup
        /// </summary>
        public LookupEventTypeDetail() : base()
        {
            LookupMaintenanceCache.Populate();
        }

		/// <summary>
		/// loads a lookup type within this lookup
		/// </summary>
		/// <param name = "iidEntity" >an iid entity that identifies the lookup required, can be a loaded type or a type being created,
		///	it can be one retrived from a list summary or from a newly populated object </param>
		///	<returns>true if operation succeeded</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_Lookups_LoadMedicalEvents")]
		public bool Load(IIDEntity iidEntity)
		{
			bool success = false;

            // Recorded even when the load fails, so Undo retries with the same argument.
            UndoIIDEntity = iidEntity;

            // A positive ID loads from the database, a negative ID starts a new UDF lookup, and
            // null or zero falls through to the failure path.
            if (iidEntity != null && iidEntity.ID > 0)
            {
                IDbCommand command = null;
                command = createDatabaseCommandFromAttribute();
                if (command != null)
                {
                    command.CommandType = CommandType.StoredProcedure;
                    addCommandParameter(command, "@lookup_type_id", iidEntity.ID);
                    DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command, false);
                    // No rows means nothing is populated and Load returns false with an empty true
                    // lookup type.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // If the entity matches none of these branches, lookupType keeps whatever
                        // it held before and that object is repopulated.
                        if (iidEntity is TrueLookupTypeSummary || iidEntity is TrueLookupType)
                        {
                            lookupType = new TrueLookupType();
                        }
                        else if (iidEntity is GroupLookupTypeSummary || iidEntity is GroupLookupType)
                        {
                            lookupType = new GroupLookupType();
                        }

                        // ((MedicalEventType)iidEntity).MedicalEventTypeID will not be set
                        else if (iidEntity is MedicalEventType)
                        {
                            // For a MedicalEventType the loaded ID is the event type ID used later
                            // by Save, not a lookup type ID.
                            medicaleventtypeid = iidEntity.ID;
                            lookupType = new TrueLookupType();
                        }

                        lookupType.Populate(ds.Tables, ReadOnly);

                        // clear all change flags in values because they will all be flagged as new!  
                        if (lookupType is TrueLookupType)
                        {
                            TrueLookupType tlt = (TrueLookupType)lookupType;
                            // Populate marks every value as new; resetting to Unchanged stops an
                            // unedited save from resending them all as inserts.
                            for (int i = 0; i < tlt.LookupValues.Value.Count; ++i)
                            {
                                tlt.LookupValues.Item(i).ClearChangeFlags();
                                tlt.LookupValues.Item(i).Status = LookupValueStatus.Unchanged;
                            }
                        }
                        success = true;
                    }
                }
            }
            else if (iidEntity != null && iidEntity.ID < 0)
            {
                // A negative ID means a type being created, so nothing is read from the database.
                lookupType = new TrueLookupType();

                // default area and mode for UDF lookups
                lookupType.LookupArea = SYMETRO.Entities.LookupMaintenanceCache.LookupAreas.ItemByCode(LookupArea.USER_DEFINED_FIELDS_CODE) as LookupArea;
                lookupType.LookupMode = SYMETRO.Entities.LookupMaintenanceCache.LookupModes.ItemByCode(LookupMode.USER_OWNED_CODE) as LookupMode;

                // Cleared after the defaults are set, so the defaults alone do not count as user
                // changes.
                lookupType.ClearChangeFlags();
                success = true;
            }

            // On failure callers still get a non-null, empty lookup type.
            if (!success)
			{
				lookupType = new TrueLookupType();
			}

			return success;
		}

		/// <summary>
		/// Saves the current lookup type
		/// </summary>
		/// <returns>true if operation succeeded</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_Lookups_SaveMedicalEvents")]
		public bool Save()
		{
			bool success = false;

			// read-only validity probably shouldn't get to here, but in case...
			if (!ReadOnly && lookupType != null && lookupType.Valid())
			{
				IDbCommand command = null;
				command = createDatabaseCommandFromAttribute();
				if (command != null)
				{
					command.CommandType = CommandType.StoredProcedure;
					// Sends the event type ID captured by Load; zero if the last load was not a
					// MedicalEventType.
					addCommandParameter(command, "@event_type_id", medicaleventtypeid);
					
					addCommandParameter(command, "@lookup_values_XML", 	lookupType.GetLookupValuesSaveXMLContent());
					try
					{
						using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
						{
							// retrieve the stored lookup from the stored procedure 
							DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command, false);
							// Committed before the result is checked, so an empty result still
							// leaves the save committed but returns false.
							databaseTransaction.Commit();
							if (ds.Tables[0].Rows.Count > 0)
							{
								if (lookupType is TrueLookupType)
								{
									// A fresh object is populated from the saved rows, so change
									// flags and new IDs come from the database rather than the
									// edited copy.
									lookupType = new TrueLookupType();
								}
								else if (lookupType is GroupLookupType)
								{
									lookupType = new GroupLookupType();
								}
								lookupType.Populate(ds.Tables, ReadOnly);
								success = true;
							}
						}
					} 
					catch(DatabaseExceptionDuplicateDescription e)
					{
						// occurs when a database trigger doesn't allow two lookups with the same AREA, USAGE and NAME
						string errorDescription = String.Format(e.Message, Cache.UserInterfaceLabel("Lookup Type (within Data Area)"));
						// The duplicate error is reported through validation errors instead of
						// being thrown, and the method returns false.
						lookupType.ValidationErrors.Add(new ValidationError(errorDescription, ""));
					}

				}
			}		

			return success;
		}

		/// <summary>
		/// revert all the changes since the last load or save
		/// </summary>
		/// <returns> true if there was some lookup values </returns>
		public bool Undo()
		{
			bool succeeded = false;
			if (lookupType != null)
			{
				// A type with no ID has never been saved, so its changes are undone in memory; a
				// saved type is reloaded from the database.
				if (lookupType.LookupTypeIDAttribute.IsNull)
				{
					lookupType.UndoChanges();
					succeeded = true;
				}
				else
				{
					succeeded = Load(UndoIIDEntity);
				}
			}
			return succeeded;


		}

        /// <summary>
        /// add a new true lookup value
        /// </summary>
        /// <param name = "lookupValue" > the new lookup value </param>
        public void AddLookupValue(TrueLookupValue lookupValue)
        {
            ((TrueLookupType)lookupType).LookupValues.Add(lookupValue);
        }

        /// <summary>
        /// add a new group lookup value
        /// </summary>
        /// <param name = "lookupValue" > the new lookup value </param>
        public void AddLookupValue(GroupLookupValue lookupValue)
        {
            ((GroupLookupType)lookupType).LookupValues.Add(lookupValue);
        }

        /// <summary>
        /// create a new true lookup value
        /// </summary>
        /// <returns> the new lookup value </returns>
        public TrueLookupValue GetNewTrueLookupValue()
        {
            TrueLookupValue newValue = new TrueLookupValue(lookupType as TrueLookupType);
            newValue.Active = true;
            // Appends after all undeleted values: with 3 undeleted, the new value gets order 4.
            newValue.DisplayOrder = ((TrueLookupType)lookupType).LookupValues.UndeletedCount + 1;
            newValue.Status = LookupValueStatus.New;
            return newValue;
        }

        /// <summary>
        /// create a new group lookup value
        /// </summary>
        /// <returns> the new lookup value </returns>
        public GroupLookupValue GetNewGroupLookupValue()
        {
            GroupLookupValue newValue = new GroupLookupValue(lookupType as GroupLookupType);
            newValue.Active = true;
            // Appends after all undeleted values: with 3 undeleted, the new value gets order 4.
            newValue.DisplayOrder = ((GroupLookupType)lookupType).LookupValues.UndeletedCount + 1;
            newValue.Status = GroupLookupValueStatus.New;
            return newValue;
        }

        /// <summary>
        /// update the given existing lookup value with the given settings  
        /// </summary>
        /// <param name = "existingLookupValue" > the existing lookup value to update </param>
        /// <param name = "newLookupValue" > the lookup value to update with </param>
        public void UpdateLookupValue(TrueLookupValue existingLookupValue, TrueLookupValue newLookupValue)
        {
            // Assign can overwrite Status, so the check below only upgrades Unchanged and keeps
            // New or Deleted as they are.
            existingLookupValue.Assign(newLookupValue);

            // assign may undo 'new' and 'delete' status changes!
            if (existingLookupValue.Status == LookupValueStatus.Unchanged)
                existingLookupValue.Status = LookupValueStatus.Changed;
        }

        /// <summary>
        /// update the given existing group lookup value with the given settings
        /// </summary>
        /// <param name = "existingLookupValue" > the existing lookup value to update </param>
        /// <param name = "newLookupValue" > the lookup value to update with </param>
        public void UpdateLookupValue(GroupLookupValue existingLookupValue, GroupLookupValue newLookupValue)
        {
            existingLookupValue.Assign(newLookupValue);

            // assign may undo 'new' and 'delete' status changes!
            if (existingLookupValue.Status == GroupLookupValueStatus.Unchanged)
                existingLookupValue.Status = GroupLookupValueStatus.Changed;
        }

        /// <summary>
        ///  on save, delete the true lookup value from the database
        /// </summary>
        /// <param name = "lookupValue" > the lookup value to delete </param>
        public void DeleteLookupValue(TrueLookupValue lookupValue)
        {
            // A value never saved is simply dropped; a saved one stays in the list flagged Deleted
            // so the save can remove it.
            if (lookupValue.Status == LookupValueStatus.New)
            {
                ((TrueLookupType)lookupType).LookupValues.Remove(lookupValue);
            }
            else
            {
                lookupValue.Status = LookupValueStatus.Deleted;
            }
            // all undeleted later values get the  display order number decremented by 1
            foreach (TrueLookupValue other in ((TrueLookupType)lookupType).LookupValues.Value)
            {
                // Closes the gap: deleting order 2 of 1..4 turns 3 and 4 into 2 and 3.
                if (other.Status != LookupValueStatus.Deleted && other.DisplayOrder > lookupValue.DisplayOrder)
                {
                    --other.DisplayOrder;
                    if (other.Status == LookupValueStatus.Unchanged)
                        other.Status = LookupValueStatus.Changed;
                }
            }
        }

        /// <summary>
        ///  on save, delete the group lookup value from the database
        /// </summary>
        /// <param name = "lookupValue" > the lookup value to delete </param>
        public void DeleteLookupValue(GroupLookupValue lookupValue)
        {
            // A value never saved is simply dropped; a saved one stays in the list flagged Deleted
            // so the save can remove it.
            if (lookupValue.Status == GroupLookupValueStatus.New)
            {
                ((GroupLookupType)lookupType).LookupValues.Remove(lookupValue);
            }
            else
            {
                lookupValue.Status = GroupLookupValueStatus.Deleted;
            }
            // all undeleted later values get the  displat order number decremented by 1
            foreach (GroupLookupValue other in ((GroupLookupType)lookupType).LookupValues.Value)
            {
                // Closes the gap: deleting order 2 of 1..4 turns 3 and 4 into 2 and 3.
                if (other.Status != GroupLookupValueStatus.Deleted && other.DisplayOrder > lookupValue.DisplayOrder)
                {
                    --other.DisplayOrder;

                    if (other.Status == GroupLookupValueStatus.Unchanged)
                        other.Status = GroupLookupValueStatus.Changed;
                }
            }
        }

        /// <summary>
        /// change the displayed order of the two given lookup values (swap them around )
        /// </summary>
        /// <param name = "existingLookupValue" > the existing lookup value to update </param>
        /// <param name = "otherLookupValue" > the lookup value to update with </param>
        public void SwapLookupValues(TrueLookupValue existingLookupValue, TrueLookupValue otherLookupValue)
        {
            //swap the display order number
            int temp = existingLookupValue.DisplayOrder;
            // Orders are swapped first, then the whole contents swapped, so each object ends up
            // with the other's data; the net effect on the list order depends on what Assign
            // copies.
            existingLookupValue.DisplayOrder = otherLookupValue.DisplayOrder;
            otherLookupValue.DisplayOrder = temp;

            //swap the two recoreds
            TrueLookupValue otherLookup = new TrueLookupValue(existingLookupValue);
            existingLookupValue.Assign(otherLookupValue);
            otherLookupValue.Assign(otherLookup);

            // assign will undo 'new' and 'delete' status changes!
            if (existingLookupValue.Status == LookupValueStatus.Unchanged)
                existingLookupValue.Status = LookupValueStatus.Changed;

            if (otherLookupValue.Status == LookupValueStatus.Unchanged)
                otherLookupValue.Status = LookupValueStatus.Changed;
        }

        /// <summary>
        /// change the displayed order of the two given lookup values (swap them around )
        /// </summary>
        /// <param name = "existingLookupValue" > the existing lookup value to update </param>
        /// <param name = "otherLookupValue" > the lookup value to update with </param>
        public void SwapLookupValues(GroupLookupValue existingLookupValue, GroupLookupValue otherLookupValue)
        {
            //swap the display order number
            int temp = existingLookupValue.DisplayOrder;
            // Orders are swapped first, then the whole contents swapped, so each object ends up
            // with the other's data; the net effect on the list order depends on what Assign
            // copies.
            existingLookupValue.DisplayOrder = otherLookupValue.DisplayOrder;
            otherLookupValue.DisplayOrder = temp;

            //swap the two recoreds
            GroupLookupValue otherLookup = new GroupLookupValue(existingLookupValue);
            existingLookupValue.Assign(otherLookupValue);
            otherLookupValue.Assign(otherLookup);

            // assign will undo 'new' and 'delete' status changes!
            if (existingLookupValue.Status == GroupLookupValueStatus.Unchanged)
                existingLookupValue.Status = GroupLookupValueStatus.Changed;

            if (otherLookupValue.Status == GroupLookupValueStatus.Unchanged)
                otherLookupValue.Status = GroupLookupValueStatus.Changed;
        }

    }
}
