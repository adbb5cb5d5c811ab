/*
 * Loads documents for a date range and saves them back. The constructor fills the lookup and
 * document-management caches. GetDocuments replaces the held collection from a stored procedure,
 * and Save first uploads the documents, then writes their XML inside a transaction. Save and Undo
 * work on the collection assigned by GetDocuments.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for ManageLeaversPrivateDocuments.
	/// </summary>
	public sealed class ManageLeaversPrivateDocuments : AbstractProcess
	{
		public ManageLeaversPrivateDocuments()
		{
			LookupCache.Populate();
			DocManagementCache.Populate();
		}

		private Documents m_Documents;

		public Documents Documents
		{
			get
			{
				return m_Documents;
			}
		}

	
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_ManageLeaversPrivateDocuments_GetDocuments")]
		public void GetDocuments(DateTime startDate, DateTime endDate)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			addCommandParameter(dbCommand, "@start_date", startDate);
			addCommandParameter(dbCommand, "@end_date", endDate);
	
			// Execute the command and load the documents
			DataTable docs = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

			// Each call builds a fresh collection, dropping any unsaved changes in the previous
			// one.
			m_Documents = new Documents();
			foreach (DataRow dr in docs.Rows)
			{
				m_Documents.Add(new Document(dr));
			}
		}
			
		/// <summary>
		/// Save the documents
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dm_pix_save_documents_710")]
		public bool Save()
		{
			bool success = false;

			string message = Cache.UserInterfaceLabel("Could not upload documents, save failed");

			// When the upload fails, the user sees a warning and Save returns false without any
			// database call.
			if (!DocumentManagement.UploadDocuments(m_Documents))
			{
				Cache.StatusMessage(message, UserMessageEventEnum.Warning);
				return success;
			}

			try
			{
				// now update the database
				IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;

				// remaining parameters
				addCommandParameter(dbCommand, "@documents_xml", m_Documents.GetSaveXMLContent()); 
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					// Commits only when ExecuteNoResult reports true. Otherwise the transaction is
					// disposed uncommitted. Any exception falls into the empty catch, leaving
					// success false, so the generic warning below is shown.
					if (Cache.CurrentDatabase.ExecuteNoResult(dbCommand, true))
					{
						success = true;
						transaction.Commit();
					}
				}
			}
			catch
			{
			}
			if (!success)
			{
				Cache.StatusMessage("Error saving documents", UserMessageEventEnum.Warning);
			}
			return success;
		}

		public void Undo()
		{
			m_Documents.UndoChanges();
		}
	}
}
