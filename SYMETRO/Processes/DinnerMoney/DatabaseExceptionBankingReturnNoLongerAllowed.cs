using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Database exception, DatabaseExceptionBankingReturnNoLongerAllowed
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class DatabaseExceptionBankingReturnNoLongerAllowed : DatabaseException
	{
		#region Public constants
		/// <summary>
		/// The exception ID associated with this exception type. Used to associate the value to the appropriate exception object.
		/// </summary>
		public static int ExceptionID = -890055962;
		#endregion

		#region Private constants
		/// <summary>
		/// Format used when a transaction number is present: {0} entity, {1} type entity, {2}
		/// number, {3} description.
		/// </summary>
		private const string MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID = "This {0} cannot be saved, since {1} No. '{2}' for '{3}' has changed.";
		/// <summary>
		/// This format skips {2}, so the description is passed third and fills the quoted slot.
		/// </summary>
		private const string MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID2 = "This {0} cannot be saved, since '{2}' within {1} has changed.";
		/// <summary>
		/// Fallback format using only the two entity names.
		/// </summary>
		private const string MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID3 = "This {0} cannot be saved, since {1} has changed.";
		#endregion

		#region Private fields

		/// <summary>
		/// The table name of the intial table in which the error was found
		/// </summary>
		private readonly string tableName;

		/// <summary>
		/// The table name of the second table that should be formed using the first set of defined parameters
		/// </summary>
		private readonly string typeTableName;

		/// <summary>
		/// Entity name associated with the error
		/// </summary>
		private readonly string entityName;

		/// <summary>
		/// Entity name for the type table associated with the error
		/// </summary>
		private readonly string typeEntityName;

		/// <summary>
		/// The transaction number value associated with the error.
		/// </summary>
		private readonly string transactionNumber;

		/// <summary>
		/// The description value associated with the error.
		/// </summary>
		private readonly string description;

		#endregion

		#region Message
		/// <summary>
		/// The message to be shown to the user.
		/// </summary>
		public override string Message
		{
			get
			{
				// The format is chosen by the first non-empty value: transaction number first,
				// then description, then neither. An absent parameter becomes the unknown text,
				// not an empty string, and so counts as present here.
				if( transactionNumber.Length > 0 )
				{
					return string.Format( MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID, entityName, typeEntityName, transactionNumber, description );
				}
				else if( description.Length > 0 )
				{
					// Only three arguments are passed, which matches the placeholders {0}, {1} and
					// {2} in the second format.
					return string.Format( MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID2, entityName, typeEntityName, description );
				}
				else
				{
					return string.Format( MSG_FORMAT_BANKING_RETURN_NOLONGER_VALID3, entityName, typeEntityName );
				}
			}
		}
		#endregion

		#region Exception Parameters

		/// <summary>
		/// Get the ResourceName
		/// </summary>
		public string TableName
		{
			[CoverageExcludeAttribute]
			get
			{
				return tableName;
			}
		}

		/// <summary>
		/// Get the type ResourceName
		/// </summary>
		public string TypeTableName
		{
			[CoverageExcludeAttribute]
			get
			{
				return typeTableName;
			}
		}

		/// <summary>
		/// Get EntityName for this exceptions 'user' table
		/// </summary>
		public string EntityName
		{
			[CoverageExcludeAttribute]
			get
			{
				return entityName;
			}
		}

		/// <summary>
		/// Get EntityName for this exceptions joined type table
		/// </summary>
		public string TypeEntityName
		{
			[CoverageExcludeAttribute]
			get
			{
				return typeEntityName;
			}
		}

		/// <summary>
		/// Get the transaction number
		/// </summary>
		public string TransactionNumber
		{
			[CoverageExcludeAttribute]
			get
			{
				return transactionNumber;
			}
		}

		/// <summary>
		/// Get the description
		/// </summary>
		public string Description
		{
			[CoverageExcludeAttribute]
			get
			{
				return description;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// <para>DatabaseExceptionBankingReturnNoLongerAllowed constructor.</para>
		/// </summary>
		/// <param name="errorParameters">Array of object parameters returned from the database exception class parser</param>
		public DatabaseExceptionBankingReturnNoLongerAllowed( string[] errorParameters )
		{
			// There is a parameter to state the initial table in which the resource was found
			tableName = errorParameters.Length > 0 ? Utilities.ErrorParameterCleanup( errorParameters[0] ) : ( string ) Entities.Cache.UnknownText;

			// There must be a second parameter to state the second table in which information was gleaned
			typeTableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup( errorParameters[1] ) : ( string ) Entities.Cache.UnknownText;

			// The third parameter holds the transaction number
			transactionNumber = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup( errorParameters[2] ) : ( string ) Entities.Cache.UnknownText;

			// The fourth parameter holds the description
			description = errorParameters.Length > 3 ? Utilities.ErrorParameterCleanup( errorParameters[3] ) : ( string ) Entities.Cache.UnknownText;

			// Look up the entity name using the table name
			entityName = Utilities.EntityNameFromTableName( tableName );
			// The second entity name is derived from the type table, and it fills {1} in every
			// format.
			typeEntityName = Utilities.EntityNameFromTableName( typeTableName );
		}
		#endregion
	}
}
