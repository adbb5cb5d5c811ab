/*
 * Looks up bill payers for a browse screen. The constructor loads the group and fees caches.
 * Populate then sends the search criteria to a stored procedure named by the method's attribute.
 * The returned rows replace the collection exposed by PayerSummarys, so callers must call Populate
 * before reading the results.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	#region  FeesPayerBrowse 
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.supported)]
	public sealed class FeesPayerBrowse : ProcessBase //Basic 1 
	{
		#region Fields
		//Backing members for the properties
        private SYMETRO.Entities.FeesBillPayerSummarys payerSummarys = new SYMETRO.Entities.FeesBillPayerSummarys();
        #endregion

		#region Constructor
        /// Constructor
        public FeesPayerBrowse()
        {
            GroupCache.Populate();
            FeesCache.Populate();
        }
        #endregion

        #region Menu Methods

        /// <summary>
        /// Searches for the bill payers matching the given criteria
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesPayerBrowse_Browse")]
        public void Populate(string surname, string forename, string payerRef, int  paymentTypeId,
            string postcode, string town, string pupilSurname, string pupilForename,string pupilReg,string pupilYear)
        {
            // The command text comes from the DatabaseCommandAttribute on this method, and
            // NoInlining keeps this method as the caller being inspected.
            IDbCommand createdCommand = this.createDatabaseCommandFromAttribute();
            createdCommand.CommandType = CommandType.StoredProcedure;

            // Each text criterion gets the database's any-match wildcard appended; C# turns a null
            // criterion into just the wildcard, so it matches without restriction.
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@surname", surname + Cache.CurrentDatabase.WildcardAny );
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@forename", forename + Cache.CurrentDatabase.WildcardAny );
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@payerRef", payerRef + Cache.CurrentDatabase.WildcardAny );
            // The payment type id is the one criterion sent as is, with no wildcard.
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@paymentTypeId", paymentTypeId);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@postcode", postcode + Cache.CurrentDatabase.WildcardAny);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@town", town + Cache.CurrentDatabase.WildcardAny);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@pupilSurname", pupilSurname + Cache.CurrentDatabase.WildcardAny );
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@pupilForename", pupilForename + Cache.CurrentDatabase.WildcardAny);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@pupilReg", pupilReg + Cache.CurrentDatabase.WildcardAny);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@pupilYear", pupilYear + Cache.CurrentDatabase.WildcardAny);
            DataTable webUsers = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(createdCommand);

            // Each search builds a new collection instead of adding to the old one, so earlier
            // results are discarded.
            this.payerSummarys = new SYMETRO.Entities.FeesBillPayerSummarys(webUsers);
        }
		
		#endregion
		/// <summary>
		/// Returns the empty collection from the field initializer until Populate has run.
		/// </summary>
		public SYMETRO.Entities.FeesBillPayerSummarys PayerSummarys
        {
            get { return payerSummarys; }
        }
	}
	#endregion
}
