/*
 * Loads candidate matches for one suspended qualification record into a
 * PossibleMatchedQualifications collection through a stored procedure. The constructor fills the
 * employee cache and creates the empty collection. Clear sets the field to null, so a collection
 * must be assigned through PossibleMatches before the next LoadPossibleMatches call.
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
	public sealed class MatchB2BQualification : ProcessBase
	{						
		private const string NOT_BE_HANDLED_ERROR_MESSAGE = "error not be handled";
		PossibleMatchedQualifications possibleMatches;

        public PossibleMatchedQualifications PossibleMatches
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
		public MatchB2BQualification() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedQualifications(InformationDomainEnum.NoVal);
		}

		public void Clear()
		{
			possibleMatches = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BQualification_LoadPossibleMatches")]
		public void LoadPossibleMatches(int qualificationID)
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_qualification_id", qualificationID);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);
					possibleMatches.Load(result.Tables[0]);
					// The change flag is cleared after Load so the loaded rows count as unchanged.
					possibleMatches.ClearChangeFlag();
					
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// Database failures are shown as a warning and swallowed; the caller gets no
				// return value to check.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}
	}
}
