using System;
using System.Data;
using Database				= SYMETRO.Entities.Database;
using DatabaseCommandCreator = SYMETRO.Entities.DatabaseCommandCreator;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>Browse the status of an existing contact.</summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Single)]
	public sealed class FeesContactStatusBrowse : ProcessBase
	{
        private FeesFinancialRelationTypes financialRelationTypes = new FeesFinancialRelationTypes();
        public FeesFinancialRelationTypes FinancialRelationTypes { get { return financialRelationTypes; } set { financialRelationTypes = value; } }

		/// <summary>Initialises a new instance of the <see cref="FeesContactStatusBrowse"/> class.</summary>
		public FeesContactStatusBrowse()
		{
			FeesCache.Populate();
		}


		/// <summary>Populate the contact statuses matching the specified code and description.</summary>
		/// <param name="code">The code to search for.</param>
		/// <param name="description">The description to search for.</param>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesContactStatusBrowse_Populate")]
		public void Populate(string code, string description)
		{
			IDbCommand cmd							= createDatabaseCommandFromAttribute();

			cmd.CommandType							= CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@code",	code);
			DatabaseCommandCreator.addCommandParameter(cmd, "@description",	description);

			Database conn							= Cache.CurrentDatabase;
			DataSet results							= conn.RetrieveDataSet(cmd);

			// With no rows the list is left empty, but its flags are still cleared.
			financialRelationTypes					= new FeesFinancialRelationTypes();
			if ( results.Tables[0].Rows.Count > 0 )
			{
                financialRelationTypes.Populate(results.Tables[0].Rows);
            }
			financialRelationTypes.ClearChangeFlag();
		}

        [DatabaseCommandAttribute("symetro.fees_pix_FeesContactStatusBrowse_Delete")]
        public bool Delete(int contactStatusId)
        {
            bool result = false;
            // A delete is only attempted once the fees cache is initialised, as the constructor
            // leaves it; otherwise false is returned and nothing runs.
            if (SYMETRO.Entities.FeesCache.Initialised)
            {
                // The delete command comes from this method's attribute.
                IDbCommand cmd = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@contact_status_id", contactStatusId);
                DatabaseCommandCreator.addCommandParameter(cmd, "@deleted", ParameterDirection.Output);
                
                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // If the procedure fails, Commit is never reached, so disposing the
                        // transaction leaves nothing committed and false is returned.
                        Cache.CurrentDatabase.ExecuteNoResult(cmd);
                        transaction.Commit();
                        result = true;
                    }
                }
                catch (DatabaseException ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }
            }
            return result;
        }

		/// <summary>Clears the change flags in the attributes.</summary>
		public void ClearChangeFlags()
		{
            financialRelationTypes.ClearChangeFlag();
		}

		/// <summary>Checks to see if the entity is valid.</summary>
		/// <returns>A boolean which is <c>true</c> if the entity is valid.</returns>
		public bool Valid()
		{
            return financialRelationTypes.Valid();
		}

		/// <summary>Checks to see if any changes have been made to the entity.</summary>
		/// <returns>A boolean which is <c>true</c> if changes have been made.</returns>
		public bool Changed()
		{
            return financialRelationTypes.Changed();
		}
    }
}
