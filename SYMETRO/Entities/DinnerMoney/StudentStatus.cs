using System;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The status used to find a student: current, accepted applicant, leaver, applicant or any. The statuses are fixed entries of the
	/// cache, known by their code.
	/// </summary>
	public class StudentStatus : AbstractSystemLookup
	{
		public StudentStatus()
			: base()
		{
		}

		#region Public Properties

		public IntegerAttribute StudentStatusIDAttribute
		{
			get { return lookupValueID; }
		}

		public int StudentStatusID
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
