using System.Data;
using System.Diagnostics;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process class that will add payment details for person to the database
	/// </summary>
	/// <LastUpdated>	17 Jan 2005	</LastUpdated>
	/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Publish)]
	public sealed class EditPersonPayments : AbstractProcess
	{
		/// <summary>
		/// Constant PROCESS_NAME to identify the screen associated with this process.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditPersonPayments";

		/// <summary>
		/// The payments being edited
		/// </summary>
		private PersonPayments payments;


		#region Properties
		/// <summary>
		/// Get the payments detail for EditPersonPayment
		/// </summary>
		public PersonPayments Payments
		{
			get
			{
				return this.payments;
			}
		}
		#endregion

		/// <summary>
		///  For each type of exception, we add an element to the array
		///  This static constructor is called once per class type only
		/// </summary>
		/// <LastUpdated>	17 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		static EditPersonPayments()
		{
			// These types are registered once, so the parser can map database errors to them.
			// Without this, Save could not catch them by type.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicatePaymentSave));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionTransactionIncorrectTotal));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionArithmeticOverflow));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <LastUpdated> 				11 Jan 2005 </LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public EditPersonPayments()
		{			
			// Both caches are populated before the payments object is created.
			LookupCache.Populate();
			Cache.Populate();			
			this.payments = new PersonPayments();			
			// This registers the screen as in use; UnRegisterProcessFromCache removes it.
			Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);			
		}

		/// <summary>
		/// Method to save the payments to the database. Validity is checked beforehand.
		/// </summary>
		/// <returns>true, if the Payments are successfully saved</returns>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		[DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditPersonPayments_Save")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Save()
		{
			IDbCommand command;
			bool saveStatus = false;
			

			// Save with no changes to the payments wasn't working.  Invalid payment created with no 
			// transactionlines for history record and (transactions = 0.00), because symetro saving routines assume that 
			// you want a save if valid, and that the whole payment transaction lines have to be the same as the 
			// transactions.
			if(! this.ReadOnly)
			{
				// Add default transactionlines to the payment
				// We have no ID's to base the defaults on, only sensible codes etc
				this.payments.AddDefaultTransactionLines();
			}

			//Validate the form in the first instance before saving it to the database
			//IF the form is not valid return without saving
			//Validation also will ensure the if any changes has been made to the form.
			if(! this.ReadOnly && Valid())
			{
				command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;

				// XML of the payment information
				DatabaseCommandCreator.addCommandParameter(command, "@payments_XML", this.payments.GetPaymentsSaveXMLContent());
				
				// XML of the payment detail transactions information
				DatabaseCommandCreator.addCommandParameter(command, "@transaction_lines_XML", this.payments.GetTransactionLinesSaveXMLContent());
				
				DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
				try
				{
					// Database call must run within a transaction
					using(DatabaseTransaction transaction = new DatabaseTransaction())
					{
						// The procedure returns no data. After the commit, the payments are
						// replaced by a new empty instance rather than being reloaded.
						Entities.Cache.CurrentDatabase.ExecuteNoResult(command);
						// commit the transaction
						transaction.Commit();

						this.payments = new PersonPayments();
						saveStatus = true;
					}
				}
				catch(DatabaseExceptionDuplicatePaymentSave e)
				{
					// Each known database failure is recorded on the current payments, which keep
					// the user's edits, and Save returns false.
					this.payments.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
                catch (DatabaseExceptionTransactionIncorrectTotal e)
                {
                    this.payments.ValidationErrors.Add(new ValidationError(e.Message, "", null));
                }
				catch(DataBaseExceptionArithmeticOverflow e)
				{
					this.payments.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
            }
			return saveStatus;
		}

		/// <summary>
		/// Revert the selections and options back to default State
		/// </summary>
		/// <returns>boolean value- true if the undo is successfull</returns>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public bool Undo()
		{
			// Undo returns false only when there are no payments; the constructor always creates
			// them.
			if(this.payments != null)
			{
				this.payments.UndoChanges();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test that the data in the process is valid for submitting the transaction
		/// </summary>
		/// <returns>true, if the data is valid</returns>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public bool Valid()
		{
			return this.payments != null && this.payments.Valid();
		}

		/// <summary>
		/// Determines whether there are any unsaved changes to the selections
		/// </summary>
		/// <returns>true, if there is any changes</returns>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public bool Changed()
		{
			return this.payments != null && this.payments.Changed();
		}

		/// <summary>
		/// Clear any flags denoting changes to the selections, so that a change can be detected
		/// </summary>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public void ClearChangeFlags(  )
		{
			if (this.payments != null)
			{
				this.payments.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Method to unregister the process when the form is closed.
		/// </summary>
		/// <LastUpdated>	06 Jan 2005	</LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		public void UnRegisterProcessFromCache()
		{
			Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
		}
	}
}
