/*
 * Holds the census terms and the lists of students' census details that are edited and saved
 * together. Each per-student class copies its row's columns into attribute objects and then clears
 * their change flags, so the values just loaded count as unchanged. The list classes are built
 * from a DataTable in row order. CensusStudents combines change tracking, undo and validation
 * across its students. The save methods write the students into XML through DatabaseXMLParameter:
 * StudentFAMs sends only the changed students, while StudentFundedHours and StudentPLASCClasses
 * send every student. StudentPLASCClasses is a plain ArrayList that offers undo but no combined
 * change flag.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A school census term ("AUT", "SPR" or "SUM") of an academic year, the year given by its last
	/// two digits (e.g. "23" for 2023/24).
	/// </summary>
	public class StudentCensusTerm : IIDCodeDescriptionEntity
	{
		private int id;
		private StringAttribute code = new StringAttribute(0, 3, InformationDomainEnum.StudentRecord);
		private string description;
		private string academicYear;
		private DateTime censusDate;

		public StudentCensusTerm(DataRow row)
		{
			id = Convert.ToInt32(row["census_term_id"]);
			SqlBinding.BindAttribute(row, "code", code);
			description = Convert.ToString(row["description"]);
			academicYear = Convert.ToString(row["academic_year"]);
			// census_date is optional: when the column is missing or holds DBNull, censusDate
			// keeps the default DateTime value, which is DateTime.MinValue.
			if (row.Table.Columns.Contains("census_date") && !(row["census_date"] is DBNull))
			{
				censusDate = Convert.ToDateTime(row["census_date"]);
			}
		}

		public int ID { get { return id; } }
		public string Code { get { return code.Value; } }
		public StringAttribute CodeAttribute { get { return code; } }

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>The academic year, as its last two digits.</summary>
		public string AcademicYear { get { return academicYear; } }

		/// <summary>
		/// DateTime.MinValue when the row gave no census date, so callers should test for it before
		/// using the date.
		/// </summary>
		public DateTime CensusDate { get { return censusDate; } }
	}

	/// <summary>The census terms, latest first.</summary>
	public class StudentCensusTerms : AbstractCollection
	{
		public StudentCensusTerms(DataTable table)
		{
			// The terms keep the table's row order, so the latest-first order comes from the query
			// that fills the table and not from any sorting here.
			foreach (DataRow row in table.Rows)
			{
				Add(new StudentCensusTerm(row));
			}
		}
	}

	/// <summary>
	/// A list of students' census details edited together: it is changed when any student's
	/// details changed.
	/// </summary>
	public abstract class CensusStudents : ListAttribute
	{
		/// <summary>
		/// Every census list works in the student record information domain, and that domain is
		/// passed on to the list attribute.
		/// </summary>
		protected CensusStudents() : base(InformationDomainEnum.StudentRecord)
		{
		}

		/// <summary>
		/// The list counts as changed when its own attribute state changed, or when any one
		/// student's attributes changed. The loop returns on the first changed student, so later
		/// students are not inspected.
		/// </summary>
		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			// Students are held as plain objects, so the AbstractAttribute helpers work on
			// whatever attributes each student object carries.
			foreach (object student in Value)
			{
				if (AbstractAttribute.Changed(student))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The list's own flag is cleared first, then each student's flags, so isChanged returns
		/// false afterwards unless a later edit is made.
		/// </summary>
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (object student in Value)
			{
				AbstractAttribute.ClearChangeFlags(student);
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (object student in Value)
			{
				AbstractAttribute.UndoChanges(student);
			}
		}

		/// <summary>
		/// &amp;= is used instead of &amp;&amp;, so every student is validated even after one
		/// fails, rather than stopping at the first failure. The result is true only when the base
		/// check and all the students pass.
		/// </summary>
		public override bool Valid()
		{
			bool valid = base.Valid();
			foreach (object student in Value)
			{
				valid &= AbstractAttribute.Valid(student);
			}
			return valid;
		}
	}

	/// <summary>
	/// A student's funding and monitoring details for the census: repeating year 13, the 16-19
	/// tuition fund, and school-led tutoring with its hours each term.
	/// </summary>
	public class StudentFAM
	{
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.StudentRecord);
		private IntegerAttribute ageAt = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute registrationGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute yearTaught = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute yearGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute senStatus = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute dpp = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute fsm6 = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute ppi = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute repeatingYear = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private StringAttribute tuitionFund = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private StringAttribute schoolLedTutoring = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private DoubleAttribute autumnHours = new DoubleAttribute(0, 999, 1, InformationDomainEnum.StudentRecord);
		private DoubleAttribute springHours = new DoubleAttribute(0, 999, 1, InformationDomainEnum.StudentRecord);
		private DoubleAttribute summerHours = new DoubleAttribute(0, 999, 1, InformationDomainEnum.StudentRecord);
		private DoubleAttribute totalHours = new DoubleAttribute(0, 9999, 1, InformationDomainEnum.StudentRecord);

		public StudentFAM(DataRow row)
		{
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "age_at", ageAt);
			SqlBinding.BindAttribute(row, "reg_group", registrationGroup, string.Empty);
			SqlBinding.BindAttribute(row, "year_taught_in", yearTaught, string.Empty);
			SqlBinding.BindAttribute(row, "year_group", yearGroup, string.Empty);
			SqlBinding.BindAttribute(row, "sen_status", senStatus, string.Empty);
			SqlBinding.BindAttribute(row, "dpp", dpp, string.Empty);
			SqlBinding.BindAttribute(row, "fsm6", fsm6, string.Empty);
			SqlBinding.BindAttribute(row, "ppi", ppi, string.Empty);
			SqlBinding.BindAttribute(row, "repeating_year", repeatingYear);
			SqlBinding.BindAttribute(row, "tuition_fund", tuitionFund);
			SqlBinding.BindAttribute(row, "school_led_tutoring", schoolLedTutoring);
			SqlBinding.BindAttribute(row, "autumn_hours", autumnHours);
			SqlBinding.BindAttribute(row, "spring_hours", springHours);
			SqlBinding.BindAttribute(row, "summer_hours", summerHours);
			SqlBinding.BindAttribute(row, "total_hours", totalHours);
			// The flags are cleared after binding so that the loaded values count as unchanged.
			// Without this step GetSaveXML in StudentFAMs would treat every student as edited and
			// send them all.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public int PersonID { get { return personID.Value; } }
		public int AgeAt { get { return ageAt.Value; } }
		/// <summary>
		/// ?? turns a null column value into an empty string, so these text properties never return
		/// null to callers.
		/// </summary>
		public string RegistrationGroup { get { return registrationGroup.Value ?? string.Empty; } }
		public string YearTaught { get { return yearTaught.Value ?? string.Empty; } }
		public string Year_Group { get { return yearGroup.Value ?? string.Empty; } }
		public string SenStatus { get { return senStatus.Value ?? string.Empty; } }
		public string Dpp { get { return dpp.Value ?? string.Empty; } }
		public string Fsm6 { get { return fsm6.Value ?? string.Empty; } }
		public string Ppi { get { return ppi.Value ?? string.Empty; } }

		/// <summary>"1" when the student is repeating year 13, else "0".</summary>
		public StringAttribute RepeatingYearAttribute { get { return repeatingYear; } }
		public StringAttribute TuitionFundAttribute { get { return tuitionFund; } }
		public StringAttribute SchoolLedTutoringAttribute { get { return schoolLedTutoring; } }
		public DoubleAttribute AutumnHoursAttribute { get { return autumnHours; } }
		public DoubleAttribute SpringHoursAttribute { get { return springHours; } }
		public DoubleAttribute SummerHoursAttribute { get { return summerHours; } }
		public DoubleAttribute TotalHoursAttribute { get { return totalHours; } }

		/// <summary>Taught in a primary year (reception to year 6).</summary>
		public bool IsPrimaryClass()
		{
			int year;
			// "R" counts as primary; otherwise the text must parse as a whole number no greater
			// than 6. For example "6" gives true, "7" gives false, and "N1" or "" gives false
			// because TryParse fails.
			return YearTaught == "R" || (int.TryParse(YearTaught, out year) && year <= 6);
		}

		/// <summary>Taught in year 12.</summary>
		public bool IsYTI12()
		{
			return YearTaught == "12";
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			// The order of the values appended here must match the column names in GetSaveXML's
			// XMLContent call: person_id first, then the three flags, then the three term hours
			// and the total.
			parameter.AppendData(personID, repeatingYear, tuitionFund, schoolLedTutoring, autumnHours, springHours, summerHours, totalHours);
		}
	}

	/// <summary>Students' funding and monitoring details.</summary>
	public class StudentFAMs : CensusStudents
	{
		public StudentFAMs()
		{
		}

		public StudentFAMs(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentFAM(row));
			}
			// The whole list, and each student in it, starts unchanged after loading, so only
			// later edits show up in isChanged and in GetSaveXML.
			ClearChangeFlag();
		}

		/// <summary>
		/// The student is added as it stands. Its own change flags are not cleared, so an already
		/// edited student still counts as changed.
		/// </summary>
		public void Add(StudentFAM student)
		{
			Value.Add(student);
		}

		/// <summary>The students whose details changed, for the save.</summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentFAM student in Value)
			{
				// Only students with a changed attribute are appended. When nobody was edited,
				// nothing is appended before XMLContent is called.
				if (AbstractAttribute.Changed(student))
				{
					student.AppendSaveXML(parameter);
				}
			}
			// These column names line up, one for one, with the values that
			// StudentFAM.AppendSaveXML appends.
			return parameter.XMLContent("person_id", "repeating_year", "tuition_fund", "school_led_tutoring", "autumn_hours", "spring_hours", "summer_hours", "total_hours");
		}
	}

	/// <summary>
	/// A young student's funded early-education hours for the census term, and the hours they
	/// attend a setting.
	/// </summary>
	public class StudentFundedHour
	{
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute age = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute regGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute yearGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private DoubleAttribute fundedHours = new DoubleAttribute(-1, 99, 2, InformationDomainEnum.StudentRecord);
		private DoubleAttribute hoursAtSetting = new DoubleAttribute(-1, 99, 2, InformationDomainEnum.StudentRecord);

		public StudentFundedHour(DataRow row)
		{
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "age", age, string.Empty);
			SqlBinding.BindAttribute(row, "reg_group", regGroup, string.Empty);
			SqlBinding.BindAttribute(row, "year_group", yearGroup, string.Empty);
			SqlBinding.BindAttribute(row, "funded_hours", fundedHours);
			SqlBinding.BindAttribute(row, "hours_at_setting", hoursAtSetting);
			// The flags are cleared so that the freshly bound hours count as unchanged.
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>The student's person ID.</summary>
		public int ID { get { return personID.Value; } }

		/// <summary>The student's age in years at the census date, as text.</summary>
		public string Age1 { get { return age.Value ?? string.Empty; } }
		public string RegGroup { get { return regGroup.Value ?? string.Empty; } }
		public string YearGroup { get { return yearGroup.Value ?? string.Empty; } }
		public DoubleAttribute FundedHoursAttribute { get { return fundedHours; } }
		public DoubleAttribute HoursAtSettingAttribute { get { return hoursAtSetting; } }
	}

	/// <summary>Students' funded hours.</summary>
	public class StudentFundedHours : CensusStudents
	{
		public StudentFundedHours()
		{
		}

		public StudentFundedHours(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new StudentFundedHour(row));
			}
			ClearChangeFlag();
		}

		public void Add(StudentFundedHour student)
		{
			Value.Add(student);
		}

		/// <summary>Every student's hours (person_id, funded_hours, hours_at_setting), for the save.</summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentFundedHour student in Value)
			{
				// Unlike StudentFAMs, every student is written whether or not it changed. The
				// person ID goes in as a plain int, while the two hours go in as their attributes.
				parameter.AppendData(student.ID, student.FundedHoursAttribute, student.HoursAtSettingAttribute);
			}
			return parameter.XMLContent("person_id", "funded_hours", "hours_at_setting");
		}

		/// <summary>The students, by person ID, for looking up their hours at a setting.</summary>
		public string GetStudentXML()
		{
			// Only the person IDs are written, under the single column person_id.
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentFundedHour student in Value)
			{
				parameter.AppendData(student.ID);
			}
			return parameter.XMLContent("person_id");
		}
	}

	/// <summary>
	/// The class type a student was taught in for the census term, and the previous term's.
	/// </summary>
	public class StudentPLASCClass
	{
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute regGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute yearGroup = new StringAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute classType = new StringAttribute(0, 2, InformationDomainEnum.StudentRecord);
		private StringAttribute prevTermClassType = new StringAttribute(0, 2, InformationDomainEnum.StudentRecord);

		public StudentPLASCClass(DataRow row)
		{
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "reg_group", regGroup);
			SqlBinding.BindAttribute(row, "year_group", yearGroup);
			SqlBinding.BindAttribute(row, "class_type", classType);
			SqlBinding.BindAttribute(row, "prev_term_class_type", prevTermClassType);
			// Clearing the flags after binding makes the loaded class types the starting point
			// that later changes are judged against.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public int PersonID { get { return personID.Value; } }
		public string RegGroup { get { return regGroup.Value; } }
		public string YearGroup { get { return yearGroup.Value; } }
		public StringAttribute ClassTypeAttribute { get { return classType; } }
		public StringAttribute PrevTermClassTypeAttribute { get { return prevTermClassType; } }

		/// <summary>The class type's code (e.g. "N" nursery, "O" other), or null when not given.</summary>
		public string ClassType
		{
			get { return classType.Value; }
			set { classType.Value = value; }
		}

		public string PrevTermClassType
		{
			get { return prevTermClassType.Value; }
			set { prevTermClassType.Value = value; }
		}
	}

	/// <summary>Students' class types.</summary>
	public class StudentPLASCClasses : ArrayList
	{
		public StudentPLASCClasses()
		{
		}

		public StudentPLASCClasses(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new StudentPLASCClass(row));
			}
		}

		/// <summary>
		/// This typed overload passes the student to ArrayList.Add and returns the index it was
		/// stored at.
		/// </summary>
		public int Add(StudentPLASCClass student)
		{
			return base.Add(student);
		}

		/// <summary>
		/// Undo runs on each student's attributes one by one. This list is a plain ArrayList and
		/// keeps no change state of its own to undo.
		/// </summary>
		public void UndoChanges()
		{
			foreach (StudentPLASCClass student in this)
			{
				AbstractAttribute.UndoChanges(student);
			}
		}

		/// <summary>Every student's class types (person_id, class_type, prev_term_class_type), for the save.</summary>
		public string ToXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentPLASCClass student in this)
			{
				// Every student is written whether or not it changed. The values follow the column
				// order person_id, class_type, prev_term_class_type given to XMLContent below.
				parameter.AppendData(student.PersonID, student.ClassTypeAttribute, student.PrevTermClassTypeAttribute);
			}
			return parameter.XMLContent("person_id", "class_type", "prev_term_class_type");
		}
	}
}
