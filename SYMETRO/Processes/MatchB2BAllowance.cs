/*
 * Loads candidate matches for one suspended contract allowance and records a chosen match, each
 * through its own stored procedure. LoadPossibleMatches fills the PossibleMatchedAllowances
 * collection created by the constructor, which also fills the employee cache. Clear nulls the
 * collection, so a new one must be assigned through PossibleMatches before the next load. Match
 * runs in its own transaction and changes nothing in memory.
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
	public sealed class MatchB2BAllowance : ProcessBase
	{			
		private const string NOT_BE_HANDLED_ERROR_MESSAGE = "error not be handled";
		PossibleMatchedAllowances possibleMatches;

        public PossibleMatchedAllowances PossibleMatches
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
		public MatchB2BAllowance() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedAllowances(InformationDomainEnum.NoVal);
		}

		public void Clear()
		{
			possibleMatches = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BAllowance_LoadPossibleMatches")]
		public void LoadPossibleMatches(int allowanceID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_allowance_id", allowanceID);

    			using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					// Here the transaction is committed before the rows are loaded, so an
					// exception from Load or ClearChangeFlag is raised after the commit.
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
		[DatabaseCommand("symetro.per_pix_MatchB2BAllowance_Match")]
		public void Match(int allowanceID, int p7ID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_allowance_id", allowanceID);
				// The p7ID argument is bound to @allowance_id, alongside the suspense allowance
				// id.
				DatabaseCommandCreator.addCommandParameter(cmd, "@allowance_id", p7ID);

    			using ( DatabaseTransaction t = new DatabaseTransaction())
				{				
					Cache.CurrentDatabase.ExecuteNoResult(cmd);
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// Failures are reported only as a warning; the void return gives the caller no
				// signal.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}
	}
}
