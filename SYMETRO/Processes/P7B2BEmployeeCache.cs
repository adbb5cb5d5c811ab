/*
 * Fills the shared employee cache from a stored procedure; the static Populate runs the command
 * and hands the whole data set to the entity class of the same name.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]	
	public sealed class P7B2BEmployeeCache : DatabaseCommandCreator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_P7B2BEmployeeCache_Populate")]
		public static void Populate()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(P7B2BEmployeeCache));
			cmd.CommandType = CommandType.StoredProcedure;
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
			// The full namespace is needed because the bare name resolves to this class inside
			// SYMETRO.Processes.
			SYMETRO.Entities.P7B2BEmployeeCache.Populate(ds);
		}
	}
}
