/*
 * Drives concession editing for a student or applicant. It loads linked concessions, fees
 * transport links and their documents, lets the caller add, update and remove them in memory, and
 * saves them back as XML parameters. The constructor checks permissions and fills shared caches.
 * One of the Load methods must then run before other members, since they all work on the
 * StudentConcession it creates. Each save validates, uploads concession documents, runs the save
 * procedure in a transaction and rebuilds StudentConcession from the returned data with change
 * flags cleared.
 */
using System;
using System.ComponentModel;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class MaintainStudentConcessions : ProcessBase
	{
		private static string PROCESS_UNAV_ERR_MESS = "You do not have enough rights to assign concessions";

		private static string VIEW_PROCESS_NAME = "ViewStudentConcessions";
		private static string EDIT_PROCESS_NAME = "EditStudentConcessions";

		/// <summary>
		/// Set by checkProcessPermissions; true when edits are not permitted.
		/// </summary>
		private bool readOnly = false;

		private StudentConcession studentConcession;
		/// <summary>
		/// Permissions are checked first, so a user without access gets an exception before any
		/// cache is loaded.
		/// </summary>
		public MaintainStudentConcessions()
		{
			checkProcessPermissions();		
			LookupCache.Populate();
			StudentCache.Populate();
			DocManagementCache.Populate();
		}

		public bool IsReadOnly
		{
			get { return readOnly; }
		}

		public StudentConcession StudentConcession
		{
			get { return studentConcession; }
		} 

		public LinkedConcession GetNewLinkedConcession()
		{
			// A new link carries the loaded person's id and the default start date. It is held
			// nowhere until AddLinkedConcession is called.
			LinkedConcession linkedConcession = new LinkedConcession(studentConcession.PersonSummary.ID);
			linkedConcession.StartDate = StudentConcession.DefaultStartDate;
			return linkedConcession;
		}

		public LinkedFeesTransport GetNewLinkedTransport()
		{
			LinkedFeesTransport linkedTransport = new LinkedFeesTransport(studentConcession.PersonSummary.ID);
			linkedTransport.StartDate = StudentConcession.DefaultStartDate;
			return linkedTransport;
		}

		public void AddLinkedConcession (LinkedConcession linkedConcession)
		{
			studentConcession.LinkedConcessions.Add(linkedConcession);
		}

		public void AddLinkedTransport(LinkedFeesTransport linkedTransport)
		{
			studentConcession.LinkedFeesTransports.Add(linkedTransport);
		}

		public void UpdateLinkedConcession(LinkedConcession linkedConcession)
		{
			// Matches by ConcessionLinkId, not by reference, and applies the edited object to the
			// stored link through Assign.
			LinkedConcession currentConcession = studentConcession.LinkedConcessions[studentConcession.LinkedConcessions.IndexOf(linkedConcession.ConcessionLinkId)];

			if (currentConcession != null)
				currentConcession.Assign(linkedConcession);
		}

		public void UpdateLinkedTransport(LinkedFeesTransport linkedTransport)
		{
			LinkedFeesTransport currentTransport = studentConcession.LinkedFeesTransports[studentConcession.LinkedFeesTransports.IndexOf(linkedTransport.FeesTransportLinkId)];
            
			if (currentTransport != null)
				currentTransport.Assign(linkedTransport);
		}

		public void RemoveLinkedConcession(LinkedConcession linkedConcession)
		{
			// Removal is by link id, located with IndexOf; a null argument is ignored.
			if (linkedConcession != null)
				studentConcession.LinkedConcessions.Remove(studentConcession.LinkedConcessions.IndexOf(linkedConcession.ConcessionLinkId));
		}

		public void RemoveLinkedTransport(LinkedFeesTransport linkedFeesTransport)
		{
			if (linkedFeesTransport != null)
				studentConcession.LinkedFeesTransports.Remove(studentConcession.LinkedFeesTransports.IndexOf(linkedFeesTransport.FeesTransportLinkId));
		}

		[DatabaseCommand("symetro.sta_pix_EditStudentConcessions_GetStudentConcessions")]
		public void LoadConcessionDetails(IIDEntity personSummary)
		{
			// Keyed by person id, this variant loads concessions only. The _Applicant variants
			// pass the same ID as an application id instead.
			IDbCommand loadCommand = createDatabaseCommandFromAttribute();
			loadCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(loadCommand, "@person_id", personSummary.ID);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
			studentConcession = new StudentConcession(ds);
			// Cleared so freshly loaded data does not count as changed.
			studentConcession.ClearChangeFlags();
		}

		[DatabaseCommand("symetro.sta_pix_student_concessions_and_transport_load")]
		public void LoadConcessionAndTransportDetails(IIDEntity personSummary)
		{
			// Same as LoadConcessionDetails, but uses the procedure that also returns transport
			// links.
			IDbCommand loadCommand = createDatabaseCommandFromAttribute();
			loadCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(loadCommand, "@person_id", personSummary.ID);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
			studentConcession = new StudentConcession(ds);
			studentConcession.ClearChangeFlags();
		}

		[DatabaseCommand("symetro.sta_pix_EditStudentConcessions_GetStudentConcessions_Applicant")]
		public void LoadConcessionDetailsApplicant(IIDEntity personSummary)
		{
			IDbCommand loadCommand = createDatabaseCommandFromAttribute();
			loadCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(loadCommand, "@application_id", personSummary.ID);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
			studentConcession = new StudentConcession(ds);
			studentConcession.ClearChangeFlags();
		}

		[DatabaseCommand("symetro.sta_pix_applicant_concessions_and_transport_load")]
		public void LoadConcessionAndTransportDetailsApplicant(IIDEntity personSummary)
		{
			IDbCommand loadCommand = createDatabaseCommandFromAttribute();
			loadCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(loadCommand, "@application_id", personSummary.ID);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
			studentConcession = new StudentConcession(ds);
			studentConcession.ClearChangeFlags();
		}

		[DatabaseCommand("symetro.sta_pix_EditStudentConcessions_LoadConcessionDocuments")]
		public void LoadConcessionDocuments(LinkedConcession linkedConcession)
		{
			// Documents load once: a null link, or one already at Complete load level, is skipped.
			if (linkedConcession != null && linkedConcession.LoadLevel != EntityLoadLevelEnum.Complete)
			{
				IDbCommand loadCommand = createDatabaseCommandFromAttribute();
				loadCommand.CommandType = CommandType.StoredProcedure;
				addCommandParameter(loadCommand, "@person_id", linkedConcession.PersonId);
				addCommandParameter(loadCommand, "@concession_id", linkedConcession.ConcessionLinkId);

				DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(loadCommand, false);
				linkedConcession.PopulateDocuments(ds);
			}
		}		

		[DatabaseCommand("symetro.sta_pix_EditStudentConcessions_SaveStudentConcessions")]
		public void SaveConcessionDetails()
		{
			// Upload failure is reported and the save does not run.
			if (studentConcession.Valid())
			{
				// Uploads run before the database transaction is opened.
				if (!uploadDocuments())
				{
					Cache.StatusMessage(Cache.UserInterfaceLabel("Could not upload documents, save failed"), UserMessageEventEnum.Category_Error);
					return;
				}

				using(DatabaseTransaction dbTran = new DatabaseTransaction())
				{
					IDbCommand saveCommand = createDatabaseCommandFromAttribute();
					saveCommand.CommandType = CommandType.StoredProcedure;
					addCommandParameter(saveCommand, "@person_id", studentConcession.PersonSummary.ID);
					addCommandParameter(saveCommand, "@concession_data", concessionDataInXML());
					addCommandParameter(saveCommand, "@documents_XML",  concessionDocumentsInXML());

					// The save procedure returns the saved data, which replaces StudentConcession
					// below.
					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(saveCommand);
					dbTran.Commit();
					
					// now that the data has been saved, reload the attributes
					studentConcession = null;
					studentConcession = new StudentConcession(ds);
					studentConcession.ClearChangeFlags();
				}
			}
		}

		[DatabaseCommand("symetro.sta_pix_student_concessions_and_transport_save")]
		public void SaveConcessionAndTransportDetails()
		{
			// Same flow as SaveConcessionDetails plus the transport XML. uploadDocuments covers
			// only concession documents.
			if (studentConcession.Valid())
			{
				if (!uploadDocuments())
				{
					Cache.StatusMessage(Cache.UserInterfaceLabel("Could not upload documents, save failed"), UserMessageEventEnum.Category_Error);
					return;
				}

				using(DatabaseTransaction dbTran = new DatabaseTransaction())
				{
                    IDbCommand saveCommand = createDatabaseCommandFromAttribute();
                    saveCommand.CommandType = CommandType.StoredProcedure;
                    addCommandParameter(saveCommand, "@person_id", studentConcession.PersonSummary.ID);
                    addCommandParameter(saveCommand, "@concession_data", concessionDataInXML());
                    addCommandParameter(saveCommand, "@documents_XML", concessionDocumentsInXML());
                    addCommandParameter(saveCommand, "@transport_xml", transportDataInXML());
					
					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(saveCommand);
					dbTran.Commit();
					
					// now that the data has been saved, reload the attributes
					studentConcession = null;
					studentConcession = new StudentConcession(ds);
					studentConcession.ClearChangeFlags();
				}
			}
		}

		/// <summary>
		/// Throws when neither the view nor the edit process is available. Otherwise the screen is
		/// read-only unless an edit permission entry exists, is not read-only, and the edit process
		/// is available. For example, a user with only the view process gets readOnly true.
		/// </summary>
		private void checkProcessPermissions()
		{
			if (!Cache.ProcessAvailable(VIEW_PROCESS_NAME) && !Cache.ProcessAvailable(EDIT_PROCESS_NAME))
				throw new ProcessUnavailableException(Cache.UserInterfaceLabel(PROCESS_UNAV_ERR_MESS));

			ProcessPermission permission = Cache.ProcessPermissions.Item(EDIT_PROCESS_NAME);

			readOnly =  permission == null || permission.ReadOnly || !Cache.ProcessAvailable(EDIT_PROCESS_NAME);
		}

		/// <summary>
		/// Linked concessions write their rows into the parameter, which is then rendered with the
		/// concession column names.
		/// </summary>
		private string concessionDataInXML()
		{
			DatabaseXMLParameter concessionXMLdata = new DatabaseXMLParameter();
		    studentConcession.LinkedConcessions.GetSaveXMLContent(concessionXMLdata);
			return concessionXMLdata.XMLContent(LinkedConcession.GetConcessionColumnNamesForXML());
		}

		private string transportDataInXML()
		{
			DatabaseXMLParameter transportXMLdata = new DatabaseXMLParameter();
		    studentConcession.LinkedFeesTransports.GetSaveXMLContent(transportXMLdata);
			return transportXMLdata.XMLContent(LinkedFeesTransport.GetTransportColumnNamesForXML());
		}

		/// <summary>
		/// &amp;= does not short-circuit, so every concession's documents are attempted even after
		/// a failure. One false makes the result false: true, false, true gives false.
		/// </summary>
		private bool uploadDocuments()
		{
			bool documentUploadSuccessful = true;
			foreach (LinkedConcession concession in studentConcession.LinkedConcessions)
			{
				documentUploadSuccessful &= DocumentManagement.UploadDocuments(concession.Documents);
			}
			return documentUploadSuccessful;
		}

		/// <summary>
		/// Documents of all concessions are gathered into one parameter, rendered with Document's
		/// column names.
		/// </summary>
		private string concessionDocumentsInXML()
		{
		   	DatabaseXMLParameter documentXMLdata = new DatabaseXMLParameter();
			
			foreach (LinkedConcession concession in studentConcession.LinkedConcessions)
			{
			   concession.Documents.GetSaveXMLContent(documentXMLdata);
			}
			return documentXMLdata.XMLContent(Document.GetXMLColumnNames());
		}
	}
}
