using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Process to Manage a List of Documents attached to an entity.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.None)]
	public sealed class ManageDocumentList : ProcessBase
	{

		/// <summary>
		/// Parameterless constructor used mainly for general enquiries.
		/// </summary>
		public ManageDocumentList()
		{
            // Loads the shared document management cache before any document is created or read.
            DocManagementCache.Populate();
		}

		/// <summary>
		/// Optional constructor should be passed an entity to manage documents for
		/// </summary>
		/// <param name="entity">Optional document entity.</param>
		public ManageDocumentList(IDocumentLinkedEntity entity)
		{
            DocManagementCache.Populate();
 			this.entity = entity;
		}

		private IDocumentLinkedEntity entity;

		/// <summary>
		/// Documents relating to an entity if any, else null.
		/// </summary>
		public Documents Documents
		{
			get
			{
				if(entity == null)
					return null;
				// The list belongs to the entity; this class keeps no copy.
				return entity.Documents;
			}
		}

		/// <summary>
		/// Allow process to create and link a document
		/// and return with the document for modification.
		/// </summary>
		/// <returns>Document to modify.</returns>
		public Document GetNewDocument()
		{
			Document document = null;

			if(entity != null)
			{
				// Null when no entity was given; the document is created by the entity and linked
				// to it.
				document = entity.CreateNewDocument();
			}
			
			return document;
		}

        /// <summary>
        /// Gets or sets the documents linked entity.
        /// </summary>
        public IDocumentLinkedEntity Entity
        {
            get
            {
                return this.entity;
            }
            set
            {
                this.entity = value;
            }
        }
	}
}
