using System;
using System.IO;
using System.Data;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using SYMETRO.Processes;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Represents a process that implements all aspects of managing the document management machines.
	/// </summary>
	public class MaintainDocumentManagementServer : ProcessBase
	{
		public delegate void DMSUnavailable();
		public DMSUnavailable DMSUnavailableDelegate;

		public delegate void FailedToUpload();
		public FailedToUpload FailedToUploadDelegate;

		/// <summary>
		/// Constructor initialises the document server and the document repository.
		/// </summary>
		public MaintainDocumentManagementServer()
		{
		}

		/// <summary>This is where we keep a list of orphaned links</summary>
		private Documents orphanedLinks = new Documents();
		/// <summary>This is where we keep a list of orphaned documents</summary>
		private OrphanedDocuments orphanedDocuments = new OrphanedDocuments();
		/// <summary>
		/// This class implements the pseudo attibutes for filtering document creation times
		/// </summary>
		private SYMETRO.Entities.DocDateRange daterange = new SYMETRO.Entities.DocDateRange();

			
		/// <summary>
		/// Is raised when orphaned documents have been sucessfully associated with links
		/// </summary>
		public event EventHandler OrphanedDocumentsAttached;



		/// <summary>
		/// Read only property for the orphaned links held by this instance
		/// </summary>
		public Documents OrphanedLinks
		{
			get{return orphanedLinks;}
		}

		/// <summary>
		/// Read only property for the orphaned documents held by this instance
		/// </summary>
		public OrphanedDocuments OrphanedDocuments
		{
			get{return orphanedDocuments;}
		}

		/// <summary>
		/// Gets/Sets the date range to filter the orphaned document list and removes non-conforming orphaned document in the set
		/// </summary>
		public SYMETRO.Entities.DocDateRange orphanDocumentDateRange 
		{
			get{return daterange;}
			set{daterange = value;}
		}
		
        /// <summary>
        /// Scan for documents which have links but are missing from the document 
        /// storage system.
        /// </summary>
		public void ScanForOrphanedLinks()
		{
			PopulateOrphanedLinks();
		}


		/// <summary>
		/// This method scans the document repository, making a note of those documents 
		/// which have no links inside the databse. Those which do have links are ignored
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_MaintainDocumentManagementServer_browse_document_links")]
		public void ScanForOrphanedDocuments()
		{
			DocumentServers documentServers = new DocumentServers();
			
			// Test if there are any document servers available and return if there aren´t any
			if(false == documentServers.Ping())
			{
				// Throws a NullReferenceException if no handler has been assigned, and the same
				// holds for every call of this delegate.
				DMSUnavailableDelegate();
				return;
			}

			// Clear all potential stored orhpans
			orphanedDocuments.Clear();

			// Retrieve the locally stored list of attachments and the list 
			// of files per each document service
			
			// There's no need to scan for any docuemnts if there are no
			// Document Management Servers available
			if(documentServers.ServerCount > 0)
			{
				// Retrieve the list of known links
				DataSet attachmentsDS = browseDocumentLinks();
				// Table 0 holds the link names from the database and table 1 the file names passed
				// as files to ignore.
				StringCollection attachmentsCollection = new StringCollection();

				foreach (DataRow dR in attachmentsDS.Tables[0].Rows)
				{
					attachmentsCollection.Add(dR["attachment_name"].ToString());
				}

				// Retrieve the files from each server
				string[] tempAttachments = new string[attachmentsCollection.Count];
				attachmentsCollection.CopyTo(tempAttachments, 0);

				StringCollection dataFilesCollection = new StringCollection();
				foreach (DataRow dataRow in attachmentsDS.Tables[1].Rows)
				{
					dataFilesCollection.Add(dataRow["file__name"].ToString());
				}

				// Convert to a string[] to pass in a call to GetOrhpanedDocuments
				string[] tempDataFiles = new string[dataFilesCollection.Count];
				dataFilesCollection.CopyTo(tempDataFiles, 0);

				// Both lists are sent to every server, which returns only the files matching
				// neither list.
				string[] docInfos = documentServers.GetOrphanedDocuments(tempAttachments, tempDataFiles);

				if(docInfos.Length > 0)
				{
					constructOrphanedDocumentsCollection(docInfos);
				}
			}
		}

		/// <summary>
		/// Populate the ocllection of orhpaned documents which have no links
		/// </summary>
		/// <param name="docInfos">The raw data of the orphaned documents</param>
		private void constructOrphanedDocumentsCollection(string[] docInfos)
		{
			OrphanedDocumentInformation orphanedInfo ;
			OrphanedDocument orphanedDocument;

			foreach (string docInfo in docInfos)
			{
				// Construct OrphanedDocumentInformation
				orphanedInfo = new OrphanedDocumentInformation(docInfo);

				// Construct OrphanedDocument
				orphanedDocument = new OrphanedDocument(orphanedInfo);
				orphanedDocument.ClearChangeFlags();


				// The range filter applies only when either bound is set; with one bound empty the
				// matching Date property is compared as it stands.
				if( orphanDocumentDateRange.StartDateAttribute.ToString() != "" ||
					orphanDocumentDateRange.EndDateAttribute.ToString() != "")
				{
					if(orphanedInfo.CreationTime.Date < orphanDocumentDateRange.StartDate) continue;
					if(orphanedInfo.CreationTime.Date > orphanDocumentDateRange.EndDate) continue;
				}

				// Add the orphaned document to the collection
				orphanedDocuments.Add(orphanedDocument);

			}
		}

		/// <summary>
		/// Populate the browseDS Data Set, which stores the result of the dynamic SQL
		/// query in runtime
		/// </summary>
		private DataSet browseDocumentLinks()
		{
			IDbCommand cmdBrowseLinks = createDatabaseCommandFromAttribute();

			// The same date range filters both the database browse and the server-side
			// creation-time filter.
			addCommandParameter(cmdBrowseLinks, "@StartDate", orphanDocumentDateRange.StartDateAttribute);
			addCommandParameter(cmdBrowseLinks, "@EndDate", orphanDocumentDateRange.EndDateAttribute);

			cmdBrowseLinks.CommandType = CommandType.StoredProcedure;

			return Cache.CurrentDatabase.RetrieveDataSet(cmdBrowseLinks);
 		}

		/// <summary>
		/// Populate the collection of orphaned links, which have no document stored
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_MaintainDocumentManagementServer_browse_document_links")]
		private void PopulateOrphanedLinks()
		{
			DocumentServers documentServers = new DocumentServers();
			
			// Test if there are any document servers available
			if(false == documentServers.Ping())
			{
				// Like the other scans this returns, so no link is reported as orphaned while
				// no server answers.
				DMSUnavailableDelegate();
				return;
			}

			// There's no need to scan for any docuemnts if there are no
			// Document Management Servers available
			if(documentServers.ServerCount > 0)
			{
				// Clear all potential stored orhpans
				orphanedLinks.Clear();

				// Retrieve the locally stored list of attachments and the list 
				// of files per each document service
				DataSet attachmentsDS = browseDocumentLinks();

				foreach (DataRow dataRow in attachmentsDS.Tables[0].Rows)
				{
					// One existence query per link, so the cost grows with the number of links
					// times the search cost.
					if(false == documentServers.FileExists(dataRow["attachment_name"].ToString()))
					{
						orphanedLinks.Add(new Document(dataRow));
					}
				}

				// Clear all entities
				orphanedLinks.ClearChangeFlags();
			}
		}

		/// <summary>
		/// This method deletes all the Links in orphanedLinks
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_save_documents_710")]
		public void DeleteOrphanedLinks()
		{
			// Delete orphaned links only if there are any
			if(orphanedLinks.Count > 0)
			{
				// Create XML for the pending deletions
				IDbCommand cmdDeleteOrphanedLinks;

				cmdDeleteOrphanedLinks = createDatabaseCommandFromAttribute();
				cmdDeleteOrphanedLinks.CommandType = CommandType.StoredProcedure;

				// The content of the XML, including the marks telling the procedure to delete,
				// comes from the link entities as GetSaveXMLContent builds them.
				DatabaseXMLParameter docsXML = new DatabaseXMLParameter();
				orphanedLinks.GetSaveXMLContent(docsXML);

				addCommandParameter(
					cmdDeleteOrphanedLinks, 
					"@documents_XML",
					docsXML.XMLContent(Document.GetXMLColumnNames()));

				Cache.CurrentDatabase.ExecuteNoResult(cmdDeleteOrphanedLinks);
			}
		}

		/// <summary>
		/// This method attaches the orphaned documents selected prior to the calling of 
		/// this method to well known links in the database. This method also calls 
		/// ScanForOrphanedDocuments to update the internal list of orphaned documents
		/// to reflect the newly created attachments
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_save_documents_710")]
		public void AttachOrphanedDocuments()
		{
			DocumentServers documentServers = new DocumentServers();

			// Test if there are any document servers available and return if there aren´t any
			if(false == documentServers.Ping())
			{
				DMSUnavailableDelegate();
				return;
			}


			foreach (OrphanedDocument orphan in orphanedDocuments)
			{
				// Only visible, selected orphans given a new name are recovered; other selected
				// orphans are still written to the database below.
				if(orphan.Visible && orphan.Selected == true && orphan.NewAttachmentName != string.Empty)
				{
					// Normalise file extension as the NewAttachmentName may contain one
					// and previously we would end up with
					// filename.doc.doc (for example);
					string docFolder = DocumentManagement.MySYMETRODocumentsFolder + 
						@"\Recovered Documents";
					
					if (!Directory.Exists(docFolder))
					{
						Directory.CreateDirectory(docFolder);
					}
					
					// The extension is taken from the stored name so the new name is not doubled
					// as in name.doc.doc.
					string docExtension = Path.GetExtension(orphan.AttachmentName);
					string tempFileName = docFolder + @"\" + orphan.NewAttachmentName+docExtension;

					// The result is not checked; a failed download leaves no usable local file,
					// and the upload that follows then fails and stops the run.
					documentServers.DownloadFile(orphan.AttachmentName,tempFileName);

					string storedFilename = "";

					// The file is re-uploaded under a new unique name so the stored name differs
					// from the orphan's old one.
					if(false == documentServers.UploadFile(tempFileName, out storedFilename))
					{
						// Orphans handled before this one have been moved on the servers but their
						// links are never saved, because the method returns before the database
						// write.
						FailedToUploadDelegate();

						// Cannot guarantee deleting temp file, 
						// do not attempt to delete orphan from source as we may lose it
						return;
					}


					// The old copy is deleted only after the new upload has succeeded, so a
					// failure never leaves the file without a copy.
					documentServers.Delete(orphan.AttachmentName);

					orphan.LocalFilename = "";
					orphan.AttachmentName = storedFilename;
				}
			}

			if(orphanedDocuments.Count > 0)
			{
				IDbCommand cmdAttachOrphanedDocuments;

				cmdAttachOrphanedDocuments = createDatabaseCommandFromAttribute();
				cmdAttachOrphanedDocuments.CommandType = CommandType.StoredProcedure;

				DatabaseXMLParameter docsXML = new DatabaseXMLParameter();
				foreach (OrphanedDocument orphan in orphanedDocuments)
				{
					if(orphan.Visible && orphan.Selected)
					{
						orphan.WriteXMLSaveParameter(docsXML);									
					}
				}

				addCommandParameter(
					cmdAttachOrphanedDocuments, 
					"@documents_XML",
					docsXML.XMLContent(Document.GetXMLColumnNames()));
				
				// Make a new list of orphaned documents by forcing ScanForOrphanedDocuments()
				if(Cache.CurrentDatabase.ExecuteNoResult(cmdAttachOrphanedDocuments))
				{
					// Rescanning rebuilds the orphan list, dropping the files that now have links.
					ScanForOrphanedDocuments();

					if(OrphanedDocumentsAttached != null)
					{
						OrphanedDocumentsAttached(this, new EventArgs());
					}
				}
			}
		}

		/// <summary>
		/// This method deletes the orphaned documents selected prior to the calling of 
		/// this method. Those orphaned documents not selected prior to the calling of this method
		/// are ignored and not deleted
		/// </summary>
		public void DeleteOrphanedDocuments()
		{
			DocumentServers documentServers = new DocumentServers();
			if(false == documentServers.Ping())
			{
				DMSUnavailableDelegate();
				return;
			}
			// There's no need to scan for any docuemnts if there are no
			// Document Management Servers available

			if(documentServers.ServerCount > 0)
			{
				foreach (OrphanedDocument orphan in orphanedDocuments)
				{
					// Needs all three conditions, and the existence check repeats the server
					// search that Delete then runs again.
					if(orphan.Selected == true 
						&& 
						orphan.State == DocumentState.Deleted && 
						documentServers.FileExists(orphan.AttachmentName) == true)
					{
						documentServers.Delete(orphan.AttachmentName);
					}
				}
			}
		}
	}
}
