#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Database Exception - Duplicate Catering Return exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionDuplicateCateringReturn : DatabaseException
    {
        public static readonly int ExceptionID = -890763118;

        /// <summary>
        /// {0} is the entity name and {1} the period number. For example, "Catering Return" and "3"
        /// give "The Catering Return for period Number 3 has already been saved."
        /// </summary>
        private const string MSG_DUPLICATE_CATERING_RETURN = "The {0} for period Number {1} has already been saved.";

        private readonly string periodNumber;
        private readonly string tableName;
        private readonly string entityName;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            get { return string.Format(MSG_DUPLICATE_CATERING_RETURN, this.entityName, this.periodNumber); }
        }

        /// <summary>
        ///     Gets the period number.
        /// </summary>
        public string PeriodNumber
        {
            [CoverageExclude]
            get { return this.periodNumber; }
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
        /// Initializes a new instance of the <see cref="DatabaseExceptionDuplicateCateringReturn"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionDuplicateCateringReturn(string[] errorParameters)
        {
            // Parameter order is the period number first, then the table name. Each missing entry
            // falls back to the unknown text independently.
            this.periodNumber = (errorParameters.Length > 0) ? errorParameters[0] : Entities.Cache.UnknownText;
            this.tableName = (errorParameters.Length > 1) ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
