using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A record held against an application (a free meal period, a previous name, a medical
	/// condition...): the columns of its row, kept as attributes so that changes can be told,
	/// with the row's own ID and a state.
	/// </summary>
	public class ApplicationRecord : AdmissionsEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Application);
		private readonly Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private readonly ArrayList columns = new ArrayList();

		public ApplicationRecord()
		{
			id.Value = IDFactory.GetID();
			SetNew();
		}

		public ApplicationRecord(DataRow row)
		{
			Populate(row);
		}

		/// <summary>Takes every column of the row; the ID is the column "id".</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "id", id);
			foreach (DataColumn column in dataRow.Table.Columns)
			{
				this[column.ColumnName] = dataRow[column] is DBNull ? null : Convert.ToString(dataRow[column], CultureInfo.InvariantCulture);
			}
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }

		public int ID
		{
			get { return id.Value; }
		}

		/// <summary>The text of a column, null when it has none.</summary>
		public string this[string column]
		{
			get
			{
				StringAttribute value = (StringAttribute)values[column];
				return value == null ? null : value.Value;
			}
			set
			{
				StringAttribute attribute = (StringAttribute)values[column];
				if (attribute == null)
				{
					attribute = new StringAttribute(InformationDomainEnum.Application);
					values[column] = attribute;
					columns.Add(column);
				}
				attribute.Value = value;
			}
		}

		public override bool Changed()
		{
			foreach (StringAttribute value in values.Values)
			{
				if (value.Changed())
				{
					return true;
				}
			}
			return id.Changed();
		}

		public override void ClearChangeFlags()
		{
			id.ClearChangeFlag();
			foreach (StringAttribute value in values.Values)
			{
				value.ClearChangeFlag();
			}
		}

		public override void UndoChanges()
		{
			foreach (StringAttribute value in values.Values)
			{
				value.UndoChanges();
			}
		}

		/// <summary>The columns the record holds, in the order they were first set.</summary>
		public IList Columns
		{
			get { return columns; }
		}

		protected DateAttribute DateColumn(string column)
		{
			DateAttribute date = new DateAttribute(InformationDomainEnum.Application);
			string text = this[column];
			if (!string.IsNullOrEmpty(text))
			{
				date.Value = Convert.ToDateTime(text, CultureInfo.InvariantCulture);
			}
			return date;
		}
	}

	/// <summary>
	/// The records of one kind held against an application; their save XML has a row for each
	/// record, with its state (I new, U changed, D deleted) and its columns.
	/// </summary>
	public class ApplicationRecords : AdmissionsEntityCollection
	{
		public ApplicationRecords()
		{
		}

		public ApplicationRecords(DataTable table)
		{
			Populate(table);
		}

		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				List.Add(CreateRecord(row));
			}
		}

		protected virtual ApplicationRecord CreateRecord(DataRow row)
		{
			return new ApplicationRecord(row);
		}

		public int Add(ApplicationRecord record)
		{
			return List.Add(record);
		}

		public void Remove(ApplicationRecord record)
		{
			List.Remove(record);
		}

		/// <summary>&lt;data&gt;&lt;row state ...columns/&gt;&lt;/data&gt; of the records that are new, changed or deleted.</summary>
		public string GetSaveXML()
		{
			System.Text.StringBuilder xml = new System.Text.StringBuilder("<data>");
			foreach (ApplicationRecord record in InnerList)
			{
				string state = record.State == enumEntityState.Deleted ? "D" : record.State == enumEntityState.New ? "I" : record.Changed() ? "U" : null;
				if (state == null)
				{
					continue;
				}
				xml.Append("<row state='").Append(state).Append("' id='").Append(record.ID.ToString(CultureInfo.InvariantCulture)).Append('\'');
				foreach (string column in record.Columns)
				{
					if (string.Compare(column, "id", StringComparison.OrdinalIgnoreCase) != 0 && record[column] != null)
					{
						xml.Append(' ').Append(column).Append("='").Append(DatabaseXMLParameter.ToXmlValue(record[column])).Append('\'');
					}
				}
				xml.Append("/>");
			}
			return xml.Append("</data>").ToString();
		}

		public string GetHistoricalNamesSaveContent()
		{
			return GetSaveXML();
		}

		public string GetLinkedOthersSaveXMLContent()
		{
			return GetSaveXML();
		}

		public string GetLinkedAgentsSaveXMLContent()
		{
			return GetSaveXML();
		}

		public string ToXmlParameter()
		{
			return GetSaveXML();
		}

		public string GetStudentNewcomerXML()
		{
			return GetSaveXML();
		}

		public string GetProficiencyInEnglishXML()
		{
			return GetSaveXML();
		}
	}

	/// <summary>A period (free school meals, milk or transport) with a start and an end date (columns start_date, end_date).</summary>
	public class DatedApplicationRecord : ApplicationRecord
	{
		public DatedApplicationRecord()
		{
		}

		public DatedApplicationRecord(DataRow row) : base(row)
		{
		}

		public DateAttribute StartDateAttribute
		{
			get { return DateColumn("start_date"); }
		}

		public DateAttribute EndDateAttribute
		{
			get { return DateColumn("end_date"); }
		}

		public DateTime StartDate
		{
			get { return StartDateAttribute.Value; }
		}

		public DateTime EndDate
		{
			get { return EndDateAttribute.Value; }
		}
	}

	public class FreeSchoolMeal : DatedApplicationRecord
	{
		public FreeSchoolMeal(DataRow row) : base(row)
		{
		}
	}

	public class FreeSchoolMilk : DatedApplicationRecord
	{
		public FreeSchoolMilk(DataRow row) : base(row)
		{
		}
	}

	public class FreeSchoolTransport : DatedApplicationRecord
	{
		public FreeSchoolTransport(DataRow row) : base(row)
		{
		}
	}

	public class FreeSchoolMeals : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new FreeSchoolMeal(row);
		}
	}

	public class FreeSchoolMilks : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new FreeSchoolMilk(row);
		}
	}

	public class FreeSchoolTransports : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new FreeSchoolTransport(row);
		}
	}

	/// <summary>A record with documents of its own, loaded when first shown.</summary>
	public class DocumentedApplicationRecord : ApplicationRecord
	{
		private Documents documents = new Documents();

		public DocumentedApplicationRecord()
		{
		}

		public DocumentedApplicationRecord(DataRow row) : base(row)
		{
		}

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>Whether the documents have been loaded.</summary>
		public bool DocumentsLoaded { get; set; }
	}

	public class ApplicationMedicalCondition : DocumentedApplicationRecord
	{
		public ApplicationMedicalCondition(DataRow row) : base(row)
		{
		}
	}

	public class ApplicationMedicalEvent : DocumentedApplicationRecord
	{
		public ApplicationMedicalEvent(DataRow row) : base(row)
		{
		}
	}

	public class PersonalEducationPlan : DocumentedApplicationRecord
	{
		public PersonalEducationPlan(DataRow row) : base(row)
		{
		}
	}

	public class ApplicationMedicalConditions : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new ApplicationMedicalCondition(row);
		}
	}

	public class ApplicationMedicalEvents : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new ApplicationMedicalEvent(row);
		}
	}

	/// <summary>The personal education plans of a care record.</summary>
	public class PersonalEducationPlans
	{
		private readonly ArrayList plans = new ArrayList();

		/// <summary>The plans (PersonalEducationPlan).</summary>
		public IList InnerCollection
		{
			get { return plans; }
		}
	}

	/// <summary>A period the applicant was in care, with its education plans.</summary>
	public class CareRecord : ApplicationRecord
	{
		private readonly PersonalEducationPlans personalEducationPlans = new PersonalEducationPlans();

		public CareRecord(DataRow row) : base(row)
		{
		}

		public PersonalEducationPlans PersonalEducationPlans
		{
			get { return personalEducationPlans; }
		}
	}

	public class CareRecords : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new CareRecord(row);
		}
	}

	/// <summary>The medical notes of an applicant and their documents.</summary>
	public class MedicalNotes
	{
		private readonly Documents documents = new Documents();

		public Documents Documents
		{
			get { return documents; }
		}
	}

	/// <summary>A school the applicant was at.</summary>
	public class SchoolHistory : ApplicationRecord
	{
		private IIDCodeDescriptionEntity school;

		public SchoolHistory()
		{
		}

		public SchoolHistory(DataRow row) : base(row)
		{
		}

		public IIDCodeDescriptionEntity School
		{
			get { return school; }
			set
			{
				school = value;
				this["school_id"] = value == null ? null : value.ID.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Whether it is the school the applicant is at now.</summary>
		public bool IsCurrentSchool
		{
			get { return this["is_current"] == "T"; }
			set { this["is_current"] = SqlBinding.BoolToTF(value); }
		}
	}

	public class SchoolHistorys : ApplicationRecords
	{
		protected override ApplicationRecord CreateRecord(DataRow row)
		{
			return new SchoolHistory(row);
		}
	}

	/// <summary>A link of the application to an agency.</summary>
	public class AgencyLinkedApplications : ApplicationRecords
	{
		/// <summary>Adds the link as a new record (agency_id, status).</summary>
		public void Add(AgencyLinkedApplication link)
		{
			ApplicationRecord record = new ApplicationRecord();
			record["agency_id"] = link.AgencyID.ToString(CultureInfo.InvariantCulture);
			record["status"] = link.Status.ToString();
			Add(record);
		}

		/// <summary>Replaces the links with those of the rows.</summary>
		public new void Populate(DataTable table)
		{
			Clear();
			base.Populate(table);
		}
	}

	/// <summary>The links of the applicant to agents.</summary>
	public class AgentLinkedApplicants : ApplicationRecords
	{
		/// <summary>Adds the link as a new record (agent_id, forename, surname, status, start_date).</summary>
		public void Add(AgentLinkedApplicant link)
		{
			ApplicationRecord record = new ApplicationRecord();
			record["agent_id"] = link.AgentiD.ToString(CultureInfo.InvariantCulture);
			record["forename"] = link.ApplicantForeName.Value;
			record["surname"] = link.ApplicantSurName.Value;
			record["status"] = link.Status.ToString();
			record["start_date"] = link.StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			Add(record);
		}
	}

	/// <summary>What happened to a subject choice since it was loaded.</summary>
	public enum ApplicationSubjectStatus
	{
		NoChange,
		Added,
		Amended,
		Deleted
	}

	/// <summary>A subject an applicant chooses, in order of preference (ranking).</summary>
	/// <remarks>Bound from application_subject_id, application_id, subject_id, subject_description, ranking and recorded_on_date.</remarks>
	public class ApplicationSubject
	{
		private int id;
		private int applicationID;
		private int subjectID;
		private string subjectDescription = string.Empty;
		private int ranking;
		private DateTime recordedOnDate;

		public ApplicationSubject(int applicationID)
		{
			this.applicationID = applicationID;
			id = IDFactory.GetID();
			Status = ApplicationSubjectStatus.Added;
		}

		/// <summary>A copy of a subject, with its state.</summary>
		public ApplicationSubject(ApplicationSubject source)
		{
			id = source.id;
			applicationID = source.applicationID;
			Status = source.Status;
			copyValues(source);
		}

		public ApplicationSubject(DataRow row)
		{
			id = Convert.ToInt32(row["application_subject_id"]);
			applicationID = row.Table.Columns.Contains("application_id") ? Convert.ToInt32(row["application_id"]) : 0;
			subjectID = row.Table.Columns.Contains("subject_id") && !(row["subject_id"] is DBNull) ? Convert.ToInt32(row["subject_id"]) : 0;
			subjectDescription = row.Table.Columns.Contains("subject_description") ? Convert.ToString(row["subject_description"]) : string.Empty;
			ranking = row.Table.Columns.Contains("ranking") && !(row["ranking"] is DBNull) ? Convert.ToInt32(row["ranking"]) : 0;
			if (row.Table.Columns.Contains("recorded_on_date") && !(row["recorded_on_date"] is DBNull))
			{
				recordedOnDate = Convert.ToDateTime(row["recorded_on_date"], CultureInfo.InvariantCulture);
			}
			Status = ApplicationSubjectStatus.NoChange;
		}

		private void copyValues(ApplicationSubject source)
		{
			subjectID = source.subjectID;
			subjectDescription = source.subjectDescription;
			ranking = source.ranking;
			recordedOnDate = source.recordedOnDate;
		}

		/// <summary>Takes the subject, ranking and date of another choice; this one keeps its own ID and state.</summary>
		public void Assign(ApplicationSubject source)
		{
			copyValues(source);
		}

		public int ID
		{
			get { return id; }
		}

		public int SubjectID
		{
			get { return subjectID; }
			set { subjectID = value; }
		}

		public string SubjectDescription
		{
			get { return subjectDescription; }
			set { subjectDescription = value; }
		}

		public int Ranking
		{
			get { return ranking; }
			set { ranking = value; }
		}

		public DateTime RecordedOnDate
		{
			get { return recordedOnDate; }
			set { recordedOnDate = value; }
		}

		public ApplicationSubjectStatus Status { get; set; }
	}

	/// <summary>The subjects an applicant chooses.</summary>
	public class ApplicationSubjects : ListAttribute
	{
		public ApplicationSubjects(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}

		public void Populate(DataTable table)
		{
			Value.Clear();
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new ApplicationSubject(row));
			}
			ClearChangeFlag();
		}

		public void Add(ApplicationSubject subject)
		{
			Value.Add(subject);
		}

		public void Remove(ApplicationSubject subject)
		{
			Value.Remove(subject);
		}

		/// <summary>The highest ranking of the subjects not deleted (0 for none).</summary>
		public int MaxRank
		{
			get
			{
				int max = 0;
				foreach (ApplicationSubject subject in Value)
				{
					if (subject.Status != ApplicationSubjectStatus.Deleted && subject.Ranking > max)
					{
						max = subject.Ranking;
					}
				}
				return max;
			}
		}

		/// <summary>Moves every subject ranked below the given ranking one place up, to close the gap a removed subject leaves.</summary>
		public void MoveSubjectUpFrom(int ranking)
		{
			foreach (ApplicationSubject subject in Value)
			{
				if (subject.Status != ApplicationSubjectStatus.Deleted && subject.Ranking > ranking)
				{
					subject.Ranking--;
					if (subject.Status == ApplicationSubjectStatus.NoChange)
					{
						subject.Status = ApplicationSubjectStatus.Amended;
					}
				}
			}
		}

		/// <summary>&lt;data&gt;&lt;row id subject_id ranking recorded_on_date status/&gt;&lt;/data&gt; of the subjects added, amended or deleted.</summary>
		public string GetSubjectChoicesSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (ApplicationSubject subject in Value)
			{
				if (subject.Status != ApplicationSubjectStatus.NoChange)
				{
					parameter.AppendData(subject.ID, subject.SubjectID, subject.Ranking, subject.RecordedOnDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), subject.Status.ToString());
				}
			}
			return parameter.XMLContent("id", "subject_id", "ranking", "recorded_on_date", "status");
		}

		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (ApplicationSubject subject in Value)
			{
				if (subject.Status != ApplicationSubjectStatus.NoChange)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>A contact of an applicant: a person and how they are related.</summary>
	/// <remarks>Bound from person_id, surname, forename, relation_type_id and parental_responsibility.</remarks>
	public class ApplicationRelation : AdmissionsEntity
	{
		private Contact contactPerson = new Contact();
		private RelationType relationType;
		private BoolAttribute parentalResponsibility = new BoolAttribute(InformationDomainEnum.Application, false);

		public ApplicationRelation()
		{
		}

		public ApplicationRelation(DataRow row, AbstractCollection relationTypes)
		{
			contactPerson.Populate(row);
			if (relationTypes != null && row.Table.Columns.Contains("relation_type_id") && !(row["relation_type_id"] is DBNull))
			{
				relationType = relationTypes.ItemByID(Convert.ToInt32(row["relation_type_id"])) as RelationType;
			}
			SqlBinding.BindAttribute(row, "parental_responsibility", parentalResponsibility, false);
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SetPersisted();
			ClearChangeFlags();
		}

		public Contact ContactPerson
		{
			get { return contactPerson; }
			set { contactPerson = value; }
		}

		public RelationType RelationType
		{
			get { return relationType; }
			set { relationType = value; }
		}

		public BoolAttribute ParentalResponsibilityAttribute { get { return parentalResponsibility; } }

		public bool ParentalResponsibility
		{
			get { return parentalResponsibility.Value; }
			set { parentalResponsibility.Value = value; }
		}
	}

	public class ApplicationRelations : AdmissionsEntityCollection
	{
		public int Add(ApplicationRelation relation)
		{
			return List.Add(relation);
		}

		public ApplicationRelation this[int index]
		{
			get { return (ApplicationRelation)List[index]; }
		}

		/// <summary>&lt;data&gt;&lt;row person_id relation_type_id parental_responsibility state/&gt;&lt;/data&gt;.</summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (ApplicationRelation relation in InnerList)
			{
				parameter.AppendData(relation.ContactPerson.PersonID, relation.RelationType == null ? (object)null : relation.RelationType.ID, SqlBinding.BoolToTF(relation.ParentalResponsibility), (int)relation.State);
			}
			return parameter.XMLContent("person_id", "relation_type_id", "parental_responsibility", "state");
		}
	}

	/// <summary>An address the applicant lives (or lived) at, from a date.</summary>
	public class ApplicationResidency : AdmissionsEntity
	{
		private readonly Address address = new Address(InformationDomainEnum.PersonAddress);
		private DateAttribute startDate = new DateAttribute(InformationDomainEnum.PersonAddress);
		private DateAttribute endDate = new DateAttribute(InformationDomainEnum.PersonAddress);
		private AddressType addressType;

		public ApplicationResidency()
		{
		}

		public override void Populate(DataRow dataRow)
		{
			address.Assign(new Address(dataRow));
			SqlBinding.BindAttribute(dataRow, "start_date", startDate);
			SqlBinding.BindAttribute(dataRow, "end_date", endDate);
			SetPersisted();
			AbstractAttribute.ClearChangeFlags(this);
		}

		public Address Address
		{
			get { return address; }
		}

		/// <summary>The address's own state (new, updated...).</summary>
		public AddressState AddressState
		{
			get { return address.AddressState; }
			set { address.AddressState = value; }
		}

		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { startDate.Value = value; }
		}

		public AddressType AddressType
		{
			get { return addressType; }
			set { addressType = value; }
		}
	}

	/// <summary>The addresses of an applicant.</summary>
	public class ApplicationResidencies : AdmissionsEntityCollection
	{
		public int Add(ApplicationResidency residency)
		{
			return List.Add(residency);
		}

		public ApplicationResidency this[int index]
		{
			get { return (ApplicationResidency)List[index]; }
		}

		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ApplicationResidency residency = new ApplicationResidency();
				residency.Populate(row);
				List.Add(residency);
			}
		}

		/// <summary>The people living at the applicant's addresses; an application records none of its own.</summary>
		public string GetCohabiteesSaveXML()
		{
			return new DatabaseXMLParameter().XMLContent("address_id", "person_id");
		}
	}
}

namespace SYMETRO.Entities.Admissions
{
	/// <summary>How an applicant was put forward by an agency.</summary>
	public enum AgencyStudentLinkEnum
	{
		None,
		Prospectus
	}
}
