/*
 * Loads, saves and logs the documents linked to one entity, using stored procedures on the current
 * database. The constructor that takes an entity loads at once. Loading fills the entity's own
 * documents and appends read-only assessment documents; for a PERSON entity it also appends
 * read-only profile documents. Change flags are cleared only after all of that. Save uploads file
 * content before writing document metadata as XML. The static permission flags are shared by every
 * instance and are set only by checkUserGroupPermission.
 */
using SYMETRO.Entities;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Open)]
    public sealed class ManageEntityDocuments : ProcessBase
    {
        /// <summary>
        /// Save calls this when the upload fails: true lets the metadata save go ahead, false
        /// aborts it. It must be assigned before any Save whose upload can fail.
        /// </summary>
        public delegate bool FailedToUpload();
        public FailedToUpload FailedToUploadDelegate;
        /// <summary>
        /// These flags only ever go from false to true in checkUserGroupPermission, so once set
        /// they stay set for the process.
        /// </summary>
        public static bool bschoolAdmin = false;
        public static bool bSeniorManagementTeam = false;
        public static bool bSenCoord = false;

        /// <summary>
        /// Filled by LoadDocumetLogDetails and read through DocLogs.
        /// </summary>
        private DocumentLogs documentLogs = new DocumentLogs(InformationDomainEnum.Login);
        private IDocumentLinkedEntity entity = null;

        /// <summary>
        /// Leaves entity null, so GetNewDocument returns null and only Save(Documents) and
        /// LoadDocumetLogDetails can be used.
        /// </summary>
        public ManageEntityDocuments()
        {
            DocManagementCache.Populate();
        }

        public ManageEntityDocuments(IDocumentLinkedEntity entity)
        {
            DocManagementCache.Populate();
            this.entity = entity;
            // Loads immediately, so entity and its EntityType must be non-null here.
            load();
        }

        public DocumentLogs DocLogs
        {
            get { return documentLogs; }
        }

        public void Reload()
        {
            load();
        }

        private void load()
        {
            Search();
            // Profile documents go into a separate holder with the same ID and kind "PROF", are
            // made read-only, and are then appended to the entity.
            if (entity.EntityType.CodeAttribute.Value == "PERSON")
            {
                DocumentLinkedEntity profileDocuments = new DocumentLinkedEntity(entity.ID, "PROF");
                SearchProfiles(profileDocuments);
                copyDocuments(profileDocuments, entity);
            }
            // Runs after every merge, so appended assessment and profile documents are part of the
            // loaded state rather than pending changes.
            entity.Documents.ClearChangeFlags();
        }

        private void copyDocuments(IDocumentLinkedEntity from, IDocumentLinkedEntity to)
        {
            // Adds each document reference to the target; nothing already in the target is
            // removed.
            foreach (Document d in from.Documents)
            {
                to.Documents.Add(d);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dm_pix_search_documents_730")]
        public void Search()
        {
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(EditDocumentServer));
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@context_id", entity.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@context_type", entity.EntityType.IDAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);

            // The procedure must return two tables: the entity's own documents first, then its
            // assessment documents.
            DataSet documents = Cache.CurrentDatabase.RetrieveDataSet(command);

            entity.Documents.Populate(documents.Tables[0]);

            // Assessment rows go through a temporary holder so they can be marked read-only before
            // being merged into the entity's collection.
            DocumentLinkedEntity assessmentDocuments = new DocumentLinkedEntity(entity.ID, "ASSESSMENT");
            assessmentDocuments.Documents.Populate(documents.Tables[1]);
            assessmentDocuments.Documents.SetReadOnly(true);
            copyDocuments(assessmentDocuments, entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dm_pix_get_profile_entity_documents_710")]
        public void SearchProfiles(IDocumentLinkedEntity documentLinkedEntity)
        {
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(EditDocumentServer));
            command.CommandType = CommandType.StoredProcedure;
            // Uses the holder's ID, which load sets to the entity's ID.
            DatabaseCommandCreator.addCommandParameter(command, "@entity_id", documentLinkedEntity.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);

            DataTable documents = Cache.CurrentDatabase.RetrieveDataTable(command);

            documentLinkedEntity.Documents.Populate(documents);
            documentLinkedEntity.Documents.SetReadOnly(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dm_pix_retrieve_log")]
        public void LoadDocumetLogDetails(int documentId)
        {
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(EditDocumentServer));
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@document_id", documentId);

            DataTable documents = Cache.CurrentDatabase.RetrieveDataTable(command);

            // The previous log contents are passed to Populate, always with the Login domain.
            documentLogs.Populate(InformationDomainEnum.Login, documents);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dm_pix_save_documents_710")]
        public void Save()
        {
            bool success = false;
            // If the upload fails, the delegate decides; if the upload succeeds, the delegate is
            // not called.
            if (!uploadDocuments())
            {
                success = FailedToUploadDelegate();
                if (!success)
                    return;
            }
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(EditDocumentServer));
            command.CommandType = CommandType.StoredProcedure;
            DatabaseXMLParameter documentsToSave = new DatabaseXMLParameter();
            // Serialises the entity's documents into the XML parameter; the command gets no entity
            // or user parameters.
            Entity.Documents.GetSaveXMLContent(documentsToSave);

            // The column names from Document.GetXMLColumnNames define the XML layout the procedure
            // reads.
            DatabaseCommandCreator.addCommandParameter(command, "@documents_XML", documentsToSave.XMLContent(Document.GetXMLColumnNames()));

            Cache.CurrentDatabase.ExecuteNoResult(command);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dm_pix_save_documents_710")]
        public void Save(Documents documentsToSave)
        {
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(EditDocumentServer));
            command.CommandType = CommandType.StoredProcedure;

            DatabaseXMLParameter documentsToSaveXML = new DatabaseXMLParameter();
            documentsToSave.GetSaveXMLContent(documentsToSaveXML);
            DatabaseCommandCreator.addCommandParameter(command, "@documents_XML", documentsToSaveXML.XMLContent(Document.GetXMLColumnNames()));

            Cache.CurrentDatabase.ExecuteNoResult(command);
        }

        public Document GetNewDocument()
        {
            // Stays null when the instance was built without an entity.
            Document doc = null;
            if (entity != null)
            {
                doc = entity.CreateNewDocument();
                
            }
            return doc;
        }

        public IDocumentLinkedEntity Entity
        {
            get { return entity; }
        }

        private bool uploadDocuments()
        {
            bool success = true;
            // success starts as true, so ANDing one result leaves it equal to that upload result.
            success &= DocumentManagement.UploadDocuments(Entity.Documents);
            return success;
        }

        public static void checkUserGroupPermission()
        {
            // A null or empty group list leaves all three flags unchanged.
            if (SYMETRO.Entities.DocManagementCache.docManagementGroups != null && SYMETRO.Entities.DocManagementCache.docManagementGroups.Count > 0)
            {
                foreach (DocManagementGroup grp in SYMETRO.Entities.DocManagementCache.docManagementGroups)
                {
                    // Group codes are matched by exact string comparison: "SchAdmin", "SenManTeam"
                    // and "SEN:Coord".
                    if (grp.BasegroupCodeAttribute.Value.ToString() == "SchAdmin")
                    {
                        bschoolAdmin = true;
                        Document doc = new Document();
                        doc.BSchoolAdminAttribute.Value = true;
                    }

                    if (grp.BasegroupCodeAttribute.Value.ToString() == "SenManTeam")
                        bSeniorManagementTeam = true;

                    if (grp.BasegroupCodeAttribute.Value.ToString() == "SenManTeam")
                        bSeniorManagementTeam = true;

                    if (grp.BasegroupCodeAttribute.Value.ToString() == "SEN:Coord")
                        bSenCoord = true;

                }
            }
        }
    }
}
