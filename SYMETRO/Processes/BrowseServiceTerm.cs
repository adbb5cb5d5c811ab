/*
 * Runs a stored-procedure search for service terms, using a code prefix and a description prefix,
 * and keeps the matching rows as summary objects for callers to read. Load clears the collection
 * and builds the command from the procedure named in its attribute. It then adds both filters and
 * wraps each returned row in a ServiceTermSummary. ServiceTerms shows only the rows from the most
 * recent Load call.
 */
using System;

using System.Management.Instrumentation;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// summary for BrowseServiceTerm.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.MachineTranslation)]
	public sealed class BrowseServiceTerm : AbstractProcess
	{
		#region Attribute declarations
		/// <summary>
		/// The same collection instance lives as long as the process object, and Load empties it
		/// before each fill.
		/// </summary>
		private SYMETRO.Entities.ServiceTermSummaryCollection serviceTerms = new SYMETRO.Entities.ServiceTermSummaryCollection();

		#endregion

		#region Construction
		/// <summary> 
		/// Constructor
		/// </summary>
		public BrowseServiceTerm()
		{
		}
		#endregion

		#region Known public properties

		public SYMETRO.Entities.ServiceTermSummaryCollection ServiceTerms
		{
			get
			{
				return this.serviceTerms;
			}
		}

		#endregion

		#region Known public procedures

		/// <summary>
		/// The command is built from this stored procedure name, so renaming the procedure means
		/// changing only this attribute.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_BrowseServiceTerm_Load")]
		public void Load(string code, string description)
		{
			this.serviceTerms.Clear();
			IDbCommand dbcmdSearch=
				this.createDatabaseCommandFromAttribute();
			dbcmdSearch.CommandType = CommandType.StoredProcedure;

			// The appended % turns each filter into a prefix pattern: if ReplaceWildcards returns
			// "AB" unchanged, the parameter sent is "AB%".
			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@code", base.ReplaceWildcards( code) + "%");
			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@description", base.ReplaceWildcards(description) + "%");

			DataTable dataTableList = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbcmdSearch);
			foreach (DataRow dataRow in dataTableList.Rows)
			{
				this.serviceTerms.Add(new SYMETRO.Entities.ServiceTermSummary(dataRow));
			}
		}
		#endregion
	}
}
