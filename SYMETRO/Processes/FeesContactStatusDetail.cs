using System;
using System.Data;
using Database				= SYMETRO.Entities.Database;
using DatabaseCommandCreator = SYMETRO.Entities.DatabaseCommandCreator;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>Details of the bill payer status.</summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Single)]
	public sealed class FeesContactStatusDetail : ProcessBase
	{
		static FeesContactStatusDetail()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesUniqueCodeException));
		}

		/// <summary>The contact status type.</summary>
        public FeesFinancialRelationType financialRelationType = new FeesFinancialRelationType();

		/// <summary>Initialises a new instance of the <see cref="FeesContactStatusDetail"/> class.</summary>
		public FeesContactStatusDetail()
		{
		}

		/// <summary>Populate this entity.</summary>
		/// <param name="contactStatusId">The contact status id.</param>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesContactStatusDetail_Populates")]
        public void Populate(int contactStatusId)
		{
			IDbCommand cmd							= createDatabaseCommandFromAttribute();

			cmd.CommandType							= CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@contact_status_id",	contactStatusId);

			Database conn							= Cache.CurrentDatabase;
			DataSet results							= conn.RetrieveDataSet(cmd);

			// With no rows the current type keeps its values; only its flags are cleared.
			if ( results.Tables[0].Rows.Count > 0 )
			{
                financialRelationType.Populate(results.Tables[0]);
			}
			financialRelationType.ClearChangeFlags();
		}


		/// <summary>Saves the contact type.</summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesContactStatusDetail_Save")]
        public bool Save()
		{
			bool result								= false;
			IDbCommand cmd							= createDatabaseCommandFromAttribute();

			cmd.CommandType							= CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@contact_status_id",	financialRelationType.FinancialRelationTypeID);
			DatabaseCommandCreator.addCommandParameter(cmd, "@code",				financialRelationType.CodeAttribute);
			DatabaseCommandCreator.addCommandParameter(cmd, "@description",			financialRelationType.DescriptionAttribute);
			DatabaseCommandCreator.addCommandParameter(cmd, "@contact_type_id",	    financialRelationType.FinancialRelationTypeCategoryAttribute);

			try
			{
				using ( DatabaseTransaction transaction = new DatabaseTransaction() )
				{
					Cache.CurrentDatabase.ExecuteNoResult(cmd);
					transaction.Commit();

                    // Refreshed after commit, so cached lookups show the saved code.
                    FeesCache.Repopulate();

					financialRelationType.ClearChangeFlags();
					result							= true;
				}
			}
			catch(FeesUniqueCodeException ex)
			{
				Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
			}

			return result;
		}



		/// <summary>Undo any changes that have been made.</summary>
		public void Undo()
		{
            financialRelationType.UndoChanges();
		}

		/// <summary>Checks to see if the entity is valid.</summary>
		/// <returns>A boolean which is <c>true</c> if the entity is valid.</returns>
		public bool Valid()
		{
            return financialRelationType.Valid();
		}

		/// <summary>Clears the change flags in the attributes.</summary>
		public void ClearChangeFlags()
		{
			financialRelationType.ClearChangeFlags();
		}

		/// <summary>Checks to see if any changes have been made to the entity.</summary>
		/// <returns>A boolean which is <c>true</c> if changes have been made.</returns>
		public bool Changed()
		{
            return financialRelationType.Changed();
		}

        [DatabaseCommandAttribute("")]
        public void PopulateContactStatuss(int contactStatusId)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@ContactStatusID", contactStatusId);
            Database conn = Cache.CurrentDatabase;
            DataSet results = conn.RetrieveDataSet(cmd);
            if (results.Tables[0].Rows.Count > 0)
            {
                // Unlike Populate, a fresh instance replaces the current one when rows are
                // returned.
                financialRelationType = new FeesFinancialRelationType();
                financialRelationType.Populate(results.Tables[0]);
            }
            financialRelationType.ClearChangeFlags();
        }

    }
}
