#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Database Exception - Update Ever Used exception
    /// </summary>
    [ThirdPartyPublication]
    public sealed class DatabaseExceptionUpdateEverUsed : DatabaseException
    {
        public static int ExceptionID = -303555652;

        /// <summary>
        /// {0} is the entity and {1} the text of the item that was used. For example, "Tariff" and
        /// "Standard" give "The Tariff 'Standard' cannot be updated as it has been used by the
        /// system at some time."
        /// </summary>
        private const string MSG_UPDATE_EVER_USED = "The {0} '{1}' cannot be updated as it has been used by the system at some time.";

        private readonly string text;
        private readonly string tableName;
        private readonly string entityName;

        /// <summary>
        ///     Gets the message.
        /// </summary>
        public override string Message
        {
            get { return string.Format(MSG_UPDATE_EVER_USED, this.entityName, this.text); }
        }

        /// <summary>
        ///     Gets the text.
        /// </summary>
        public string Text
        {
            [CoverageExclude]
            get { return this.text; }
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
        /// Initializes a new instance of the <see cref="DatabaseExceptionUpdateEverUsed"/> class.
        /// </summary>
        /// <param name="errorParameters">Error parameters</param>
        public DatabaseExceptionUpdateEverUsed(string[] errorParameters)
        {
            // The first parameter passes through Utilities.ChangeDateFormat before it is shown.
            // The second is the table name, which is cleaned before mapping.
            this.text = (errorParameters.Length > 0) ? Utilities.ChangeDateFormat(errorParameters[0]) : Entities.Cache.UnknownText;
            this.tableName = (errorParameters.Length > 1) ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }
    }
}
