#region Using Directives

using System;
using System.Data;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    ///     Edit Employee Payments
    /// </summary>
    [ThirdPartyPublication]
    public sealed class EditEmployeePayments : AbstractBrowseEmployee
    {
        /// <summary>
        /// Load and the constructor register this name in the cache. UnRegisterProcessFromCache
        /// removes it. Both must use this same string.
        /// </summary>
        public const string PROCESS_NAME = "DinnerMoney.EditEmployeePayments";
        private readonly DateTime paymentDate;
        private readonly PaymentType paymentType;
        private bool unconfirmedPayments;
        private PersonPayments payments;
        private SelectEmployeesEventArgs selectEmployeesArgs;

        /// <summary>
        /// Gets a value indicating whether there are any unconfirmed payments
        /// </summary>
        public bool UnconfirmedPayments
        {
            get { return this.unconfirmedPayments; }
        }

        /// <summary>
        /// Gets the person payments object
        /// </summary>
        public PersonPayments Payments
        {
            get { return this.payments; }
        }

        /// <summary>
        /// Gets the select employee arguments
        /// </summary>
        public SelectEmployeesEventArgs SelectEmployeesArgs
        {
            get { return this.selectEmployeesArgs; }
        }

        /// <summary>
        /// Gets a value indicating whether the user can update
        /// </summary>
        public bool CanUpdate
        {
            // This is checked against the current user's permissions each time it is read, not
            // once at construction.
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.CALRANEX_Catering_TakePayments); }
        }

        /// <summary>
        ///     Initializes static members of the <see cref="EditEmployeePayments" /> class.
        /// </summary>
        static EditEmployeePayments()
        {
            // If these exceptions occur we return false and display ValidationException's messages
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicatePaymentSave));
            // These registrations match the three catch blocks in Save. A new catch there needs
            // its type registered in this list too. The list is filled once, before the first
            // instance is created.
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionTransactionIncorrectTotal));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditEmployeePayments" /> class.
        /// </summary>
        /// <param name="paymentDate">The payment date</param>
        /// <param name="paymentType">The payment type</param>
        public EditEmployeePayments(DateTime paymentDate, PaymentType paymentType)
        {
            this.paymentDate = paymentDate;
            this.paymentType = paymentType;
            // Nothing in this class removes the registration automatically. Callers must call
            // UnRegisterProcessFromCache when they are finished with the process.
            Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
        }

        /// <summary>
        /// Run the edit employee payments processes
        /// </summary>
        /// <param name="args">The select employee arguments</param>
        /// <returns>A value indicating whether the edit was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_EditEmployeePayments_Load")]
        public bool Load(SelectEmployeesEventArgs args)
        {
            var processed = false;

            // The arguments are stored before the null check. A null argument therefore clears
            // them, which makes Valid false and blocks Save until a later Load succeeds.
            this.selectEmployeesArgs = args;

            if (args != null)
            {
                var command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                this.addSharedCommandParameters(command);
                var dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                // The payments are replaced wholesale by the loaded data. Clearing the change
                // flags makes the freshly loaded state count as unchanged.
                this.payments = new PersonPayments(dataSet);
                this.ClearChangeFlags();
                processed = true;

                this.unconfirmedPayments = this.payments.ExistsUnconfirmedPayments();
            }

            // This is false only when args is null. In that case any payments from an earlier load
            // are kept.
            return processed;
        }

        /// <summary>
        /// Save the data with the specified save mode
        /// </summary>
        /// <param name="saveMode">The save mode</param>
        /// <returns>A value indicating whether the save was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_EditEmployeePayments_Save")]
        public bool Save(SaveModeEnum saveMode)
        {
            var processed = false;

            if (!this.ReadOnly)
            {
                // Load must have succeeded first, because payments is used here without a null
                // check. Default lines are added before Valid so validation sees the completed
                // set.
                this.AddDefaultTransactionLine();
            }

            if (!this.ReadOnly && this.Valid())
            {
                if (saveMode == SaveModeEnum.SaveAndConfirm)
                {
                    // This runs only when confirming, and before the XML is built, so the updated
                    // resaves are sent with this save.
                    this.payments.UpdateUnconfirmedResaves();
                }
                
                var command = this.createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                this.addSharedCommandParameters(command);
                addCommandParameter(command, "@payments_XML", this.payments.GetPaymentsSaveXMLContent());
                addCommandParameter(command, "@transaction_lines_XML", this.payments.GetTransactionLinesSaveXMLContent());
                addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
                // 1 asks the procedure to confirm the payments. 0 saves them unconfirmed.
                addCommandParameter(command, "@confirm_payments", (saveMode == SaveModeEnum.SaveAndConfirm) ? 1 : 0);

                try
                {
                    // Commit runs only after the procedure has returned. If an exception is
                    // thrown, Commit is skipped and the transaction is disposed uncommitted.
                    using (var transaction = new DatabaseTransaction())
                    {
                        var dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                        transaction.Commit();
                        // The saved state is rebuilt from the returned data set, so values set by
                        // the database replace the local copy.
                        this.payments = new PersonPayments(dataSet);
                        this.ClearChangeFlags();

                        this.unconfirmedPayments = this.payments.ExistsUnconfirmedPayments();
                        processed = true;
                    }
                }
                catch (DatabaseExceptionDuplicatePaymentSave exception)
                {
                    // Only the registered exception types are turned into validation messages, and
                    // Save then returns false. Any other exception propagates.
                    this.payments.ValidationErrors.Add(new ValidationError(exception.Message));
                }
                catch (DatabaseExceptionTransactionIncorrectTotal exception)
                {
                    this.payments.ValidationErrors.Add(new ValidationError(exception.Message));
                }
                catch (DataBaseExceptionArithmeticOverflow exception)
                {
                    this.payments.ValidationErrors.Add(new ValidationError(exception.Message));
                }
            }
         
            return processed;
        }

        /// <summary>
        /// Adds the default transaction lines to the payments
        /// </summary>
        public void AddDefaultTransactionLine()
        {
            this.payments.AddDefaultTransactionLines();
        }

        /// <summary>
        /// Undo changes to the payments
        /// </summary>
        /// <returns>Returns undone status</returns>
        public bool Undo()
        {
            if (this.payments != null)
            {
                this.payments.UndoChanges();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes this process's name from cache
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
            return this.selectEmployeesArgs != null && this.payments != null && this.payments.Valid();
        }

        /// <summary>
        ///     Determines whether we have any changes.
        /// </summary>
        /// <returns>True if we have changes, otherwise false</returns>
        public bool Changed()
        {
            return this.payments != null && this.payments.Changed();
        }

        /// <summary>
        ///     Resets the changed flag
        /// </summary>
        public void ClearChangeFlags()
        {
            if (this.payments != null)
            {
                this.payments.ClearChangeFlags();
            }
        }

        private void addSharedCommandParameters(IDbCommand command)
        {
            // selectEmployeesArgs is used without a null check. Load only calls this when args is
            // set, and Save only calls it after Valid has confirmed it.
            var surname = this.selectEmployeesArgs.Surname;
            var forename = this.selectEmployeesArgs.Forename;
            var useDoubleMetaphone = this.selectEmployeesArgs.UseDoubleMetaphone;
            var status = this.selectEmployeesArgs.Status;
            var staffCode = this.selectEmployeesArgs.StaffCode;

            // fillArguments may rewrite these values by ref, so it must run before the wildcard
            // replacement below.
            this.fillArguments(ref surname, ref forename, ref status, ref staffCode);

            addCommandParameter(command, "@payment_date", this.paymentDate);
            addCommandParameter(command, "@payment_type", this.paymentType.Code);
            addCommandParameter(command, "@surname", this.ReplaceWildcards(surname));
            addCommandParameter(command, "@forename", this.ReplaceWildcards(forename));
            addCommandParameter(command, "@status", this.ReplaceWildcards(status.Code));
            addCommandParameter(command, "@staff_code", this.ReplaceWildcards(staffCode));
            addCommandParameter(command, "@use_dm", (useDoubleMetaphone) ? 1 : 0);
        }
    }
}
