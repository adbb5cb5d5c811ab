/*
 * Reloads a student's cultural memberships (ethnicities, ethnic sources, religions, languages,
 * mother tongues, language sources and English as an additional language) across a date range,
 * while keeping the memberships that were effective on the caller's date.
 * LoadHistoricalCulturalDetails saves those effective memberships into the old* fields, rebuilds
 * the context and details from the stored procedure's DataSet, adds the saved memberships back and
 * copies the result into the caller's object. Group references are looked up by id in
 * StudentCulturalContext.BaseGroupsCollection, so UpgradeGroups and LoadExistingCulturalDetails
 * resolve groups only after a context has been set, either by a history load or by the property
 * setter.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.GroupManagement;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for MaintainStudentCultural.
	/// </summary>
	public sealed class MaintainStudentCultural : ProcessBase
	{
		#region Constructor
		/// <summary>
		/// Create an instance of this class
		/// </summary>
		public MaintainStudentCultural()
		{
			LookupCache.Populate();
		}
		#endregion
		#region Getters and Setters
		/// <summary>
		/// Gets/Sets the StudentCulturalDetails
		/// </summary>
		public StudentCulturalDetails TempStudentCulturalDetails
		{
			get {return tempStudentCulturalDetails;}
			set {tempStudentCulturalDetails = value;}
		}

		/// <summary>
		/// Gets/Sets the StudentCulturalContext
		/// </summary>
		public StudentCulturalContext StudentCulturalContext
		{
			get {return studentCulturalContext;}
			set {studentCulturalContext = value;}
		}

		/// <summary>
		/// Gets/Sets the ReadOnly
		/// </summary>
		public bool ReadOnly
		{
			get {return m_bReadOnly;}
			set {m_bReadOnly = value;}
		}

		#endregion

		/// <summary>
		/// Executes the stored proceudre symetro.sta_pix_get_person_historical_memberships_and_context
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_get_person_historical_memberships_and_context")]
		public StudentCulturalDetails LoadHistoricalCulturalDetails(StudentCulturalDetails culturalDetails, System.DateTime startDate, System.DateTime EndDate, string GroupTypesXML)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@personid", culturalDetails.PersonID);
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@fromDate", startDate);
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@toDate", EndDate);

			DatabaseCommandCreator.addCommandParameter(cmd, "@GroupTypesXml", GroupTypesXML);
			
			DataSet dsResults = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			DateTime workingEffectiveDate = culturalDetails.EffectiveDate;

			// This must run before CopyTo at the end overwrites culturalDetails, since it reads
			// the caller's current effective memberships.
			this.captureCurrent(culturalDetails);

			this.StudentCulturalContext = new StudentCulturalContext(dsResults);
			// The details are built from the same DataSet, resolve their groups against the new
			// context's base groups and keep the caller's on-roll ranges.
			this.tempStudentCulturalDetails = new StudentCulturalDetails(dsResults, this.StudentCulturalContext.BaseGroupsCollection, culturalDetails.OnRollRanges);
			// This runs only after the details are built, because it takes them as its argument.
			this.StudentCulturalContext.RemoveUnusedInactives(this.tempStudentCulturalDetails);

			this.tempStudentCulturalDetails.HistoryLoaded = true;
			
			// The saved memberships are re-added after the context is replaced, so upgradeGroup
			// resolves them against the freshly loaded groups.
			this.reApplyCurrent(this.tempStudentCulturalDetails);

			this.tempStudentCulturalDetails.EffectiveDate = workingEffectiveDate;
			this.studentCulturalContext.EffectiveDate = workingEffectiveDate;
			// The caller's object receives the reloaded state, and the same data is also returned
			// as tempStudentCulturalDetails.
			this.tempStudentCulturalDetails.CopyTo(culturalDetails);

			return this.tempStudentCulturalDetails;
		}

		/// <summary>
		/// Copies the source into the object already held in tempStudentCulturalDetails, then
		/// resolves any groups still missing; that field is assigned only by a history load or the
		/// property setter.
		/// </summary>
		public StudentCulturalDetails LoadExistingCulturalDetails(StudentCulturalDetails sourceDetails)
		{
			sourceDetails.CopyTo(tempStudentCulturalDetails);
			this.UpgradeGroups(this.tempStudentCulturalDetails);
			return this.tempStudentCulturalDetails;
		}

		/// <summary>
		/// Upgrades StudentMembership to StudentMembership when retrieved from the server as validation failed
		/// </summary>
		public void UpgradeGroups(StudentCulturalDetails details)
		{
			// Walks seven membership collections; a membership counts as unresolved when it has no
			// group object or that object's id is 0, and it is then matched by its BaseGroupID.
			foreach(StudentMembershipCollection msc in new StudentMembershipCollection[] {details.Ethnicities, details.EthnicSources, details.Religions, details.Languages, details.EngAsAddLanguages, details.MotherTongues, details.LanguageSources})
			{
				foreach(StudentMembership m in msc)
				{
					if (m.MemBaseGroup == null || m.MemBaseGroup.BaseGroupId == 0)
					{
						upgradeGroup(m);
					}
				}
			}
		}

		public void AddMembership()
		{
		}

		public void RemoveMembership()
		{
		}

		/// <summary>
		/// Keeps one membership per collection as effective on details.EffectiveDate; any of these
		/// may be null, and reApplyCurrent skips the null ones.
		/// </summary>
		private void captureCurrent(StudentCulturalDetails details)
		{
			this.oldEthnic = details.Ethnicities.GetEffectiveMembership(details.EffectiveDate);
			this.oldEthnicDS = details.EthnicSources.GetEffectiveMembership(details.EffectiveDate);
			this.oldReligion = details.Religions.GetEffectiveMembership(details.EffectiveDate);
			this.oldLanguage = details.Languages.GetEffectiveMembership(details.EffectiveDate);
			this.oldMotherTongue = details.MotherTongues.GetEffectiveMembership(details.EffectiveDate);
			this.oldLanguageSource = details.LanguageSources.GetEffectiveMembership(details.EffectiveDate);
			this.oldEngAsAddLang = details.EngAsAddLanguages.GetEffectiveMembership(details.EffectiveDate);
		}
		/// <summary>
		/// Retrieves a BaseGroup object via the ID. Returns the founded BaseGroup to the StudentMembership Object reference
		/// </summary>
		/// <param name="membership"> StudentMembership Object</param>
		private StudentMembership upgradeGroup(StudentMembership membership)
		{
			BaseGroup foundGroup = null;
			foundGroup = this.StudentCulturalContext.BaseGroupsCollection.GroupById(membership.BaseGroupID);
			// The reference is only replaced when GroupById finds a group; otherwise the existing
			// reference is kept.
			if (foundGroup != null)
				membership.MemBaseGroup = foundGroup; // Set the Object Reference and thus triggering the internal publish event
			// The same instance is returned, so reApplyCurrent can pass it straight to
			// AddNonConcurrent.
			return membership;
		}

		private void reApplyCurrent(StudentCulturalDetails details)
		{
			if(this.oldEthnic != null)
				details.Ethnicities.AddNonConcurrent(upgradeGroup(this.oldEthnic));
			if(this.oldEthnicDS != null)
				details.EthnicSources.AddNonConcurrent(upgradeGroup(this.oldEthnicDS));
			if(this.oldReligion != null)
				details.Religions.AddNonConcurrent(upgradeGroup(this.oldReligion));
			if(this.oldLanguage != null)
				details.Languages.AddNonConcurrent(upgradeGroup(this.oldLanguage));
			if(this.oldMotherTongue != null)
				details.MotherTongues.AddNonConcurrent(upgradeGroup(this.oldMotherTongue));
			if(this.oldLanguageSource != null)
				details.LanguageSources.AddNonConcurrent(upgradeGroup(this.oldLanguageSource));
			if(this.oldEngAsAddLang != null)
				details.EngAsAddLanguages.AddNonConcurrent(upgradeGroup(this.oldEngAsAddLang));
		}
		#region Attributes
		private StudentCulturalDetails tempStudentCulturalDetails;
		private StudentCulturalContext studentCulturalContext;
		private bool m_bReadOnly;
		/// <summary>
		/// Written by captureCurrent and read by reApplyCurrent; these fields keep their values
		/// between loads until the next capture overwrites them.
		/// </summary>
		private StudentMembership  oldEthnic;
		private StudentMembership  oldEthnicDS;
		private StudentMembership  oldReligion;
		private StudentMembership  oldLanguage;
		private StudentMembership oldMotherTongue;
		private StudentMembership oldLanguageSource;
		private StudentMembership oldEngAsAddLang;
		#endregion

	}
}
