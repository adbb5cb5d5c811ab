using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Database exception, DatabaseExceptionBankingReturnBankingDateInvalid
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class DatabaseExceptionBankingReturnBankingDateInvalid : DatabaseException
	{
		#region Public constants
		/// <summary>
		/// The exception ID associated with this exception type. Used to associate the value to the appropriate exception object.
		/// </summary>
		public static int ExceptionID = -1803648351;
		#endregion

		#region Private constants
		/// <summary>
		/// Only {0}, the entity name, is used; no date value is carried by this exception.
		/// </summary>
		private const string MSG_FORMAT_BANKING_DATE_NOT_MAX = "The {0}'s banking date should be greater than any other banking date.";
		#endregion

		#region Private fields

		/// <summary>
		/// The table name of the intial table in which the error was deduced
		/// </summary>
		private readonly string tableName;

		/// <summary>
		/// Entity name associated with the error
		/// </summary>
		private readonly string entityName;

		#endregion

		#region Message
		/// <summary>
		/// The message to be shown to the user.
		/// </summary>
		public override string Message
		{
			get
			{
				return string.Format( MSG_FORMAT_BANKING_DATE_NOT_MAX, entityName );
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



		#endregion

		#region Constructors

		/// <summary>
		/// <para>DatabaseExceptionBankingReturnBankingDateInvalid constructor.  There is one exception parameter,
		/// the name of the table in which the error was found</para>
		/// </summary>
		/// <param name="errorParameters">Array of object parameters returned from the database exception class parser</param>
		public DatabaseExceptionBankingReturnBankingDateInvalid( string[] errorParameters )
		{
			// This exception reads just one parameter, the table. An empty array gives the unknown
			// text.
			tableName = errorParameters.Length > 0 ? Utilities.ErrorParameterCleanup( errorParameters[0] ) : ( string ) Entities.Cache.UnknownText;

			// Look up the entity name using the table name
			entityName = Utilities.EntityNameFromTableName( tableName );
		}
		#endregion
	}
}
