using System;
using System.Collections;
using System.Data;
using System.Xml;
using SYMETRO.Entities.GroupManagement;

namespace SYMETRO.Entities.GroupManagement
{
	/// <summary>
	/// A group a student can be a member of (registration group, year group, house, ethnicity,
	/// language...), as the historical membership context returns it, with the groups it sits under.
	/// </summary>
	public class BaseGroup
	{
		private int baseGroupId;
		private int baseGroupTypeId;
		private string groupCode;
		private string description;
		private bool active = true;
		private ArrayList parentBaseGroupRelationships = new ArrayList();

		public BaseGroup()
		{
		}

		public BaseGroup(DataRow row)
		{
			baseGroupId = Convert.ToInt32(row["base_group_id"]);
			if (row.Table.Columns.Contains("base_group_type_id") && !(row["base_group_type_id"] is DBNull))
			{
				baseGroupTypeId = Convert.ToInt32(row["base_group_type_id"]);
			}
			groupCode = row.Table.Columns.Contains("code") ? Convert.ToString(row["code"]) : string.Empty;
			description = row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty;
			active = !row.Table.Columns.Contains("active") || row["active"] is DBNull || SqlBinding.ToBool(row["active"]);
		}

		/// <summary>A group known only by its ID and type, as a membership names it.</summary>
		public BaseGroup(int baseGroupId, int baseGroupTypeId, string groupCode, string description)
		{
			this.baseGroupId = baseGroupId;
			this.baseGroupTypeId = baseGroupTypeId;
			this.groupCode = groupCode;
			this.description = description;
		}

		public int BaseGroupId
		{
			get { return baseGroupId; }
		}

		public int BaseGroupTypeId
		{
			get { return baseGroupTypeId; }
		}

		public string GroupCode
		{
			get { return groupCode; }
		}

		public string Description
		{
			get { return description; }
		}

		public bool Active
		{
			get { return active; }
		}

		/// <summary>The IDs of the groups this group sits under (a vertical registration group sits under several year groups).</summary>
		public ArrayList ParentBaseGroupRelationships
		{
			get { return parentBaseGroupRelationships; }
		}
	}

	/// <summary>
	/// The groups of a membership context, found by ID.
	/// </summary>
	public class BaseGroupsCollection : CollectionBase
	{
		private Hashtable byId = new Hashtable();

		public int Add(BaseGroup group)
		{
			byId[group.BaseGroupId] = group;
			return List.Add(group);
		}

		public void Remove(BaseGroup group)
		{
			byId.Remove(group.BaseGroupId);
			List.Remove(group);
		}

		public BaseGroup this[int index]
		{
			get { return (BaseGroup)List[index]; }
		}

		/// <summary>The group with this ID, or null.</summary>
		public BaseGroup GroupById(int baseGroupId)
		{
			return (BaseGroup)byId[baseGroupId];
		}
	}
}

namespace SYMETRO.Entities
{
	/// <summary>
	/// A student's membership of one group for a span of time. An open-ended membership has a null
	/// end date.
	/// </summary>
	public class StudentMembership : IComparable
	{
		private IntegerAttribute baseGroupID = new IntegerAttribute(InformationDomainEnum.StudentRegistration);
		private IntegerAttribute baseGroupTypeID = new IntegerAttribute(InformationDomainEnum.StudentRegistration);
		private DateTimeAttribute startDate = new DateTimeAttribute(InformationDomainEnum.StudentRegistration);
		private DateTimeAttribute endDate = new DateTimeAttribute(InformationDomainEnum.StudentRegistration);
		private BaseGroup memBaseGroup;
		private PersonSummary member = new PersonSummary();

		public StudentMembership()
		{
		}

		/// <summary>A membership of the group from a row of the historical memberships.</summary>
		public StudentMembership(DataRow row, BaseGroupsCollection groups)
		{
			SqlBinding.BindAttribute(row, "base_group_id", baseGroupID);
			SqlBinding.BindAttribute(row, "base_group_type_id", baseGroupTypeID);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			SqlBinding.BindAttribute(row, "person_id", member.PersonIDAttribute);
			memBaseGroup = groups == null ? null : groups.GroupById(baseGroupID.Value);
			if (memBaseGroup == null)
			{
				memBaseGroup = new BaseGroup(baseGroupID.Value, baseGroupTypeID.Value,
					row.Table.Columns.Contains("code") ? Convert.ToString(row["code"]) : string.Empty,
					row.Table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty);
			}
			ClearChangeFlags();
		}

		/// <summary>A membership of a group from the group cache, from start to end (a null end is open-ended).</summary>
		public StudentMembership(int personId, AbstractGroup group, DateTimeAttribute start, DateTimeAttribute end)
		{
			member.PersonIDAttribute.Value = personId;
			baseGroupID.Value = group.BaseGroupID;
			baseGroupTypeID.Value = group.BaseGroupTypeID;
			memBaseGroup = new BaseGroup(group.BaseGroupID, group.BaseGroupTypeID, group.Code, group.Description);
			startDate.Assign(start);
			endDate.Assign(end);
		}

		public IntegerAttribute BaseGroupIDAttribute
		{
			get { return baseGroupID; }
		}

		public IntegerAttribute BaseGroupTypeIDAttribute
		{
			get { return baseGroupTypeID; }
		}

		public DateTimeAttribute StartDateAttribute
		{
			get { return startDate; }
		}

		public DateTimeAttribute EndDateAttribute
		{
			get { return endDate; }
		}

		public int BaseGroupID
		{
			get { return baseGroupID.Value; }
			set { baseGroupID.Value = value; }
		}

		public int BaseGroupTypeID
		{
			get { return baseGroupTypeID.Value; }
			set { baseGroupTypeID.Value = value; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { startDate.Value = value; }
		}

		/// <summary>DateTime.MaxValue while the membership is open-ended.</summary>
		public DateTime EndDate
		{
			get { return endDate.IsNull ? DateTime.MaxValue : endDate.Value; }
			set { endDate.Value = value; }
		}

		/// <summary>The group; setting it also sets the group and group type IDs.</summary>
		public BaseGroup MemBaseGroup
		{
			get { return memBaseGroup; }
			set
			{
				memBaseGroup = value;
				if (memBaseGroup != null)
				{
					baseGroupID.Value = memBaseGroup.BaseGroupId;
					baseGroupTypeID.Value = memBaseGroup.BaseGroupTypeId;
				}
			}
		}

		/// <summary>The student the membership belongs to.</summary>
		public PersonSummary Member
		{
			get { return member; }
		}

		/// <summary>True when the membership covers the moment.</summary>
		public bool IsEffectiveOn(DateTime date)
		{
			return !startDate.IsNull && startDate.Value <= date && date <= EndDate;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>A copy with attributes of its own, sharing the group and the member.</summary>
		public StudentMembership DeepCopyMembership()
		{
			StudentMembership copy = new StudentMembership();
			copy.baseGroupID.Assign(baseGroupID);
			copy.baseGroupTypeID.Assign(baseGroupTypeID);
			copy.startDate.Assign(startDate);
			copy.endDate.Assign(endDate);
			copy.memBaseGroup = memBaseGroup;
			copy.member = member;
			return copy;
		}

		/// <summary>The membership as a "membership" element of the save XML.</summary>
		public XmlElement createMembershipXML(XmlDocument document, StudentMembership membership)
		{
			XmlElement element = document.CreateElement("membership");
			element.SetAttribute("base_group_id", membership.baseGroupID.ToDatabaseXMLParameter() ?? string.Empty);
			element.SetAttribute("base_group_type_id", membership.baseGroupTypeID.ToDatabaseXMLParameter() ?? string.Empty);
			element.SetAttribute("start_date", membership.startDate.ToDatabaseXMLParameter() ?? string.Empty);
			element.SetAttribute("end_date", membership.endDate.ToDatabaseXMLParameter() ?? string.Empty);
			return element;
		}

		/// <summary>Memberships sort by start date.</summary>
		public int CompareTo(object obj)
		{
			return StartDate.CompareTo(((StudentMembership)obj).StartDate);
		}
	}

	/// <summary>
	/// The memberships of one kind of group (e.g. registration groups) a student has had, in date order.
	/// </summary>
	public class StudentMembershipCollection : CollectionBase
	{
		public int Add(StudentMembership membership)
		{
			return List.Add(membership);
		}

		public void Insert(int index, StudentMembership membership)
		{
			List.Insert(index, membership);
		}

		public void Remove(StudentMembership membership)
		{
			List.Remove(membership);
		}

		public StudentMembership this[int index]
		{
			get { return (StudentMembership)List[index]; }
		}

		/// <summary>The membership in force at the moment, or null.</summary>
		public StudentMembership this[DateTime date]
		{
			get { return GetEffectiveMembership(date); }
		}

		public void Sort()
		{
			InnerList.Sort();
		}

		/// <summary>The membership in force at the moment, or null.</summary>
		public StudentMembership GetEffectiveMembership(DateTime date)
		{
			foreach (StudentMembership membership in List)
			{
				if (membership.IsEffectiveOn(date))
				{
					return membership;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the membership so that no two memberships overlap: a membership it covers whole is
		/// removed, one that runs into it is cut to end a minute before it starts, and one that
		/// carries on after it is cut to start when it ends.
		/// </summary>
		public void AddNonConcurrent(StudentMembership membership)
		{
			DateTime start = membership.StartDate;
			DateTime end = membership.EndDate;
			foreach (StudentMembership existing in new ArrayList(List))
			{
				if (existing == membership || existing.EndDate < start || existing.StartDate > end)
				{
					continue;
				}
				if (existing.StartDate >= start && existing.EndDate <= end)
				{
					Remove(existing);
				}
				else if (existing.StartDate < start)
				{
					if (existing.EndDate > end && end != DateTime.MaxValue)
					{
						StudentMembership after = existing.DeepCopyMembership();
						after.StartDate = end.AddMinutes(1);
						Add(after);
					}
					existing.EndDate = start.AddMinutes(-1);
				}
				else
				{
					existing.StartDate = end.AddMinutes(1);
				}
			}
			if (!List.Contains(membership))
			{
				Add(membership);
			}
			Sort();
		}

		/// <summary>True when the two memberships are of the same group over the same span.</summary>
		public bool Comparison(StudentMembership first, StudentMembership second)
		{
			return first.BaseGroupID == second.BaseGroupID
				&& first.StartDate == second.StartDate
				&& first.EndDate == second.EndDate;
		}

		public bool Changed()
		{
			foreach (StudentMembership membership in List)
			{
				if (membership.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public void ClearChangedFlags()
		{
			foreach (StudentMembership membership in List)
			{
				membership.ClearChangeFlags();
			}
		}

		/// <summary>Copies of the memberships into another collection, which is emptied first.</summary>
		public void CopyTo(StudentMembershipCollection target)
		{
			target.Clear();
			foreach (StudentMembership membership in List)
			{
				target.Add(membership.DeepCopyMembership());
			}
		}

		/// <summary>The memberships as "membership" elements under the element given.</summary>
		public void ToXml(XmlDocument document, XmlElement parent)
		{
			foreach (StudentMembership membership in List)
			{
				parent.AppendChild(membership.createMembershipXML(document, membership));
			}
		}
	}

	/// <summary>
	/// The spans of time a student was on roll, which memberships must fall within.
	/// </summary>
	public class OnRollRanges : ArrayList
	{
	}

	/// <summary>
	/// Memberships of several kinds of group read from the historical memberships and context: each
	/// row goes to the collection its group type code names.
	/// </summary>
	public abstract class StudentGroupDetails
	{
		private int personID;
		private DateTime effectiveDate = DateTime.Today;
		private bool historyLoaded;
		private OnRollRanges onRollRanges = new OnRollRanges();

		/// <summary>The table of the historical memberships and context that holds the memberships.</summary>
		public const int TABLE_MEMBERSHIPS = 0;

		public int PersonID
		{
			get { return personID; }
			set { personID = value; }
		}

		public DateTime EffectiveDate
		{
			get { return effectiveDate; }
			set { effectiveDate = value; }
		}

		/// <summary>Whether the history beyond the effective date has been loaded.</summary>
		public bool HistoryLoaded
		{
			get { return historyLoaded; }
			set { historyLoaded = value; }
		}

		public OnRollRanges OnRollRanges
		{
			get { return onRollRanges; }
			set { onRollRanges = value; }
		}

		/// <summary>The collection memberships of a group type code go to, or null for codes of other details.</summary>
		protected abstract StudentMembershipCollection collectionFor(string groupTypeCode);

		protected abstract StudentMembershipCollection[] collections();

		/// <summary>Adds the memberships of the rows to the collections their group type code names.</summary>
		public void Populate(DataTable memberships, BaseGroupsCollection groups)
		{
			foreach (DataRow row in memberships.Rows)
			{
				StudentMembershipCollection collection = collectionFor(Convert.ToString(row["group_type_code"]).Trim());
				if (collection != null)
				{
					if (personID == 0 && row.Table.Columns.Contains("person_id") && !(row["person_id"] is DBNull))
					{
						personID = Convert.ToInt32(row["person_id"]);
					}
					collection.Add(new StudentMembership(row, groups));
				}
			}
			foreach (StudentMembershipCollection collection in collections())
			{
				collection.Sort();
			}
		}

		public void Clear()
		{
			foreach (StudentMembershipCollection collection in collections())
			{
				collection.Clear();
			}
		}

		public virtual bool Changed()
		{
			foreach (StudentMembershipCollection collection in collections())
			{
				if (collection.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public virtual void ClearChangedFlags()
		{
			foreach (StudentMembershipCollection collection in collections())
			{
				collection.ClearChangedFlags();
			}
		}

		/// <summary>Copies the person, dates and memberships into other details of the same kind.</summary>
		protected void copyTo(StudentGroupDetails target)
		{
			target.personID = personID;
			target.effectiveDate = effectiveDate;
			target.historyLoaded = historyLoaded;
			target.onRollRanges = onRollRanges;
			StudentMembershipCollection[] sources = collections();
			StudentMembershipCollection[] targets = target.collections();
			for (int index = 0; index < sources.Length; index++)
			{
				sources[index].CopyTo(targets[index]);
			}
		}

		/// <summary>Every membership, as "membership" elements under the element given.</summary>
		public void ToXml(XmlDocument document, XmlElement parent)
		{
			foreach (StudentMembershipCollection collection in collections())
			{
				collection.ToXml(document, parent);
			}
		}
	}

	/// <summary>
	/// A student's registration memberships: registration group, year group, national curriculum
	/// year, house, attendance mode, boarding status and education on another site.
	/// </summary>
	public class StudentRegistrationDetails : StudentGroupDetails
	{
		private StudentMembershipCollection ncYears = new StudentMembershipCollection();
		private StudentMembershipCollection regGroups = new StudentMembershipCollection();
		private StudentMembershipCollection attendanceModes = new StudentMembershipCollection();
		private StudentMembershipCollection yearGroups = new StudentMembershipCollection();
		private StudentMembershipCollection houses = new StudentMembershipCollection();
		private StudentMembershipCollection boarderStatusCollection = new StudentMembershipCollection();
		private StudentMembershipCollection educatedInAnotherSites = new StudentMembershipCollection();
		private StudentPartTimeDetails partTimeDetails = new StudentPartTimeDetails();

		public StudentRegistrationDetails()
		{
		}

		/// <summary>The memberships of the historical memberships and context.</summary>
		public StudentRegistrationDetails(DataSet data, BaseGroupsCollection groups, OnRollRanges onRollRanges)
		{
			OnRollRanges = onRollRanges;
			if (data.Tables.Count > TABLE_MEMBERSHIPS)
			{
				Populate(data.Tables[TABLE_MEMBERSHIPS], groups);
			}
			ClearChangedFlags();
		}

		public StudentMembershipCollection NCYears { get { return ncYears; } }
		public StudentMembershipCollection RegGroups { get { return regGroups; } }
		public StudentMembershipCollection AttendanceModes { get { return attendanceModes; } }
		public StudentMembershipCollection YearGroups { get { return yearGroups; } }
		public StudentMembershipCollection Houses { get { return houses; } }
		public StudentMembershipCollection BoarderStatusCollection { get { return boarderStatusCollection; } }
		public StudentMembershipCollection EducatedInAnotherSites { get { return educatedInAnotherSites; } }

		public StudentPartTimeDetails PartTimeDetails
		{
			get { return partTimeDetails; }
		}

		protected override StudentMembershipCollection collectionFor(string groupTypeCode)
		{
			switch (groupTypeCode.ToUpperInvariant())
			{
				case "NCYEAR": return ncYears;
				case "REGGRP": return regGroups;
				case "ATTEND": return attendanceModes;
				case "YEARGP": return yearGroups;
				case "HOUSE": return houses;
				case "BOARDER": return boarderStatusCollection;
				case "EDUCSITE": return educatedInAnotherSites;
				default: return null;
			}
		}

		protected override StudentMembershipCollection[] collections()
		{
			return new StudentMembershipCollection[] { ncYears, regGroups, attendanceModes, yearGroups, houses, boarderStatusCollection, educatedInAnotherSites };
		}

		public override bool Changed()
		{
			return base.Changed() || partTimeDetails.Changed();
		}

		public override void ClearChangedFlags()
		{
			base.ClearChangedFlags();
			partTimeDetails.ClearChangedFlags();
		}

		public void CopyTo(StudentRegistrationDetails target)
		{
			copyTo(target);
			partTimeDetails.CopyTo(target.partTimeDetails);
		}
	}

	/// <summary>
	/// The sessions a part-time student attends.
	/// </summary>
	public class StudentPartTimeDetails
	{
		private BoolAttribute partTime = new BoolAttribute(InformationDomainEnum.StudentRegistration);
		private StringAttribute sessions = new StringAttribute(0, 20, InformationDomainEnum.StudentRegistration);

		public BoolAttribute PartTimeAttribute
		{
			get { return partTime; }
		}

		/// <summary>The sessions attended, one character a session (e.g. "YYNNYYNNYY" for mornings and afternoons).</summary>
		public StringAttribute SessionsAttribute
		{
			get { return sessions; }
		}

		public void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "part_time", partTime);
			SqlBinding.BindAttribute(row, "part_time_sessions", sessions);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangedFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public void CopyTo(StudentPartTimeDetails target)
		{
			target.partTime.Assign(partTime);
			target.sessions.Assign(sessions);
		}
	}

	/// <summary>
	/// A student's cultural memberships: ethnicity, ethnic data source, religion, home language,
	/// English as an additional language, mother tongue and language data source.
	/// </summary>
	public class StudentCulturalDetails : StudentGroupDetails
	{
		private StudentMembershipCollection ethnicities = new StudentMembershipCollection();
		private StudentMembershipCollection ethnicSources = new StudentMembershipCollection();
		private StudentMembershipCollection religions = new StudentMembershipCollection();
		private StudentMembershipCollection languages = new StudentMembershipCollection();
		private StudentMembershipCollection engAsAddLanguages = new StudentMembershipCollection();
		private StudentMembershipCollection motherTongues = new StudentMembershipCollection();
		private StudentMembershipCollection languageSources = new StudentMembershipCollection();
		private BoolAttribute walesWelshMedium = new BoolAttribute(InformationDomainEnum.StudentRegistration);

		public StudentCulturalDetails()
		{
		}

		public StudentCulturalDetails(DataSet data, BaseGroupsCollection groups, OnRollRanges onRollRanges)
		{
			OnRollRanges = onRollRanges;
			if (data.Tables.Count > TABLE_MEMBERSHIPS)
			{
				Populate(data.Tables[TABLE_MEMBERSHIPS], groups);
			}
			ClearChangedFlags();
		}

		public StudentMembershipCollection Ethnicities { get { return ethnicities; } }
		public StudentMembershipCollection EthnicSources { get { return ethnicSources; } }
		public StudentMembershipCollection Religions { get { return religions; } }
		public StudentMembershipCollection Languages { get { return languages; } }
		public StudentMembershipCollection EngAsAddLanguages { get { return engAsAddLanguages; } }
		public StudentMembershipCollection MotherTongues { get { return motherTongues; } }
		public StudentMembershipCollection LanguageSources { get { return languageSources; } }

		/// <summary>Taught through the medium of Welsh (schools in Wales only).</summary>
		public bool WalesWelshMedium
		{
			get { return walesWelshMedium.Value; }
			set { walesWelshMedium.Value = value; }
		}

		public BoolAttribute WalesWelshMediumAttribute
		{
			get { return walesWelshMedium; }
		}

		protected override StudentMembershipCollection collectionFor(string groupTypeCode)
		{
			switch (groupTypeCode.ToUpperInvariant())
			{
				case "ETHNIC": return ethnicities;
				case "ETHNIC SRC": return ethnicSources;
				case "RELIGION": return religions;
				case "LANGUAGE": return languages;
				case "DRAVITECEAL": return engAsAddLanguages;
				case "DRAVITECTONGUE": return motherTongues;
				case "LANGSRC": return languageSources;
				default: return null;
			}
		}

		protected override StudentMembershipCollection[] collections()
		{
			return new StudentMembershipCollection[] { ethnicities, ethnicSources, religions, languages, engAsAddLanguages, motherTongues, languageSources };
		}

		public void CopyTo(StudentCulturalDetails target)
		{
			copyTo(target);
			target.walesWelshMedium.Assign(walesWelshMedium);
		}
	}

	/// <summary>
	/// The groups a student's historical memberships refer to, with the parents of each group.
	/// </summary>
	public class StudentRegistrationContext
	{
		/// <summary>Tables of the historical memberships and context: the groups and the group relationships.</summary>
		public const int TABLE_GROUPS = 1;
		public const int TABLE_GROUP_RELATIONSHIPS = 2;

		private BaseGroupsCollection baseGroupsCollection = new BaseGroupsCollection();
		private DateTime effectiveDate = DateTime.Today;

		public StudentRegistrationContext(DataSet data)
		{
			if (data.Tables.Count > TABLE_GROUPS)
			{
				foreach (DataRow row in data.Tables[TABLE_GROUPS].Rows)
				{
					baseGroupsCollection.Add(new BaseGroup(row));
				}
			}
			if (data.Tables.Count > TABLE_GROUP_RELATIONSHIPS)
			{
				foreach (DataRow row in data.Tables[TABLE_GROUP_RELATIONSHIPS].Rows)
				{
					BaseGroup group = baseGroupsCollection.GroupById(Convert.ToInt32(row["base_group_id"]));
					if (group != null)
					{
						group.ParentBaseGroupRelationships.Add(Convert.ToInt32(row["parent_base_group_id"]));
					}
				}
			}
		}

		public BaseGroupsCollection BaseGroupsCollection
		{
			get { return baseGroupsCollection; }
		}

		public DateTime EffectiveDate
		{
			get { return effectiveDate; }
			set { effectiveDate = value; }
		}

		/// <summary>Drops the inactive groups no membership of the details refers to, so they are not offered.</summary>
		public void RemoveUnusedInactives(StudentGroupDetails details)
		{
			Hashtable used = new Hashtable();
			XmlDocument document = new XmlDocument();
			XmlElement memberships = document.CreateElement("data");
			details.ToXml(document, memberships);
			foreach (XmlElement membership in memberships.ChildNodes)
			{
				used[membership.GetAttribute("base_group_id")] = true;
			}
			foreach (BaseGroup group in new ArrayList(baseGroupsCollection))
			{
				if (!group.Active && !used.ContainsKey(group.BaseGroupId.ToString()))
				{
					baseGroupsCollection.Remove(group);
				}
			}
		}
	}

	/// <summary>
	/// The groups a student's cultural memberships refer to.
	/// </summary>
	public class StudentCulturalContext : StudentRegistrationContext
	{
		public StudentCulturalContext(DataSet data) : base(data)
		{
		}
	}
}
