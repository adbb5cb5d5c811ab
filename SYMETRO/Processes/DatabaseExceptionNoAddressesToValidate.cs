/*
 * Exception type for a database error meaning that none of the selected addresses needed
 * scheduling for validation. It takes up to three positional error parameters as status, text and
 * table name, fixes the entity name, and reports a constant user-facing message.
 */
using System;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Raised by the database when none of the selected addresses needs to be scheduled for validation.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.OpenGenericScriptable)]
	public sealed class DatabaseExceptionNoAddressesToValidate : SYMETRO.Entities.DatabaseException
	{
		private const string MSG_NOTHING_TO_VALIDATE = "All selected addresses are validated or have already been selected for validation, this batch will not be saved";

		private readonly string status;
		private readonly string text;
		private readonly string tableName;
		private readonly string entityName;

		public override string Message
		{
			// String.Format returns the constant text unchanged, because it holds no {n}
			// placeholders for the three arguments.
			get { return String.Format(MSG_NOTHING_TO_VALIDATE, entityName, text, status); }
		}

		public string Status
		{
			get { return status; }
		}

		public string Text
		{
			get { return text; }
		}

		public string TableName
		{
			get { return tableName; }
		}

		public string EntityName
		{
			get { return entityName; }
		}

		public DatabaseExceptionNoAddressesToValidate(string[] errorParameters)
		{
			// Missing positions fall back to "Unknown", so a one-element array sets only status.
			this.status = errorParameters.Length > 0 ? errorParameters[0] : "Unknown";
			this.text = errorParameters.Length > 1 ? errorParameters[1] : "Unknown";
			this.tableName = errorParameters.Length > 2 ? errorParameters[2] : "Unknown";
			this.entityName = "BAV Address";
		}

		public static int ExceptionID = 10253;
	}
}
