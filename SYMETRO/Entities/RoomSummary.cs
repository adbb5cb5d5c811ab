using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>A room of the school, as the room lists show it.</summary>
	/// <remarks>Bound from room_id, code and description.</remarks>
	public class RoomSummary : IIDCodeDescriptionEntity
	{
		private static readonly AbstractCollection roomLocations = createRoomLocations();

		private readonly int id;
		private readonly string code;
		private string description;

		public RoomSummary(DataRow row)
		{
			id = Convert.ToInt32(row["room_id"]);
			code = row.Table.Columns.Contains("code") ? Convert.ToString(row["code"]) : string.Empty;
			description = row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : code;
		}

		/// <summary>
		/// The places (campuses) rooms can be browsed by; the location with code ALL (ID 0) stands
		/// for every place.
		/// </summary>
		public static AbstractCollection RoomLocations
		{
			get { return roomLocations; }
		}

		private static AbstractCollection createRoomLocations()
		{
			AbstractCollection locations = new AbstractCollection();
			locations.Add(new CodeDescriptionEntity(0, "ALL", "All"));
			return locations;
		}

		public int ID
		{
			get { return id; }
		}

		public string Code
		{
			get { return code; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public override string ToString()
		{
			return description;
		}
	}

	public class RoomSummarys : AbstractCollection
	{
		public RoomSummarys(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new RoomSummary(row));
			}
		}
	}
}
