namespace SYMETRO.Processes.DinnerMoney
{
	using System;
	using SYMETRO.Entities.DinnerMoney;

	/// <summary>
	/// Exception class used when Banking Code and/or VAT Code selections are not made in the table specified
	/// </summary>
	[Entities.ThirdPartyPublication]
	public sealed class DataBaseExceptionBankingAndVATCodesNotAssigned:  Entities.DatabaseException
	{
		/// <summary>
		/// Exception Message Format
		/// </summary>
		private const string MSG_FORMAT = "There are {0} {1} and/or {2} selection(s) not made in {3}.";

		/// <summary>
		/// These hold text cleaned up from the database error parameters. The count is kept as
		/// text, so a non-numeric value is shown as it is.
		/// </summary>
		private readonly string count;
		private readonly string tableName;
		private readonly string entityName;
		private readonly string bankingCodeTableName;
		private readonly string vatCodeTableName;
		private readonly string bankingCodeEntityName;
		private readonly string vatCodeEntityName;

		/// <summary>
		/// Exception Message
		/// </summary>
		public override string Message
		{
			// The message uses entity names, not raw table names. For example, count "3" and the
			// names A, B and C give "There are 3 A and/or B selection(s) not made in C."
			get { return string.Format(MSG_FORMAT, count, bankingCodeEntityName, vatCodeEntityName, entityName); }
		}

        /// <summary>
        /// Count of selections not made in the table specified
        /// </summary>
        public string Count { [Entities.CoverageExclude] get { return count; } }

        /// <summary>
        /// Table name
        /// </summary>
        public string TableName { [Entities.CoverageExclude] get { return tableName; } }

		/// <summary>
		/// Entity name
		/// </summary>
		public string EntityName { [Entities.CoverageExclude] get { return entityName; } }

		/// <summary>
		/// Banking Code table name
		/// </summary>
		public string BankingCodeTableName { [Entities.CoverageExclude] get { return bankingCodeTableName; } }

		/// <summary>
		/// VAT Code table name
		/// </summary>
		public string VATCodeTableName { [Entities.CoverageExclude] get { return vatCodeTableName; } }

		/// <summary>
		/// Banking Code entity name
		/// </summary>
		public string BankingCodeEntityName { [Entities.CoverageExclude] get { return bankingCodeEntityName; } }

		/// <summary>
		/// VAT Code entity name
		/// </summary>
		public string VATCodeEntityName { [Entities.CoverageExclude] get { return vatCodeEntityName; } }

		/// <summary>
		/// Unique exception ID of this exception class
		/// </summary>
		public static readonly int ExceptionID = -82055349;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="errorParameters">Unknown error messages help arrays</param>
		public DataBaseExceptionBankingAndVATCodesNotAssigned(string[] errorParameters)
		{
			// Parameters are positional: table, banking code table, VAT code table, then count.
			// Any position the array lacks falls back to the cache's unknown text, so a short or
			// empty array still yields a message.
			tableName = (errorParameters.Length > 0 ? Utilities.ErrorParameterCleanup(errorParameters[0]) : Entities.Cache.UnknownText);
			bankingCodeTableName = (errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.Cache.UnknownText);
			vatCodeTableName = (errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText);
			count = (errorParameters.Length > 3 ? Utilities.ErrorParameterCleanup(errorParameters[3]) : Entities.Cache.UnknownText);

			// The entity names come from the cleaned table names, so these lines must run after
			// the parameter assignments above.
			entityName = Utilities.EntityNameFromTableName(tableName);
			bankingCodeEntityName = Utilities.EntityNameFromTableName(bankingCodeTableName);
			vatCodeEntityName = Utilities.EntityNameFromTableName(vatCodeTableName);
		}
	}
}
