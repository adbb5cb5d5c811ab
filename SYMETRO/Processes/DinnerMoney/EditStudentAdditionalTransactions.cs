/*
 * Loads and saves a student's financial record, with its payments and additional transactions,
 * through stored procedures and keeps the result in the inherited financial field. The constructor
 * registers the process name in the dinner money cache and UnRegisterProcessFromCache removes it,
 * so the two calls pair up over the object's life. Load replaces the record from the database, or
 * with an empty record when no ID is given. Save sends the edited payments, transactions and lines
 * as XML inside a transaction, then replaces the record with what the procedure returns.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using System.Data;
    using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public class EditStudentAdditionalTransactions : EditAbstractAdditionalTransactions
    {
        public const string PROCESS_NAME = "DinnerMoney.EditStudentAdditionalTransactions";

        public EditStudentAdditionalTransactions()
        {
            Entities.DinnerMoney.Cache.AddProcessesInUse(PROCESS_NAME);
        }

        public StudentFinancial StudentFinancial
        {
            get { return (StudentFinancial)financial; }
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditStudentAdditionalTransactions_Load")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(IIDEntity iidEntity)
        {
            bool success = false;

            // A null entity or an ID of zero or less skips the database and leaves an empty
            // record, and Load returns false.
            if (iidEntity != null && iidEntity.ID > 0)
            {
                // Get the command created as in the attribute.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(command, "@person_id", iidEntity.ID);

                // Get the data.
                DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                financial = new StudentFinancial(dataSet);
                // Flags are cleared after the record is replaced so that the freshly loaded data
                // counts as unchanged.
                ClearChangeFlags();
                success = true;
            }
            else
            {
                financial = new StudentFinancial();
            }

            return success;
        }

        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditStudentAdditionalTransactions_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool success = false;
            // Nothing is sent when the process is read-only or the record fails validation, and
            // Save then returns false.
            if (!base.ReadOnly && Valid())
            {
                // Get the command created as in the attribute.
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(command, "@person_id", financial.PersonID);
                // Payments, transactions and transaction lines are each serialised separately and
                // passed as three XML parameters in one call.
                DatabaseCommandCreator.addCommandParameter(command, "@payments_XML", financial.Payments.GetPaymentsSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@additional_transactions_XML", financial.AdditionalTransactions.GetAdditionalTransactionsSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@additional_transactions_lines_XML", financial.AdditionalTransactions.GetTransactionLinesSaveXMLContent());
                DatabaseCommandCreator.addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

                try
                {
                    using (DatabaseTransaction t = new DatabaseTransaction())
                    {
                        // Execute the process.
                        DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                        // The record is rebuilt from the returned data only after the commit, so a
                        // failing procedure leaves the edited record in place for correction.
                        t.Commit();

                        financial = new StudentFinancial(dataSet);
                        ClearChangeFlags();
                        success = true;
                    }
                }
                catch (DatabaseExceptionTransactionIncorrectTotal dbEx)
                {
                    // Each of the four handled database errors is added to the current record as a
                    // validation error, and Save returns false. Any other exception reaches the
                    // caller.
                    financial.ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
                }
                catch (DatabaseExceptionRefundWriteOffNotPermitted dbEx)
                {
                    financial.ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
                }
                catch (DatabaseExceptionStatusNoLongerValid dbEx)
                {
                    financial.ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
                }
                catch (DataBaseExceptionArithmeticOverflow dbEx)
                {
                    financial.ValidationErrors.Add(new ValidationError(dbEx.Message, "", null));
                }
            }

            return success;
        }

        public void UnRegisterProcessFromCache()
        {
            Entities.DinnerMoney.Cache.RemoveProcessesInUse(PROCESS_NAME);
        }
    }
}
