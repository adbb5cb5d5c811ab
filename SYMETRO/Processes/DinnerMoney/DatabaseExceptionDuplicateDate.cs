using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Database exception, DatabaseExceptionDuplicateDate
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class DatabaseExceptionDuplicateDate : DatabaseException
	{
		#region Public constants
		/// <summary>
		/// The exception ID associated with this exception type. Used to associate the value to the appropriate exception object.
		/// </summary>
		public static readonly int ExceptionID = 1973799501;
		#endregion

		#region Private constants
		/// <summary>
		/// Placeholders in order: {0} entity name, {1} duplicated text, {2} date text.
		/// </summary>
		private const string MSG_DUPLICATE_DATE = "The {0} '{1}' has date '{2}' which already exists.";
		#endregion

		#region Private fields

		/// <summary>
		/// The text value associated with the error.
		/// </summary>
		private readonly string text;

		/// <summary>
		/// The date text value associated with the error.
		/// </summary>
		private readonly string dateText;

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
				// This is built on every read from the stored fields, so the message always
				// matches the parsed parameters.
				return string.Format( MSG_DUPLICATE_DATE, entityName, text, dateText );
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
		/// Get the date text
		/// </summary>
		public string DateText
		{
			[CoverageExcludeAttribute]
			get
			{
				return dateText;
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
		/// <para>DatabaseExceptionDuplicateDate constructor.  There are three exception parameters, the first of which
		/// is the text string of the item that is duplicated, the second its date and the third the table
		/// name of the table in which the duplicate was found</para>
		/// </summary>
		/// <param name="errorParameters">Array of object parameters returned from the database exception class parser</param>
		public DatabaseExceptionDuplicateDate( string[] errorParameters )
		{
			// A string value of the column that is duplicated, for example a table with resource_id and resource_description.
			// An attempt to add a duplicated resource_description will throw the DatabaseExceptionDuplicateDate with the
			// resource_description text as the first parameter
			text = errorParameters.Length > 0 ? errorParameters[0] : ( string ) Entities.Cache.UnknownText;

			// The second parameter states the date that is duplicated
			dateText = errorParameters.Length > 1 ? errorParameters[1] : ( string ) Entities.Cache.UnknownText;

			// There must be a third parameter to state the table in which the duplicate value was found
			tableName = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup( errorParameters[2] ) : ( string ) Entities.Cache.UnknownText;

			// Look up the entity name using the table name
			entityName = Utilities.EntityNameFromTableName( tableName );
		}
		#endregion
	}
}
