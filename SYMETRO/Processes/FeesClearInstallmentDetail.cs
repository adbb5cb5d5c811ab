using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// To Clear Installment
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class FeesClearInstallmentDetail : ProcessBase
	{
		#region Attributes        
        /// <summary>
        /// The holder for number of payers
        /// </summary>
		public int NumberOfPayers;
        /// <summary>
        /// Sets or gets the FeesBillPayerSummarys
        /// </summary>
		public FeesBillPayerSummarys Payers = new FeesBillPayerSummarys();
		public ValidationErrors ValidationErrors = new ValidationErrors();

        #endregion //Attribute

        #region Constructors
		/// <summary>
		///Create an instance of the process
		/// </summary>
		public FeesClearInstallmentDetail()
		{	
            FeesCache.Populate();
            GroupCache.Populate();
            Payers = new FeesBillPayerSummarys();
		}
		#endregion //Constructors

        #region Methods
        /// <summary>
        /// Save the Clear Installment Details
        /// </summary>
        /// <returns>bool which will retuen true to added clear installment</returns>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesClearInstallmentDetail_Save")]
        public bool Save()
        {
            bool saved = false;
            // Reset before the call, so a save that returns no tables reports zero payers.
            NumberOfPayers = 0;
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@payers_xml", Payers.GetSaveXMLContent());
            Database database = Cache.CurrentDatabase;
            DataSet dataset = database.RetrieveDataSet(command);                        
            if (dataset.Tables.Count > 0)
            {
                // Reads row 0 and casts it straight to int, so the procedure must return one row
                // with a non-null integer count.
                NumberOfPayers = (int)dataset.Tables[0].Rows[0]["NumberOfPayers"];
                saved = true;
                // The selection is emptied only on success, so Changed then returns false until
                // more payers are added.
                Payers = new FeesBillPayerSummarys();
            }
            return saved;
        }
		/// <summary>
		/// Remove the previously selected
		/// </summary>
		/// <param name="paramPayer">The payer to remove.</param>
		public void RemovePayer(FeesBillPayerSummary paramPayer)
		{
			Payers.Remove(paramPayer);
		}
		/// <summary>
		/// Adds the payers 
		/// </summary>
		/// <param name="paramPayers">The payers to add.</param>
		public void AddPayers(FeesBillPayerSummarys paramPayers)
		{
			foreach (FeesBillPayerSummary payer in paramPayers.Value)
			{
				// Payers are appended one by one; this code does nothing to stop the same payer
				// being added twice.
				Payers.Append(payer);
			}
		}
		/// <summary>
		/// Returns true if any payers have been added.
		/// </summary>
		/// <returns>True if there are payers.</returns>
        public bool Changed()
        {
            return Payers.Value.Count != 0;
        }
        #endregion
    }
}
