#region Using Directives

using System.Data;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Edit Catering Return
    /// </summary>
    [ThirdPartyPublication]
    public sealed class EditCateringReturn : AbstractProcess
    {
        /// <summary>
        /// The constructor registers this name in the cache and UnRegisterProcessFromCache removes
        /// it. Both use this constant.
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.EditCateringReturn";
        
        private CateringReturn cateringReturn;

        /// <summary>
        /// Initializes static members of the <see cref="EditCateringReturn"/> class.
        /// </summary>
        static EditCateringReturn()
        {
            // If these exceptions occur we return false and display ValidationException's messages
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateCateringReturn));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionInvalidCateringYear));
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="EditCateringReturn" /> class.
        /// </summary>
        public EditCateringReturn()
        {
            // The cache is populated before the process registers itself, so later lookups and
            // permission checks have data to work with.
            Cache.Populate();
            Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
        }

        /// <summary>
        /// Gets a value indicating whether the user can update
        /// </summary>
        public bool CanUpdate
        {
            // This is checked against the current user's permissions each time it is read. Save
            // checks it again on every call.
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.CALRANEX_Catering_Return); }
        }

        /// <summary>
        /// Gets the catering return
        /// </summary>
        public CateringReturn CateringReturn
        {
            get { return this.cateringReturn; }
        }

        /// <summary>
        /// Run the edit catering return processes
        /// </summary>
        /// <param name="iidEntity">The select catering return argument</param>
        /// <returns>A value indicating whether the edit was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_EditCateringReturn_Load")]
        public bool Load(IIDEntity iidEntity)
        {
            var processed = false;

            // A positive ID loads an existing return from the database. A negative ID seeds a new
            // return from a summary. A null entity or an ID of zero falls through to an empty
            // return.
            if (iidEntity != null && iidEntity.ID > 0)
            {
                var command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@catering_return_id", iidEntity.ID);
                var table = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                // If the procedure returns no rows, the return is built from a null row.
                var row = (table != null && table.Rows.Count > 0) ? table.Rows[0] : null;
                this.cateringReturn = new CateringReturn(row);
                this.ClearChangeFlags();
                processed = true;
            }
            else if (iidEntity != null && iidEntity.ID < 0)
            {
                this.cateringReturn = new CateringReturn();
                // Any entity with a negative ID must be a CateringReturnSummary, or this cast
                // throws InvalidCastException.
                this.cateringReturn.Assign((CateringReturnSummary)iidEntity);
                // A return seeded from a summary always starts without extended service, whatever
                // the summary held.
                this.cateringReturn.ExtendedService = false;
                this.ClearChangeFlags();
                processed = true;
            }

            if (!processed)
            {
                // On failure the field still holds a non-null empty return, so CateringReturn
                // never yields null after a Load.
                this.cateringReturn = new CateringReturn();
            }

            return processed;
        }

        /// <summary>
        /// Save the catering return
        /// </summary>
        /// <returns>A value indicating whether the save was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_EditCateringReturn_Save")]
        public bool Save()
        {
            var processed = false;

            // A save requires three things: the process is not read-only, the user holds update
            // permission, and the return is valid. If any check fails, nothing is sent and the
            // method returns false.
            if (!this.ReadOnly && CanUpdate && this.Valid())
            {
                var command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
               
                addCommandParameter(command, "@catering_return_id", this.cateringReturn.CateringReturnIDAttribute);
                addCommandParameter(command, "@catering_year_id", this.cateringReturn.CateringYearIDAttribute);
                addCommandParameter(command, "@name", this.cateringReturn.NameAttribute);
                addCommandParameter(command, "@catering_date", this.cateringReturn.CateringDateAttribute);
                addCommandParameter(command, "@catering_frequency_id", this.cateringReturn.CateringFrequencyAttribute);
                addCommandParameter(command, "@start_date", this.cateringReturn.StartDateAttribute);
                addCommandParameter(command, "@end_date", this.cateringReturn.EndDateAttribute);
                addCommandParameter(command, "@period_number", this.cateringReturn.PeriodNumberAttribute);
                addCommandParameter(command, "@catering_staff_meals", this.cateringReturn.CateringStaffMealsAttribute);
                // The extended-service value must be set at this point. It is sent as 1 or 0.
                addCommandParameter(command, "@extended_service", (this.cateringReturn.ExtendedServiceAttribute.Value) ? 1 : 0);
                addCommandParameter(command, "@notes", this.cateringReturn.NotesAttribute);
               
                try
                {
                    using (var transaction = new DatabaseTransaction())
                    {
                        var table = Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
                        // The transaction is committed only after the procedure returns. The
                        // return is then rebuilt from the row the database sends back.
                        transaction.Commit();
                        var row = (table != null && table.Rows.Count > 0) ? table.Rows[0] : null;
                        this.cateringReturn = new CateringReturn(row);
                        this.ClearChangeFlags();
                        processed = true;
                    }
                }
                catch (DatabaseExceptionDuplicateCateringReturn exception)
                {
                    // Both registered exception types become validation messages on the current
                    // return, and Save returns false. Other exceptions propagate.
                    this.cateringReturn.ValidationErrors.Add(new ValidationError(exception.Message));
                }
                catch (DatabaseExceptionInvalidCateringYear exception)
                {
                    this.cateringReturn.ValidationErrors.Add(new ValidationError(exception.Message));
                }
            }

            return processed;
        }

        /// <summary>
        /// Undo all changes
        /// </summary>
        /// <returns>A value indicating whether the undo was sucessful or not</returns>
        public bool Undo()
        {
            var processed = false;

            if (this.cateringReturn != null)
            {
                // Undo reloads the return through Load using its own ID, discarding edits by
                // replacing the object. With an ID of zero, Load returns false and leaves an empty
                // return.
                processed = this.Load(this.cateringReturn);
            }

            return processed;
        }

        /// <summary>
        ///     Removes this process's name from cache
        /// </summary>
        public void UnRegisterProcessFromCache()
        {
            Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
        }

        /// <summary>
        /// Determine is all parameters needed to save current instance have been set
        /// </summary>
        /// <returns>
        /// A bool flag indicating the validity of the current instance
        /// </returns>
        public bool Valid()
        {
            return this.cateringReturn != null && this.cateringReturn.Valid();
        }

        /// <summary>
        ///     Determines whether we have any changes.
        /// </summary>
        /// <returns>True if we have changes, otherwise false</returns>
        public bool Changed()
        {
            return this.cateringReturn != null && this.cateringReturn.Changed();
        }
        
        /// <summary>
        ///     Resets the changed flag
        /// </summary>
        public void ClearChangeFlags()
        {
            if (this.cateringReturn != null)
            {
                this.cateringReturn.ClearChangeFlags();
            }
        }
    }
}
