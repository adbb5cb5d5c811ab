/*
 * Wraps a FeesDocuments collection as the attachment set of a fees email and exposes it through
 * IDocumentLinkedEntity. Populate loads the rows and fixes every document's type as read-only. The
 * XML getters hand the collection a fresh DatabaseXMLParameter. CreateNewDocument and
 * SetDocumentInfo build new FEES-type documents linked through the Type code. The size and count
 * methods total the non-deleted documents that have a local file.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	//---------------------------------------------------------------------------------	
	// The Fees Email attachments
	//---------------------------------------------------------------------------------	
    public class FeesEmailDocuments : IDocumentLinkedEntity
    {
        /// <summary>
        /// Used as the entity type code of the sub-entity on new documents; unless it is set, the
        /// empty string is used as it is.
        /// </summary>
        public string Type = "";
        protected FeesDocuments m_Documents = new FeesDocuments();

        public FeesEmailDocuments() {}

        public void Populate(DataTable data)
        {
            m_Documents.Populate(data);
            // The domain is set after Populate, so it applies to the documents that were just
            // loaded.
            m_Documents.SetInformationDomain(InformationDomainEnum.TranscriptEdit);
            foreach (FeesDocument fd in m_Documents)
			    fd.DocumentTypeAttribute.ReadOnly = true;
        }
        public string GetEmailAttachmentsDocumentXML()
        {
            DatabaseXMLParameter param = new DatabaseXMLParameter();
            m_Documents.GetSaveXMLContent(param);
            return param.XMLContent(Document.GetXMLColumnNames());
        }

        /// <summary>
        /// Uses FeesDocument's selected-documents column names, which pair with
        /// WriteXMLSelectedDocumentsSaveParameter rather than with Document's standard columns.
        /// </summary>
        public string GetSelectedEmailAttachmentsDocumentXML()
        {
            DatabaseXMLParameter param = new DatabaseXMLParameter();
            m_Documents.GetSelectedDocumentsSaveXMLContent(param);
            return param.XMLContent(FeesDocument.GetXMLSelectedDocumentsColumnNames());
        }

		public Document CreateNewDocument()
		{
			// Each linked entity uses the id -1. The collection is built with mainEntity and this
			// object, then its MainEntity is replaced by secondSubEntity, so the final main entity
			// is a separate NOTSPEC entity.
			DocumentLinkedEntity mainEntity = new DocumentLinkedEntity(-1, "NOTSPEC");
			DocumentLinkedEntity subEntity = new DocumentLinkedEntity(-1, Type);
			DocumentLinkedEntity secondSubEntity = new DocumentLinkedEntity(-1, "NOTSPEC");
			DocumentLinkedEntitys entities = new DocumentLinkedEntitys(mainEntity, this);
            entities.SubEntity = subEntity;
			entities.MainEntity = secondSubEntity;		
			Document newDocument = new Document(entities, InformationDomainEnum.TranscriptEdit);
			newDocument.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("FEES") as DocumentType;
            return newDocument;
		}

        /// <summary>
        /// Builds the same entity links as CreateNewDocument but creates a FeesDocument; whatever
        /// doc held before the call is discarded.
        /// </summary>
        public void SetDocumentInfo(ref FeesDocument doc)
        {
            DocumentLinkedEntity mainEntity = new DocumentLinkedEntity(-1, "NOTSPEC");
            DocumentLinkedEntity subEntity = new DocumentLinkedEntity(-1, Type);
            DocumentLinkedEntity secondSubEntity = new DocumentLinkedEntity(-1, "NOTSPEC");
            DocumentLinkedEntitys entities = new DocumentLinkedEntitys(mainEntity, this);
            entities.SubEntity = subEntity;
            entities.MainEntity = secondSubEntity;
            // doc is passed by reference, so the caller receives this new document.
            doc = new FeesDocument(entities, InformationDomainEnum.TranscriptEdit);
            doc.DocumentType = DocManagementCache.DocumentTypes.ItemByCode("FEES") as DocumentType;
        }

        #region IDocumentLinkedEntity Members

        int IDocumentLinkedEntity.ID
        {
            // Always returns 1, whatever documents are held.
            get { return 1; }
        }


        public Documents Documents
        {
            get { return m_Documents; }
        }

        public DocumentLinkedEntityType EntityType
        {
            // Looks up the NOTSPEC entity type in the cache on every call.
            get { return DocManagementCache.DocumentLinkedEntityTypes.GetEntityType("NOTSPEC"); }
        }

        #endregion
        /// <summary>
        /// Adds up SizeOfFile for non-deleted documents that have a local file, divides by 1024 and
        /// rounds up. For example, sizes 1000 and 1500 give 2500 / 1024 ≈ 2.44, which becomes 3.
        /// </summary>
        public double GetTotalAttachmentSize()
        {
            double size = 0;
            foreach (FeesDocument doc in m_Documents)
            {
                if (doc.LocalFilename != "")
                {
                    if ((doc.State != DocumentState.Deleted))
                    {
                        size += doc.SizeOfFile;
                    }
                }
            }
            return System.Math.Ceiling(size / 1024);
        }
        public int GetTotalAttachmentCount()
        {
            int count = 0;
            foreach (FeesDocument doc in m_Documents)
            {
                if (doc.LocalFilename != "")
                {
                    if ((doc.State != DocumentState.Deleted))
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Uses the same rounding as GetTotalAttachmentSize but counts only documents that are
        /// selected.
        /// </summary>
        public double GetSelectedAttachmentSize()
        {
            double size = 0;
            foreach (FeesDocument doc in m_Documents)
            {
                if (doc.LocalFilename != "")
                {
                    if ((doc.State != DocumentState.Deleted) && (doc.Selected))
                    {
                        size += doc.SizeOfFile;
                    }
                }
            }
            return System.Math.Ceiling(size / 1024);;
        }

        /// <summary>
        /// The count is made as an int and returned as a double.
        /// </summary>
        public double GetSelectedAttachmentCount()
        {
            int count = 0;
            foreach (FeesDocument doc in m_Documents)
            {
                if (doc.LocalFilename != "")
                {
                    if ((doc.State != DocumentState.Deleted) && (doc.Selected))
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
