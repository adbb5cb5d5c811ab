using System;
using System.Collections.Generic;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// results wrapper class for 'DinnerMoney.EditStudentPayments' process
	/// </summary>
	/// <remarks>
	/// 'EditStudentPayments' is unusual in that, it has a specific view on the UI,
	/// while it is locally also using 'SelectStudents' as its underlying student list.
	/// </remarks>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MayCall)]
	public sealed class EditStudentPayments : AbstractBrowseStudent
	{
		public const string PROCESS_NAME = "DinnerMoney.EditStudentPayments";

		/// <summary>
		/// The date and type are fixed for the life of the process and sent with every Load and
		/// Save, so a different date or type needs a new instance.
		/// </summary>
		private readonly DateTime paymentDate;
		private readonly PaymentType paymentType;

		/// <summary>
		/// Recomputed after every successful Load and Save; LoadArgsOnly resets it to false.
		/// </summary>
		private bool unconfirmedPayments;

		private PersonPayments payments;
		private SelectStudentsEventArgs selectStudentsArgs;

		/// <summary>
		/// Null until LoadArgsOnly or Load runs with non-null arguments; Save and
		/// FsmEligibleWithPayment dereference it without a check.
		/// </summary>
		FsmDeclinableCollection fsmDeclinableCollection;

		#region Public Properties

		/// <summary>
		/// Are there any unconfirmed payments
		/// </summary>
		public bool UnconfirmedPayments { 
	        get { return unconfirmedPayments; }
        }

		/// <summary>
		/// Returns the results - Payments from the various Meal Charges Definitions
		/// </summary>
		public PersonPayments Payments
		{
			get { return payments; }
		}

		/// <summary>
		/// Returns the arguments (SelectStudents) supplied to this process
		/// </summary>
		public SelectStudentsEventArgs SelectStudentsArgs
		{
			get { return selectStudentsArgs; }
		}

		/// <summary>
		/// Returns a collection of students who are eligible for free school meals
		/// </summary>
		public FsmDeclinableCollection FsmDeclinableCollection
		{
			get { return fsmDeclinableCollection;  }
		}

		// only a single permission code for whole Modify process
		public bool CanUpdate
		{
			get { return Entities.Cache.InformationDomains.UpdatePermitted( InformationDomainEnum.DinnerMoneyModifyPayments ); }
		}

		#endregion

		/// <summary>
		/// Static constructor
		/// </summary>
		static EditStudentPayments()
		{
			// register version specific database exceptions
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicatePaymentSave));
			// Save catches these three types and turns them into validation errors, so each must
			// stay registered here for the database layer to raise it.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionTransactionIncorrectTotal));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
		}


		/// <summary>
		/// Constructor - sets event objects
		/// </summary>
		/// <param name="paymentDate"> payment date </param>
		/// <param name="paymentType"> payment type </param>
		public EditStudentPayments(DateTime paymentDate, PaymentType paymentType)
		{
			this.paymentDate = paymentDate;
			this.paymentType = paymentType;

			// Paired with UnRegisterProcessFromCache, which the caller must invoke to remove the
			// entry again.
			Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
		}


		/// <summary>
		/// Load and populate only the level above the payments - called when the 'Confirm Payments' button clicked
        /// so don't need to reload the payments themselves.
		/// </summary>
		/// <param name="args">SelectStudents args</param>
		public void LoadArgsOnly(SelectStudentsEventArgs args)
		{
			// set up criteria
			selectStudentsArgs = args;

			// Null arguments leave every field untouched.
			if (selectStudentsArgs != null)
			{
				// Load the list of students eligible for change of Free School Meal status
				fsmDeclinableCollection = new FsmDeclinableCollection();

                // don't need to reload the payments themselves
				payments = new PersonPayments(); // clearing it out makes sure payments are not shown in error message
				// An empty payment set has nothing unconfirmed, so the flag is cleared to match
				// it.
				unconfirmedPayments = false;
			}
		}
		
		/// <summary>
		/// Load and populate from the database and with specifed restriction arguments
		/// </summary>
		/// <param name="args">SelectStudents args</param>
		[DatabaseCommand("symetro.dyn_pix_EditStudentPayments_Load")]
		public bool Load(SelectStudentsEventArgs args)
		{

			// default
			bool result = false;

			// set up criteria
			selectStudentsArgs = args;

			// Null arguments return false without calling the database, and payments keeps its
			// previous value.
			if (selectStudentsArgs != null)
			{
				// get the command, set it to be a stored procedure and
				// add the standard command parameters
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;

				addSharedCommandParameters(command);

				// retrieve the data
				DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

				if (dataSet == null)
				{
					throw new ApplicationException("dataSet is null");
				}

				// Exactly three tables are expected: payments, transaction lines and free-meal
				// declinable pupils, at indexes 0 to 2 as set by the constants at the bottom.
				if (dataSet.Tables.Count != TABLE_COUNT)
				{
					throw new ApplicationException(String.Format("Table count should be {0} (not {1}) within set", TABLE_COUNT, dataSet.Tables.Count));
				}

				// Load the list of students eligible for change of Free School Meal status
				fsmDeclinableCollection = new FsmDeclinableCollection(dataSet.Tables[TABLE_FSM_DECLINABLE]);

                // Hack! remove data as we don't need it and will break things otherwise - base also uses 'Tables[0]'
                dataSet.Tables.RemoveAt(TABLE_FSM_DECLINABLE);

				// contruct payments from data
				payments = new PersonPayments(dataSet);

				// no change flags expected
                // Bug fix force the ClearChangeFlag even if payments is null - IE when the process is called by the
	            // Movement Processing transaction occurs. If payments is not null then it will have already cleared
                // the change flags, but doubling them up is harmless.
                ClearChangeFlags();

				// Set before unconfirmedPayments is computed; a throw from that call escapes and
				// the method does not return true.
				result = true;

				// does this load contain unconfirmed payments?
				unconfirmedPayments = payments.ExistsUnconfirmedPayments();
			}

			return result;
		}


		/// <summary>
		/// Persist changes back to the database
		/// </summary>
		[DatabaseCommand("symetro.dyn_pix_EditStudentPayments_Save")]
		public bool Save( SaveModeEnum saveMode )
		{
			// default
			bool result = false;

			// Runs even when Valid() later fails, so every payment gains a default line whether or
			// not anything is saved.
			if (!ReadOnly)
			{
				// make sure we always have a transaction line for each payment
                // bug fix - don't care whether confirmed or not
				AddDefaultTransactionLine();
			}

			// Valid() also requires selection arguments and payments, so Save before a Load
			// returns false.
			if (!ReadOnly && Valid())
			{

				// handle re-saving  - modify existing payment
				if (saveMode == SaveModeEnum.SaveAndConfirm)
				{
					// update unconfirmed re-saves - mark previous payment as resaved and allocate versions to the payment
					payments.UpdateUnconfirmedResaves();
				}

                
				// get the command, set it to be a stored procedure and
				// add the standard command parameters
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;

				addSharedCommandParameters(command);

				// additional parameters regarding persistance
				addCommandParameter(command, "@payments_XML", payments.GetPaymentsSaveXMLContent());
				// Lines are sent alongside payments so the procedure can check their totals; a
				// mismatch comes back as DatabaseExceptionTransactionIncorrectTotal.
				addCommandParameter(command, "@transaction_lines_XML", payments.GetTransactionLinesSaveXMLContent());
				addCommandParameter(command, "@free_school_meal_declined_XML", fsmDeclinableCollection.GetFsmDeclinableCollectionSaveXMLContent());
				addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
				// 1 tells the procedure to confirm the payments; any other save mode sends 0 and
				// saves them unconfirmed.
				addCommandParameter(command, "@confirm_payments", (saveMode == SaveModeEnum.SaveAndConfirm) ? 1 : 0);
				
				// Only the three exception types below are caught; any other database error
				// propagates to the caller.
				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						// retrieve the data
						DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);

						// confirm database write
						transaction.Commit();

						// update objects from new data
						fsmDeclinableCollection = new FsmDeclinableCollection(dataSet.Tables[TABLE_FSM_DECLINABLE]);

                        // Hack! remove data as we don't need it and will break things otherwise - base also uses 'Tables[0]'
                        dataSet.Tables.RemoveAt(TABLE_FSM_DECLINABLE);

						// Rebuilt from the returned data so that it shows the state after the
						// save, including any confirmations.
						payments = new PersonPayments(dataSet);

						// no change flags expected
						ClearChangeFlags();

						// does this save contain unconfirmed payments?
						unconfirmedPayments = payments.ExistsUnconfirmedPayments();

						result = true;
					}
				}
				catch (DatabaseExceptionDuplicatePaymentSave ex)
				{
					// these database exceptions should be returned to the user in a gracefull manner
					payments.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
				}
				catch (DatabaseExceptionTransactionIncorrectTotal ex)
				{
					// these database exceptions should be returned to the user in a gracefull manner
					payments.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
				}
				catch (DataBaseExceptionArithmeticOverflow ex)
				{
					// The existing payments object is kept, so the user's unsaved edits stay in
					// place alongside the error.
					payments.ValidationErrors.Add(new ValidationError(ex.Message, "", null));
				}
			}

			// and pass back whether we saved or not
			return result;
		}


		/// <summary>
		/// Ensures all payments have at least one transaction line
		/// </summary>
		public void AddDefaultTransactionLine()
		{
			// Throws if called before payments has been set by LoadArgsOnly or Load.
			payments.AddDefaultTransactionLines();
		}


		#region Private Methods

		/// <summary>
		/// Add parameters that are common to both Load and Save procedures
		/// </summary>
		/// <param name="command">command to add parameters to</param>
		private void addSharedCommandParameters(IDbCommand command)
		{
			// student selection parameters
			String surname = selectStudentsArgs.Surname;
			String forename = selectStudentsArgs.Forename;
			bool useDoubleMetaphone = selectStudentsArgs.UseDoubleMetaphone;
			StudentStatus status = selectStudentsArgs.Status;
			Entities.DinnerMoney.Tier tier = selectStudentsArgs.Tier;
			Entities.DinnerMoney.YearGroup yearGroup = selectStudentsArgs.YearGroup;
			Entities.DinnerMoney.RegistrationGroup registrationGroup = selectStudentsArgs.RegistrationGroup;
			Entities.DinnerMoney.House house = selectStudentsArgs.House;

			// fillArguments may replace the criteria values through ref before they are sent.
			fillArguments(ref surname, ref forename, ref status, ref tier, ref yearGroup, ref registrationGroup, ref house);

			// payment parameters
			addCommandParameter(command, "@payment_date", paymentDate);
			// Save sends the same selection as Load, so the procedure returns the same set of
			// pupils after saving.
			addCommandParameter(command, "@payment_type", paymentType.Code);

			// student selection parameters
			addCommandParameter(command, "@surname", ReplaceWildcards(surname));
			addCommandParameter(command, "@forename", ReplaceWildcards(forename));
			addCommandParameter(command, "@status", ReplaceWildcards(status.Code));
			addCommandParameter(command, "@tier", ReplaceWildcards(tier.Code));
			addCommandParameter(command, "@year_group", ReplaceWildcards(yearGroup.Code));
			addCommandParameter(command, "@registration_group", ReplaceWildcards(registrationGroup.Code));
			addCommandParameter(command, "@house", ReplaceWildcards(house.Code));
			addCommandParameter(command, "@use_dm", (useDoubleMetaphone) ? 1 : 0);

		}

		#endregion

		/// <summary>
		/// Altough there is no physical database updating in this object, there is an Undo option
		/// </summary>
		public bool Undo()
		{
			// Undo changes to Payments
			if (payments != null)
			{
				payments.UndoChanges();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Test Validity
		/// </summary>
		public bool Valid()
		{
			// must have selection arguments and payment to be valid 
			return selectStudentsArgs != null && payments != null && payments.Valid();
		}


		/// <summary>
		/// Test existence of changes
		/// </summary>
		public bool Changed()
		{
			// an existing payment may have been changed
			return payments != null && payments.Changed();
		}


		/// <summary>
		/// Clears the change flags for this process
		/// </summary>
		public void ClearChangeFlags()
		{
			// only attempt to clear payments if they exist
			if (payments != null)
			{
				// clear all change flags
				payments.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Free school meals eligible and with a payment
		/// </summary>
		/// <returns>collection of free school meals eligible with a payment</returns>
		public List<FsmDeclinable> FsmEligibleWithPayment()
		{
            // distinct collection of FSM eligible with a payment
            Dictionary<int, FsmDeclinable> fsmEligibleWithPayment = new Dictionary<int,FsmDeclinable>();

            // scan all payments looking for FSM eligible with a payment
            foreach (PersonPayment personPayment in payments)
            {
                // only considering payments already associated with a transaction amount
                if (!personPayment.TransactionAmountAttribute.IsNull && personPayment.TransactionAmountAttribute.Value != 0.0)
                {
                    // scan all transaction lines associated with the payment
                    foreach (TransactionLine transactionLine in personPayment.TransactionLines)
                    {
                        // if linked to a non-zero line
                        if (!transactionLine.LineAmountAttribute.IsNull && transactionLine.LineAmountAttribute.Value != 0.0)
                        {

                            // cache the ID
                            int personID = transactionLine.PersonID;
                            // if the person has the potentail to change
                            // all day fsm to declined
                            // and FSM Declinable collection does not already contain this FSM
                            if (fsmDeclinableCollection.Eligible(personID) && !fsmEligibleWithPayment.ContainsKey(personID))
                            {
                                // The dictionary keeps the first qualifying line per pupil, so a
                                // pupil with several non-zero lines appears only once.
                                fsmEligibleWithPayment.Add(personID, new FsmDeclinable(transactionLine));
                            }
                        }

                    }
                }
            }

            // Empty when no eligible pupil has a non-zero line on a non-zero payment.
            return new List<FsmDeclinable>(fsmEligibleWithPayment.Values);
		}

		#region Updating Imterface

		/// <summary>
		/// Allow removal of this process from the cache 
		/// </summary>
		public void UnRegisterProcessFromCache()
		{
			Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
		}

		#endregion

        #region Constants

        const int TABLE_PAYMENTS = 0;
        const int TABLE_TRANSACTION_LINES = 1;
        /// <summary>
        /// Removed from the DataSet after reading so PersonPayments sees only the payments and
        /// transaction-line tables.
        /// </summary>
        const int TABLE_FSM_DECLINABLE = 2;

        const int TABLE_COUNT = 3;

        #endregion
    }
}
