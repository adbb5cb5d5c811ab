/*
 * Loads candidate matches for one suspended contract role and records a chosen match through two
 * stored procedures. The constructor fills the employee cache and creates the PossibleMatchedRoles
 * collection that LoadPossibleMatches fills. After Clear the field is null, and a collection must
 * be assigned through PossibleMatches before loading again. Match runs in its own transaction and
 * does not refresh the loaded candidates.
 */
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]
	public sealed class MatchB2BRole : ProcessBase
	{
		private const string NOT_BE_HANDLED_ERROR_MESSAGE = "error not be handled";
		PossibleMatchedRoles possibleMatches;

        public PossibleMatchedRoles PossibleMatches
		{
			get 
			{
				return possibleMatches; 
			}
			set 
			{
				possibleMatches = value; 
			}
		}
		public MatchB2BRole() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedRoles(InformationDomainEnum.NoVal);
		}

		public void Clear()
		{
			possibleMatches = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BRole_LoadPossibleMatches")]
		public void LoadPossibleMatches(int roleID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_role_id", roleID);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					// The commit comes before Load, so the collection is filled after the
					// transaction has been committed.
					t.Commit();

					possibleMatches.Load(result.Tables[0]);
					possibleMatches.ClearChangeFlag();
				}			
			}
			catch(DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BRole_Match")]
		public void Match(int roleID, int p7ID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_role_id", roleID);
				// p7ID is bound to @role_id next to the suspense role id.
				DatabaseCommandCreator.addCommandParameter(cmd, "@role_id", p7ID);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					Cache.CurrentDatabase.ExecuteNoResult(cmd);					
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// Failures surface only as a warning status message.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}

	}
}
