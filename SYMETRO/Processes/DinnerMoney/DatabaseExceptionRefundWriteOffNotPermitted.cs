#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    ///     Database Exception - Refund Write Off Not Permitted exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionRefundWriteOffNotPermitted : DatabaseException
    {
        public static readonly int ExceptionID = 1785530373;

        /// <summary>
        /// {0} is the entity, {1} the transaction type and {2} the amount. For example, "Account",
        /// "Refund" and "5.00" give "The Account - 'Refund' of 5.00 has failed due to insufficient
        /// balance."
        /// </summary>
        private const string MSG_NOT_PERMITTED = "The {0} - '{1}' of {2} has failed due to insufficient balance.";

        private readonly string tableName;
        private readonly string entityName;
        private readonly string additionalTransactionType;
        private readonly string amount;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            get { return string.Format(MSG_NOT_PERMITTED, this.entityName, this.additionalTransactionType, this.amount); }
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
        ///     Gets the Additional Transaction Type.
        /// </summary>
        private string AdditionalTransactionType
        {
            [CoverageExclude]
            get { return this.additionalTransactionType; }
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
        /// Initializes a new instance of the <see cref="DatabaseExceptionRefundWriteOffNotPermitted"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionRefundWriteOffNotPermitted(string[] errorParameters)
        {
            // Parameter order is transaction type, amount, then table name. Each missing entry
            // falls back to the unknown text independently.
            this.additionalTransactionType = (errorParameters.Length > 0) ? errorParameters[0] : Entities.Cache.UnknownText;
            this.amount = (errorParameters.Length > 1) ? errorParameters[1] : Entities.Cache.UnknownText;
            this.tableName = (errorParameters.Length > 2) ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
