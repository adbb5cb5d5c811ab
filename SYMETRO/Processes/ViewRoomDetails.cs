using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>Finds the rooms of the school.</summary>
	public sealed class ViewRoomDetails : AbstractProcess
	{
		/// <summary>
		/// The rooms whose code and description match (the user's wildcards allowed), at one
		/// place (location ID 0 for every place).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_browse_rooms")]
		public RoomSummarys GetRooms(string code, string description, int locationID)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			addCommandParameter(command, "@code", ReplaceWildcards(code));
			addCommandParameter(command, "@description", ReplaceWildcards(description));
			addCommandParameter(command, "@location_id", locationID);
			return new RoomSummarys(Cache.CurrentDatabase.RetrieveDataTable(command));
		}
	}
}
