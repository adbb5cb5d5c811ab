using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
	/// <summary>What a pupil data import file holds: university admissions (UCAS) destinations, or telephone numbers and e-mail addresses.</summary>
	public enum PupilDataImportType
	{
		UCAS,
		TELEMAIL
	}

	/// <summary>Where a telephone or e-mail address is used.</summary>
	public enum Location
	{
		Home,
		Mobile,
		Work
	}

	/// <summary>Whether an imported telephone or e-mail address is to be the primary one, the main one, both, or neither.</summary>
	public enum CategoryType
	{
		None,
		Primary,
		Main,
		Both
	}

	/// <summary>An imported telephone number.</summary>
	public class PupilDataImportTelephone
	{
		public PupilDataImportTelephone(string phoneNumber, Location phoneLocation, CategoryType phoneType)
		{
			PhoneNumber = phoneNumber;
			PhoneLocation = phoneLocation;
			PhoneType = phoneType;
		}

		public string PhoneNumber { get; private set; }
		public Location PhoneLocation { get; private set; }
		public CategoryType PhoneType { get; private set; }
	}

	/// <summary>An imported e-mail address.</summary>
	public class PupilDataImportEmail
	{
		public PupilDataImportEmail(string email, Location location, CategoryType type)
		{
			Email = email;
			ELocation = location;
			Etype = type;
		}

		public string Email { get; private set; }
		public Location ELocation { get; private set; }
		public CategoryType Etype { get; private set; }
	}

	/// <summary>
	/// A student in a pupil data import: as a row of the file (its position is its tag), or as the
	/// student on file it was matched to.
	/// </summary>
	public class PupilDataImportStudent
	{
		private readonly List<PupilDataImportTelephone> telephones = new List<PupilDataImportTelephone>();
		private readonly List<PupilDataImportEmail> emails = new List<PupilDataImportEmail>();

		/// <summary>The row of the file the student is on (or was matched from).</summary>
		public int TagID { get; set; }

		/// <summary>The student on file, once matched; 0 before.</summary>
		public int PersonID { get; set; }

		public string Surname { get; set; }
		public string Forename { get; set; }

		/// <summary>Surname and forename in one column, as some files give them.</summary>
		public string SurnameForename { get; set; }

		public string Gender { get; set; }
		public DateTime DOB { get; set; }
		public string AdmissionNo { get; set; }
		public string UPNFromFile { get; set; }

		/// <summary>The university (institution code) the student is going to.</summary>
		public string UCASCode { get; set; }

		public string YearOfEntry { get; set; }

		public List<PupilDataImportTelephone> Telephones
		{
			get { return telephones; }
		}

		public List<PupilDataImportEmail> Emails
		{
			get { return emails; }
		}
	}

	/// <summary>
	/// The students of a pupil data import file, or those on file they matched. A file's columns
	/// are known by the labels the user gave them (the "TaggedColumn" extended property), the
	/// matches' by their names.
	/// </summary>
	public class PupilDataImportStudents : List<PupilDataImportStudent>
	{
		/// <summary>The extended property that holds the label the user gave a file's column.</summary>
		public const string TAGGED_COLUMN = "TaggedColumn";

		private static readonly string[] DATE_FORMATS = { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "dd-MM-yyyy" };

		/// <summary>Whether the file gives surname and forename in one column.</summary>
		public bool IsSurnameForename { get; set; }

		/// <summary>
		/// Adds a student for each row. A file row's tag is its position; a match's tag is its
		/// "tid" column. Columns labelled as telephones or e-mails (e.g. "Home Telephone (Primary)",
		/// "Work Email (Main)") add one of each where the row has a value.
		/// </summary>
		public void Populate(DataRowCollection rows, DataColumnCollection columns, PupilDataImportType importType)
		{
			int position = 0;
			foreach (DataRow row in rows)
			{
				position++;
				PupilDataImportStudent student = new PupilDataImportStudent();
				student.TagID = position;
				foreach (DataColumn column in columns)
				{
					string text = row[column] is DBNull ? string.Empty : Convert.ToString(row[column], CultureInfo.InvariantCulture).Trim();
					setValue(student, labelOf(column), text);
				}
				Add(student);
			}
		}

		private static string labelOf(DataColumn column)
		{
			object tag = column.ExtendedProperties[TAGGED_COLUMN];
			return tag != null ? Convert.ToString(tag) : column.ColumnName;
		}

		private void setValue(PupilDataImportStudent student, string label, string text)
		{
			switch (label.ToLowerInvariant())
			{
				case "tid": student.TagID = toInt(text, student.TagID); return;
				case "person_id": student.PersonID = toInt(text, 0); return;
				case "surname": student.Surname = text; return;
				case "forename": student.Forename = text; return;
				case "surname forename":
					student.SurnameForename = text;
					IsSurnameForename = true;
					return;
				case "gender": student.Gender = text; return;
				case "dob":
					DateTime dob;
					if (DateTime.TryParseExact(text, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out dob))
					{
						student.DOB = dob;
					}
					return;
				case "admission number":
				case "admission_number":
				case "adno":
					student.AdmissionNo = text;
					return;
				case "upn": student.UPNFromFile = text; return;
				case "university code":
				case "instcode":
					student.UCASCode = text;
					return;
				case "year of entry":
				case "yearofentry":
					student.YearOfEntry = text;
					return;
			}
			if (text.Length == 0)
			{
				return;
			}
			string lower = label.ToLowerInvariant();
			Location location = lower.Contains("mobile") ? Location.Mobile : lower.Contains("work") ? Location.Work : Location.Home;
			CategoryType category = lower.Contains("primary") && lower.Contains("main") ? CategoryType.Both
				: lower.Contains("primary") ? CategoryType.Primary : lower.Contains("main") ? CategoryType.Main : CategoryType.None;
			if (lower.Contains("telephone"))
			{
				student.Telephones.Add(new PupilDataImportTelephone(text, location, category));
			}
			else if (lower.Contains("email"))
			{
				student.Emails.Add(new PupilDataImportEmail(text, location, category));
			}
		}

		private static int toInt(string text, int otherwise)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : otherwise;
		}

		/// <summary>The file's students for matching to students on file (tid, surname, forename, gender, dob, adno, upn).</summary>
		public string GetImportXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (PupilDataImportStudent student in this)
			{
				parameter.AppendData(student.TagID, IsSurnameForename ? student.SurnameForename : student.Surname, student.Forename, student.Gender,
					student.DOB == DateTime.MinValue ? null : (object)student.DOB, student.AdmissionNo, student.UPNFromFile);
			}
			return parameter.XMLContent("tid", "surname", "forename", "gender", "dob", "adno", "upn");
		}
	}

	/// <summary>
	/// A group (year, registration group or class) students can be picked from for an import, with
	/// the groups under it; those selected name the students.
	/// </summary>
	public class PupilDataImportGroup
	{
		private readonly ArrayList subGroups = new ArrayList();

		public PupilDataImportGroup(DataRow row)
		{
			BaseGroupID = Convert.ToInt32(row["base_group_id"]);
			ParentID = row.Table.Columns.Contains("parent_id") && !(row["parent_id"] is DBNull) ? Convert.ToInt32(row["parent_id"]) : 0;
			Description = Convert.ToString(row["description"]);
		}

		public int BaseGroupID { get; private set; }
		public int ParentID { get; private set; }
		public string Description { get; private set; }
		public bool Selected { get; set; }

		public ArrayList SubGroups
		{
			get { return subGroups; }
		}
	}

	/// <summary>
	/// The groups students can be picked from for an import: the top groups, each holding its
	/// sub-groups and those their classes.
	/// </summary>
	public class PupilDataImportGroups : ListAttribute
	{
		public PupilDataImportGroups() : base(InformationDomainEnum.StudentRecord)
		{
		}

		/// <summary>The groups of the rows, with the sub-groups and classes whose parent_id is theirs.</summary>
		public void Populate(DataRowCollection groups, DataTable subGroups, DataTable classes)
		{
			foreach (DataRow row in groups)
			{
				PupilDataImportGroup group = new PupilDataImportGroup(row);
				foreach (DataRow subRow in subGroups.Rows)
				{
					PupilDataImportGroup subGroup = new PupilDataImportGroup(subRow);
					if (subGroup.ParentID == group.BaseGroupID)
					{
						foreach (DataRow classRow in classes.Rows)
						{
							PupilDataImportGroup classGroup = new PupilDataImportGroup(classRow);
							if (classGroup.ParentID == subGroup.BaseGroupID)
							{
								subGroup.SubGroups.Add(classGroup);
							}
						}
						group.SubGroups.Add(subGroup);
					}
				}
				Value.Add(group);
			}
		}

		/// <summary>The selected groups at any level.</summary>
		public PupilDataImportGroups GetSelectedGroups()
		{
			PupilDataImportGroups selected = new PupilDataImportGroups();
			addSelected(Value, selected);
			return selected;
		}

		private static void addSelected(IList groups, PupilDataImportGroups selected)
		{
			foreach (PupilDataImportGroup group in groups)
			{
				if (group.Selected)
				{
					selected.Value.Add(group);
				}
				addSelected(group.SubGroups, selected);
			}
		}

		/// <summary>The groups by ID (base_group_id), for finding their students.</summary>
		public string GetSelectedGroupsXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (PupilDataImportGroup group in Value)
			{
				parameter.AppendData(group.BaseGroupID);
			}
			return parameter.XMLContent("base_group_id");
		}
	}

	/// <summary>
	/// Students found in the selected groups for an import, each a row of the values the search
	/// returned, which the user picks from.
	/// </summary>
	public class PupilDataImportSearches : ArrayList
	{
		/// <summary>Adds a student for each row: its values by column name, and not yet picked.</summary>
		public void Populate(DataRowCollection rows, DataColumnCollection columns)
		{
			foreach (DataRow row in rows)
			{
				Hashtable values = new Hashtable();
				foreach (DataColumn column in columns)
				{
					values[column.ColumnName] = row[column];
				}
				values["selected"] = false;
				Add(values);
			}
		}
	}

	/// <summary>
	/// The academic years a pupil data import can pick dates in, loaded once.
	/// </summary>
	public static class PupilDataImportCache
	{
		private static bool initialised;
		private static ExclusionEvents academicYears = new ExclusionEvents();

		public static bool Initialised
		{
			get { return initialised; }
		}

		public static ExclusionEvents AcademicYears
		{
			get { return academicYears; }
		}

		/// <summary>Takes the academic years (start_date, end_date, description) from the first table.</summary>
		public static void Populate(DataSet data)
		{
			academicYears = new ExclusionEvents(data.Tables.Count > 0 ? data.Tables[0] : new DataTable());
			initialised = true;
		}
	}
}
