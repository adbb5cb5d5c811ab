/*
 * Loads candidate matches for one suspended contract scale and records a chosen match, each
 * through its own stored procedure inside a transaction. The constructor fills the employee cache
 * and creates the PossibleMatchedScales collection. Clear sets that collection to null, so one
 * must be assigned through PossibleMatches before LoadPossibleMatches is called again. Match
 * leaves the in-memory candidates as they were.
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
	public sealed class MatchB2BScale : ProcessBase
	{
		private const string NOT_BE_HANDLED_ERROR_MESSAGE = "error not be handled";
		PossibleMatchedScales possibleMatches;

        public PossibleMatchedScales PossibleMatches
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
		public MatchB2BScale() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedScales(InformationDomainEnum.NoVal);
		}

		public void Clear()
		{
			possibleMatches = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BScale_LoadPossibleMatches")]
		public void LoadPossibleMatches(int scaleID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_scale_id", scaleID);

   				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					// Committing before Load means a failure while filling the collection happens
					// after the transaction is already committed.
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
		[DatabaseCommand("symetro.per_pix_MatchB2BScale_Match")]
		public void Match(int scaleID, int p7ID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_contract_scale_id", scaleID);
				// p7ID is sent as @scale_id together with the suspense scale id.
				DatabaseCommandCreator.addCommandParameter(cmd, "@scale_id", p7ID);

   				using ( DatabaseTransaction t = new DatabaseTransaction())
				{				
					Cache.CurrentDatabase.ExecuteNoResult(cmd);
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// Database failures become a warning and the void method returns normally, so
				// callers get no success signal.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}
	}
}
