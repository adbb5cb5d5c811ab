/*
 * Splits one person's payment into transaction lines for that person and their relations. Load
 * runs first. It makes sure the payer has a line holding the whole payment amount, fetches the
 * relations once, and sets a minimum of zero on every line. CreateNewTransactionLine then builds
 * more lines for the same payment.
 */
#region "Using"

using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process class - splits a person payment into transaction lines for the person and their relations.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Prod)]
	public sealed class SplitPaymentAmount : AbstractProcess
	{
		#region Public constants
		public const string PROCESS_NAME = "DinnerMoney.SplitPaymentAmount";
		#endregion

		#region Constructors and Finalisers
		public SplitPaymentAmount(PersonPayment personPayment)
		{
			Cache.Populate();
			this.personPayment = personPayment;
		}
		#endregion
		#region Public properties
		public PersonPayment PersonPayment
		{
			get { return personPayment; }
		}
		/// <summary>
		/// Uses the student meal pattern update permission. The new lines in this class are made
		/// under that same domain.
		/// </summary>
		public bool CanUpdate
		{
			get { return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyStudentMealPattern); }
		}
		#endregion
        #region Public Methods
        /// <summary>
        /// Creates a TransactionLine from the passed StudentEmployeeSummary
        /// </summary>
        /// <param name="summary"></param>
        /// <returns></returns>
        public TransactionLine CreateNewTransactionLine(StudentEmployeeSummary summary)
		{
			if (summary == null)
			{
				throw new System.ArgumentNullException("summary");
			}
			// The line takes its discriminator from the summary. It is only built and returned,
			// not added to PersonPayment.TransactionLines, so the caller has to add it.
			TransactionLine newTransactionLine = new TransactionLine(summary, summary.Discriminator, 
				InformationDomainEnum.DinnerMoneyStudentMealPattern);
			newTransactionLine.FinancialTransactionIDAttribute.Value = this.personPayment.FinancialTransactionID;
			// Puts the line after the current last one. For example, if the last display order is
			// 3, the new line gets 4.
			newTransactionLine.DisplayOrderAttribute.Value = this.personPayment.TransactionLines.GetLastDisplayOrder() + 1;
            newTransactionLine.LineAmountAttribute.MinValue = 0;
			// The status is set to New before the change flags are cleared, so the values given
			// above are not kept as pending edits.
			newTransactionLine.Status = StatusEnum.New;
			newTransactionLine.ClearChangeFlags();
			return newTransactionLine;
		}
		#endregion
		#region Database access methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dyn_pix_SplitPaymentAmount_Load")]
		public void Load()
		{
			// Add the Default item or Financial Transaction personID
			if (this.personPayment.TransactionLines.ExistsByPersonID(this.personPayment.Person.PersonID) == false)
			{
				// A payer with no line gets one that carries the whole transaction amount. It is
				// given display order 1 and inserted at index 0, so it stays first.
				TransactionLine newTransactionLine = new TransactionLine(personPayment.Person.Discriminator,
					InformationDomainEnum.DinnerMoneyStudentMealPattern);
				newTransactionLine.Assign(personPayment.Person);
				newTransactionLine.FinancialTransactionIDAttribute.Value = this.personPayment.FinancialTransactionID;
				newTransactionLine.DisplayOrder = 1;
				newTransactionLine.LineAmount = this.personPayment.TransactionAmount;
				newTransactionLine.Status = StatusEnum.New;
				newTransactionLine.ClearChangeFlags();
				this.personPayment.TransactionLines.Insert(0, newTransactionLine);
			}
			// Populate relations
			if (!personPayment.RelationsRetrieved)
			{
				// Relations are fetched only while RelationsRetrieved is false, so calling Load
				// again does not repeat the query.
				System.Data.IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@person_id", personPayment.Person.PersonID);
				//Retrieve the result set from the database
				DataTable retrievedTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);
				this.personPayment.PopulateRelations(retrievedTable);
			}
            // Every line gets a minimum of zero, including lines that were there before Load ran.
            foreach (TransactionLine tl in this.personPayment.TransactionLines)
            {
                tl.LineAmountAttribute.MinValue = 0.0;
            }

		}
        #endregion

        private PersonPayment personPayment;

    }
}
