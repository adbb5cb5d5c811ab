/*
 * Holds an additional transaction and its financial record for editing, and reports whether the
 * transaction is valid or changed; both checks return false when it is null.
 * HandleTransfereeTransactionLine builds a line for a transferee and places it second in the
 * transaction's lines.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class EditAdditionalTransaction : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.EditAdditionalTransaction";

        private AdditionalTransaction additionalTransaction;
        private AbstractFinancial abstractFinancial;

        public EditAdditionalTransaction(AdditionalTransaction additionalTransaction, AbstractFinancial abstractFinancial)
        {
            this.additionalTransaction = additionalTransaction;
            this.abstractFinancial = abstractFinancial;
        }

        public AdditionalTransaction AdditionalTransaction
        {
            get { return additionalTransaction; }
        }

        public AbstractFinancial AbstractFinancial
        {
            get { return abstractFinancial; }
        }

        public bool Valid()
        {
            return additionalTransaction != null && additionalTransaction.Valid();
        }

        public bool Changed()
        {
            return additionalTransaction != null && additionalTransaction.Changed();
        }

        public TransactionLine HandleTransfereeTransactionLine(StudentEmployeeSummary transferee, DiscriminatorEnum discriminator)
        {
            // A transferee who already has a line gets no new one, and the caller receives null.
            if (additionalTransaction.TransactionLines.ExistsByPersonID(transferee.PersonID)) return null;

            TransactionLine tl = new TransactionLine(discriminator, InformationDomainEnum.AdditionalTransaction);
            tl.FinancialTransactionIDAttribute.Value = additionalTransaction.FinancialTransactionID;
            tl.Assign(transferee);
            // The new line is numbered second, and its change flags are then cleared so that it
            // starts out unmodified.
            tl.DisplayOrderAttribute.Value = 2;
            tl.ClearChangeFlags();
            // With one existing line the new one is appended; with two it replaces the line at
            // index 1. At any other count the line is returned but not stored in the list.
            if (additionalTransaction.TransactionLines.Count == 1)
                additionalTransaction.TransactionLines.Add(tl);
            else if (additionalTransaction.TransactionLines.Count == 2)
                additionalTransaction.TransactionLines[1] = tl;
            return tl;
        }
    }
}
