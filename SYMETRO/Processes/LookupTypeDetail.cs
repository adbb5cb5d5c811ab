using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Handles the retrieval and saving of lookup types and their related lookup values.
    /// </summary>
    public sealed class LookupTypeDetail : AbstractProcess
    {
        # region Properties
        /// <summary>The selected lookup type</summary>
        private AbstractLookupType lookupType;
        public AbstractLookupType LookupType
        {
            get { return lookupType; }
            set
            {
                lookupType = value;
            }
        }
        # endregion

        # region Methods

        /// <summary>
        /// Registers the duplicate-description exception so Save can catch it by type and report it
        /// as a validation error.
        /// </summary>
        static LookupTypeDetail()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
        }

        /// <summary>Constructor</summary>
        public LookupTypeDetail()
        {
            // ensure the lookup cache is populated
            LookupMaintenanceCache.Populate();
        }

        /// <summary>Populates a lookup type with supplied ID value.</summary>
        /// <returns>True if lookup type was loaded successfully</returns>
        /// <param name="iidEntity">IIDEntity with ID to locate</param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeDetail_Load_True", ID = "LOADTRUE")]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeDetail_Load_Group", ID = "LOADGROUP")]
        public bool Load(IIDEntity iidEntity)
        {
            bool result = false;
            // A positive ID loads an existing type; a negative ID starts a new one; zero or null
            // falls through to an empty true lookup type.
            if (iidEntity != null && iidEntity.ID > 0)
            {
                IDbCommand command = null;
                // Summaries and full types of the same kind share one load procedure; any other
                // entity type leaves command null and fails the load.
                if (iidEntity is TrueLookupTypeSummary || iidEntity is TrueLookupType)
                {
                    command = createDatabaseCommandFromAttribute("LOADTRUE");
                }
                else if (iidEntity is GroupLookupTypeSummary || iidEntity is GroupLookupType)
                {
                    command = createDatabaseCommandFromAttribute("LOADGROUP");
                }
                if (command != null)
                {
                    command.CommandType = CommandType.StoredProcedure;
                    DatabaseCommandCreator.addCommandParameter(command, "@lookup_type_id", iidEntity.ID);
                    DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command, false);
                    // An empty first table means the ID was not found, which returns false and
                    // leaves an empty true lookup type.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        if (iidEntity is TrueLookupTypeSummary || iidEntity is TrueLookupType)
                        {
                            lookupType = new TrueLookupType();
                        }
                        else if (iidEntity is GroupLookupTypeSummary || iidEntity is GroupLookupType)
                        {
                            lookupType = new GroupLookupType();
                        }
                        // Populating can itself mark the type changed; that state is saved
                        // straight away, so Load may write to the database.
                        lookupType.Populate(dataSet.Tables, ReadOnly);
                        if (lookupType.Changed())
                            Save();
                        result = true;
                    }
                }
            }
            else if ((iidEntity != null) && (iidEntity.ID < 0))
            {
                lookupType = new TrueLookupType();
                // A new type defaults to the user-defined fields area and the user-owned mode.
                lookupType.LookupArea = SYMETRO.Entities.LookupMaintenanceCache.LookupAreas.ItemByCode(LookupArea.USER_DEFINED_FIELDS_CODE) as LookupArea;
                lookupType.LookupMode = SYMETRO.Entities.LookupMaintenanceCache.LookupModes.ItemByCode(LookupMode.USER_OWNED_CODE) as LookupMode;
                // Clearing flags after setting the defaults keeps a fresh type from counting as
                // changed before the user edits it.
                lookupType.ClearChangeFlags();                
                result = true;
            }
            // Callers always get a non-null LookupType, even after a failed load.
            if (!result)
            {
                lookupType = new TrueLookupType();
            }
            return result;
        }

        /// <summary>Saves the lookup type to the database.</summary>
        /// <returns>True if lookup type was saved successfully</returns>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeDetail_Save_Group", ID = "GROUP")]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_LookupTypeDetail_Save_True", ID = "TRUE")]
        public bool Save()
        {
            bool result = false;
            // Nothing is written in read-only mode or while validation fails; false is returned.
            if (!ReadOnly && lookupType != null && lookupType.Valid())
            {

                IDbCommand command = null;
                if (lookupType is TrueLookupType)
                {
                    command = createDatabaseCommandFromAttribute("TRUE");
                }
                else if (lookupType is GroupLookupType)
                {
                    command = createDatabaseCommandFromAttribute("GROUP");
                }

                if (command != null)
                {
                    // prepare the command
                    command.CommandType = CommandType.StoredProcedure;
                    DatabaseCommandCreator.addCommandParameter(command, "@lookup_type_id", lookupType.LookupTypeIDAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@description", lookupType.DescriptionAttribute);                

                    // User-mode true lookup types send their values through the Unicode XML form;
                    // every other type uses the plain form.
                    if (lookupType.LookupMode.Code == "USER" && lookupType is TrueLookupType)
                    {
                        DatabaseCommandCreator.addCommandParameter(command, "@lookup_values_XML", (lookupType as TrueLookupType).GetLookupValuesUnicodeSaveXMLContent());
                    }
                    else
                    {
                        DatabaseCommandCreator.addCommandParameter(command, "@lookup_values_XML", lookupType.GetLookupValuesSaveXMLContent());
                    }

                    DatabaseCommandCreator.addCommandParameter(command, "@new_lookup_mode_id", lookupType.LookupModeAttribute);

                    try
                    {
                        using (DatabaseTransaction transaction = new DatabaseTransaction())
                        {
                            // execute the command
                            DataSet returnDataSet = Cache.CurrentDatabase.RetrieveDataSet(command, false);
                            // Commit comes before the returned rows are read, so an empty result
                            // still leaves the save committed but returns false.
                            transaction.Commit();
                            if (returnDataSet.Tables[0].Rows.Count > 0)
                            {
                                // create a new instance
                                if (lookupType is TrueLookupType)
                                {
                                    // The type is rebuilt from the returned tables so IDs and
                                    // state assigned by the database replace the edited copy.
                                    lookupType = new TrueLookupType();
                                }
                                else if (lookupType is GroupLookupType)
                                {
                                    lookupType = new GroupLookupType();
                                }
                                lookupType.Populate(returnDataSet.Tables, ReadOnly);
                                result = true;
                            }
                        }
                    }
                    catch (DatabaseExceptionDuplicateDescription de)
                    {
                        // Duplicate data found on server.
                        string errorMessage = string.Format(de.Message, Cache.UserInterfaceLabel("Lookup Type (within Data Area)"));
                        // A duplicate description is shown as a validation error on the type, not
                        // as a status message.
                        lookupType.ValidationErrors.Add(new ValidationError(errorMessage, "", null));
                    }
                    catch (Exception e)
                    {
                        // Any other failure becomes an error status message; the edited lookup
                        // type is kept so the user can retry.
                        Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
                    }
                }
            }
            return result;
        }

        /// <summary>Reload the lookup type from the database</summary>
        /// <returns>True if lookup type was loaded successfully</returns>
        public bool Undo()
        {
            bool result = false;
            if (lookupType != null)
            {
                // A type with no ID has never been saved, so its changes are undone in memory; a
                // saved type is reloaded instead.
                if (lookupType.LookupTypeIDAttribute.IsNull)
                {
                    lookupType.UndoChanges();
                    result = true;
                }
                else
                {
                    result = Load(lookupType);
                }
            }
            return result;
        }

        /// <summary>Adds a lookup value to the lookup type</summary>
        /// <param name="lookupValue">TrueLookupValue to add</param>
        public void AddLookupValue(TrueLookupValue lookupValue)
        {
            ((TrueLookupType)lookupType).LookupValues.Add(lookupValue);
        }

        /// <summary>Adds a lookup value to the lookup type</summary>
        /// <param name="lookupValue">GroupLookupValue to add</param>
        public void AddLookupValue(GroupLookupValue lookupValue)
        {
            ((GroupLookupType)lookupType).LookupValues.Add(lookupValue);
        }

        /// <summary>Gets a new lookup value linked to the current lookup type</summary>
        /// <returns>New lookup value</returns>
        public TrueLookupValue GetNewTrueLookupValue()
        {
            TrueLookupValue newLookupValue;
            newLookupValue = new TrueLookupValue(lookupType as TrueLookupType);
            newLookupValue.Active = true;
            // New values go after the last value not marked deleted; with three undeleted values
            // the new one gets order 4.
            newLookupValue.DisplayOrder = ((TrueLookupType)lookupType).LookupValues.UndeletedCount + 1;
            // Marking it New lets a later delete drop it from the list instead of flagging it for
            // the database.
            newLookupValue.Status = LookupValueStatus.New;
            return newLookupValue;
        }

        /// <summary>Gets a new lookup value linked to the current lookup type</summary>
        /// <returns>New lookup value</returns>
        public GroupLookupValue GetNewGroupLookupValue()
        {
            GroupLookupValue newLookupValue;
            newLookupValue = new GroupLookupValue(lookupType as GroupLookupType);
            newLookupValue.Active = true;
            newLookupValue.DisplayOrder = ((GroupLookupType)lookupType).LookupValues.UndeletedCount + 1;
            newLookupValue.Status = GroupLookupValueStatus.New;
            return newLookupValue;
        }

        /// <summary>Updates a lookup value in the lookup type</summary>
        /// <param name="existingLookupValue">Lookup value to be update with new data</param>
        /// <param name="newLookupValue">Lookup value with new data</param>
        public void UpdateLookupValue(TrueLookupValue existingLookupValue, TrueLookupValue newLookupValue)
        {
            existingLookupValue.Assign(newLookupValue);
            if (existingLookupValue.Status == LookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                existingLookupValue.Status = LookupValueStatus.Changed;
        }

        /// <summary>Updates a lookup value in the lookup type</summary>
        /// <param name="existingLookupValue">Lookup value to be update with new data</param>
        /// <param name="newLookupValue">Lookup value with new data</param>
        public void UpdateLookupValue(GroupLookupValue existingLookupValue, GroupLookupValue newLookupValue)
        {
            existingLookupValue.Assign(newLookupValue);
            if (existingLookupValue.Status == GroupLookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                existingLookupValue.Status = GroupLookupValueStatus.Changed;
        }

        /// <summary>Removes a lookup value from the lookup type</summary>
        /// <param name="lookupValue">TrueLookupValue to remove</param>
        public void DeleteLookupValue(TrueLookupValue lookupValue)
        {
            // A value never saved is simply removed; a stored value is only flagged Deleted so the
            // save can remove its row.
            if (lookupValue.Status == LookupValueStatus.New)
            {
                ((TrueLookupType)lookupType).LookupValues.Remove(lookupValue);
            }
            else
            {
                lookupValue.Status = LookupValueStatus.Deleted;
            }
            // Closing the gap: undeleted values ordered after the removed one move up by one, so
            // orders 1,2,3,4 with 2 deleted become 1,2,3.
            foreach (TrueLookupValue otherLookupValue in ((TrueLookupType)lookupType).LookupValues.Value)
            {
                if ((otherLookupValue.Status != LookupValueStatus.Deleted) && (otherLookupValue.DisplayOrder > lookupValue.DisplayOrder))
                {
                    otherLookupValue.DisplayOrder--;
                    // Only Unchanged values become Changed; New values keep New so they are still
                    // inserted.
                    if (otherLookupValue.Status == LookupValueStatus.Unchanged)
                        otherLookupValue.Status = LookupValueStatus.Changed;
                }
            }
        }

        /// <summary>Removes a lookup value from the lookup type</summary>
        /// <param name="lookupValue">GroupLookupValue to remove</param>
        public void DeleteLookupValue(GroupLookupValue lookupValue)
        {
            // A value never saved is simply removed; a stored value is only flagged Deleted so the
            // save can remove its row.
            if (lookupValue.Status == GroupLookupValueStatus.New)
            {
                ((GroupLookupType)lookupType).LookupValues.Remove(lookupValue);
            }
            else
            {
                lookupValue.Status = GroupLookupValueStatus.Deleted;
            }
            // Undeleted values ordered after the removed one move up by one to close the gap in
            // display order.
            foreach (GroupLookupValue otherLookupValue in ((GroupLookupType)lookupType).LookupValues.Value)
            {
                if ((otherLookupValue.Status != GroupLookupValueStatus.Deleted) && (otherLookupValue.DisplayOrder > lookupValue.DisplayOrder))
                {
                    otherLookupValue.DisplayOrder--;
                    if (otherLookupValue.Status == GroupLookupValueStatus.Unchanged)
                        otherLookupValue.Status = GroupLookupValueStatus.Changed;
                }
            }
        }

        /// <summary>Swaps the display order of the two lookup values in the lookup type</summary>
        /// <param name="existingLookupValue">TrueLookupValue 1 to swap</param>
        /// <param name="otherLookupValue">TrueLookupValue 2 to swap</param>
        public void SwapLookupValues(TrueLookupValue existingLookupValue, TrueLookupValue otherLookupValue)
        {
            // Orders are swapped first, then the data is swapped too, so each object ends with the
            // other's data but keeps its original order.
            int tempDisplayOrder = existingLookupValue.DisplayOrder;
            existingLookupValue.DisplayOrder = otherLookupValue.DisplayOrder;
            otherLookupValue.DisplayOrder = tempDisplayOrder;

            // swap the lookup value data too
            TrueLookupValue tempLookupValue = new TrueLookupValue(existingLookupValue);
            existingLookupValue.Assign(otherLookupValue);
            otherLookupValue.Assign(tempLookupValue);

            // Both values are marked Changed only when they were Unchanged, so New or Deleted
            // status is kept.
            if (existingLookupValue.Status == LookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                existingLookupValue.Status = LookupValueStatus.Changed;
            if (otherLookupValue.Status == LookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                otherLookupValue.Status = LookupValueStatus.Changed;
        }

        /// <summary>Swaps the display order of the two lookup values in the lookup type</summary>
        /// <param name="existingLookupValue">GroupLookupValue 1 to swap</param>
        /// <param name="otherLookupValue">GroupLookupValue 2 to swap</param>
        public void SwapLookupValues(GroupLookupValue existingLookupValue, GroupLookupValue otherLookupValue)
        {
            // Orders are swapped first, then the data is swapped too, so each object ends with the
            // other's data but keeps its original order.
            int tempDisplayOrder = existingLookupValue.DisplayOrder;
            existingLookupValue.DisplayOrder = otherLookupValue.DisplayOrder;
            otherLookupValue.DisplayOrder = tempDisplayOrder;

            // swap the lookup value data too
            GroupLookupValue tempLookupValue = new GroupLookupValue(existingLookupValue);
            existingLookupValue.Assign(otherLookupValue);
            otherLookupValue.Assign(tempLookupValue);

            // Both values are marked Changed only when they were Unchanged, so New or Deleted
            // status is kept.
            if (existingLookupValue.Status == GroupLookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                existingLookupValue.Status = GroupLookupValueStatus.Changed;
            if (otherLookupValue.Status == GroupLookupValueStatus.Unchanged)    // mark an unchanged lookup value as changed
                otherLookupValue.Status = GroupLookupValueStatus.Changed;
        }
        #endregion
    }
}
