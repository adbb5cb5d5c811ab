/*
 * Turns the positional string parameters of a database error into an exception reporting that
 * another entity already has a given description. The first parameter is the description text,
 * held in the name field, and the second a table name, which is cleaned up and mapped to an entity
 * name; missing parameters fall back to the cache's unknown text. The banking code and VAT code
 * Save methods catch it and turn its Message into a validation error.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class DatabaseExceptionDuplicateDescription : DatabaseException
    {
        #region constants

        private const string MSG_DUPLICATE_DESCRIPTION = "Another {0} with the description '{1}' already exists.";

        #endregion

        #region private fields

        private readonly string name;
        private readonly string tableName;
        private readonly string entityName;

        #endregion

        #region constructors

        /// <summary>
        /// A null array throws when its Length is read.
        /// </summary>
        public DatabaseExceptionDuplicateDescription(string[] errorParameters)
        {
            this.name = errorParameters.Length > 0 ? errorParameters[0] : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
            this.tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
            this.entityName = Utilities.EntityNameFromTableName(this.tableName);
        }

        #endregion

        #region properties

        public override string Message
        {
            // Built on each read, so entity name E and description 'Lunch' give "Another E with
            // the description 'Lunch' already exists."
            get { return string.Format(MSG_DUPLICATE_DESCRIPTION, this.entityName, this.name); }
        }

        public string Name
        {
            [CoverageExclude]
            get
            {
                return this.name;
            }
        }

        public string TableName
        {
            [CoverageExclude]
            get
            {
                return this.tableName;
            }
        }

        public string EntityName
        {
            [CoverageExclude]
            get
            {
                return this.entityName;
            }
        }
        #endregion

        #region exception id definition

        public static readonly int ExceptionID = 265948703;

        #endregion
    }
}
