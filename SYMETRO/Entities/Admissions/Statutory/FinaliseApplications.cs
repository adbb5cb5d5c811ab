using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities.Admissions.Statutory
{
	/// <summary>
	/// One entry of the finalise offers list: an application as ranked in one band, and the
	/// status the user assigns it. An application ranked in several bands has an entry in each;
	/// all but one of them are marked MultipleEntry.
	/// </summary>
	public class FinaliseApplication : AdmissionsEntity, IComparable
	{
		private readonly ApplicationCriteriaResult application;
		private readonly string bandName;
		private readonly string groupName;
		private readonly int groupPriority;
		private readonly int rankNumber;
		private readonly double standardScore;
		private readonly double tieBreakScore;
		private readonly AdmissionPlaceEnum admissionPlace;
		private EntityAttribute assignedApplicationStatus = new EntityAttribute(InformationDomainEnum.Application);
		private bool multipleEntry;

		public FinaliseApplication(RankedApplication rankedApplication, RankedBand band, AbstractCollectionReference applicationStatuses)
			: this(rankedApplication.ApplicationCriteriaResult, applicationStatuses)
		{
			bandName = band == null ? string.Empty : band.Name;
			groupName = rankedApplication.Group == null ? string.Empty : rankedApplication.Group.Name;
			groupPriority = rankedApplication.Group == null ? int.MaxValue : rankedApplication.Group.CriteriaPriority;
			rankNumber = rankedApplication.RankNumber;
			standardScore = rankedApplication.StandardScore;
			tieBreakScore = rankedApplication.TieBreakScore;
			admissionPlace = rankedApplication.AdmissionPlace;
		}

		public FinaliseApplication(ApplicationCriteriaResult application, AbstractCollectionReference applicationStatuses)
		{
			this.application = application;
			bandName = string.Empty;
			groupName = string.Empty;
			groupPriority = int.MaxValue;
			admissionPlace = AdmissionPlaceEnum.NotAllocated;
			assignedApplicationStatus.ValidValuesDelegate = applicationStatuses;
			assignedApplicationStatus.Required = true;
			assignedApplicationStatus.Description = "Application status";
			assignedApplicationStatus.Value = application.ApplicationStatus;
			assignedApplicationStatus.ClearChangeFlag();
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "application_status_id", assignedApplicationStatus);
		}

		public ApplicationCriteriaResult ApplicationCriteriaResult
		{
			get { return application; }
		}

		public int ApplicationID
		{
			get { return application.ID; }
		}

		public string Name
		{
			get { return application.Name; }
		}

		public string Gender
		{
			get { return application.Gender; }
		}

		public DateTime DOB
		{
			get { return application.DOB; }
		}

		public string LateString
		{
			get { return application.LateString; }
		}

		public string BandName
		{
			get { return bandName; }
		}

		/// <summary>The priority group (oversubscription criterion) the application is ranked in.</summary>
		public string GroupName
		{
			get { return groupName; }
		}

		public int RankNumber
		{
			get { return rankNumber; }
		}

		public double StandardScore
		{
			get { return standardScore; }
		}

		public double TieBreakScore
		{
			get { return tieBreakScore; }
		}

		public AdmissionPlaceEnum AdmissionPlace
		{
			get { return admissionPlace; }
		}

		public EntityAttribute AssignedApplicationStatusAttribute
		{
			get { return assignedApplicationStatus; }
		}

		public ApplicationStatus AssignedApplicationStatus
		{
			get { return assignedApplicationStatus.Value as ApplicationStatus; }
			set { assignedApplicationStatus.Value = value; }
		}

		/// <summary>Whether this is a second (or later) entry of an application ranked in several bands.</summary>
		public bool MultipleEntry
		{
			get { return multipleEntry; }
			set { multipleEntry = value; }
		}

		internal int GroupPriority
		{
			get { return groupPriority; }
		}

		/// <summary>Allocated places first, then by rank (unranked last), then by name.</summary>
		public int CompareTo(object obj)
		{
			FinaliseApplication other = (FinaliseApplication)obj;
			if (admissionPlace != other.admissionPlace)
			{
				return admissionPlace == AdmissionPlaceEnum.PlaceAllocated ? -1 : 1;
			}
			int thisRank = rankNumber == 0 ? int.MaxValue : rankNumber;
			int otherRank = other.rankNumber == 0 ? int.MaxValue : other.rankNumber;
			if (thisRank != otherRank)
			{
				return thisRank.CompareTo(otherRank);
			}
			return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	/// <summary>The entries of the finalise offers list.</summary>
	public class FinaliseApplications : AdmissionsEntityCollection
	{
		public int Add(FinaliseApplication application)
		{
			return List.Add(application);
		}

		public FinaliseApplication this[int index]
		{
			get { return (FinaliseApplication)List[index]; }
		}

		/// <summary>An entry for each application of each ranked band.</summary>
		public void Populate(RankedBands rankedBands, AbstractCollectionReference applicationStatuses)
		{
			foreach (RankedBand band in rankedBands)
			{
				foreach (RankedApplication application in band.Applications)
				{
					Add(new FinaliseApplication(application, band, applicationStatuses));
				}
			}
		}

		/// <summary>An entry for each application, none ranked (the intake has no policy).</summary>
		public void Populate(ApplicationCriteriaResultCollection applications, AbstractCollectionReference applicationStatuses)
		{
			foreach (ApplicationCriteriaResult application in applications)
			{
				Add(new FinaliseApplication(application, applicationStatuses));
			}
		}

		/// <summary>Entries sorted by priority group, then as Sort orders them.</summary>
		public void SortByGroup()
		{
			Sort(new GroupComparer());
		}

		private class GroupComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				FinaliseApplication first = (FinaliseApplication)x;
				FinaliseApplication second = (FinaliseApplication)y;
				if (first.GroupPriority != second.GroupPriority)
				{
					return first.GroupPriority.CompareTo(second.GroupPriority);
				}
				return first.CompareTo(second);
			}
		}

		/// <summary>Whether any entry is ranked in a priority group.</summary>
		public bool HasGroups()
		{
			foreach (FinaliseApplication application in InnerList)
			{
				if (application.GroupName.Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Clears the multiple entry marks and works them out again.</summary>
		public void ResetMultipleEntry()
		{
			foreach (FinaliseApplication application in InnerList)
			{
				application.MultipleEntry = false;
			}
			ResolveEntryInMultipleBands();
		}

		/// <summary>
		/// Of the entries of one application, keeps the best (an allocated place before none,
		/// then the better rank) and marks the others MultipleEntry.
		/// </summary>
		public void ResolveEntryInMultipleBands()
		{
			Hashtable best = new Hashtable();
			foreach (FinaliseApplication application in InnerList)
			{
				FinaliseApplication kept = (FinaliseApplication)best[application.ApplicationID];
				if (kept == null)
				{
					best[application.ApplicationID] = application;
				}
				else if (application.CompareTo(kept) < 0)
				{
					kept.MultipleEntry = true;
					best[application.ApplicationID] = application;
				}
				else
				{
					application.MultipleEntry = true;
				}
			}
		}

		/// <summary>Gives the other entries of the same application the status the entry was assigned.</summary>
		public void ResolveEntryInMultipleBands(FinaliseApplication entry, ApplicationStatus status)
		{
			foreach (FinaliseApplication application in InnerList)
			{
				if (application != entry && application.ApplicationID == entry.ApplicationID)
				{
					application.AssignedApplicationStatus = status;
				}
			}
		}

		/// <summary>Each application once (its kept entry), as &lt;data&gt;&lt;row application_id application_status_id rank/&gt;&lt;/data&gt;.</summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (FinaliseApplication application in InnerList)
			{
				if (!application.MultipleEntry)
				{
					parameter.AppendData(application.ApplicationID, application.AssignedApplicationStatusAttribute.ToDatabaseXMLParameter(), application.RankNumber);
				}
			}
			return parameter.XMLContent("application_id", "application_status_id", "rank");
		}

		/// <summary>Each application's scores, as &lt;data&gt;&lt;row application_id total_score tie_break_score/&gt;&lt;/data&gt;.</summary>
		public string GetTotalScoreSaveXml()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (FinaliseApplication application in InnerList)
			{
				if (!application.MultipleEntry)
				{
					parameter.AppendData(application.ApplicationID, application.StandardScore, application.TieBreakScore);
				}
			}
			return parameter.XMLContent("application_id", "total_score", "tie_break_score");
		}
	}

	/// <summary>The numbers of an intake's applications by status, and the finalise offers list.</summary>
	/// <remarks>The summary row has planned_admission, total_applications, applied, offered, accepted, withdrawn, reserved, admitted, late_applications and rejected.</remarks>
	public class FinalOffer
	{
		public const string STATUS_APPLIED = "Applied";
		public const string STATUS_OFFERED = "Offered";
		public const string STATUS_REJECTED = "Rejected";
		public const string STATUS_RESERVED = "Reserved";

		private FinaliseApplications finaliseApplications = new FinaliseApplications();

		public void Populate(DataRow row)
		{
			PlannedAdmission = number(row, "planned_admission");
			TotalApplications = number(row, "total_applications");
			Applied = number(row, "applied");
			Offered = number(row, "offered");
			Accepted = number(row, "accepted");
			Withdrawn = number(row, "withdrawn");
			Reserved = number(row, "reserved");
			Admitted = number(row, "admitted");
			LateApplications = number(row, "late_applications");
			Rejected = number(row, "rejected");
		}

		private static int number(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToInt32(row[column], CultureInfo.InvariantCulture) : 0;
		}

		public int PlannedAdmission { get; private set; }
		public int TotalApplications { get; private set; }
		public int Applied { get; private set; }
		public int Offered { get; private set; }
		public int Accepted { get; private set; }
		public int Withdrawn { get; private set; }
		public int Reserved { get; private set; }
		public int Admitted { get; private set; }
		public int LateApplications { get; private set; }
		public int Rejected { get; private set; }

		public FinaliseApplications FinaliseApplications
		{
			get { return finaliseApplications; }
			set { finaliseApplications = value; }
		}

		public bool Changed()
		{
			return finaliseApplications != null && finaliseApplications.Changed();
		}

		/// <summary>Adds an error for each entry whose values are not valid.</summary>
		public bool Valid(ValidationErrors errors)
		{
			int before = errors.Count;
			if (finaliseApplications != null)
			{
				finaliseApplications.ValidationErrors(errors);
			}
			return errors.Count == before;
		}
	}

	/// <summary>The preferences an application (of a transfer file) expressed, for viewing.</summary>
	/// <remarks>The first table lists the preferences (preference_rank, lea, establishment, school_name), the second their reasons.</remarks>
	public class ApplicationPreference
	{
		private DataTable preferences = new DataTable();
		private DataTable reasons = new DataTable();

		public ApplicationPreference()
		{
		}

		public ApplicationPreference(DataSet dataSet)
		{
			if (dataSet.Tables.Count > 0)
			{
				preferences = dataSet.Tables[0];
			}
			if (dataSet.Tables.Count > 1)
			{
				reasons = dataSet.Tables[1];
			}
		}

		public DataTable Preferences
		{
			get { return preferences; }
		}

		public DataTable Reasons
		{
			get { return reasons; }
		}
	}
}
