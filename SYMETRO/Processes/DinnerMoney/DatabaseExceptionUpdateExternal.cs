/*
 * Turns the parameters returned with a database error into an exception saying that an externally
 * created Dinner Money entry cannot be updated. It follows the same pattern as the delete-external
 * exception: the constructor takes the entry text and a cleaned table name, with UnknownText
 * fallbacks. Message then formats the derived entity name together with that text.
 */
namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using SYMETRO.Entities;

	/// <summary>
	/// Database Exception for update of Dinner Money entry created by external system.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class DatabaseExceptionUpdateExternal : DatabaseException {
		public static int ExceptionID = 2107209609;

		private const string MSG_UPDATE_EXTERNAL = "The {0} '{1}' cannot be updated as it was created externally.";

		private readonly string	text;
		private readonly string	tableName;
		private readonly string	entityName;

		public override string Message {
			get {
				return string.Format(MSG_UPDATE_EXTERNAL, this.entityName, this.text);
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
		public DatabaseExceptionUpdateExternal(string[] errorParameters) {
			// Parameter 0 is kept as given, while parameter 1 goes through ErrorParameterCleanup;
			// any missing parameter becomes UnknownText.
			text = errorParameters.Length > 0 ? errorParameters[0] : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			// Computed from tableName after its fallback has been applied, so it is assigned
			// whether or not the table name parameter was present.
			entityName = Utilities.EntityNameFromTableName(tableName);
		}
	}
}
