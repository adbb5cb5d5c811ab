/*
 * Turns the parameters returned with a database error into an exception saying that an externally
 * created entry cannot be deleted. The constructor reads the entry text and a cleaned table name,
 * falling back to UnknownText when fewer parameters arrive. It derives the entity name that
 * Message formats together with the text.
 */
namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using SYMETRO.Entities;

	/// <summary>
	/// Database Exception for a deletion of an entry created in an external system.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class DatabaseExceptionDeleteExternal : DatabaseException {
		public static int ExceptionID = 1033351565;

		private const string MSG_DELETE_EXTERNAL = "The {0} '{1}' cannot be deleted as it was created externally.";

		private readonly string	text;
		private readonly string	tableName;
		private readonly string	entityName;

		public override string Message {
			get {
				return string.Format(MSG_DELETE_EXTERNAL, this.entityName, this.text);
			}
		}

		public string Text {
			[CoverageExclude]
			get {
				return this.text;
			}
		}

		public string TableName {
			[CoverageExclude]
			get {
				return this.tableName;
			}
		}

		public string EntityName {
			[CoverageExclude]
			get {
				return this.entityName;
			}
		}

		/// <summary>
		/// Database Exception constructor.
		/// </summary>
		/// <param name="errorParameters">Additional parameters from database.</param>
		public DatabaseExceptionDeleteExternal(string[] errorParameters) {
			// The text is used as given, unlike the table name, which goes through
			// ErrorParameterCleanup; an empty array gives UnknownText for both.
			text = errorParameters.Length > 0 ? errorParameters[0] : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			// Derived even from the UnknownText fallback, so entityName is assigned whether or not
			// a table name parameter was supplied.
			entityName = Utilities.EntityNameFromTableName(tableName);
		}
	}
}
