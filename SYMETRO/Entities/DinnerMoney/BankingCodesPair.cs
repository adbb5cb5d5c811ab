namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a pair of <see cref="BankingCodeSummary"/> entities describing an imported and existing instance of the same bankingCode.
    /// </summary>
    public class BankingCodesPair
    {
        /// <summary>
        /// Either member may be null; the constructor does not check them.
        /// </summary>
        private readonly BankingCodeSummary importedBankingCode;
        private readonly BankingCodeSummary existingBankingCode;
        /// <summary>
        /// Gets the imported <see cref="BankingCodeSummary"/>.
        /// </summary>
        public BankingCodeSummary ImportedBankingCode
        {
            get { return importedBankingCode; }
        }
        /// <summary>
        /// Gets the existing <see cref="BankingCodeSummary"/>.
        /// </summary>
        public BankingCodeSummary ExistingBankingCode
        {
            get { return existingBankingCode; }
        }
        /// <summary>
        /// Initialises a new instance of the <see cref="BankingCodesPair"/> class with the imported and existing bankingCode.
        /// </summary>
        /// <param name="importedBankingCode">The imported bankingCode.</param>
        /// <param name="existingBankingCode">The existing bankingCode.</param>
        public BankingCodesPair(
            BankingCodeSummary importedBankingCode,
            BankingCodeSummary existingBankingCode)
        {
            this.importedBankingCode = importedBankingCode;
            this.existingBankingCode = existingBankingCode;
        }
    }
}
