/*
 * Turns the parameter list of a database error about a payment that was already confirmed into an
 * exception with a readable message. The constructor reads up to three positional parameters and
 * puts the cache's unknown text in place of any that are missing. It cleans the table name and
 * derives an entity name from it. Message then fills the template with the entity name, the name
 * and the transaction number.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public sealed class DatabaseExceptionDuplicatePaymentSave : DatabaseException
    {
        /// <summary>
        /// The new modifier hides the base ExceptionID, so code that reads ExceptionID through this
        /// type gets this value and not the inherited one.
        /// </summary>
        public static readonly new int ExceptionID = 388807554;

        private const string MSG_DUPLICATE_PAYMENT_SAVE = "The {0} for {1} has already been confirmed with transaction number {2}.";
        private readonly string name;
        private readonly string transactionNumber;
        private readonly string paymentTableName;
        private readonly string paymentEntityName;

        public override string Message
        {
            get { return string.Format(MSG_DUPLICATE_PAYMENT_SAVE, paymentEntityName, Name, TransactionNumber); }
        }

        public string Name
        {
            [CoverageExclude]
            get { return name; }
        }

        public string TransactionNumber
        {
            [CoverageExclude]
            get { return transactionNumber; }
        }

        public string PaymentTableName
        {
            [CoverageExclude]
            get { return paymentTableName; }
        }

        public string PaymentEntityName
        {
            [CoverageExclude]
            get { return paymentEntityName; }
        }

        public DatabaseExceptionDuplicatePaymentSave(string[] errorParameters)
        {
            this.name = errorParameters.Length > 0 ? errorParameters[0] : Entities.Cache.UnknownText;
            this.transactionNumber = errorParameters.Length > 1 ? errorParameters[1] : Entities.Cache.UnknownText;
            // Only the third parameter is cleaned before use. The next line derives the entity
            // name from either the cleaned table name or the unknown text, so a missing table name
            // still goes through the same helper.
            this.paymentTableName = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;
            this.paymentEntityName = Utilities.EntityNameFromTableName(paymentTableName);
        }
    }
}
