using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A span of the school calendar, such as an academic year.
	/// </summary>
	public class ExclusionEvent
	{
		private int id;
		private string description;
		private DateTime startDate;
		private DateTime endDate;

		public ExclusionEvent(DataRow row)
		{
			id = row.Table.Columns.Contains("event_id") ? Convert.ToInt32(row["event_id"]) : 0;
			description = row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty;
			startDate = Convert.ToDateTime(row["start_date"]);
			endDate = Convert.ToDateTime(row["end_date"]);
		}

		public int ID
		{
			get { return id; }
		}

		public string Description
		{
			get { return description; }
		}

		public DateTime StartDate
		{
			get { return startDate; }
		}

		public DateTime EndDate
		{
			get { return endDate; }
		}
	}

	/// <summary>
	/// The academic years of the school calendar.
	/// </summary>
	public class ExclusionEvents : CollectionBase
	{
		public ExclusionEvents()
		{
		}

		public ExclusionEvents(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				List.Add(new ExclusionEvent(row));
			}
		}

		public ExclusionEvent this[int index]
		{
			get { return (ExclusionEvent)List[index]; }
		}

		/// <summary>The event whose days cover the span from start to end, or null.</summary>
		public ExclusionEvent GetEventOnDate(DateTime start, DateTime end)
		{
			foreach (ExclusionEvent academicYear in List)
			{
				if (academicYear.StartDate.Date <= start.Date && end.Date <= academicYear.EndDate.Date)
				{
					return academicYear;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The day and month national curriculum years start on (e.g. 1 September), by which a
	/// student's age for their year is worked out; 0 when the school has not set it.
	/// </summary>
	public class NCYearStartDate
	{
		private int calcDay;
		private int calcMonth;

		public NCYearStartDate(int calcDay, int calcMonth)
		{
			this.calcDay = calcDay;
			this.calcMonth = calcMonth;
		}

		public int CalcDay
		{
			get { return calcDay; }
		}

		public int CalcMonth
		{
			get { return calcMonth; }
		}
	}

	/// <summary>
	/// The age students of each national curriculum year are at the start of the year.
	/// </summary>
	public class NCYearAgeMappings
	{
		private Hashtable ages = new Hashtable();

		public NCYearAgeMappings(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ages[Convert.ToInt32(row["nc_year_id"])] = Convert.ToInt32(row["age"]);
			}
		}

		/// <summary>The age for the year, or -1 when it has none.</summary>
		public int GetAgeForNCYear(NationalCurriculumYear ncYear)
		{
			return ncYear == null ? -1 : GetAgeForNCYear(ncYear.ID);
		}

		public int GetAgeForNCYear(int ncYearId)
		{
			return ages.ContainsKey(ncYearId) ? (int)ages[ncYearId] : -1;
		}
	}

	/// <summary>
	/// The national curriculum year each year group is taught in.
	/// </summary>
	public class NCYearMappings
	{
		private Hashtable ncYears = new Hashtable();

		public NCYearMappings(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ncYears[Convert.ToInt32(row["year_group_id"])] = Convert.ToInt32(row["nc_year_id"]);
			}
		}

		/// <summary>The national curriculum year of the year group, or 0 when it has none.</summary>
		public int GetNCYear(int yearGroupId)
		{
			return ncYears.ContainsKey(yearGroupId) ? (int)ncYears[yearGroupId] : 0;
		}
	}

	/// <summary>
	/// A kind of fee concession (bursary, scholarship, sibling discount...).
	/// </summary>
	public class ConcessionType : IIDCodeDescriptionInactiveEntity
	{
		private int id;
		private string code;
		private string description;
		private bool active = true;

		public ConcessionType()
		{
		}

		public ConcessionType(DataRow row)
		{
			id = Convert.ToInt32(row["concession_type_id"]);
			code = Convert.ToString(row["code"]);
			description = Convert.ToString(row["description"]);
			active = !row.Table.Columns.Contains("active") || row["active"] is DBNull || SqlBinding.ToBool(row["active"]);
		}

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public string Code
		{
			get { return code; }
			set { code = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public override string ToString()
		{
			return description;
		}
	}

	/// <summary>The kinds of fee concession.</summary>
	public class ConcessionTypes : AbstractCollection
	{
		public ConcessionTypes()
		{
		}

		public ConcessionTypes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new ConcessionType(row));
			}
		}
	}

	/// <summary>
	/// What student records need from the school's set-up, loaded once: the academic years, when
	/// national curriculum years start, the age of each year, the year each year group is in, the
	/// kinds of fee concession, disability and national identity, and the exclusion lookups.
	/// </summary>
	public static class StudentCache
	{
		/// <summary>The tables of the student cache's load, in order.</summary>
		public const int TABLE_ACADEMIC_YEARS = 0;
		public const int TABLE_NC_YEAR_START = 1;
		public const int TABLE_NC_YEAR_AGES = 2;
		public const int TABLE_NC_YEAR_MAPPINGS = 3;
		public const int TABLE_CONCESSION_TYPES = 4;
		public const int TABLE_DISABILITIES = 5;
		public const int TABLE_NATIONAL_IDENTITIES = 6;
		public const int TABLE_EXCLUSION_TYPES = 7;
		public const int TABLE_EXCLUSION_SESSIONS = 8;
		public const int TABLE_COMMITTEE_RESULTS = 9;
		public const int TABLE_APPEAL_RESULTS = 10;

		private static bool initialised;
		private static ExclusionEvents academicYears = new ExclusionEvents();
		private static NCYearStartDate ncYearStartDate = new NCYearStartDate(0, 0);
		private static NCYearAgeMappings ncYearAgeMappings = new NCYearAgeMappings(new DataTable());
		private static NCYearMappings ncYearMappings = new NCYearMappings(new DataTable());
		private static ConcessionTypes concessionTypes = new ConcessionTypes();
		private static ArrayList studentDisabilities = new ArrayList();
		private static NationalIdentitys nationalIdentitys = new NationalIdentitys(new DataTable());

		public static bool Initialised
		{
			get { return initialised; }
		}

		public static void Populate(DataSet data)
		{
			academicYears = new ExclusionEvents(table(data, TABLE_ACADEMIC_YEARS));
			DataTable start = table(data, TABLE_NC_YEAR_START);
			ncYearStartDate = start.Rows.Count == 0 ? new NCYearStartDate(0, 0)
				: new NCYearStartDate(Convert.ToInt32(start.Rows[0]["calc_day"]), Convert.ToInt32(start.Rows[0]["calc_month"]));
			ncYearAgeMappings = new NCYearAgeMappings(table(data, TABLE_NC_YEAR_AGES));
			ncYearMappings = new NCYearMappings(table(data, TABLE_NC_YEAR_MAPPINGS));
			concessionTypes = new ConcessionTypes(table(data, TABLE_CONCESSION_TYPES));
			studentDisabilities = new ArrayList();
			foreach (DataRow row in table(data, TABLE_DISABILITIES).Rows)
			{
				studentDisabilities.Add(new LookupType(row));
			}
			nationalIdentitys = new NationalIdentitys(table(data, TABLE_NATIONAL_IDENTITIES));
			ExclusionLookups.Populate(table(data, TABLE_EXCLUSION_TYPES), table(data, TABLE_EXCLUSION_SESSIONS),
				table(data, TABLE_COMMITTEE_RESULTS), table(data, TABLE_APPEAL_RESULTS));
			initialised = true;
		}

		private static DataTable table(DataSet data, int index)
		{
			return data.Tables.Count > index ? data.Tables[index] : new DataTable();
		}

		public static ExclusionEvents AcademicYears
		{
			get { return academicYears; }
		}

		public static NCYearStartDate NCYearStartDate
		{
			get { return ncYearStartDate; }
		}

		public static NCYearAgeMappings NCYearAgeMappings
		{
			get { return ncYearAgeMappings; }
		}

		public static NCYearMappings GetNCYearMappings
		{
			get { return ncYearMappings; }
		}

		public static AbstractCollection GetConcessionTypes()
		{
			return concessionTypes;
		}

		/// <summary>The kinds of disability a student can have (lookup types).</summary>
		public static ArrayList StudentDisaibilities
		{
			get { return studentDisabilities; }
		}

		public static NationalIdentitys NationalIdentitys
		{
			get { return nationalIdentitys; }
		}

		/// <summary>
		/// Whether a student of this date of birth admitted on this date is the age for the year
		/// group: their age in whole years at the start of the national curriculum year they are
		/// admitted in must be the age of the group's year. It passes when the start of the year,
		/// the group's year or its age is not set up.
		/// </summary>
		public static bool ValidYearGroupAsOnAge(int yearGroupId, DateTime dateOfAdmission, DateTime dateOfBirth)
		{
			if (ncYearStartDate.CalcDay == 0 || ncYearStartDate.CalcMonth == 0 || dateOfAdmission == DateTime.MinValue || dateOfBirth == DateTime.MinValue)
			{
				return true;
			}
			int ncYearId = ncYearMappings.GetNCYear(yearGroupId);
			int mappedAge = ncYearAgeMappings.GetAgeForNCYear(ncYearId);
			if (ncYearId == 0 || mappedAge == -1)
			{
				return true;
			}
			int year = dateOfAdmission.Month >= ncYearStartDate.CalcMonth ? dateOfAdmission.Year : dateOfAdmission.Year - 1;
			DateTime yearStart = new DateTime(year, ncYearStartDate.CalcMonth, ncYearStartDate.CalcDay);
			int age = yearStart.Year - dateOfBirth.Year;
			if (yearStart.Month < dateOfBirth.Month || (yearStart.Month == dateOfBirth.Month && yearStart.Day < dateOfBirth.Day))
			{
				age--;
			}
			return age == mappedAge;
		}
	}
}
