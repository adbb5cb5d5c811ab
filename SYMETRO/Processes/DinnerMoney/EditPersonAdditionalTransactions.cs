using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process class that will add additional employee or person transactions to the database
	/// {NOT ABSTRACT - MOST COMMON USAGE}
	/// </summary>
	/// <LastUpdated> 				30 Dec 2005 </LastUpdated>
	/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Publish)]
	public class EditPersonAdditionalTransactions : EditAbstractAdditionalTransactions
	{
		/// <summary>
		/// Constant PROCESS NAME for register and unregister the process.It holds the fully qualified name of the class.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditPersonAdditionalTransactions";


		#region Constructors
		/// <summary>
		/// Default EditPersonAdditionalTransactions Constructor
		/// </summary>
		public EditPersonAdditionalTransactions():base() 
		{
			// The base class keeps the financial record in a general field, so it is set to a
			// PersonFinancial here; the PersonFinancial property casts it back and relies on this.
			this.financial = new PersonFinancial();
			//Register the the added process to cache as in use.
			Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
		}
		#endregion


		#region Public methods

		//This will return the descendant personfinancial class so that all the derived properties
		//are accessed through it.
		#region Properties
		/// <summary>
		/// Property to access PersonFinancial
		/// </summary>
		public PersonFinancial PersonFinancial
		{
			get
			{
				// This cast holds only while the field still contains a PersonFinancial.
				return (PersonFinancial) this.financial;
			}
		}
		
		/// <summary>
		/// Method to save the transactions to the database. Validity is checked beforehand.
		/// </summary>
		/// <returns>true, if the transactions are successfully saved</returns>
		/// <LastUpdated> 				10 Jan 2005 </LastUpdated>
		/// <RevisionHistoryLastUpdated>06 Jan 2006	</RevisionHistoryLastUpdated>
		[DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditPersonAdditionalTransactions_Save")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Save()
		{
			IDbCommand command;
			DataSet newEmployeeFinancial;
			bool saved = false;			

			//Validate the AdditionalTransactions and save the changes(as xml content)
			//does not save if it is readonly
			if(!this.ReadOnly && this.Valid())
			{
				command = this.createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;

				// The payments, additional transactions and their lines are each sent as a
				// separate XML document, so the stored procedure can save all of them in one call.
				DatabaseCommandCreator.addCommandParameter(command, "@person_id", this.financial.PersonID);
				DatabaseCommandCreator.addCommandParameter(command, "@payments_XML", this.PersonFinancial.Payments.GetPaymentsSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(command, "@additional_transactions_XML", this.PersonFinancial.AdditionalTransactions.GetAdditionalTransactionsSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(command, "@additional_transactions_lines_XML", this.PersonFinancial.AdditionalTransactions.GetTransactionLinesSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);
				// Catch the exception raised when the status has been modified by other logged on users
				try
				{
					// The database call runs inside a transaction. If one of the caught exceptions
					// is raised before Commit, disposing the transaction leaves nothing committed.
					using(DatabaseTransaction transaction = new DatabaseTransaction())
					{
						// The returned data set is held only in a local variable and is not read
						// after this point.
						newEmployeeFinancial = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);						
						transaction.Commit();
                        financial = new PersonFinancial();
						saved = true;
                    }
				}
				catch(DatabaseExceptionTransactionIncorrectTotal e)
				{
					// Each known database failure becomes a validation error on the financial
					// record, and Save returns false. Any other exception propagates to the
					// caller.
					financial.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
				catch(DatabaseExceptionRefundWriteOffNotPermitted e)
				{
					financial.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
				catch(DatabaseExceptionStatusNoLongerValid e)
				{
					financial.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
				catch(DataBaseExceptionArithmeticOverflow e)
				{
					financial.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
					
			}
			// This is true only when the commit was reached; every skipped or caught path leaves
			// it false.
			return saved;
		}

		/// <summary>
		/// Method to unregister the process when the form is closed.
		/// </summary>
		public void UnRegisterProcessFromCache()
		{
			// This undoes the registration made in the constructor, so the in-use entry stays
			// until this is called.
			Entities.DinnerMoney.Cache.RemoveProcessesInUse( PROCESS_NAME );
		}
		#endregion
		#endregion


	}
}
