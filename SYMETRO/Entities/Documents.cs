/*
 * A typed ArrayList of Document objects that loads rows from a DataTable and keeps only the ones
 * whose status lets them be seen. It then runs bulk operations over every item: defaults,
 * read-only, undo, change flags and XML content for saving. Clone and Assign copy each document
 * through Document.Clone. The class is also its own IComparer, so Sort orders items by
 * modification date, newest first.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Collections;
	using System.Data;

	/// <summary>
	/// Defines a container of Document objects.
	/// </summary>

	public class Documents : ArrayList, ICloneable, IComparer
	{
		public ValidationErrors Errors
		{
			get {return errors;}
		}

		private ValidationErrors errors = new ValidationErrors();
	
		public Documents()
		{
		}

		public Documents(DataTable t)
		{
			Populate(t);
		}

		/// <summary>
		/// Populates the collection from a provided DataTable
		/// </summary>
		/// <param name="t">Appropriately formatted table</param>
		public void Populate(DataTable t)
		{
			Populate(t, false);
		} 

		/// <summary>
		/// Clears the list first, and ends with ClearChangeFlags so that freshly loaded documents
		/// count as unchanged.
		/// </summary>
		public void Populate(DataTable t, bool anyViewUpdatePermitted)
		{
			Clear();
			if (t != null)
			{
				foreach (DataRow row in t.Rows)
				{
					// A missing column or a non-numeric value, including DBNull, whose ToString is
					// empty, is caught and becomes 0.
					int createdById;
					try
					{
						createdById = int.Parse(row["created_by_id"].ToString());
					}
					catch
					{
						createdById = 0;
					}

					int documentId;
					try
					{
						documentId = int.Parse(row["document_id"].ToString());
					}
					catch
					{
						documentId = 0;
					}

					int statusId;
					try
					{
						statusId = int.Parse(row["document_status_id"].ToString());
					}
					catch
					{
						statusId = 0;
					}

					DocumentStatus status;
					// A row without a positive status id is treated as having the PUBLIC status.
					if (statusId > 0)
						status = (DocumentStatus) DocManagementCache.DocumentStatuss.ItemByID(statusId);
					else
						status = (DocumentStatus) DocManagementCache.DocumentStatuss.ItemByCode("PUBLIC");

					bool documentAvailable;
					// PUBLIC rows are always kept. CONFIDENTIAL rows are kept only when the cache
					// reports confidential documents as available, and PRIVATE rows only when
					// available for the creator; any other code drops the row. For example, a
					// PRIVATE row with created_by_id 42 is kept only if
					// IsPrivateDocumentAvailable(42) returns true.
					if (status.Code == "PUBLIC" 
						|| (status.Code == "CONFIDENTIAL" && DocManagementCache.AreConfidentialDocumentsAvailable()) 
						|| (status.Code == "PRIVATE" && DocManagementCache.IsPrivateDocumentAvailable(createdById)))
						documentAvailable = true;
					else
						documentAvailable = false;

					if (documentAvailable)
						Add(new Document(row, anyViewUpdatePermitted));
				}
			}
			ClearChangeFlags();
		}

		public void SetInformationDomain(InformationDomainEnum domain)
		{
			foreach (Document doc in this)
				doc.SetInformationDomain(domain);
		}


		#region Container methods

		/// <summary>
		/// These members hide the ArrayList ones with new, so they are reached only through
		/// references typed as Documents.
		/// </summary>
		public new int Add(Document document)
		{
			return base.Add(document);
		}

		public new void Insert(int index, Document document)
		{
			base.Insert(index, document);
		}

		public new void Remove(Document document)
		{
			base.Remove(document);
		}

		#endregion

		public void ApplyDefaults()
		{
			foreach (Document document in this)
			{
				// Only documents still in the New state receive defaults; loaded ones keep their
				// values.
				if (document.State == DocumentState.New)
					document.ApplyDefaults();
			}
		}

		public void SetReadOnly(bool isReadonly)
		{
			foreach (Document document in this)
				document.Readonly = isReadonly;
		}

		/// <summary>
		/// Returns the document with the ID
		/// </summary>
		/// <param name="documentID">document ID to lookup</param>
		/// <returns>Found document else null</returns>
		public Document ById(int documentID)
		{
			Document returnDocument = null;
			// Returns the first document with a matching ID, or null if none matches.
			foreach (Document document in this)
			{
				if (documentID == document.ID)
				{
					returnDocument = document;
					break;
				}
			}
			return returnDocument;
		}

		/// <summary>
		///  Returns a document whose AttachmentName matches the provided string
		/// </summary>
		/// <param name="attachmentName">filename to lookup in collection</param>
		/// <returns>document with attachmentName</returns>
		public Document ByAttachmentName(string attachmentName)
		{
			Document returnDocument = null;
			foreach (Document document in this)
			{
				// Uses an exact, case-sensitive string comparison and returns the first match, or
				// null if none matches.
				if (attachmentName == document.AttachmentName)
				{
					returnDocument = document;
					break;
				}
			}
			return returnDocument;
		}

		/// <summary>
		///  Returns a document whose LocalFilename matches the provided string
		/// </summary>
		/// <param name="filename">filename to lookup in collection</param>
		/// <returns>document with filename</returns>
		public Document ByFileName(string filename)
		{
			Document returnDocument = null;
			foreach (Document document in this)
			{
				if (filename == document.LocalFilename)
				{
					returnDocument = document;
					break;
				}
			}
			return returnDocument;
		}

		public new Document this[int index]
		{
			get
			{
				// The as cast yields null for an item that is not a Document.
				return base[index] as Document;
			}
		}

		public void GetSaveXMLContent(DatabaseXMLParameter param)
		{
			foreach (Document document in this)
			{
				// Documents that are not visible are left out of the save content.
				if (document.Visible == true)
					document.WriteXMLSaveParameter(param);
			}
		}

		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter param = new DatabaseXMLParameter();
			GetSaveXMLContent(param);
			return param.XMLContent(Document.GetXMLColumnNames());
		}

		public bool Changed()
		{
			// Stops at the first changed document.
			foreach (Document document in this)
			{
				if (document.Changed())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Undoes changes to documents.
		/// </summary>
		public virtual void UndoChanges()
		{
			// New documents are gathered and removed after the loop, because removing from an
			// ArrayList while enumerating it throws InvalidOperationException. Deleted documents
			// are set back to Updated before their attribute changes are undone.
			Documents removals = new Documents();
			foreach (Document document in this)
			{
				if (document.State == DocumentState.New)
					removals.Add(document);
				if (document.State == DocumentState.Deleted)
					document.State = DocumentState.Updated;
				document.UndoChanges();
			}

			foreach (Document document in removals)
				this.Remove(document);
		}

		/// <summary>
		/// Copy constructor. Assigns a new <see cref="Documents"/> instance 
		/// with the <paramref name="documents"/> values
		/// </summary>
		/// <param name="documents">Source <see cref="Documents"/></param>
		public void Assign(Documents documents)
		{
			Clear();
			foreach (Document document in documents)
			{
				// Adds clones, so later edits to this list do not touch the source documents.
				this.Add(document.Clone());
			}
		}

		public void ClearChangeFlags()
		{
			foreach (Document document in this)
			{
				document.ClearChangeFlags();
			}
		}

		#region ICloneable Members

		public override object Clone()
		{
			Documents docs = new Documents();
			docs.Assign(this);
			return docs;
		}

		#endregion

		#region IComparer Members

		int IComparer.Compare(object x, object y)
		{
			Document doc1 = x as Document;
			Document doc2 = y as Document;
			// A document with no modification date counts as dated today.
			DateTime doc1Date = doc1.ModificationDateAttribute.IsNull ? DateTime.Today : doc1.LastModificationDate;
			DateTime doc2Date = doc2.ModificationDateAttribute.IsNull ? DateTime.Today : doc2.LastModificationDate;
			// Returns 1 when x is older, which sorts in descending order: a document dated
			// yesterday comes after one dated today.
			if (doc1Date < doc2Date)
				return 1;
			else if (doc1Date > doc2Date)
				return -1;
			else
				return 0;
		}

		#endregion

		public override void Sort()
		{
			// Passes this object as the comparer, so sorting uses the date order above.
			base.Sort(this);
		}
	}
}
