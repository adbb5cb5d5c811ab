using System;
using System.Data;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.GroupManagement;

namespace SYMETRO.Processes
{
	/// <summary>
	/// MaintainStudentPastoral for student pastoral information i.e. attendencemode.
	/// </summary>
	public sealed class MaintainStudentPastoral : ProcessBase
	{

		#region Constructor
		/// <summary>
		/// Create an instance of this class
		/// </summary>
		public MaintainStudentPastoral()
		{
			LookupCache.Populate();
		}
		#endregion
		#region Getters and Setters
		/// <summary>
		/// Gets/Sets the StudentRegistrationDetails
		/// </summary>
		public StudentRegistrationDetails TempStudentRegistrationDetails
		{
			get {return tempStudentRegistrationDetails;}
			set {tempStudentRegistrationDetails = value;}
		}

		/// <summary>
		/// Gets/Sets the StudentRegistrationContext
		/// </summary>
		public StudentRegistrationContext StudentRegistrationContext
		{
			get {return studentRegistrationContext;}
			set {studentRegistrationContext = value;}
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

		#region Execute stored procedures
		/// <summary>
		/// Executes the stored proceudre symetro.sta_pix_get_person_historical_memberships_and_context
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_get_person_historical_memberships_and_context")]
		public StudentRegistrationDetails LoadHistoricalRegistrationDetails(StudentRegistrationDetails RegDetails, System.DateTime startDate, System.DateTime EndDate, string GroupTypesXML)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@personid", RegDetails.PersonID);
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@fromDate", startDate);
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@toDate", EndDate);

			DatabaseCommandCreator.addCommandParameter(cmd, "@GroupTypesXml", GroupTypesXML);
			
			DataSet dsResults = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			DateTime workingEffectiveDate = RegDetails.EffectiveDate;

			this.captureCurrent(RegDetails);
		
			this.studentRegistrationContext = new StudentRegistrationContext(dsResults);
			this.tempStudentRegistrationDetails = new StudentRegistrationDetails(dsResults, this.studentRegistrationContext.BaseGroupsCollection, RegDetails.OnRollRanges);
			this.studentRegistrationContext.RemoveUnusedInactives(this.tempStudentRegistrationDetails);

			this.tempStudentRegistrationDetails.HistoryLoaded = true;
			
			this.reApplyCurrent(this.tempStudentRegistrationDetails);
			// The split runs after reApplyCurrent, so the re-applied registration group is split
			// as well.
			this.SplitVerticalRegGroupMemberships(this.tempStudentRegistrationDetails, this.studentRegistrationContext);

			this.tempStudentRegistrationDetails.EffectiveDate = workingEffectiveDate;
			// The caller's part-time details are carried onto the rebuilt object. If the caller's
			// details were unchanged, the flags raised by this copy are cleared, so the copy alone
			// does not mark them as changed.
			RegDetails.PartTimeDetails.CopyTo(this.tempStudentRegistrationDetails.PartTimeDetails);

			if (!RegDetails.PartTimeDetails.Changed())
			{
				this.tempStudentRegistrationDetails.PartTimeDetails.ClearChangedFlags();
			}

			this.tempStudentRegistrationDetails.CopyTo(RegDetails);

			return this.tempStudentRegistrationDetails;
		}

		public StudentRegistrationDetails LoadExistingRegDetails(StudentRegistrationDetails sourceDetails)
		{
			// tempStudentRegistrationDetails must already be set, since it is the copy target.
			sourceDetails.CopyTo(tempStudentRegistrationDetails);
			this.UpgradeGroups(this.tempStudentRegistrationDetails);
			return this.tempStudentRegistrationDetails;
		}

		/// <summary>
		/// Upgrades StudentMembership to StudentMembership when retrieved from the server as validation failed
		/// </summary>
		public void UpgradeGroups(StudentRegistrationDetails details)
		{
			foreach(StudentMembershipCollection msc in new StudentMembershipCollection[] {details.NCYears, details.RegGroups, details.AttendanceModes, details.YearGroups, details.Houses, details.BoarderStatusCollection, details.EducatedInAnotherSites})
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

		/// <summary>
		/// Splits a registration group membership whose group has more than one parent relationship
		/// wherever a year group membership starts strictly inside it. For example, a registration
		/// span from 1 Sep to 31 Aug with a year starting 1 Jan becomes 1 Sep to 31 Dec 23:59 and 1
		/// Jan to 31 Aug. The scan repeats until no split is made.
		/// </summary>
		public void SplitVerticalRegGroupMemberships(StudentRegistrationDetails details, StudentRegistrationContext context)
		{
			bool changed = true;
			StudentMembershipCollection oldReggroups = new StudentMembershipCollection();
			StudentMembershipCollection newReggroups = new StudentMembershipCollection();
			while (changed)
			{
				changed = false;
				// Only one split is made per pass. The collection cannot change while it is being
				// enumerated, so both loops break and the change is applied below before the scan
				// restarts.
				foreach(StudentMembership reg in details.RegGroups)
				{
					foreach(StudentMembership year in details.YearGroups)
					{
						if (reg.MemBaseGroup.ParentBaseGroupRelationships.Count > 1)
						{
							// The comparisons are strict, so a half that already starts on the
							// year's start date is not split again. This is what ends the outer
							// loop.
							if ((reg.StartDate < year.StartDate) && (reg.EndDate > year.StartDate))
							{
								oldReggroups.Add(reg);
								StudentMembership regClone = reg.DeepCopyMembership();
								// The first half ends one minute before the year starts, so the
								// two halves do not overlap.
								regClone.EndDate = year.StartDate.AddMinutes(-1);
								newReggroups.Add(regClone);
								regClone = reg.DeepCopyMembership();
								regClone.StartDate = year.StartDate;
								newReggroups.Add(regClone);
								changed = true;
								break;
							}
						}
					}
					if (changed) break;
				}
				if (changed)
				{
					foreach (StudentMembership r in oldReggroups)
					{
						details.RegGroups.Remove(r);
					}
                    oldReggroups.Clear();
					foreach(StudentMembership r in newReggroups)
					{
						details.RegGroups.Add(r);
					}
					newReggroups.Clear();
				}
			}
		}

		public void AddMembership()
		{
		}

		public void RemoveMembership()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_Save_r")]
		public void SaveRegistrationDetails()
		{
		}
		#endregion

		/// <summary>
		/// Builds the -1 lines in the collection of changed records
		/// </summary>
		public void ChangedMembershipCheck(StudentMembershipCollection originalMembershipCollection, StudentMembershipCollection changedMembershipCollection)
		{
			int i = 0;
			int j = changedMembershipCollection.Count - 1;

			// we always need to have the collections sorted before we do any processing
			originalMembershipCollection.Sort();
			changedMembershipCollection.Sort();

			DateTime maxDate = DateTime.MaxValue;
			DateTime minDate = DateTime.MinValue;
			DateTime changedPosStart = minDate;
			DateTime changedPosEnd = maxDate;


			/* This section of the method is to identify the point at which the collections start mismatching
			 including changed dates as well as collections of differing lengths*/
			while ((i < originalMembershipCollection.Count) && (i < changedMembershipCollection.Count) && changedPosStart == minDate)
			{
				// The forward scan stops at the first mismatch. If the original started earlier, a
				// -1 stub covers the gap from the original start to one minute before the changed
				// start. For example, original 1 Sep and changed 5 Sep give a stub from 1 Sep to 4
				// Sep 23:59.
				if (!originalMembershipCollection.Comparison(originalMembershipCollection[i], changedMembershipCollection[i]))
				{
					if (originalMembershipCollection[i].StartDate < changedMembershipCollection[i].StartDate)
					{
						//dates have changed so insert -1 line to maintain no change
						StudentMembership stubMember = new StudentMembership();
						stubMember.BaseGroupID = -1;
						stubMember.StartDate = originalMembershipCollection[i].StartDate;
						stubMember.EndDate = changedMembershipCollection[i].StartDate.Subtract(TimeSpan.FromMinutes(1));
						changedMembershipCollection.Insert(i, stubMember);
						changedPosStart = originalMembershipCollection[i].StartDate;
					}
					else
						changedPosStart = changedMembershipCollection[i].StartDate;
				}
				i ++;
			}

			// The backward scan only runs when the forward scan found a mismatch, and it pairs the
			// last entries of both collections.
			i = originalMembershipCollection.Count - 1;
			j = changedMembershipCollection.Count - 1;
			
			/* This section of the method is to identify the point at which the collections start mismatching
			   starting at the end of the two collections so will pick up date changes outside the start mismatch
			   and also capture collections of differing lengths*/
			if (changedPosStart != minDate)
			{

				while ((i > -1) && (j > -1) && changedPosEnd == maxDate)
				{
					if (!originalMembershipCollection.Comparison(originalMembershipCollection[i], changedMembershipCollection[j]))
					{
						if (changedMembershipCollection[j].EndDate < originalMembershipCollection[i].EndDate)
						{
							//dates have changed so insert -1 line to maintain no change
							StudentMembership stubMember = new StudentMembership();
							stubMember.BaseGroupID = -1;
							// The stub starts one minute after the changed end date and ends at the
							// original end date.
							stubMember.StartDate = changedMembershipCollection[j].EndDate.AddMinutes(1);
							stubMember.EndDate = originalMembershipCollection[i].EndDate;
							changedMembershipCollection.Insert(j + 1, stubMember);
						}
						else changedPosEnd = changedMembershipCollection[j].EndDate;
					}
					i --;
					j --;
				}
				//Build Membership XML
				XmlDocument xmlDoc = new XmlDocument();
				XmlElement dataElement = xmlDoc.CreateElement("data");
				xmlDoc.AppendChild(dataElement);
				XmlElement personElement = xmlDoc.CreateElement("person");
				XmlAttribute attr1 = xmlDoc.CreateAttribute("id");
				personElement.Attributes.Append(attr1);
				dataElement.AppendChild(personElement);
				XmlElement blockElement = xmlDoc.CreateElement("block");
				XmlAttribute attr2 = xmlDoc.CreateAttribute("blockid");
				blockElement.Attributes.Append(attr2);
				personElement.AppendChild(blockElement);
				foreach (StudentMembership m in changedMembershipCollection)
				{
					blockElement.AppendChild(m.createMembershipXML(xmlDoc, m));
				}

			}
		}

		/// <summary>
		/// Captures all current group memberships
		/// </summary>
		/// <param name="details"></param>
		private void captureCurrent(StudentRegistrationDetails details)
		{
			// Each field is null when nothing is in force at the effective date, and
			// reApplyCurrent then skips that category.
			this.oldReg = details.RegGroups.GetEffectiveMembership(details.EffectiveDate);
			this.oldYear = details.YearGroups.GetEffectiveMembership(details.EffectiveDate);
			this.oldNCYear = details.NCYears.GetEffectiveMembership(details.EffectiveDate);
			this.oldHouse = details.Houses.GetEffectiveMembership(details.EffectiveDate);
			this.oldAttMode = details.AttendanceModes.GetEffectiveMembership(details.EffectiveDate);
			this.oldBoarder = details.BoarderStatusCollection.GetEffectiveMembership(details.EffectiveDate);
			this.oldEducSite = details.EducatedInAnotherSites.GetEffectiveMembership(details.EffectiveDate);
		}
		
		/// <summary>
		/// Retrieves a BaseGroup object via the ID. Returns the founded BaseGroup to the StudentMembership Object reference
		/// </summary>
		/// <param name="membership"> StudentMembership Object</param>
		private StudentMembership upgradeGroup(StudentMembership membership)
		{
			BaseGroup foundGroup = null;
			foundGroup = this.studentRegistrationContext.BaseGroupsCollection.GroupById(membership.BaseGroupID);
			// Memberships of group type -1 keep their current reference, and a lookup that finds
			// nothing leaves the reference unchanged.
			if (membership.BaseGroupTypeID != -1)
				if (foundGroup != null)
					membership.MemBaseGroup = foundGroup; // Set the Object Reference and thus triggering the internal publish event
			return membership;
		}
		/// <summary>
		/// Restores the captured group memberships
		/// </summary>
		/// <param name="details"></param>
		private void reApplyCurrent(StudentRegistrationDetails details)
		{
			if(this.oldReg != null)
				details.RegGroups.AddNonConcurrent(upgradeGroup(this.oldReg));
			if(this.oldYear != null)
				details.YearGroups.AddNonConcurrent(upgradeGroup(this.oldYear));
			if(this.oldNCYear != null)
				details.NCYears.AddNonConcurrent(upgradeGroup(this.oldNCYear));
			if(this.oldHouse != null)
				details.Houses.AddNonConcurrent(upgradeGroup(this.oldHouse));
			if(this.oldAttMode != null)
				details.AttendanceModes.AddNonConcurrent(upgradeGroup(this.oldAttMode));
			if(this.oldBoarder != null)
				details.BoarderStatusCollection.AddNonConcurrent(upgradeGroup(this.oldBoarder));
			if(this.oldEducSite != null)
				details.EducatedInAnotherSites.AddNonConcurrent(upgradeGroup(this.oldEducSite));
		}

		#region Attributes
		private StudentRegistrationDetails tempStudentRegistrationDetails;
		private StudentRegistrationContext studentRegistrationContext;
		private bool m_bReadOnly;
		private StudentMembership  oldReg;
		private StudentMembership  oldYear;
		private StudentMembership  oldNCYear;
		private StudentMembership  oldHouse;
		private StudentMembership  oldAttMode;
		private StudentMembership  oldBoarder;
		private StudentMembership  oldEducSite;
		#endregion
	}
}
