using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A homework set to students: title, description, subject, when it is set and due, who set
	/// it, and the students it is set to.
	/// </summary>
	public class StudentHomework
	{
		/// <summary>The result tables of a homework's load: the homework, its students, its linked homeworks.</summary>
		public const int TABLE_HOMEWORK = 0;
		public const int TABLE_STUDENTS = 1;

		private IntegerAttribute homeworkID;
		private StringAttribute title;
		private StringAttribute description;
		private DateAttribute startDate;
		private DateAttribute dueDate;
		private IntegerAttribute subjectID;
		private StringAttribute subject;
		private PersonSummary createdBy = new PersonSummary();
		private StudentSummarys studentSummarys;

		/// <summary>A new homework, set by the signed-in user.</summary>
		public StudentHomework(InformationDomainEnum domain)
		{
			homeworkID = new IntegerAttribute(domain);
			title = new StringAttribute(1, 100, domain);
			description = new StringAttribute(0, 4000, domain);
			startDate = new DateAttribute(domain);
			dueDate = new DateAttribute(domain);
			subjectID = new IntegerAttribute(domain);
			subject = new StringAttribute(0, 100, domain);
			studentSummarys = new StudentSummarys(domain);
			homeworkID.Value = -1;
			title.Description = "Title";
			startDate.Required = true;
			dueDate.Required = true;
			if (Cache.CurrentUser != null)
			{
				createdBy.PersonIDAttribute.Value = Cache.CurrentUser.PersonID;
			}
		}

		/// <summary>A homework from a row (homework_id, title, description, start_date, due_date, subject_id, subject, created_by).</summary>
		public StudentHomework(InformationDomainEnum domain, DataRow row) : this(domain)
		{
			populate(row);
		}

		/// <summary>A homework from the tables of its load: the homework and the students it is set to.</summary>
		public StudentHomework(InformationDomainEnum domain, DataSet tables) : this(domain)
		{
			if (tables.Tables.Count > TABLE_HOMEWORK && tables.Tables[TABLE_HOMEWORK].Rows.Count > 0)
			{
				populate(tables.Tables[TABLE_HOMEWORK].Rows[0]);
			}
			if (tables.Tables.Count > TABLE_STUDENTS)
			{
				foreach (DataRow row in tables.Tables[TABLE_STUDENTS].Rows)
				{
					studentSummarys.Add(new StudentSummary(row));
				}
				studentSummarys.ClearChangeFlag();
			}
		}

		private void populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "homework_id", homeworkID);
			SqlBinding.BindAttribute(row, "title", title);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "due_date", dueDate);
			SqlBinding.BindAttribute(row, "subject_id", subjectID);
			SqlBinding.BindAttribute(row, "subject", subject);
			SqlBinding.BindAttribute(row, "created_by", createdBy.PersonIDAttribute);
			SqlBinding.BindAttribute(row, "created_by_surname", createdBy.SurnameAttribute);
			SqlBinding.BindAttribute(row, "created_by_forename", createdBy.ForenameAttribute);
			ClearChangeFlags();
		}

		public int ID
		{
			get { return homeworkID.Value; }
		}

		public IntegerAttribute IDAttribute { get { return homeworkID; } }
		public StringAttribute TitleAttribte { get { return title; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute DueDateAttribute { get { return dueDate; } }
		public IntegerAttribute SubjectIDAttribute { get { return subjectID; } }
		public StringAttribute SubjectAttribute { get { return subject; } }

		/// <summary>Who set the homework.</summary>
		public PersonSummary CreatedBy
		{
			get { return createdBy; }
		}

		/// <summary>The students the homework is set to.</summary>
		public StudentSummarys StudentSummarys
		{
			get { return studentSummarys; }
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this) || studentSummarys.Changed();
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>The homework's row for its save (an ID of -1 is a new homework).</summary>
		public string GetSaveHomeworkXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			parameter.AppendData(homeworkID, title, description, startDate, dueDate, subjectID, createdBy.PersonIDAttribute);
			return parameter.XMLContent("homework_id", "title", "description", "start_date", "due_date", "subject_id", "created_by");
		}
	}

	/// <summary>
	/// Homeworks found by a browse, or linked to a homework.
	/// </summary>
	public class StudentHomeworks : ArrayList
	{
		private readonly InformationDomainEnum domain;

		public StudentHomeworks(InformationDomainEnum domain)
		{
			this.domain = domain;
		}

		/// <summary>Adds a homework for each row.</summary>
		public void Populate(InformationDomainEnum domain, DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				Add(new StudentHomework(domain, row));
			}
		}

		public new StudentHomework this[int index]
		{
			get { return (StudentHomework)base[index]; }
		}

		/// <summary>The homeworks linked to the homework (homework_id, linked_homework_id).</summary>
		public string GetSaveLinkedHomeworkXMLContent(int homeworkId)
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (StudentHomework homework in this)
			{
				parameter.AppendData(homeworkId, homework.ID);
			}
			return parameter.XMLContent("homework_id", "linked_homework_id");
		}
	}

	/// <summary>
	/// A grade of the grade set, or the mark range of the mark set, a homework aspect is marked with.
	/// </summary>
	public class HomeworkGrade : IIDCodeDescriptionEntity
	{
		/// <summary>"G" for a grade of a grade set, "M" for a mark set.</summary>
		private readonly string resultType;
		private readonly int id;
		private readonly string code;
		private string description;
		private readonly double minimum;
		private readonly double maximum;

		public HomeworkGrade(DataRow row, string resultType)
		{
			this.resultType = resultType;
			id = Convert.ToInt32(row["id"]);
			code = row.Table.Columns.Contains("code") ? Convert.ToString(row["code"]) : string.Empty;
			description = row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty;
			if (row.Table.Columns.Contains("min_value") && !(row["min_value"] is DBNull))
			{
				minimum = Convert.ToDouble(row["min_value"]);
			}
			if (row.Table.Columns.Contains("max_value") && !(row["max_value"] is DBNull))
			{
				maximum = Convert.ToDouble(row["max_value"]);
			}
		}

		public string ResultType { get { return resultType; } }
		public int ID { get { return id; } }
		public string Code { get { return code; } }

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>The lowest and highest marks of a mark set.</summary>
		public double Minimum { get { return minimum; } }
		public double Maximum { get { return maximum; } }

		public override string ToString()
		{
			return description;
		}
	}
}
