/*
 * Loads candidate matches for one suspended absence record into a PossibleMatchedAbsences
 * collection through a stored procedure. The constructor fills the employee cache and creates an
 * empty collection. Clear drops that collection, so one must be assigned through PossibleMatches
 * before loading again, because LoadPossibleMatches calls Load on the field.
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
	public sealed class MatchB2BAbsence : ProcessBase
	{
		private const string NOT_BE_HANDLED_ERROR_MESSAGE = "error not be handled";
		PossibleMatchedAbsences possibleMatches;

        public PossibleMatchedAbsences PossibleMatches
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
		public MatchB2BAbsence() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedAbsences(InformationDomainEnum.NoVal);
		}

		public void Clear()
		{
			possibleMatches = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BAbsence_LoadPossibleMatches")]
		public void LoadPossibleMatches(int absenceID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_absence_id", absenceID);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					possibleMatches.Load(result.Tables[0]);
					// Resetting the change flag right after Load makes the freshly loaded rows the
					// unchanged baseline.
					possibleMatches.ClearChangeFlag();
					
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// Database failures become a warning status message and the method returns
				// normally.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}
	}
}
