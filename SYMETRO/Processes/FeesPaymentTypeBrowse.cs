/*
 * Keeps filter values for browsing payment types and deletes payment types by id. Search reads the
 * trimmed code and description filters, runs a stored procedure and fills the public
 * feesPaymentTypes collection. Delete runs its stored procedure in a transaction and refreshes the
 * fees cache after a successful commit. When the delete is rejected by the database, it reports a
 * status message and returns false.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	#region  FeesPaymentTypeBrowse 
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.supported)]
	public sealed class FeesPaymentTypeBrowse : ProcessBase //Basic 1 
	{
        #region Fields
        //Backing members for the properties
        private StringAttribute strCode = new StringAttribute(0, 8, InformationDomainEnum.READ_WRITE);
        private StringAttribute strDescription = new StringAttribute(0, 32, InformationDomainEnum.READ_WRITE);
        #endregion

        #region IDable
        /// <summary>
        /// Gets or Sets StrCode of the Fees
        /// </summary>
        public String StrCode
        {
            get { return strCode.Value; }
            set { strCode.Value = value; }
        }
        /// <summary>
        /// Gets or Sets strDescription of the Fees
        /// </summary>
        public String StrDescription
        {
            get { return strDescription.Value; }
            set { strDescription.Value = value; }
        }
        #endregion

        #region IIdable Accesors(Entity Attribute)
        /// <summary>
        /// Gets strCode of the Fees
        /// </summary>
        public StringAttribute CodeAttribute
        {
            get { return this.strCode; }
        }
        /// <summary>
        /// Gets strDescription of the Fees
        /// </summary>
        public StringAttribute DescriptionAttribute
        {
            get { return this.strDescription; }
        }
        #endregion

        /// <summary>
        /// Stays null until Search is first called; each Search then assigns a new collection.
        /// </summary>
        public FeesPaymentTypes feesPaymentTypes;
		#region Constructor
		/// Basic 1 : Constructor
		public FeesPaymentTypeBrowse ()
		{
            // Fills the fees cache when the browser is created, before any search or delete.
            FeesCache.Populate();
		}


		#endregion
        #region Menu Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesPaymentTypeBrowse_Populate")]
        public  void Search( )
        {
            // Reset first, so a search with no rows leaves an empty collection and not the
            // previous results.
            this.feesPaymentTypes = new FeesPaymentTypes();

            IDbCommand createdCommand = this.createDatabaseCommandFromAttribute();
            createdCommand.CommandType = CommandType.StoredProcedure;

            // Filters are trimmed, so a code of "AB " is sent as "AB".
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@code",this.CodeAttribute.Value.Trim());
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@description", this.DescriptionAttribute.Value.Trim());
          
            DataSet ds =  SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(createdCommand);

            // Reads only the first result table; with zero rows the collection is left empty.
            if (ds.Tables[0].Rows.Count>0)
            {
                this.feesPaymentTypes.Populate(ds.Tables[0].Rows);
            }
         
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesPaymentTypeBrowse_Delete")]
        public bool Delete(int paymentTypeId)
        {
            // Stays false unless execution and commit both finish.
            bool deleted = false;

            IDbCommand createdCommand = this.createDatabaseCommandFromAttribute();
            createdCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(createdCommand, "@payment_type_id", paymentTypeId);
            
            try
            {
                // The transaction is disposed when the using block ends, including when the delete
                // throws before Commit.
                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    //Delete fees_payment_type
                    SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(createdCommand);

                    t.Commit();
                    deleted = true;

                    // Reloads cached fees data so the deleted payment type no longer appears from
                    // the cache.
                    FeesCache.Repopulate();
                }               

            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only SqlException is caught here; the message shown to the user assumes the row
                // is still referenced elsewhere, and any other exception type propagates to the
                // caller.
                System.Console.Write(ex.Message);
                SYMETRO.Entities.Cache.StatusMessage("Payment Type can not be deleted, it is in use.", SYMETRO.Entities.UserMessageEventEnum.ERROR);
            }
            return deleted;
        }
        #endregion
	}
	#endregion
}
