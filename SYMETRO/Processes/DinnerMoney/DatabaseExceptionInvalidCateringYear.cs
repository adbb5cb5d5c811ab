#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Database Exception - Invalid Catering Year exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionInvalidCateringYear : DatabaseException
    {
        /// <summary>
        /// This is a fixed identifier for this exception type. It is readonly, so it cannot change
        /// at run time.
        /// </summary>
        public static readonly int ExceptionID = -384226415;

        private const string MSG_CATERING_DATE_NOT_SET = "The {0} does not exist or is invalid. Please set these from Dinner Money Setup.";

        private readonly string tableName;
        private readonly string entityName;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            // The message is formatted on every read. For example, an entity name "Catering Year"
            // gives "The Catering Year does not exist or is invalid...".
            get { return string.Format(MSG_CATERING_DATE_NOT_SET, this.entityName); }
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
        /// Initializes a new instance of the <see cref="DatabaseExceptionInvalidCateringYear"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionInvalidCateringYear(string[] errorParameters)
        {
            // The first error parameter is the table name. If it is missing, Cache.UnknownText is
            // used instead. A null array throws here.
            this.tableName = (errorParameters.Length > 0) ? Utilities.ErrorParameterCleanup(errorParameters[0]) : Entities.Cache.UnknownText;
            // The entity name is always derived from the table name, including when that name is
            // the unknown text.
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
