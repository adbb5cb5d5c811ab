/*
 * Groups a main linked entity, an optional sub entity and a Documents list, and itself acts as an
 * IDocumentLinkedEntity by passing EntityType and ID through to the main entity. Documents it
 * creates name this wrapper as their owner and get the information domain stored at the time of
 * the call.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Defines a container of IDocumentLinkedEntity objects.
	/// This will wrap a list of entity documents
	/// </summary>
 
	public class DocumentLinkedEntitys : IDocumentLinkedEntity
    {
        InformationDomainEnum informationDomain;

        public IDocumentLinkedEntity MainEntity
        {
            get { return mainEntity;  }
            set { mainEntity = value; }
        }

        public IDocumentLinkedEntity SubEntity
        {
            get { return subEntity; }
            set { subEntity = value; }
        }

        public Documents Documents
        {
            get { return documents; }
        }

        /// <summary>
        /// Reads through mainEntity, so this and ID throw NullReferenceException until a main
        /// entity has been set.
        /// </summary>
        DocumentLinkedEntityType IDocumentLinkedEntity.EntityType
        {
            get { return mainEntity.EntityType; }
        }

        public int ID
        {
            get { return mainEntity.ID; }
        }

        public InformationDomainEnum InformationDomain
        {
            get { return informationDomain; }
            set { informationDomain = value; }
        }

        private IDocumentLinkedEntity mainEntity;
		private IDocumentLinkedEntity subEntity;
		/// <summary>
		/// Created once per wrapper and exposed without a setter, so every caller adds to this same
		/// list.
		/// </summary>
		private Documents documents = new Documents();

        public DocumentLinkedEntitys(IDocumentLinkedEntity context) 
        {
            mainEntity = context;
        }

		public DocumentLinkedEntitys(IDocumentLinkedEntity context, IDocumentLinkedEntity sub)
		{
			mainEntity = context;
			subEntity = sub;
		}

		/// <summary>
		/// Leaves mainEntity null; MainEntity must be assigned before ID or EntityType are read.
		/// </summary>
		public DocumentLinkedEntitys()
        {
        }

        public DocumentLinkedEntitys(int id, string typeCode)
        {
            mainEntity = new DocumentLinkedEntity(id, typeCode);
        }

        /// <summary>
        /// Uses the enum's default value unless InformationDomain was set before this call.
        /// </summary>
        public Document CreateNewDocument()
        {
            return new Document(this,informationDomain);
        }
	}
}
