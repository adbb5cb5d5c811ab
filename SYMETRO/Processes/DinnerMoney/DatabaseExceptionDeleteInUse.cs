/*
 * Turns the positional string parameters of a database error into an exception whose message says
 * an entity cannot be deleted while in use. The constructor takes the first parameter as the item
 * text and the second as a table name, which is cleaned up and mapped to an entity name; a missing
 * parameter falls back to the cache's unknown text.
 */
namespace SYMETRO.Processes.DinnerMoney
{
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class DatabaseExceptionDeleteInUse: DatabaseException
	{
		#region constants

		private const string MSG_DELETE_IN_USE = "The {0} '{1}' cannot be deleted as it is currently in use.";
	
		#endregion

		#region private fields

		private readonly string text;
		private readonly string tableName;
		private readonly string entityName;

		#endregion

		#region constructors

		/// <summary>
		/// The array must not be null, since its Length is read without a check; elements past the
		/// second are ignored.
		/// </summary>
		public DatabaseExceptionDeleteInUse(string[] errorParameters)
		{
			this.text = errorParameters.Length > 0 ? errorParameters[0] : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.tableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.entityName = Utilities.EntityNameFromTableName(this.tableName);
		}

		#endregion

		#region properties

		public override string Message
		{
			get { return string.Format(MSG_DELETE_IN_USE, this.entityName, this.text); }
		}

		public string Text
		{
			[CoverageExclude]
			get
			{
				return this.text;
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

		public static int ExceptionID = -1002073421;

		#endregion
	}
}
