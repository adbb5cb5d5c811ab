/*
 * Holds process-wide static caches of document-management lookup data, built in one pass by
 * Populate from a DataSet whose tables are read by position. Populate relates the document-type
 * table to the type-permission table and builds two document-type collections, one with that
 * relation and one without. It then builds linked entity types, server definitions, statuses and
 * the user group permissions, and only then sets the Initialised flag. The properties and Get
 * methods just return these fields, so they are null until Populate has run. The watched, viewed
 * and offline desktop document lists are created empty at class load, and this class never
 * replaces them.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class DocManagementCache
    {
        private static Documents watchedDocuments = new Documents();
        private static Documents viewedDocuments = new Documents();
        private static Documents offlineDesktopDocuments = new Documents();
        /// <summary>
        /// Set to true only as the last step of Populate, so it stays false if any earlier step
        /// there throws.
        /// </summary>
        private static bool initialised = false;

        #region Cache table names

        /// <summary>
        /// The confidential code is looked up in Populate to deactivate that status for users who
        /// lack confidential view permission.
        /// </summary>
        public const string DOCUMENT_STATUS_PRIVATE = "PRIVATE";
        public const string DOCUMENT_STATUS_PUBLIC = "PUBLIC";
        public const string DOCUMENT_STATUS_CONFIDENTIAL = "CONFIDENTIAL";

        /// <summary>
        /// Positions of the tables inside the DataSet passed to Populate; the caller must supply
        /// the tables in this order.
        /// </summary>
        private const int TABLE_DOCUMENT_TYPES = 0;
        private const int TABLE_LINKED_DOCUMENT_TYPES = 1;
        private const int TABLE_SERVERS = 2;
        private const int TABLE_DOCUMENT_STATUS = 3;
        private const int TABLE_USER_PERMISSIONS = 4;
        private const int TABLE_DOCUMENT_TYPE_PERMISSIONS = 5;
        private const int TABLE_COUNT = 6;
        #endregion

        #region Cache entries

        private static DocumentTypes documentTypes;
        private static DocumentTypes documentTypesWithoutPermission;
        private static DocumentLinkedEntityTypes entityTypes;
        private static DocumentStatuss documentStatuss;
        public static DocManagementGroups docManagementGroups;
        private static DocumentServerDefinitionCollection documentServerDefinitions;

        public static Documents WatchedDocuments
        {
            get
            {
                return watchedDocuments;
            }
        }

        public static Documents ViewedDocuments
        {
            get
            {
                return viewedDocuments;
            }
        }

        public static Documents OfflineDesktopDocuments
        {
            get
            {
                return offlineDesktopDocuments;
            }
        }
        #endregion

        #region Cache Properties

        public static DocumentTypes DocumentTypes
        {
            get
            {
                return documentTypes;
            }
        }

        public static DocumentTypes DocumentTypesWithoutPermission
        {
            get
            {
                return documentTypesWithoutPermission;
            }
        }

        public static DocumentLinkedEntityTypes DocumentLinkedEntityTypes
        {
            get
            {
                return entityTypes;
            }
        }

        /// <summary>
        /// Return the same objects as the matching properties, typed as AbstractCollection.
        /// </summary>
        public static AbstractCollection GetDocumentTypes()
        {
            return DocumentTypes;
        }

        public static AbstractCollection GetDocumentTypesWithoutPermission()
        {
            return DocumentTypesWithoutPermission;
        }

        public static AbstractCollection GetLinkedEntityTypes()
        {
            return DocumentLinkedEntityTypes;
        }

        public static AbstractCollection GetDocumentStatus()
        {
            return DocumentStatuss;
        }

        public static DocManagementGroups DocManagementGroups
        {
            get
            {
                return docManagementGroups;
            }
        }

        public static bool Initialised
        {
            get
            {
                return initialised;
            }
        }

        /// <summary>
        /// Document server definitions
        /// </summary>
        public static DocumentServerDefinitionCollection ServerDefinitions
        {
            get
            {
                return documentServerDefinitions;
            }
        }

        public static DocumentStatuss DocumentStatuss
        {
            get
            {
                return documentStatuss;
            }
        }
        #endregion

        /// <summary>
        /// The relation name is fixed, so calling this twice with the same DataSet makes
        /// Relations.Add throw on the duplicate name.
        /// </summary>
        public static void Populate(DataSet dataSet)
        {
            // Relate the document type table and the document type permissions
            // table.
            DataRelation documentTypeToType =
                new DataRelation("DocumentTypePermissionRelation",
                dataSet.Tables[TABLE_DOCUMENT_TYPES].Columns["lookup_value_id"],
                dataSet.Tables[TABLE_DOCUMENT_TYPE_PERMISSIONS].Columns["lookup_value_id"]);
            // Adding the relation also adds the constraints that ADO.NET creates by default:
            // lookup_value_id must be unique in the document-type table, and each permission row
            // must match a type, or Add throws.
            dataSet.Relations.Add(documentTypeToType);

            // Both collections read the same table; only the first is given the permission
            // relation, and the second ignores permissions.
            documentTypes = new DocumentTypes(dataSet.Tables[TABLE_DOCUMENT_TYPES], documentTypeToType);
            documentTypesWithoutPermission = new DocumentTypes(dataSet.Tables[TABLE_DOCUMENT_TYPES]);
            entityTypes = new DocumentLinkedEntityTypes(dataSet.Tables[TABLE_LINKED_DOCUMENT_TYPES]);
            documentServerDefinitions = new DocumentServerDefinitionCollection(dataSet.Tables[TABLE_SERVERS]);

            documentStatuss = new DocumentStatuss(dataSet.Tables[TABLE_DOCUMENT_STATUS]);
            // Without confidential view rights, the CONFIDENTIAL status is marked inactive rather
            // than removed, so it stays in the collection; the item found by that code must be an
            // AbstractDataLookup or the cast throws.
            if (!AreConfidentialDocumentsAvailable())
            {
                  AbstractDataLookup lookup = (AbstractDataLookup)documentStatuss.ItemByCode(DOCUMENT_STATUS_CONFIDENTIAL);
                  lookup.ActiveAttribute.Value = false;
            }

            // Get the user permissions and cache them.
            docManagementGroups = new DocManagementGroups(
                InformationDomainEnum.CurrentState,
                dataSet.Tables[TABLE_USER_PERMISSIONS]);

            initialised = true;
        }

        /// <summary>
        /// Reads the current user's view permission for the confidential-documents domain from the
        /// shared Cache; Populate applies the answer once, while building the statuses.
        /// </summary>
        public static bool AreConfidentialDocumentsAvailable()
        {
            return Cache.InformationDomains.ViewPermitted(
                InformationDomainEnum.DocumentsViewConfidential);
        }

        /// <summary>
        /// Only the user that owns the document should be able to view it.
        /// </summary>
        /// <param name="ownerID">The owner of the document.</param>
        /// <returns>True if the user can view the document.</returns>
        public static bool IsPrivateDocumentAvailable(int ownerID)
        {
            // Decides by ID equality alone; no group or domain permission is checked.
            return Cache.CurrentUser.UserID == ownerID;
        }
    }
}
