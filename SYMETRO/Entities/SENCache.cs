using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Entities
{
	/// <summary>A type of special educational need.</summary>
	public class SENNeedType : ExtendedDataLookup
	{
		public SENNeedType(DataRow row) : base(row)
		{
		}
	}

	/// <summary>
	/// The special educational needs lookups: the types of need, loaded from the database the
	/// first time they are asked for.
	/// </summary>
	public sealed class SENCache : DatabaseCommandCreator
	{
		private static readonly object lockObject = new object();
		private static ExtendedDataLookups senNeedTypes;

		public static ExtendedDataLookups SENNeedTypes
		{
			get
			{
				lock (lockObject)
				{
					if (senNeedTypes == null)
					{
						senNeedTypes = load();
					}
					return senNeedTypes;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sen_pix_GetSENNeedTypes")]
		private static ExtendedDataLookups load()
		{
			IDbCommand command = createDatabaseCommandFromAttribute(typeof(SENCache));
			command.CommandType = CommandType.StoredProcedure;
			ExtendedDataLookups types = new ExtendedDataLookups();
			foreach (DataRow row in Cache.CurrentDatabase.RetrieveDataTable(command).Rows)
			{
				types.Add(new SENNeedType(row));
			}
			return types;
		}
	}
}
