using System;
using System.Collections;
using System.Xml;
using System.Text;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Writes the Admissions School List (ASL) file for a single band of an intake group.
	/// </summary>
	public class ASLFileWriter
	{
		/// <summary>
		/// Constructor for an ASLFileWriter object
		/// </summary>
		/// <param name="writer">The Xml file being written to.</param>
		/// <param name="group">The intake group being exported.</param>
		/// <param name="aslData">The data being written to the ASL file.</param>
		/// <param name="band">The band being exported.</param>
        /// <param name="includeCriterion">Whether the band description is written out as the criterion.</param>
		public ASLFileWriter(XmlTextWriter writer, IntakeGroup group, ASLData aslData, ASLEntryBand band, bool includeCriterion)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			if (group == null)
				throw new ArgumentNullException("group");

			if (aslData == null)
				throw new ArgumentNullException("aslData");

			if (band == null)
				throw new ArgumentNullException("band");

			this.writer = writer;
			this.aslData = aslData;
			this.band = band;
			this.group = group;
            m_includeCriterion = includeCriterion;
		}

		/// <summary>
		/// Gets the errors that occured while generating the ASL file.
		/// </summary>
		public string[] Errors
		{
			// Returns a new copy, so changing the returned array does not affect the recorded
			// errors.
			get { return (string[])errors.ToArray(typeof(string)); }
		}

		/// <summary>
		/// Writes the ASL file data to the output Xml file.
		/// </summary>
		/// <returns>The number of assigned students in the band.</returns>
		public int WriteAslFile()
		{
			// A band whose item count equals the planned admission number, for example 30 items
			// against 30 places, counts as undersubscribed.
			if (band.Items.Count <= band.PlannedAdmissionNumber)
			{
				CreateASLFile(new WriteASLBody(WriteUndersubscribedAslBody));
			}
			else
			{
				CreateASLFile(new WriteASLBody(WriteOversubscribedAslBody));
			}

			return numberOfBandAssignedMembers;
		}

		private void CreateASLFile(WriteASLBody writeASLBody)
		{
			// Header
			writer.WriteStartDocument();
			writer.WriteStartElement("ASLfile");

			writer.WriteStartElement("Message");

			writer.WriteStartElement("Header");
			writer.WriteElementString("DocumentName","Admissions School List File");
			writer.WriteElementString("ASLversion","18.0");
			writer.WriteElementString("SupplierID","Northwind Learning Systems");
			writer.WriteElementString("SourceLEA",SYMETRO.Entities.Cache.CurrentSchool.LEANumber);
			writer.WriteElementString("SourceSchool",SYMETRO.Entities.Cache.CurrentSchool.SchoolNumber);
            
            // Round Footnote 46 - In MIS maintenance mode Adm Suite no longer needs to output criterion description
            
			if (m_includeCriterion)
                writer.WriteElementString("Criterion", band.DescriptionAttribute.Value);
			
			writer.WriteElementString("DestinationLEA",SYMETRO.Entities.Cache.CurrentSchool.LEANumber);	// We always write out the current school LEA.
			// This is local time with no zone offset.
			writer.WriteElementString("DateTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
			writer.WriteElementString("EntryYearGroup", aslData.NCYear);		// WP like NC format is the same.
			// d4 pads the year to four digits and d2 pads the month to two. The year comes from
			// the group and the month from the intake date.
			writer.WriteElementString("EntryYearAndMonth", String.Format("{0:d4}-{1:d2}", group.AdmissionYear.Year, aslData.IntakeDate.Month));

			writer.WriteEndElement();

			// Groups
			writer.WriteStartElement("Groups");

			// Write out the remaining body content.
			writeASLBody();

			// The end elements must close in the reverse order of the start elements: Groups, then
			// Message, then ASLfile.
			writer.WriteEndElement(); // Close the Groups element.

			writer.WriteEndElement(); // Close the Message element.

			writer.WriteEndElement(); // Close the ASLfile element.
			writer.WriteEndDocument();

			// Flush any outstanding items to disk.
			writer.Flush();
		}

		private void WriteOversubscribedAslBody()
		{
			// Set once a priority group takes the running total past the planned admission number. The members
			// seen after that point are then written out in the UnrankedPupils node.
			bool anyPriorityGroupsOverflow = false;
			
			int priority = 0;					// Records the priority attribute value being written out to the file.
			int runningTotal = 0;				// Keeps track of the number of members in the band that we've seen in each priority group.
						
			string criterion = String.Empty;	// Records the ranked by value being written out.
			
			// Holds the members of the priority groups seen once the number to rank has been reached.
			ArrayList locked_UnrankedItems = new ArrayList();

			// Go through each priority group and write it out
			for (int i=0; i < aslData.PriorityGroups.Count; i++)
			{
				ASLPolicyCriterion polCriterion = aslData.PriorityGroups[i];

				// Get a list of ASLEntryItem objects for this priority group and band
				ASLEntryItem[] memberInBand = polCriterion.GetBandMembers(band);
					
				// Once the running total reaches NumberToRank, later priority groups are not
				// counted in the assigned members. They are only collected for a separate node.
				if (runningTotal >= band.NumberToRank)
				{
					// We have written out all members in ranked groups so collect these
					// people as well to go in a separate node
					for (int j=0; j < memberInBand.Length; j++)
					{
						ASLEntryItem item = memberInBand[j];
						locked_UnrankedItems.Add(item);
					}
				}
				else
				{
					// Always write the numberOfBandAssignedMembers as we'll always want to know the 
					// number of assigned members.
					numberOfBandAssignedMembers += memberInBand.Length;
					
					ASLGroupType groupType;
					runningTotal += memberInBand.Length;
					// Example: with 30 planned places and groups of 20 and then 15, the second
					// group takes the total to 35. It becomes a ranked group and marks an
					// overflow.
					if (runningTotal > band.PlannedAdmissionNumber)	// This means this PG has to be ranked.
					{
						groupType = ASLGroupType.RankedGroup;
						criterion = "Tie-break criteria";
						anyPriorityGroupsOverflow = true;
					}
					else
					{
						// This PG fits entirely within the planned admission number.
						groupType = ASLGroupType.PriorityGroup;
						criterion = "Tie-break criteria";
					}
							
					bool isRanked = (groupType == ASLGroupType.RankedGroup);

					// The null priority group is always placed after all other priority groups.
					if (polCriterion.PolicyCriterionId == ASLNullPolicyCriterion.NullPriorityGroupID)
						priority = aslData.PriorityGroups.Count;
					else
						priority = Math.Max(priority, polCriterion.Priority);

					string polCriterionName = polCriterion.Name;
					// An empty name falls back to the description.
					if (polCriterionName == String.Empty)
						polCriterionName = polCriterion.Description;

					CreateGroup(groupType, priority, polCriterionName, criterion, memberInBand, isRanked);
				}
			}
				
			if (anyPriorityGroupsOverflow)
			{
				// Write out any remaining locked out people in the unranked group
				CreateGroup(ASLGroupType.UnrankedPupils, 0, null, null, locked_UnrankedItems, false);
			}
			else
			{
				// Write out the remaining people in a ranked group.
				string polCriteriaString = String.Empty;
                
				// Rank purely in order of group membership
				int i=1;
				// Items are ranked 1, 2, 3 in collection order. The priority and description come
				// from the last item, and an empty list writes no group at all.
				foreach (ASLEntryItem item in locked_UnrankedItems)
				{
					item.Rank = i++;
					polCriteriaString = item.PolicyCriterion.Description;
					priority = item.PolicyCriterion.Priority;
				}
				CreateGroup(ASLGroupType.RankedGroup, priority, polCriteriaString, criterion, locked_UnrankedItems, true);
			}
		}

		private void WriteUndersubscribedAslBody()
		{
			// Write this out in a group called 'Ranked by surname then forename'
			// which is group type RankedGroup
			CreateGroup(ASLGroupType.RankedGroup, 1, "None", "Surname then forename", band.Items, false);
		}

		/// <summary>
		/// Writes out the body items for an ASL file.
		/// </summary> 
		/// <remarks>A group is an ASL School List defined Group.</remarks>
		/// <param name="groupType">The pre-defined type of group being written</param>
		/// <param name="priority">The priority given to this group</param>
		/// <param name="polCriterion">The priority group criterion text</param>
		/// <param name="rankedBy">Explanation of how the students have been ranked</param>
		/// <param name="items">The members attached to this group.</param>
		/// <param name="useItemRank">Whether or not to use the member rank.</param>
		private void CreateGroup(ASLGroupType groupType, int priority, string polCriterion, string rankedBy, ICollection items, bool useItemRank)
		{
			// No point writing empty groups
			if (items.Count > 0)
			{
				// When the group is empty, nothing is written, not even an empty element.
				SortedList itemList = SortGroup(items, useItemRank);

				writer.WriteStartElement(groupType.ToString());
				if (groupType != ASLGroupType.UnrankedPupils)
				{
					writer.WriteElementString("Priority", XmlConvert.ToString(priority));
					writer.WriteElementString("AdmPolCriterion", polCriterion);
					if (groupType == ASLGroupType.RankedGroup)
					{
						writer.WriteElementString("RankedBy", rankedBy);
					}
				}
				// Write out Pupils
				writer.WriteStartElement("Pupils");

				int rank = 1;
				for (int i = 0; i < itemList.Count; i++)
				{
					ASLEntryItem item;
					
					if (useItemRank)
					{
						// Ranked groups are keyed by integer rank, and unranked groups by a name
						// string.
						int key = Convert.ToInt32(itemList.GetKey(i));
						item = (ASLEntryItem)itemList[key];
					}
					else
					{
						string key = itemList.GetKey(i).ToString();
						item = (ASLEntryItem)itemList[key];
					}

					int currentRank = 0;
					if (groupType == ASLGroupType.RankedGroup)
					{
						if (useItemRank)
							currentRank = item.Rank;
						else
							currentRank = rank;
					}

					// Writing stops at the first rank above 9999, so the remaining pupils in that
					// group are left out and only an error is recorded.
					if (currentRank > 9999)
					{
						errors.Add("The system has been unable to create the ASL file. There are more than 9999 rank positions and the file only supports upto 99 ranks.");
						break;
					}

					WriteASLItem(item, currentRank);
					rank++;
				}

				writer.WriteEndElement();	// Close the Pupils element.

				writer.WriteEndElement();	// Close the group element
			}
		}

		private SortedList SortGroup(ICollection items, bool isRanked)
		{
			SortedList itemList = new SortedList();

			int index=0;
			foreach (ASLEntryItem item in items)
			{
				if (isRanked)
				{
					// SortedList.Add throws when two items share a Rank, so ranks within a group
					// must be unique.
					itemList.Add(item.Rank, item);
				}
				else
				{
					StringBuilder strBld = new StringBuilder();
					strBld.Append(item.Surname);
					strBld.Append(item.Forename);
					// The running index keeps pupils with identical names from colliding. Order is
					// by surname and forename joined into one string.
					strBld.Append(index.ToString());
					index++;
					
					itemList.Add(strBld.ToString(), item);
				}
			}

			return itemList;
		}

		private void WriteASLItem(ASLEntryItem item, int rank)
		{
			// Start the pupil root closing tag.
			writer.WriteStartElement("Pupil");
			// A rank of 0 means no Rank element is written, which is what priority groups and
			// unranked pupils get.
			if(rank > 0)
			{
				writer.WriteElementString("Rank", XmlConvert.ToString(rank));
			}

			writer.WriteElementString("ApplicationReference", item.Member.Reference);
			
			// Note: DfE is imposing a -weak- validation, 
			// it says that the UPN is not required but if one is supplied it must contain valid data
			if (item.Member.UniquePupilNo.Trim().Length > 0)
			{
				writer.WriteElementString("UPN", item.Member.UniquePupilNo);
			}
			
			// Names are cut to 35 characters, and a null name passes through unchanged.
			writer.WriteElementString("Surname", Truncate(item.Member.Applicant.LegalSurname, 35));
			writer.WriteElementString("Forename", Truncate(item.Member.Applicant.Forename, 35));
			writer.WriteElementString("DOB", item.Member.Applicant.DateOfBirth.ToString("yyyy-MM-dd"));
			writer.WriteElementString("Gender", item.Member.Applicant.Gender.GetGender);

			// Finish the pupil header element
			writer.WriteEndElement();

			// The pupil has already been written, so the file is produced but Errors is no longer
			// empty.
			if (item.Member.Reference.Length != 20)
			{
				errors.Add(String.Format("The system has been unable to create the ASL file. The application reference for '{0}' is not 20 characters long. You may be trying to export an application that was imported through an old ADT file.", item.Member.Applicant.LegalListName));
			}
		}

		private string Truncate(string source, int maxLength)
		{
			String retVal = source;
			if ((null != source) && (source.Length > maxLength))
			{
				retVal = source.Substring(0, maxLength);
			}
			return retVal;
		}

		private enum ASLGroupType
		{
			RankedGroup,
			PriorityGroup,
			UnrankedPupils
		}

		private delegate void WriteASLBody();

		/// <summary>
		/// Holds the errors that have been detected while building the ASL file.
		/// </summary>
		ArrayList errors = new ArrayList();
        private bool m_includeCriterion = true;

		/// <summary>
		/// Record of the number of assigned students in this band written out in this ASL.
		/// </summary>
		private int numberOfBandAssignedMembers = 0;

		/// <summary>
		/// The data being written to the ASL file.
		/// </summary>
		private ASLData aslData;

		/// <summary>
		/// The current band being exported.
		/// </summary>
		private ASLEntryBand band;

		/// <summary>
		/// The current intake group being exported.
		/// </summary>
		private IntakeGroup group;

		/// <summary>
		/// The Xml file being written to.
		/// </summary>
		private XmlTextWriter writer;


	}
}
