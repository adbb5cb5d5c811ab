using System;
using System.Data;


using SYMETRO;
using SYMETRO.Processes;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Edit additional transactions for an employee
	/// </summary>
	[ThirdPartyPublicationAttribute (ThirdPartyPublicationAttribute.enumType.Builder)]
	public class EditEmployeeAdditionalTransactions : EditAbstractAdditionalTransactions
	{
		/// <summary>
		/// The unique identifying name for this process.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditEmployeeAdditionalTransactions";

		/// <summary>
		/// Constructor
		/// </summary>
		public EditEmployeeAdditionalTransactions() : base()
		{
            Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
		}

		/// <summary>
		/// Accessor to person financial information
		/// </summary>
		public EmployeeFinancial EmployeeFinancial
		{
			get
			{
				return (EmployeeFinancial) financial;
			}
		}
		#region Load/Save
		/// <summary>
		/// Load the additional transaction & payment details for the specified employee.
		/// </summary>
		/// <param name="iidEntity">Address of a single employee</param>
		/// <returns>bool indicating success</returns>
		[DatabaseCommand("symetro.dyn_pix_EditEmployeeAdditionalTransactions_Load")]
		public bool Load(IIDEntity iidEntity)
		{
			bool success = false;	//assume any failure

			if (iidEntity != null && iidEntity.ID > 0)
			{
				//...execute database command
				IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", iidEntity.ID);
				DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

				financial = new EmployeeFinancial(dataSet);
                ClearChangeFlags();
				
				success = true;
			}
			else
			{
				financial = new EmployeeFinancial();
			}

			return success;
		}

		/// <summary>
		/// Save additional transaction & payment details.
		/// </summary>
		/// <returns>bool indicating success</returns>
		[DatabaseCommand("symetro.dyn_pix_EditEmployeeAdditionalTransactions_Save")]
		public bool Save()
		{
			bool success = false;

			if ((this.ReadOnly == false) && this.Valid())
			{
				//...execute database command
				IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", financial.PersonID);								//employee
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@payments_XML", financial.Payments.GetPaymentsSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@additional_transactions_XML", financial.AdditionalTransactions.GetAdditionalTransactionsSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@additional_transactions_lines_XML", financial.AdditionalTransactions.GetTransactionLinesSaveXMLContent());
				
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);
				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet (dbCommand);

						transaction.Commit();
						
						financial = new EmployeeFinancial(dataSet);
                        ClearChangeFlags();
						
						success = true;
					}
				}
				catch (DatabaseExceptionTransactionIncorrectTotal databaseException)
				{
					financial.ValidationErrors.Add(new ValidationError(databaseException.Message, string.Empty, null));
				}
				catch (DatabaseExceptionRefundWriteOffNotPermitted databaseException)
				{
					financial.ValidationErrors.Add(new ValidationError(databaseException.Message, string.Empty, null));
				}
				catch (DatabaseExceptionStatusNoLongerValid databaseException)
				{
					financial.ValidationErrors.Add(new ValidationError(databaseException.Message, string.Empty, null));
				}
				catch (DataBaseExceptionArithmeticOverflow aexception)
				{
					financial.ValidationErrors.Add(new ValidationError(aexception.Message, String.Empty, null));
				}
			}

			return success;
		}

		#endregion

		#region Concrete Overrides

		/// <summary>
		/// Deregister this process - allowing the user to start another edit process independently of this one.
		/// </summary>
		public void UnRegisterProcessFromCache()
		{
			Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
		}

		#endregion
	}
}
