/*
 * Holds the fees documents a user may see and turns them into save XML. Populate rebuilds the list
 * from a DataTable and keeps only the rows whose status passes the access checks in
 * DocManagementCache, then marks everything unchanged. The save methods write into a shared
 * DatabaseXMLParameter; the selected-documents variant writes only selected, non-deleted
 * documents. UndoChanges rolls back edits, and Clone and Assign copy the list one document at a
 * time through each document's Clone.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesDocuments : Documents
    {
        private ValidationErrors    errors = new ValidationErrors();
        public ValidationErrors Errors { get { return errors; } }
        public FeesDocuments() {}

        public FeesDocuments(DataTable t) :
            this()
        {
            Populate(t);
        }

        /// <summary>
        /// Marks each document whose AttachmentName equals the row's attachment_name as selected;
        /// other documents keep their current flag, and if several share the name, all of them are
        /// marked.
        /// </summary>
        public void SetSelected(DataRow r)
        {
            foreach (FeesDocument fd in this)
            {
                if (fd.AttachmentName == r["attachment_name"].ToString())
                    fd.Selected = true;
            }
        }

        public void Populate(DataTable t)
        {
            Clear();
            if (t != null)
            {
                // Both values are set again for each row, either by the parse or by the catch, so
                // no row inherits a value from the row before it.
                int createdById = 0;
                int statusId = 0;

                foreach (DataRow r in t.Rows)
                {
                    // A null column gives DBNull, whose ToString is empty, so int.Parse throws and
                    // the id becomes 0.
                    try
                    {
                        statusId = int.Parse(r["FeesDocument_status_id"].ToString());
                    }
                    catch
                    {
                        statusId = 0;
                    }
                    try
                    {
                        createdById = int.Parse(r["created_by_id"].ToString());
                    }
                    catch
                    {
                        createdById = 0;
                    }

                    // A status id of 0 means no usable value, so the row falls back to the PUBLIC
                    // status.
                    DocumentStatus status = statusId > 0 ? DocManagementCache.DocumentStatuss.ItemByID(statusId) as DocumentStatus : DocManagementCache.DocumentStatuss.ItemByCode("PUBLIC") as DocumentStatus;
                    // && binds tighter than ||, so each status is paired with its own check: a
                    // CONFIDENTIAL row is kept only when AreConfidentialDocumentsAvailable() is
                    // true, a PRIVATE row only when IsPrivateDocumentAvailable accepts its
                    // created_by_id, and any other status code drops the row.
                    bool addDocument = 
                        status.Code == "PUBLIC" ||
                        status.Code == "CONFIDENTIAL" && DocManagementCache.AreConfidentialDocumentsAvailable() ||
                        status.Code == "PRIVATE" && DocManagementCache.IsPrivateDocumentAvailable(createdById);
                    if (addDocument)
                        Add(new FeesDocument(r));
                }
            }
            // Runs after the loop, even when the table is null, so the loaded list starts with no
            // pending changes.
            ClearChangeFlags();
        }

        public void CalculateSizes()
        {
            foreach (FeesDocument document in this)
                document.CalculateSize();
        }

        /// <summary>
        /// Change flags are cleared before adding, so a document added here does not make Changed()
        /// return true.
        /// </summary>
        public int Add(FeesDocument FeesDocument)
        {
            FeesDocument.ClearChangeFlags();
            return base.Add(FeesDocument);
        }

        public void Insert(int index, FeesDocument FeesDocument)
        {
            base.Insert(index, FeesDocument);
        }
        public void Remove(FeesDocument FeesDocument)
        {
            base.Remove(FeesDocument);
        }
        public FeesDocument this[int index]
        {
            get
            {
                return base[index] as FeesDocument;
            }
        }

        public void GetSaveXMLContent(DatabaseXMLParameter param)
        {
            foreach (FeesDocument document in this)
            {
                // A document is skipped if its local filename or attachment name is empty.
                if ((document.LocalFilename != "") && (document.AttachmentName != ""))
                {
                    // A deleted document is written only when BFromDelete is set; a document in
                    // any other state is always written.
                    if (document.State == DocumentState.Deleted) 
                    {
                        if (document.BFromDelete)
                            document.WriteXMLSaveParameter(param);
                    }
                    else
                    {
                        document.WriteXMLSaveParameter(param);
                    }
                }
            }
        }

        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter param = new DatabaseXMLParameter();
            GetSaveXMLContent(param);
            return param.XMLContent(Document.GetXMLColumnNames());
        }

        /// <summary>
        /// Stops at the first changed document; an empty list returns false.
        /// </summary>
        public bool Changed()
        {
            bool ret = false;
            foreach(FeesDocument document in this)
            {
                if(document.Changed()) 
                {
                    ret=true;
                    break;
                }
            }
            return ret;
        }
            
        // restores the saved data for the object
        public virtual void UndoChanges()
        {
            // Documents to drop are gathered first, because removing them inside the foreach would
            // change the collection being enumerated.
            FeesDocuments deleteDocuments = new FeesDocuments();
            foreach(FeesDocument document in this)
            {
                if (document.State == DocumentState.New )
                    deleteDocuments.Add(document);
                // Documents marked deleted go back to Unchanged before their own UndoChanges runs;
                // documents that are still new are removed after the loop.
                if (document.State == DocumentState.Deleted )
                    document.State = DocumentState.Unchanged;
                document.UndoChanges();
            }
            foreach(FeesDocument document in deleteDocuments)
                Remove(document);
        }
            
            
        public void Assign(FeesDocuments FeesDocuments)
        {
            Clear();
            foreach(FeesDocument document in FeesDocuments)
                ((ArrayList)this).Add(document.Clone());
        }
            
        public void ClearChangeFlags()
        {
            foreach(FeesDocument document in this)
                document.ClearChangeFlags();
        }
               
        public void GetSelectedDocumentsSaveXMLContent(DatabaseXMLParameter param)
        {
            foreach (FeesDocument document in this)
            {
                if ((document.Selected) &&
                    (document.State != DocumentState.Deleted) &&
                    (document.LocalFilename != "") && (document.AttachmentName != ""))
                {
                    document.WriteXMLSelectedDocumentsSaveParameter(param);
                }
            }
        }

        /// <summary>
        /// The copy is a new FeesDocuments, so it starts with its own empty Errors list.
        /// </summary>
        public override object Clone()
        {
            FeesDocuments FeesDocuments = new FeesDocuments();
            FeesDocuments.Assign(this);
            return FeesDocuments;
        }
    }
}
