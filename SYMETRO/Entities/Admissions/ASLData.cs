using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;
using SYMETRO.Entities.Admissions.Statutory;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// The admissions school list (ASL) of an intake: its members, the bands they are in, the
	/// priority group (policy criterion) each member is in, and each member's rank.
	/// </summary>
	/// <remarks>
	/// Populate reads the tables the load procedure returns: the header (nc_year,
	/// intake_date); the priority groups (policy_criterion_id, name, description, priority);
	/// the bands (band_id, description, planned_admission_number, number_to_rank); and the
	/// members (application_id, application_reference, upn, surname, legal_surname, forename,
	/// dob, gender, is_late, band_id, policy_criterion_id, rank).
	/// </remarks>
	public class ASLData
	{
		private const int TABLE_HEADER = 0;
		private const int TABLE_PRIORITY_GROUPS = 1;
		private const int TABLE_BANDS = 2;
		private const int TABLE_MEMBERS = 3;

		private readonly IntakeGroup intakeGroup;
		private string ncYear = string.Empty;
		private DateTime intakeDate;
		private readonly ArrayList members = new ArrayList();
		private readonly ASLPolicyCriteria priorityGroups = new ASLPolicyCriteria();
		private readonly ArrayList bands = new ArrayList();

		public ASLData(IntakeGroup intakeGroup)
		{
			this.intakeGroup = intakeGroup;
		}

		public IntakeGroup IntakeGroup
		{
			get { return intakeGroup; }
		}

		/// <summary>The national curriculum year the intake enters.</summary>
		public string NCYear
		{
			get { return ncYear; }
		}

		public DateTime IntakeDate
		{
			get { return intakeDate; }
		}

		/// <summary>Every entry of the list (an application in a band).</summary>
		public IList Members
		{
			get { return members; }
		}

		public ASLPolicyCriteria PriorityGroups
		{
			get { return priorityGroups; }
		}

		public IList Bands
		{
			get { return bands; }
		}

		public void Populate(DataSet dataSet)
		{
			Populate(dataSet, null);
		}

		/// <summary>
		/// Loads the list; with finalised applications, each member takes the rank its
		/// application was given when offers were finalised.
		/// </summary>
		public void Populate(DataSet dataSet, FinaliseApplications finaliseApplications)
		{
			members.Clear();
			bands.Clear();
			priorityGroups.Clear();
			if (dataSet.Tables[TABLE_HEADER].Rows.Count > 0)
			{
				DataRow header = dataSet.Tables[TABLE_HEADER].Rows[0];
				ncYear = header.Table.Columns.Contains("nc_year") ? Convert.ToString(header["nc_year"]) : string.Empty;
				if (header.Table.Columns.Contains("intake_date") && !(header["intake_date"] is DBNull))
				{
					intakeDate = Convert.ToDateTime(header["intake_date"], CultureInfo.InvariantCulture);
				}
			}
			foreach (DataRow row in dataSet.Tables[TABLE_PRIORITY_GROUPS].Rows)
			{
				priorityGroups.Add(new ASLPolicyCriterion(row));
			}
			priorityGroups.Sort();
			Hashtable bandsByID = new Hashtable();
			foreach (DataRow row in dataSet.Tables[TABLE_BANDS].Rows)
			{
				ASLEntryBand band = new ASLEntryBand(row);
				bandsByID[band.ID] = band;
				bands.Add(band);
			}
			foreach (DataRow row in dataSet.Tables[TABLE_MEMBERS].Rows)
			{
				ASLEntryBand band = (ASLEntryBand)bandsByID[Convert.ToInt32(row["band_id"])];
				if (band == null)
				{
					continue;
				}
				ASLEntryItem item = new ASLEntryItem(row, band);
				item.PolicyCriterion = priorityGroups.ItemByID(item.PolicyCriterionID);
				if (finaliseApplications != null)
				{
					foreach (FinaliseApplication application in finaliseApplications)
					{
						if (application.ApplicationID == item.Member.ApplicationID && !application.MultipleEntry && application.RankNumber > 0)
						{
							item.Rank = application.RankNumber;
						}
					}
				}
				band.Items.Add(item);
				members.Add(item);
			}
			ClearChangeFlags();
		}

		/// <summary>Whether every member is in a priority group and has a valid rank.</summary>
		public bool Valid()
		{
			foreach (ASLEntryItem item in members)
			{
				if (item.PolicyCriterion == null || !item.RankAttribute.Valid())
				{
					return false;
				}
			}
			return true;
		}

		public void ClearChangeFlags()
		{
			foreach (ASLEntryItem item in members)
			{
				item.RankAttribute.ClearChangeFlag();
			}
		}

		/// <summary>Writes &lt;asl intake_group_id&gt; with an &lt;item application_id band_id policy_criterion_id rank/&gt; for each member.</summary>
		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("asl");
			xmlWriter.WriteAttributeString("intake_group_id", intakeGroup.ID.ToString(CultureInfo.InvariantCulture));
			foreach (ASLEntryItem item in members)
			{
				xmlWriter.WriteStartElement("item");
				xmlWriter.WriteAttributeString("application_id", item.Member.ApplicationID.ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString("band_id", item.Band.ID.ToString(CultureInfo.InvariantCulture));
				if (item.PolicyCriterion != null)
				{
					xmlWriter.WriteAttributeString("policy_criterion_id", item.PolicyCriterion.PolicyCriterionId.ToString(CultureInfo.InvariantCulture));
				}
				if (!item.RankAttribute.IsNull)
				{
					xmlWriter.WriteAttributeString("rank", item.Rank.ToString(CultureInfo.InvariantCulture));
				}
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>A band of an intake's admissions school list; each band makes its own file.</summary>
	public class ASLEntryBand
	{
		private readonly int id;
		private readonly StringAttribute description = new StringAttribute(InformationDomainEnum.INVALID);
		private readonly int plannedAdmissionNumber;
		private readonly int numberToRank;
		private readonly ArrayList items = new ArrayList();

		public ASLEntryBand(DataRow row)
		{
			id = Convert.ToInt32(row["band_id"]);
			SqlBinding.BindAttribute(row, "description", description);
			plannedAdmissionNumber = row.Table.Columns.Contains("planned_admission_number") && !(row["planned_admission_number"] is DBNull) ? Convert.ToInt32(row["planned_admission_number"]) : 0;
			numberToRank = row.Table.Columns.Contains("number_to_rank") && !(row["number_to_rank"] is DBNull) ? Convert.ToInt32(row["number_to_rank"]) : plannedAdmissionNumber;
		}

		public int ID
		{
			get { return id; }
		}

		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}

		public string Description
		{
			get { return description.Value; }
		}

		public int PlannedAdmissionNumber
		{
			get { return plannedAdmissionNumber; }
		}

		public int NumberToRank
		{
			get { return numberToRank; }
		}

		/// <summary>The band's members (ASLEntryItem).</summary>
		public IList Items
		{
			get { return items; }
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>An application on the admissions school list.</summary>
	public class ASLMember
	{
		private readonly int applicationID;
		private readonly string reference;
		private readonly string uniquePupilNo;
		private readonly Person applicant = new Person();

		public ASLMember(DataRow row)
		{
			applicationID = Convert.ToInt32(row["application_id"]);
			reference = text(row, "application_reference");
			uniquePupilNo = text(row, "upn");
			applicant.Surname = text(row, "surname");
			applicant.LegalSurname = row.Table.Columns.Contains("legal_surname") && !(row["legal_surname"] is DBNull) ? text(row, "legal_surname") : applicant.Surname;
			applicant.Forename = text(row, "forename");
			if (row.Table.Columns.Contains("dob") && !(row["dob"] is DBNull))
			{
				applicant.DateOfBirth = Convert.ToDateTime(row["dob"], CultureInfo.InvariantCulture);
			}
			string gender = text(row, "gender");
			if (gender.Length > 0)
			{
				applicant.GenderAttribute.Value = LookupCache.Genders == null ? null : LookupCache.Genders.ItemByCode(gender);
			}
		}

		private static string text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : string.Empty;
		}

		public int ApplicationID
		{
			get { return applicationID; }
		}

		/// <summary>The application reference number (20 characters for a file from the authority).</summary>
		public string Reference
		{
			get { return reference; }
		}

		public string UniquePupilNo
		{
			get { return uniquePupilNo; }
		}

		public Person Applicant
		{
			get { return applicant; }
		}
	}

	/// <summary>A member of an ASL band: the application, its priority group and its rank there.</summary>
	public class ASLEntryItem
	{
		private readonly ASLMember member;
		private readonly ASLEntryBand band;
		private readonly int policyCriterionID;
		private readonly bool isLate;
		private readonly IntegerAttribute rank = new IntegerAttribute(1, 9999, InformationDomainEnum.INVALID);
		private ASLPolicyCriterion policyCriterion;

		public ASLEntryItem(DataRow row, ASLEntryBand band)
		{
			member = new ASLMember(row);
			this.band = band;
			policyCriterionID = row.Table.Columns.Contains("policy_criterion_id") && !(row["policy_criterion_id"] is DBNull) ? Convert.ToInt32(row["policy_criterion_id"]) : ASLNullPolicyCriterion.NullPriorityGroupID;
			isLate = row.Table.Columns.Contains("is_late") && SqlBinding.ToBool(row["is_late"]);
			SqlBinding.BindAttribute(row, "rank", rank);
			rank.Description = "Rank";
			rank.ClearChangeFlag();
		}

		public ASLMember Member
		{
			get { return member; }
		}

		public ASLEntryBand Band
		{
			get { return band; }
		}

		internal int PolicyCriterionID
		{
			get { return policyCriterionID; }
		}

		public ASLPolicyCriterion PolicyCriterion
		{
			get { return policyCriterion; }
			set { policyCriterion = value; }
		}

		public IntegerAttribute RankAttribute
		{
			get { return rank; }
		}

		public int Rank
		{
			get { return rank.Value; }
			set { rank.Value = value; }
		}

		public string Surname
		{
			get { return member.Applicant.Surname; }
		}

		public string Forename
		{
			get { return member.Applicant.Forename; }
		}

		public string LateString
		{
			get { return isLate ? "Late" : string.Empty; }
		}
	}

	/// <summary>A priority group of the list: an oversubscription criterion of the intake's policy.</summary>
	public class ASLPolicyCriterion : IComparable
	{
		private readonly int policyCriterionID;
		private readonly string name;
		private readonly string description;
		private readonly int priority;

		public ASLPolicyCriterion(DataRow row)
			: this(Convert.ToInt32(row["policy_criterion_id"]),
				row.Table.Columns.Contains("name") ? Convert.ToString(row["name"]) : string.Empty,
				row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty,
				row.Table.Columns.Contains("priority") && !(row["priority"] is DBNull) ? Convert.ToInt32(row["priority"]) : 0)
		{
		}

		protected ASLPolicyCriterion(int policyCriterionID, string name, string description, int priority)
		{
			this.policyCriterionID = policyCriterionID;
			this.name = name;
			this.description = description;
			this.priority = priority;
		}

		public int PolicyCriterionId
		{
			get { return policyCriterionID; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Description
		{
			get { return description; }
		}

		public int Priority
		{
			get { return priority; }
		}

		/// <summary>"priority - name", as the data entry screen shows the group.</summary>
		public string CompositeDescription
		{
			get { return priority.ToString(CultureInfo.InvariantCulture) + " - " + (name.Length > 0 ? name : description); }
		}

		/// <summary>The members of the band in this priority group.</summary>
		public ASLEntryItem[] GetBandMembers(ASLEntryBand band)
		{
			ArrayList found = new ArrayList();
			foreach (ASLEntryItem item in band.Items)
			{
				if (item.PolicyCriterion == this)
				{
					found.Add(item);
				}
			}
			return (ASLEntryItem[])found.ToArray(typeof(ASLEntryItem));
		}

		/// <summary>By priority; the group of applications that meet no criterion comes last.</summary>
		public int CompareTo(object obj)
		{
			ASLPolicyCriterion other = (ASLPolicyCriterion)obj;
			int thisPriority = policyCriterionID == ASLNullPolicyCriterion.NullPriorityGroupID ? int.MaxValue : priority;
			int otherPriority = other.policyCriterionID == ASLNullPolicyCriterion.NullPriorityGroupID ? int.MaxValue : other.priority;
			return thisPriority.CompareTo(otherPriority);
		}

		public override string ToString()
		{
			return CompositeDescription;
		}
	}

	/// <summary>The priority group of the applications that meet none of the policy's criteria.</summary>
	public class ASLNullPolicyCriterion : ASLPolicyCriterion
	{
		public const int NullPriorityGroupID = -1;

		public ASLNullPolicyCriterion()
			: base(NullPriorityGroupID, string.Empty, "No priority group", 0)
		{
		}
	}

	public class ASLPolicyCriteria : CollectionBase
	{
		public int Add(ASLPolicyCriterion criterion)
		{
			return List.Add(criterion);
		}

		public ASLPolicyCriterion this[int index]
		{
			get { return (ASLPolicyCriterion)List[index]; }
		}

		public ASLPolicyCriterion ItemByID(int policyCriterionID)
		{
			foreach (ASLPolicyCriterion criterion in InnerList)
			{
				if (criterion.PolicyCriterionId == policyCriterionID)
				{
					return criterion;
				}
			}
			return null;
		}

		public void Sort()
		{
			InnerList.Sort();
		}
	}
}
