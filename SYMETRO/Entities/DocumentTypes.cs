namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Collections;

	/// <summary>
	/// Document Type Entity
	/// </summary>
	public class DocumentType : AbstractDataLookup
	{
        public static readonly string LookupTypeCode = "DOCTYPE";

        //Declare the Attributes specific to DocumentType
        private IntegerAttribute defaultInformationDomain = new IntegerAttribute(InformationDomainEnum.INFODOM_CURRENT_DATA);
        private string majorEntitycode = "";
		private DocumentTypePermissions documentTypePermissions;

        public IntegerAttribute DefaultInformationDomain
        {
            get { return defaultInformationDomain; }
        }
        public string MajorEntityCode
        {
            get { return majorEntitycode; }
        }

		/// <summary>
		/// Maximum constructor including document type permissions
		/// </summary>
		/// <param name="dataRow"></param>
		/// <param name="dataRelationPermissions"></param>
		public DocumentType (DataRow dataRow, DataRelation dataRelationPermissions)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);

			documentTypePermissions = new DocumentTypePermissions(dataRow, dataRelationPermissions);
			// Needs the permissions and the bound code and active flag, so it must run after both
			// are set.
			calcDefaultInfoDomain();
		}

        /// <summary>
        /// Minimum constructor
        /// </summary>
        /// <param name="dataRow"></param>
        public DocumentType(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
            SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
        }


        public DocumentType (DocumentType copyIt)
		{
			id.Value			= copyIt.id.Value;
			code.Value			= copyIt.code.Value;		((AbstractAttribute)code).IsNull			= ((AbstractAttribute)copyIt.code).IsNull; 
			description.Value	= copyIt.description.Value; ((AbstractAttribute)description).IsNull	= ((AbstractAttribute)copyIt.description).IsNull; 
			active.Value		= copyIt.active.Value;
			// Copies active's null flag too. Permissions and MajorEntityCode are not copied, so
			// the copy has no permissions and an empty MajorEntityCode.
			defaultInformationDomain.Value = copyIt.defaultInformationDomain.Value;		((AbstractAttribute)active).IsNull		= ((AbstractAttribute)copyIt.active).IsNull; 
		}

		/// <summary>
		/// setup the permited information domains and ex/import attribute for the document type
		/// </summary>
         private void calcDefaultInfoDomain()
         {
			InformationDomainEnum permittedInformationDomain = documentTypePermissions.DefaultInformationDomain();

			// A type stays active only if the current user may view its default information
			// domain.
			this.active.Value = this.active.Value && Cache.InformationDomains.ViewPermitted(permittedInformationDomain);
            this.defaultInformationDomain.Value = (int)permittedInformationDomain;
            this.majorEntitycode = code.Value;
         }
	}
	/// <summary>
    /// A document type information domain permisson
	/// </summary>
	public class DocumentTypePermission
	{
        private InformationDomainEnum informationDomainEnum;
        private bool isDefault;

        public InformationDomainEnum InformationDomainEnum
        {
            get { return informationDomainEnum; }
        }

        public bool IsDefault
        {
            get { return isDefault; }
        }

        public DocumentTypePermission(DataRow row)
        {
            populate(row);
        }

        private void populate(DataRow row)
		{
            // Reads by column position: column 1 is the domain number and column 2 is the default
            // flag.
            InformationDomainEnum informationDomainEnum = (InformationDomainEnum)int.Parse(row[1].ToString());

            // An undefined domain number falls back to INFODOM_CURRENT_DATA. Text that is not a
            // number makes int.Parse throw before this check.
            if (Enum.IsDefined(typeof(InformationDomainEnum), informationDomainEnum))
            {
                this.informationDomainEnum = informationDomainEnum;
            }
            else
            {
                this.informationDomainEnum = InformationDomainEnum.INFODOM_CURRENT_DATA;
            }

            // bool.Parse accepts only "True" or "False", ignoring case; anything else throws.
            isDefault = bool.Parse(row[2].ToString());
		}
	}

	/// <summary>
	/// A container of document type information domain permissons
	/// </summary>
	public class DocumentTypePermissions : ArrayList
	{
		//Constructor, which populates the list of permissions for this document type
        public DocumentTypePermissions(DataRow row, DataRelation dataRelationPermissions)
		{
			populate(row, dataRelationPermissions);
		}
		//populate method, fill in the list of permissions for this document type
		private void populate(DataRow row, DataRelation dataRelationPermissions)
		{
			//For each permission relating to this document type, create a new entity and add it to the list
			foreach (DataRow permissionRow in row.GetChildRows(dataRelationPermissions))
			{
				this.Add(new DocumentTypePermission(permissionRow));
			}
		}

		new public void Add(DocumentTypePermission documentTypePermission)
		{
			base.Add(documentTypePermission);
		}

        /// <summary>
        /// the last permission flagged as default gives the info domain, INFODOM_CURRENT_DATA if none is flagged
        /// </summary>
        /// <returns></returns>
        public InformationDomainEnum DefaultInformationDomain()
        {
            // If several permissions are flagged as default, the last one in the list wins.
            InformationDomainEnum retInformationDomainEnum = InformationDomainEnum.INFODOM_CURRENT_DATA;
            foreach (DocumentTypePermission o in this)
            {
                if (o.IsDefault)
                {
                    retInformationDomainEnum = o.InformationDomainEnum;
                }
            }
            return retInformationDomainEnum;
        }
	}

		/// <summary>
		/// Document types container
		/// </summary>
	public class DocumentTypes : AbstractCollection
	{
		public DocumentTypes()
		{
		}
		
		/// <summary>
		/// Load the collection with types and permitted info domainss
		/// </summary>
		/// <param name="tableTypes">Table of document type</param>
		/// <param name="dataRelationPermissions"></param>
		public DocumentTypes(DataTable tableTypes, DataRelation dataRelationPermissions)
       {
			// Types loaded here also get their permissions, the default domain check on active,
			// and MajorEntityCode.
			foreach (DataRow row in tableTypes.Rows)
			{
				Add(new DocumentType(row, dataRelationPermissions));
			}
		}

        /// <summary>
        /// Minimum constructor
        /// </summary>
        /// <param name="tableTypes">Table of document type</param>
        public DocumentTypes(DataTable tableTypes)
        {
            foreach (DataRow row in tableTypes.Rows)
            {
                Add(new DocumentType(row));
            }
        }


    }
}
