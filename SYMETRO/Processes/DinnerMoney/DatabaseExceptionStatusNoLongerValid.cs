#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Database Exception - Status No Longer Valid exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionStatusNoLongerValid : DatabaseException
    {
        public static readonly int ExceptionID = -124573936;

        private const string MSG_ERROR = "{0} for amount {1} has failed since the 'Status' was changed by another user.";

        private readonly string tableName;
        private readonly string entityName;
        private readonly string transactionNumber;
        private readonly string amount;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            // A non-empty transaction number gives "number N"; an empty one gives "deletion". For
            // example, "Payment", "42" and "5.00" give "Payment number 42 for amount 5.00 has
            // failed...". With no number, it reads "Payment deletion for amount 5.00...".
            get { return string.Format(MSG_ERROR, this.entityName + (this.transactionNumber.Length > 0 ? " number " + this.transactionNumber : " deletion"), this.amount); }
        }

        /// <summary>
        ///     Gets the name of the table.
        /// </summary>
        public string TableName
        {
            [CoverageExclude]
            get { return this.tableName; }
        }

        /// <summary>
        ///     Gets the name of the entity.
        /// </summary>
        public string EntityName
        {
            [CoverageExclude]
            get { return this.entityName; }
        }

        /// <summary>
        ///     Gets the transaction number.
        /// </summary>
        private string TransactionNumber
        {
            [CoverageExclude]
            get { return this.transactionNumber; }
        }

        /// <summary>
        ///     Gets the amount.
        /// </summary>
        private string Amount
        {
            [CoverageExclude]
            get { return this.amount; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseExceptionStatusNoLongerValid"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionStatusNoLongerValid(string[] errorParameters)
        {
            // Parameter order is transaction number, amount, then table name. Each missing entry
            // falls back to the unknown text independently.
            this.transactionNumber = (errorParameters.Length > 0) ? errorParameters[0] : Entities.Cache.UnknownText;
            this.amount = (errorParameters.Length > 1) ? errorParameters[1] : Entities.Cache.UnknownText;
            this.tableName = (errorParameters.Length > 2) ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
