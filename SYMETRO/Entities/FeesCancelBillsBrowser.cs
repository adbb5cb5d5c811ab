/*
 * Collects the criteria for a bill search and holds the student rows it returns. The criteria are
 * pupil status, pupil and payer references, names, tier, year, registration and house groups, user
 * defined groups, a bill number range, a billing term, and whether cancelled bills are searched.
 * Each list-based criterion is an EntityAttribute whose entries come from a static builder passed
 * by reference. Most builders put '<Any>' with id -1 and '<None>' with id -2 ahead of the cached
 * entries, skipping any that the collection reports as already present. PopulateStudents replaces
 * the result list with one summary per row of a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesCancelBillsBrowser.
	/// </summary>
	public class FeesCancelBillsBrowser
	{
		#region Attribute Declarations

		#region Pupil Status
		public EntityAttribute		PupilStatusAttribute {get{return pupilStatus;}}

		#endregion

		#region Pupil
		public StringAttribute		PayerRefAttribute			{get{return payerRef;}}
		public StringAttribute		SurnameAttribute			{get{return surname;}}
		public StringAttribute		ForenameAttribute			{get{return forename;}}

		#endregion

		#region Tier
		public EntityAttribute		TierAttribute				{get{return tier;}}

		#endregion

		#region Year Group	

		public EntityAttribute		YearGroupAttribute			{get{return yearGroup;}}

		#endregion

		#region Registration Group
		public EntityAttribute		RegGroupAttribute			{get{return regGroup;}}

		#endregion

		#region House
		public EntityAttribute		HouseAttribute				{get{return house;}}

		#endregion

		#region Payer Reference
		public StringAttribute		PupilRefAttribute			{get{return pupilRef;}}

		#endregion

		#region User Defined Groups
		public EntityAttribute		UserDefinedGroupsAttribute	{get{return userDefinedGroups;}}

		#endregion

		#region Bill No	

		/// <summary>
		/// Built with no explicit range, unlike the string attributes, whose constructors get 0 and
		/// 20 or 60.
		/// </summary>
		public IntegerAttribute		BillNoFromAttribute			{get{ return billNoFrom;}}
		public IntegerAttribute		BillNoToAttribute			{get{ return billNoTo;}}

		#endregion

		#region Billing Terms
		public EntityAttribute		BillingTermsAttribute		{get{return billingTerms;}}

		#endregion

		#endregion

		#region Properties

		#region Pupil Status
		#endregion

		#region Pupil
		public string	PayerRef
		{
			get {return payerRef.Value;}
			set {payerRef.Value = value;}
		}

		public string	PupilRef
		{
			get {return pupilRef.Value;}
			set {pupilRef.Value = value;}
		}

		public string	Surname
		{
			
			get {return surname.Value;}
			set {surname.Value = value;}
		}
		
		public string	Forename
		{
			
			get {return forename.Value;}
			set {forename.Value = value;}
		}

		#endregion

		#region Year Group

		#endregion

		#region Registration Group

		#endregion

		#region House

		#endregion

		#region Bill No
		public int BillNoFrom
		{
			get{return this.billNoFrom.Value;}
			set {this.billNoFrom.Value = value;}
		}

		public int BillNoTo
		{
			get{return this.billNoTo.Value;}
			set {this.billNoTo.Value = value;}
		}
		#endregion

		#region Student Summarys
		/// <summary>
		/// The setter swaps in a whole list, and PopulateStudents also assigns a new one, so a list
		/// taken from this getter earlier keeps its old rows.
		/// </summary>
		public	List<FeesCancelBillsStudentsSummary>	StudentSummarys
		{
			get{return studentSummarys;}
			set	{studentSummarys = value;}
		}
		#endregion

		#region Search Cancelled Bills
		/// <summary>
		/// A plain bool rather than an attribute; it starts false.
		/// </summary>
		public	bool	SearchCancelledBills
		{
			get{return searchCancelledBills;}
			set {searchCancelledBills = value;}
		}
		#endregion

		#endregion

		#region Private Variables

		private List<FeesCancelBillsStudentsSummary>	studentSummarys = new List<FeesCancelBillsStudentsSummary>();
		/// <summary>
		/// The two labels are shared by every builder that adds special entries: '&lt;Any&gt;' goes
		/// with id -1 and '&lt;None&gt;' with id -2.
		/// </summary>
		private	const string		anyLabel = "<Any>";
		private	const string		noneLabel = "<None>";
		private	bool				searchCancelledBills = false;
		/// <summary>
		/// Each lookup attribute receives its builder as a method reference wrapped in
		/// AbstractCollectionReference instead of a collection built here.
		/// </summary>
		private	EntityAttribute		pupilStatus = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetPupilStatus));
		private	StringAttribute		pupilRef = new StringAttribute(0, 20);

		#region Payer
		private	StringAttribute		payerRef = new StringAttribute(0, 20);
		private	StringAttribute		surname = new StringAttribute(0, 60);
		private	StringAttribute		forename = new StringAttribute(0, 60);
		#endregion

		#region YearGroup
		private	EntityAttribute		yearGroup =new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetYearGroup));
		private	EntityAttribute		tier = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetTier));
		private	EntityAttribute		regGroup = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetRegGroup));
		private	EntityAttribute		house = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetHouse));
		private	EntityAttribute		userDefinedGroups = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(getUserDefinedGroups));
		private	IntegerAttribute	billNoFrom = new IntegerAttribute();
		private	IntegerAttribute	billNoTo = new IntegerAttribute();
		private EntityAttribute		billingTerms = new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(GetBillingTerms));
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor to setup new instances. 
		/// </summary>
			public FeesCancelBillsBrowser()
		{
		}
		#endregion

		#region Methods - Private

		#region User Defined Group
		/// <summary>
		/// Unlike the group builders below, this copies each cached group into a new
		/// UserDefinedGroup carrying only ID, Code and Description. It checks Exists on the cached
		/// item and again on the copy before adding. The specials go in first, so a cached group
		/// that Exists matches to one of them is left out.
		/// </summary>
		static private	AbstractCollection getUserDefinedGroups()
		{
			AbstractCollection col = new AbstractCollection();

			//Add a specials
			UserDefinedGroup newGroup = new UserDefinedGroup();
			newGroup.ID = -1;
			newGroup.Code = anyLabel;
			newGroup.Description = anyLabel;

			if(!col.Exists(newGroup))
				col.Add(newGroup);

			newGroup = new UserDefinedGroup();
			newGroup.ID = -2;
			newGroup.Code = noneLabel;
			newGroup.Description = noneLabel;

			if(!col.Exists(newGroup))
				col.Add(newGroup);

			foreach(UserDefinedGroup userDefinedGroup in FeesCache.UserDefinedGroups)
			{
				if(!col.Exists(userDefinedGroup))
				{
					newGroup = new UserDefinedGroup();
					newGroup.ID = userDefinedGroup.ID;
					newGroup.Code = userDefinedGroup.Code;
					newGroup.Description = userDefinedGroup.Description;

					if(!col.Exists(newGroup))
						col.Add(newGroup);
				}
			}

			return(col);
		}
		#endregion

		#region YearGroup
		/// <summary>
		/// GetRegGroup, GetHouse and GetTier follow the same pattern: '&lt;Any&gt;' (-1), then
		/// '&lt;None&gt;' (-2), both with ActiveAttribute 'A', then each GroupCache entry added as
		/// the same instance when Exists finds no match. With three cached year groups and no
		/// matches, the list holds five entries, with the specials first.
		/// </summary>
		static private	AbstractCollection GetYearGroup()
		{

			AbstractCollection col = new AbstractCollection();

			//Add a specials
			YearGroup yearGroup = new YearGroup();
			yearGroup.BaseGroupIDAttribute.Value = -1;
			yearGroup.CodeAttribute.Value = anyLabel;
			yearGroup.DescriptionAttribute.Value = anyLabel;
			yearGroup.ActiveAttribute.Value = "A";

			if(!col.Exists(yearGroup))
				col.Add(yearGroup);

			yearGroup = new YearGroup();
			yearGroup.BaseGroupIDAttribute.Value = -2;
			yearGroup.CodeAttribute.Value = noneLabel;
			yearGroup.DescriptionAttribute.Value = noneLabel;
			yearGroup.ActiveAttribute.Value = "A";

			if(!col.Exists(yearGroup))
				col.Add(yearGroup);

			foreach(YearGroup cachedYearGroup in GroupCache.YearGroups)
			{

				if(!col.Exists(cachedYearGroup))
					col.Add(cachedYearGroup);
			}

			return(col);
		}
		#endregion

		#region Registration Group
		static private	AbstractCollection GetRegGroup()
		{

			AbstractCollection col = new AbstractCollection();

			//Add a specials
			RegistrationGroup regGroup = new RegistrationGroup();
			regGroup.BaseGroupIDAttribute.Value = -1;
			regGroup.CodeAttribute.Value = anyLabel;
			regGroup.DescriptionAttribute.Value = anyLabel;
			regGroup.ActiveAttribute.Value = "A";

			if(!col.Exists(regGroup))
				col.Add(regGroup);

			regGroup = new RegistrationGroup();
			regGroup.BaseGroupIDAttribute.Value = -2;
			regGroup.CodeAttribute.Value = noneLabel;
			regGroup.DescriptionAttribute.Value = noneLabel;
			regGroup.ActiveAttribute.Value = "A";

			if(!col.Exists(regGroup))
				col.Add(regGroup);

			foreach(RegistrationGroup cachedRegGroup in GroupCache.RegistrationGroups)
			{
				if(!col.Exists(cachedRegGroup))
					col.Add(cachedRegGroup);
			}

			return(col);
		}
		#endregion

		#region House
		static private	AbstractCollection GetHouse()
		{

			AbstractCollection col = new AbstractCollection();

			//Add a specials
			House	house = new House();
			house.BaseGroupIDAttribute.Value = -1;
			house.CodeAttribute.Value = anyLabel;
			house.DescriptionAttribute.Value = anyLabel;
			house.ActiveAttribute.Value = "A";

			if(!col.Exists(house))
				col.Add(house);

			house = new House();
			house.BaseGroupIDAttribute.Value = -2;
			house.CodeAttribute.Value = noneLabel;
			house.DescriptionAttribute.Value = noneLabel;
			house.ActiveAttribute.Value = "A";

			if(!col.Exists(house))
				col.Add(house);

			foreach(House cachedHouse in GroupCache.Houses)
			{

				if(!col.Exists(cachedHouse))
					col.Add(cachedHouse);
			}

			return(col);
		}
		#endregion

		#region Tier
		static private	AbstractCollection GetTier()
		{

			AbstractCollection col = new AbstractCollection();

			//Add a specials
			Tier	tier = new Tier();
			tier.BaseGroupIDAttribute.Value = -1;
			tier.CodeAttribute.Value = anyLabel;
			tier.DescriptionAttribute.Value = anyLabel;
			tier.ActiveAttribute.Value = "A";

			if(!col.Exists(tier))
				col.Add(tier);

			tier = new Tier();
			tier.BaseGroupIDAttribute.Value = -2;
			tier.CodeAttribute.Value = noneLabel;
			tier.DescriptionAttribute.Value = noneLabel;
			tier.ActiveAttribute.Value = "A";

			if(!col.Exists(tier))
				col.Add(tier);

			foreach(Tier cachedTier in GroupCache.Tiers)
			{

				if(!col.Exists(cachedTier))
					col.Add(cachedTier);
			}


			return(col);
		}
		#endregion

		#region PupilStatus

		/// <summary>
		/// Returns a populated Pupil Status Collection
		/// </summary>
		/// <returns></returns>
		static private	AbstractCollection GetPupilStatus()
		{
			AbstractCollection col = new AbstractCollection();

			foreach(FeesStudentType studentType in FeesCache.StudentTypes)
			{
				// Leaves out only the cached type whose Code is exactly 'Leavers with O/S
				// Balance'; the comparison is case sensitive, so any other spelling stays in.
				if(studentType.Code != "Leavers with O/S Balance")
					if(!col.Exists(studentType))
						col.Add(studentType);
			}

			// Applicant types
			FeesStudentType feesStudentType;
			// Three applicant types follow the cached ones, with fixed IDs 5, 6 and 7. Each has
			// the same text as code and description and is active. Each one is skipped if Exists
			// already reports a match.
			feesStudentType = new FeesStudentType();
			feesStudentType.ID = 5;
			feesStudentType.CodeAttribute.Value = "Withdrawn Applicants";
			feesStudentType.DescriptionAttribute.Value = "Withdrawn Applicants";
			feesStudentType.ActiveAttribute.Value = true;
			
			if(!col.Exists(feesStudentType))
				col.Add(feesStudentType);
			
			feesStudentType = new FeesStudentType();
			feesStudentType.ID = 6;
			feesStudentType.CodeAttribute.Value = "Rejected Applicants";
			feesStudentType.DescriptionAttribute.Value = "Rejected Applicants";
			feesStudentType.ActiveAttribute.Value = true;
			
			if(!col.Exists(feesStudentType))
				col.Add(feesStudentType);

			feesStudentType = new FeesStudentType();
			feesStudentType.ID = 7;
			feesStudentType.CodeAttribute.Value = "All Applicants";
			feesStudentType.DescriptionAttribute.Value = "All Applicants";
			feesStudentType.ActiveAttribute.Value = true;
			
			if(!col.Exists(feesStudentType))
				col.Add(feesStudentType);

			return(col);
		}
		#endregion

		#region Billing Terms
		/// <summary>
		/// Adds only an '&lt;Any&gt;' entry with id -1 and no '&lt;None&gt;'. Neither it nor the
		/// cached terms go through Exists, so a term listed twice in
		/// FeesCache.ParametersBillingTerms appears twice here.
		/// </summary>
		static private	AbstractCollection GetBillingTerms()
		{

			AbstractCollection col = new AbstractCollection();

			//Add a specials
			FeesBillingTerm feesBillingTerm = new FeesBillingTerm();

			feesBillingTerm.Description = FeesCancelBillsBrowser.anyLabel;
			feesBillingTerm.ID = -1;

			col.Add(feesBillingTerm);


			foreach(FeesBillingTerm billingTerm in FeesCache.ParametersBillingTerms)
			{

				col.Add(billingTerm);
			}

			return(col);
		}
		#endregion
		#endregion

		/// <summary>
		/// Assigns a new list instead of clearing the old one, so rows from an earlier search are
		/// dropped, and a list obtained earlier through StudentSummarys is left as it was. It adds
		/// one FeesCancelBillsStudentsSummary per row, in row order; an empty table gives an empty
		/// list.
		/// </summary>
		public void PopulateStudents(System.Data.DataTable dataTable)
		{
			studentSummarys = new List<FeesCancelBillsStudentsSummary>();

			foreach(DataRow dataRow in dataTable.Rows)
			{
				studentSummarys.Add(new FeesCancelBillsStudentsSummary(dataRow));
			}
		}
		#region Bill Sort Order
		#endregion
	}

}
