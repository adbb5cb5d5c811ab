/*
 * Builds an exception from the positional parameters of a database error saying that a
 * transaction's amount differs from the total of its lines. Parameter 0 is the name, 1 the
 * transaction table and 2 the lines table. Missing parameters fall back to the cache's unknown
 * text. Both table names are mapped to entity names, and Message places them, with the name, into
 * the template.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public sealed class DatabaseExceptionTransactionIncorrectTotal : DatabaseException
    {
        public static readonly new int ExceptionID = -342001007;

        /// <summary>
        /// The placeholders are {0} the transaction entity name, {1} the name and {2} the lines
        /// entity name. For example, parameters ["X", T, L] give "The &lt;entity of T&gt; amount
        /// for X does not equal the sum of its containing &lt;entity of L&gt;."
        /// </summary>
        private const string MSG_TRANSACTION_INCORRECT_TOTAL = "The {0} amount for {1} does not equal the sum of its containing {2}.";
        private readonly string name;
        private readonly string tableName;
        private readonly string entityName;
        private readonly string transactionLinesTableName;
        private readonly string transactionLinesEntityName;

        public override string Message
        {
            get { return string.Format(MSG_TRANSACTION_INCORRECT_TOTAL, entityName, Name, transactionLinesEntityName); }
        }

        public string Name
        {
            [CoverageExclude]
            get { return name; }
        }

        public string TableName
        {
            [CoverageExclude]
            get { return tableName; }
        }

        public string EntityName
        {
            [CoverageExclude]
            get { return entityName; }
        }

        public string TransactionLinesTableName
        {
            [CoverageExclude]
            get { return transactionLinesTableName; }
        }

        public string TransactionLinesEntityName
        {
            [CoverageExclude]
            get { return transactionLinesEntityName; }
        }

        public DatabaseExceptionTransactionIncorrectTotal(string[] errorParameters)
        {
            this.name = errorParameters.Length > 0 ? errorParameters[0] : Entities.Cache.UnknownText;
            this.tableName = errorParameters.Length > 1 ? errorParameters[1] : Entities.Cache.UnknownText;
            // Only the lines table name is cleaned. The transaction table name at index 1 is used
            // as received when its entity name is derived.
            this.transactionLinesTableName = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(tableName);
            this.transactionLinesEntityName = Utilities.EntityNameFromTableName(transactionLinesTableName);
        }
    }
}
