/*
 * Holds an entity that documents link to, identified by an integer id and a linked-entity type,
 * together with its documents and an information domain. It can be built from a data row, from the
 * first row of a table, from an id with a type code resolved through the document-management
 * cache, or from an id with a type object. CreateNewDocument hands this entity and its domain to a
 * new Document.
 */
using System.Data;
using SYMETRO;

namespace SYMETRO.Entities
{
	public class DocumentLinkedEntity : IDocumentLinkedEntity 
	{
		private IntegerAttribute id = new IntegerAttribute (1, InformationDomainEnum.Client);
		private EntityAttribute entityType = new EntityAttribute (InformationDomainEnum.Client, new AbstractCollectionReference (DocManagementCache.GetDocumentTypes), true);
		private Documents documents = new Documents ();
		private InformationDomainEnum informationDomain;

		public IntegerAttribute IDAttribute
		{
			get 
			{
				return id;
			}
		}

		public EntityAttribute EntityTypeAttribute
		{
			get 
			{
				return entityType;
			}
		}

		public int ID
		{
			get {return id.Value;}
			set {id.Value = value;}
		}

		public DocumentLinkedEntityType LinkedEntityType
		{
			get {return entityType.Value as DocumentLinkedEntityType;}
			set {entityType.Value = value;}
		}

		DocumentLinkedEntityType IDocumentLinkedEntity.EntityType
		{
			get
			{
				return LinkedEntityType;
			}
		}

		public InformationDomainEnum InformationDomain
		{
			get
			{
				return informationDomain;
			}
			set
			{
				informationDomain = value;
			}
		}

		public Documents Documents
		{
			get
			{
				return documents;
			}
		}

		public DocumentLinkedEntity()
		{
		}

		public DocumentLinkedEntity (DataRow row)
		{
			Populate (row);
		}

		public DocumentLinkedEntity (DataTable table)
		{
			// An empty table leaves id and type at their initial attribute values, and rows after
			// the first are ignored.
			if (table.Rows.Count > 0)
			{
				Populate (table.Rows[0]);
			}
		}

		public DocumentLinkedEntity (int id, string typeCode)
		{
			this.id.Value = id;
			// The two-argument form leaves the information domain at the enum's default value.
			LinkedEntityType = DocManagementCache.DocumentLinkedEntityTypes.GetEntityType (typeCode);
		}

		public DocumentLinkedEntity (int id, string typeCode, InformationDomainEnum informationDomain)
		{
			this.id.Value = id;
			LinkedEntityType = DocManagementCache.DocumentLinkedEntityTypes.GetEntityType (typeCode);
			this.informationDomain = informationDomain;
		}

		public DocumentLinkedEntity (int id, DocumentLinkedEntityType type)
		{
			this.id.Value = id;
			LinkedEntityType = type;
		}

		/// <summary>
		/// Only id and type are read from the row; the information domain keeps its current value.
		/// </summary>
		public void Populate (DataRow row)
		{
			SqlBinding.BindAttribute (row, "id", IDAttribute);
			SqlBinding.BindAttribute (row, "type", EntityTypeAttribute);
		}

		public Document CreateNewDocument ()
		{
			return new Document (this, informationDomain);
		}
	}
}
