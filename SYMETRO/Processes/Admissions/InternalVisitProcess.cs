/*
 * Loads, saves and searches internal visits, building on the base class's shared load and save
 * routines. A static instance is created by the field initializer, and its constructor caches the
 * application statuses and fills the document-management cache. Each load passes the current visit
 * locations and those cached statuses into the new InternalVisit. Saving prunes deleted visitors,
 * uploads documents, saves through the base class, then prunes deleted documents and clears change
 * flags. The search methods adapt wildcards to the current database's syntax before running stored
 * procedures.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;
using SYMETRO;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;


namespace SYMETRO.Processes.Admissions
{
	public sealed class InternalVisitProcess : AbstractVisitProcess
	{
		#region Public Static Members

		public static InternalVisitProcess Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Every construction, including the static instance's, fetches the statuses again and
		/// repopulates the document-management cache.
		/// </summary>
		public InternalVisitProcess()
		{
			MaintainApplication mapp = new MaintainApplication();
			applicationStatuses = mapp.AppliactionStatuses;
			DocManagementCache.Populate();
		}

		#endregion


		#region Retrieving from Database...

		public VisitSummarys GetVisits(VisitType visitType, DateTime visitDate, InternalVisitLocation location)
		{
			// Passes the visit locations fetched from InternalVisitLocationProcess with false,
			// ahead of the base overload's final false flag.
			return GetVisits(visitType, visitDate, location, InternalVisitLocationProcess.Instance.GetVisitLocations(false), false);
		}

		public InternalVisit LoadVisit(VisitSummary visitSummary)
		{
			return new InternalVisit(LoadVisitData(visitSummary, false), InternalVisitLocationProcess.Instance.GetVisitLocations(false), applicationStatuses);
		}

		public InternalVisit LoadVisit(int summaryId)
		{
			return new InternalVisit(LoadVisitData(summaryId, false), InternalVisitLocationProcess.Instance.GetVisitLocations(false), applicationStatuses);
		}
		#endregion

		#region Saving Methods


		public void SaveVisit(InternalVisit visit)
		{
			// Removing an item shifts later items down one slot, so the index is decremented to
			// recheck that slot. With items 0 and 1 both deleted, item 0 is removed and index
			// returns to 0 to check the former item 1.
			for (int index = 0; index < visit.ApplicantVisitors.Count; index++)
			{
				ApplicantVisitor visitor = visit.ApplicantVisitors[index];
				if (visitor.State == enumEntityState.Deleted)
				{
					visit.ApplicantVisitors.Remove(visitor);
					index--;
				}
			}
			// The upload gets the documents while those marked Deleted are still in the collection
			// and before the visit is saved.
			DocumentManagement.UploadDocuments(visit.Documents);
			int visitId = SaveVisit(visit, false);
			// The id returned by the save is written back so the in-memory visit carries its
			// database id.
			visit.IdAttribute.Value = visitId;

			// Deleted documents are dropped only after the upload and save have seen them.
			for (int index = 0; index < visit.Documents.Count; index++)
			{
				Document document = visit.Documents[index];
				if (document.State == DocumentState.Deleted)
				{
					visit.Documents.RemoveAt(index);
					index--;
				}
			}
			// Runs last, so the visit counts as unchanged only once every earlier step has
			// succeeded.
			visit.ClearChangeFlags();
		}

		/// <summary>
		/// Returns the collection cached by the constructor, not a fresh query.
		/// </summary>
		public ApplicationStatusCollection GetApplicationStatuses()
		{
			return applicationStatuses;
		}
		

		public ReasonForNonAttendances GetReasonsForNonAttendance()
		{
			return ReasonForNonAttendances.Instance;
		}

		#region GetPersonsByRole

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRoleNoDate")]
		public PersonSummaryCollection GetPersonsByRole(string surname, string forename, Role role)
		{
			PersonSummaryCollection persons = new PersonSummaryCollection();

			// Appending the any-match wildcard turns each name into a prefix search, so "Smi"
			// matches "Smith". The generic wildcards a user typed are then mapped to the current
			// database's own characters.
			surname = surname + SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny;
			forename = forename + SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny;

			// Replace wildcard across dbs.
			surname = surname.Replace(SYMETRO.Entities.Cache.WildcardAny, SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny);
			forename = forename.Replace(SYMETRO.Entities.Cache.WildcardAny, SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny);
			surname = surname.Replace(SYMETRO.Entities.Cache.WildcardSingle, SYMETRO.Entities.Cache.CurrentDatabase.WildcardSingle);
			forename = forename.Replace(SYMETRO.Entities.Cache.WildcardSingle, SYMETRO.Entities.Cache.CurrentDatabase.WildcardSingle);

			IDbCommand command = null;

			command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter(command, "@surname", surname);
			addCommandParameter(command, "@forename", forename);
			// Only the role's RoleBit value is sent to the procedure.
			addCommandParameter(command, "@rolebit", role.RoleBit);
			

			DataTable dataTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			persons = new PersonSummaryCollection(dataTable);

			return persons;
		}

		#endregion GetPersonsByRole


		#region GetProspectivePupilsByRoleYearGroupEntryYear

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.adm_pix_visit_Browse_ProspectivePupils_ByRoleYearGroupEntryYear")]
		public ProspectivePupilSummaryCollection GetProspectivePupilsByRoleYearGroupEntryYear(string surname, string forename, Role role, YearGroup yearGp, AdmissionYear acadYear, int visitId)
		{
			// Same prefix and wildcard handling as GetPersonsByRole.
			surname = surname + SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny;
			forename = forename + SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny;

			// Replace wildcard across dbs.
			surname = surname.Replace(SYMETRO.Entities.Cache.WildcardAny, SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny);
			forename = forename.Replace(SYMETRO.Entities.Cache.WildcardAny, SYMETRO.Entities.Cache.CurrentDatabase.WildcardAny);
			surname = surname.Replace(SYMETRO.Entities.Cache.WildcardSingle, SYMETRO.Entities.Cache.CurrentDatabase.WildcardSingle);
			forename = forename.Replace(SYMETRO.Entities.Cache.WildcardSingle, SYMETRO.Entities.Cache.CurrentDatabase.WildcardSingle);


			IDbCommand command = null;

			command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter(command, "@surname", surname);
			addCommandParameter(command, "@forename", forename);
			addCommandParameter(command, "@rolebit", role.RoleBit);
			// Year group and entry year are optional, and a null one adds no parameter at all.
			if (yearGp != null)
				addCommandParameter(command, "@yearGroup_id", yearGp.ID);

			if (acadYear != null)
				addCommandParameter(command, "@yearOfEntry_id", acadYear.ID);

			// The visit id is always sent, whatever its value.
			addCommandParameter(command, "@visit_id", visitId);

			DataTable dataTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			ProspectivePupilSummaryCollection prospectivePupils = new ProspectivePupilSummaryCollection(dataTable);

			return prospectivePupils;
		}

		#endregion GetProspectivePupilsByRoleYearGroupEntryYear

		#region GetEnquirersForProspectivePupils

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.adm_pix_get_enquirers_for_prospectivePupils")]
		public OtherVisitors GetEnquirersForProspectivePupils(VisitSummary owner, ApplicantVisitors pupils)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			// The pupils are serialised to one XML string and sent as a single parameter. Both
			// writers are flushed before the text is read so that none of it stays buffered.
			using (StringWriter swriter = new StringWriter())
			{
				XmlTextWriter writer = new XmlTextWriter(swriter);
				pupils.GenerateXml(writer);
				writer.Flush();
				swriter.Flush();
				addCommandParameter(command, "@pupils_xml", swriter.GetStringBuilder().ToString());

			}
			DataTable dataTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(command);

			// The result is tied to the owning visit summary even when no enquirers are found.
			OtherVisitors visitors = new OtherVisitors(owner);

			// A null or empty table returns the empty collection without calling Populate.
			if (dataTable != null && dataTable.Rows.Count > 0)
			{
				visitors.Populate(dataTable);
			}
			return visitors;
		}


		#endregion GetEnquirersForProspectivePupils

		#endregion Saving Methods

		#region Class Variables

		private ApplicationStatusCollection applicationStatuses;

		/// <summary>
		/// The field initializer builds this instance with the public constructor, so it also
		/// triggers the status load and cache population.
		/// </summary>
		private static InternalVisitProcess instance = new InternalVisitProcess();

		#endregion
	}

}
