/*
 * Searches superannuation data through two separate stored procedures, each filtered by code and
 * description prefixes. Load reads a single table and fills a flat list of SuperannuationSummary
 * objects. Search reads a data set with two tables. Each row of the first table becomes a
 * SuperannuationSchema, and every schema is also given the whole second table. Load and Search
 * fill separate collections, so calling one never clears or changes what the other produced.
 */
using System;

using System.Management.Instrumentation;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// summary for BrowseSuperannuation.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.MachineTranslation)]
	public sealed class BrowseSuperannuation : AbstractProcess
	{
		#region Attribute declarations
		
		#endregion

		#region Construction
		/// <summary> 
		/// Constructor
		/// </summary>
		public BrowseSuperannuation()
		{
		}

		#endregion
		#region Known public properties

		
			#endregion
        private SYMETRO.Entities.SuperannuationSummaryCollection superannuations = new SYMETRO.Entities.SuperannuationSummaryCollection();
        /// <summary>
        /// The schema container is created for the Perserviceterm information domain, and Search
        /// refills that same instance on each call.
        /// </summary>
        private SYMETRO.Entities.SuperannuationSchemas serviceTermSuperannuations = new SYMETRO.Entities.SuperannuationSchemas(SYMETRO.Entities.InformationDomainEnum.Perserviceterm);
        public SYMETRO.Entities.SuperannuationSummaryCollection Superannuations
        {
            get
            {
                return this.superannuations;
            }
        }
        public SYMETRO.Entities.SuperannuationSchemas ServiceTermSuperannuations
        {
            get
            {
                return this.serviceTermSuperannuations;
            }
        }

		#region Known public procedures
        
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_BrowseSuperannuation_Load")]
        public void Load(string code, string description)
		{
			// Clearing first ensures the list holds only this call's rows, not rows added on
			// earlier calls.
			this.superannuations.Clear();
			IDbCommand dbcmdSearch=
				this.createDatabaseCommandFromAttribute();
			dbcmdSearch.CommandType = CommandType.StoredProcedure;

			// As in Search, each filter gets a trailing % so it is sent as a prefix pattern.
			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@code", base.ReplaceWildcards( code) + "%");
			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@description", base.ReplaceWildcards(description) + "%");

			DataTable dataTableList = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbcmdSearch);
			foreach (DataRow dataRow in dataTableList.Rows)
			{
				this.superannuations.Add(new SYMETRO.Entities.SuperannuationSummary(dataRow));
			}
		}
		
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_BrowseSuperannuation_Search")]
		public void Search(string code, string description)
		{
			// The clear goes through Value, while adding goes through the container's own Add, so
			// both work on the one container kept for its lifetime.
			this.serviceTermSuperannuations.Value.Clear();
			IDbCommand dbcmdSearch=
				this.createDatabaseCommandFromAttribute();
			dbcmdSearch.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@code", base.ReplaceWildcards( code) + "%");
			DatabaseCommandCreator.addCommandParameter(dbcmdSearch,"@description", base.ReplaceWildcards(description) + "%");

			// A data set is needed here because the procedure returns two result sets, and
			// indexing Tables[1] assumes the second one is always present.
			DataSet dataSetList = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbcmdSearch);
            foreach (DataRow dataRow in dataSetList.Tables[0].Rows)
            {
                // Every schema gets the full second table, not a filtered slice of it.
                this.serviceTermSuperannuations.Add(new SYMETRO.Entities.SuperannuationSchema(dataRow, dataSetList.Tables[1]));
            }
		}

		#endregion

	}
}
