using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Database exception, DatabaseExceptionBankedDeleted
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class DatabaseExceptionBankedDeleted : DatabaseException
	{
		#region Public constants
		/// <summary>
		/// The exception ID associated with this exception type. Used to associate the value to the appropriate exception object.
		/// </summary>
		public static int ExceptionID = 1496254398;
		#endregion

		#region Private constants
		/// <summary>
		/// Placeholders in order: {0} entity name, {1} banked item text.
		/// </summary>
		private const string MSG_DELETE_BANKED = "The {0} '{1}' cannot be deleted as it has been banked.";
		#endregion

		#region Private fields

		/// <summary>
		/// The text value associated with the error.
		/// </summary>
		private readonly string text;

		/// <summary>
		/// The table name of the table associated with the error.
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
				// Built on each read from the fields set in the constructor.
				return string.Format( MSG_DELETE_BANKED, entityName, text );
			}
		}
		#endregion

		#region Exception Parameters

		/// <summary>
		/// Get the text
		/// </summary>
		public string Text
		{
			[CoverageExcludeAttribute]
			get
			{
				return text;
			}
		}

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
		/// Get the entity name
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
		/// <para>DatabaseExceptionBankedDeleted constructor.  There are two exception parameters, the first of which
		/// is the text string of the banked item, the second being the table
		/// name of the table in which the item was found</para>
		/// </summary>
		/// <param name="errorParameters">Array of object parameters returned from the database exception class parser</param>
		public DatabaseExceptionBankedDeleted( string[] errorParameters )
		{
			// The text of the banked item is the first parameter
			text = errorParameters.Length > 0 ? errorParameters[0] : ( string ) Entities.Cache.UnknownText;

			// There must be a second parameter to state the table in which the item was found
			tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup( errorParameters[1] ) : ( string ) Entities.Cache.UnknownText;

			// Look up the entity name using the table name
			entityName = Utilities.EntityNameFromTableName( tableName );
		}
		#endregion
	}
}
