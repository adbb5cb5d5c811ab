using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Represents an exception for when a table cannot be deleted by UKRG etc because it has EVER been used 
	/// by the system (having the everUsed flag set).
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.FullInterface)]
	public sealed class DatabaseExceptionDeleteEverUsed : DatabaseException
	{
		/// <summary>
		/// Exception error code.
		/// </summary>
		public static int ExceptionID = 313244026;

		/// <summary>
		/// {0} is the entity name and {1} is the record text.
		/// </summary>
		private const string MSG_DELETE_EVER_USED = "The {0} '{1}' cannot be deleted as it has been used " +
		        "by the system at some time.";

		private readonly string text;
		private readonly string tableName;
		private readonly string entityName;

		/// <summary>
		/// The exception message.
		/// </summary>
		public override string Message
		{
			get
			{
				return String.Format(MSG_DELETE_EVER_USED, entityName, text);
			}
		}

		/// <summary>
		/// Gives access to the text, which is a means of reference to the table record that cannot be deleted.
		/// </summary>
		public string Text
		{
			[CoverageExclude]
			get
			{
				return text;
			}
		}

		/// <summary>
		/// Gives access to the name of the database table that holds the information referenced by Text.
		/// </summary>
		public string TableName
		{
			[CoverageExclude]
			get
			{
				return tableName;
			}
		}

		/// <summary>
		/// The name of the entity corresponding to the database table.
		/// </summary>
		public string EntityName
		{
			[CoverageExclude]
			get
			{
				return entityName;
			}
		}

		/// <summary>
		/// Sole constructor.
		/// </summary>
		/// <param name="errorParameters">The error parameters collection.</param>
		public DatabaseExceptionDeleteEverUsed(string[] errorParameters)
		{
			// Missing parameters fall back to the unknown text, so an empty array still gives a
			// readable message.
			this.text = errorParameters.Length > 0 ? Utilities.ChangeDateFormat(errorParameters[0]) :
				Entities.DinnerMoney.Cache.UnknownText;
			this.tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) :
				Entities.DinnerMoney.Cache.UnknownText;
			// Derived from the cleaned table name, so it depends on the unknown-text fallback
			// above when no table name is given.
			this.entityName = Utilities.EntityNameFromTableName(tableName);
		}
	}
}
