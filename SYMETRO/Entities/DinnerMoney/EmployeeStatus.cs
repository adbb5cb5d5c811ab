using System;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The status used to find a member of staff: current, future or leaver. The statuses are fixed entries of the
	/// cache, known by their code.
	/// </summary>
	public class EmployeeStatus : AbstractSystemLookup
	{
		public EmployeeStatus()
			: base()
		{
		}

		#region Public Properties

		public IntegerAttribute EmployeeStatusIDAttribute
		{
			get { return lookupValueID; }
		}

		public int EmployeeStatusID
		{
			get { return lookupValueID.Value; }
		}

		internal override string LookupValueIDColumnName
		{
			// The statuses are never read from the database.
			get { return string.Empty; }
		}

		#endregion
	}
}
