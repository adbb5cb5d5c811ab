/*
 * Holds one document's metadata as attribute objects and tracks whether it is New, Updated,
 * Deleted or Unchanged. A document can be built with defaults for a linked entity, loaded from a
 * DataSet or DataRow, or rebuilt from an XML element that ToXml produced. setReadOnly recomputes
 * the read-only flags from information-domain permissions, the CONFIDENTIAL status and the
 * one-shot BFromDelete flag. The constructors, populate and WriteXMLSaveParameter call it, and so
 * does the InformationDomain setter. WriteXMLSaveParameter turns the current state into one row of
 * save parameters in the order given by paramNames. Assign and Clone copy values, flags and state
 * from another instance.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Instances sort by ID through IComparable, and Clone builds a fresh default instance and
	/// copies this one into it through Assign.
	/// </summary>
	public class Document: IComparable, ICloneable 
	{
		// Constructors and support methods
        public Document()
        {

            // Every document built through this constructor starts with the status whose code is
            // PUBLIC, looked up in the document-management cache.
            DocumentStatus = (DocumentStatus)DocManagementCache.DocumentStatuss.ItemByCode("PUBLIC"); // make PUBLIC the default
            LastModificationDate = DateTime.Now;
            // The setter of LastModifiedByID also calls UpdateState, so the state field is touched
            // during construction; the other constructors set state explicitly afterwards.
            LastModifiedByID = Cache.CurrentUser.UserID;
            readOnly.Value = false;
            // Unsaved documents get negative IDs (-1, then -2, and so on), which
            // WriteXMLSaveParameter uses to tell them apart from stored documents.
            ID = nextNewID;
            CreatedByID = Cache.CurrentUser.UserID;
            setDescription();
            BAuditLogUpdate = false;
        }

		public Document(IDocumentLinkedEntity link,InformationDomainEnum dom):this()
		{
			linkedEntities = new DocumentLinkedEntitys(link);
			InformationDomain = dom;
			// The InformationDomain setter has already called setReadOnly once; this second call
			// runs after linkedEntities is in place.
			setReadOnly();
			state = DocumentState.New;
		}

        public Document(DocumentLinkedEntitys links, InformationDomainEnum dom, bool anyViewUpdatePermitted)
            : this()
        {
            // This must be set before InformationDomain is assigned, because that setter calls
            // setReadOnly, and setReadOnly reads this flag to choose between the single-domain and
            // any-domain permission checks.
            _anyViewUpdatePermitted = anyViewUpdatePermitted;

            linkedEntities = links;
            InformationDomain = dom;
            setReadOnly();
            state = DocumentState.New;
        }

		public Document(DocumentLinkedEntitys links, InformationDomainEnum dom)
            : this(links, dom, false)
		{
		}

		/// <summary>
		/// This constructor does not chain to the default one, so there is no PUBLIC default
		/// status, no negative ID and no current-user creator; all of these come from the loaded
		/// row.
		/// </summary>
		public Document(DataSet ds)
		{
			populate(ds);
			setDescription();
		}

        public Document(DataRow row)
            : this(row, false)
        {
        }

        public Document(DataRow row, bool anyViewUpdatePermitted)
        {
            // This is set before populate, because populate calls setReadOnly, which depends on
            // it.
            _anyViewUpdatePermitted = anyViewUpdatePermitted;

            populate(row);
            setDescription();
        }

		public Document(XmlElement xmlElement)
		{
			// Each element read here with Item(0) must exist, or Item(0) returns null and the
			// InnerXml access throws; only ReadOnly is optional.
			id.Value				= Int32.Parse(xmlElement.GetElementsByTagName("Id").Item(0).InnerXml);
			// The date is stored as an OLE Automation double, the same form that ToXml writes with
			// ToOADate.
			LastModificationDate	= DateTime.FromOADate(Double.Parse(xmlElement.GetElementsByTagName("LastModificationDate").Item(0).InnerXml));
			attachmentName.Value	= xmlElement.GetElementsByTagName("AttachmentName").Item(0).InnerXml;
			localFilename			= xmlElement.GetElementsByTagName("LocalFilename").Item(0).InnerXml;
			note.Value				= xmlElement.GetElementsByTagName("Note").Item(0).InnerXml;
			summary.Value			= xmlElement.GetElementsByTagName("Summary").Item(0).InnerXml;
			// DocType holds only an ID, and the actual DocumentType object is resolved from the
			// cache.
			documentType.Value		= DocManagementCache.DocumentTypes.ItemByID(Int32.Parse(xmlElement.GetElementsByTagName("DocType").Item(0).InnerXml));
			encryptedFileName		= xmlElement.GetElementsByTagName("EncryptedFileName").Item(0).InnerXml;

			if (xmlElement.GetElementsByTagName("ReadOnly").Count > 0)
			{
				// The saved ReadOnly value goes into LocalReadOnly and not into Readonly, so it
				// describes the offline copy rather than the permission flags.
				LocalReadOnly = Boolean.Parse(xmlElement.GetElementsByTagName("ReadOnly").Item(0).InnerXml);
			}
			
			setReadOnly();
			setDescription();
		}

        /// <summary>
        /// Each read decrements the shared static counter and returns the new value. The first call
        /// gives -1 and the second gives -2, across all instances.
        /// </summary>
        private static int nextNewID
		{
			get
			{
				return lastNewID = lastNewID - 1;
			}
		}

		/// <summary>
		/// There are three steps, and each later step can override the earlier ones: first view
		/// permission on the information domain, then the CONFIDENTIAL status check for stored
		/// documents, and then the BFromDelete exception for the creator's own PRIVATE documents.
		/// </summary>
		private void	setReadOnly()
		{
			// normal readonly info doesn.t apply the readonly settings from the cache if the domain isn't viewable
			// hence set the attribute.readonly flags
			// first do the read attribute:
			if (!informationDomain.IsNull)
			{
				// true means if any read permission, false means just this domain	
				this.Readonly = !_anyViewUpdatePermitted ?
                    !Cache.InformationDomains.ViewPermitted(InformationDomain) :
                   !Cache.InformationDomains.AnyViewPermitted(InformationDomain);
			}
			else
			{
				// A document with no information domain is left editable by the first step.
				this.Readonly = false;
			}

			//now the classwide flag:
			// confidential logic
			if (DocumentStatus != null && createdByID != null && this.State != DocumentState.New && this.State != DocumentState.Deleted)
			{
				//if the document is created as 'CONFIDENTIAL' Status-tie it to its status for permission checking
				if (DocumentStatus.Code=="CONFIDENTIAL")
				{
					// For example, a stored CONFIDENTIAL document whose user lacks update
					// permission on ConfidentialDocs becomes read-only, even if the first step
					// left it editable.
					if (!_anyViewUpdatePermitted ?
						!Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.ConfidentialDocs) :
						!Cache.InformationDomains.AnyUpdatePermitted(InformationDomainEnum.ConfidentialDocs))
					{
						this.Readonly = true;
					}
				}
			}
			// The null checks test the attribute objects, not their values.
			if (BFromDelete && DocumentStatus != null && createdByID != null)
			{
				if (DocumentStatus.CodeAttribute.Value=="PRIVATE" && createdByID.Value==Cache.CurrentUser.UserID)
				{
					this.Readonly = false;
				}
				// BFromDelete is consumed here, so the PRIVATE-creator exception applies only to
				// the setReadOnly call that follows setting it.
				this.BFromDeleteAttribute.Value = false;
			}
		}

		protected virtual void populate(DataSet ds)
		{
			// Only the first row of the first table is used. Rows[0] throws when that table is
			// empty, and a DataSet with no tables leaves the object unpopulated with its state
			// untouched.
			if(ds.Tables.Count>0)
			{
				DataTable	catalog = ds.Tables[0];
				DataRow		row		= catalog.Rows[0];

				if(row != null)
				{
					populate(row);
				}

				state = DocumentState.Unchanged;
			}	
		}

		protected virtual void populate(DataRow row)
		{
			// Each BindAttribute call copies a named column of the row into the matching attribute
			// object.
			SqlBinding.BindAttribute(row,"information_domain"	,informationDomain);
			SqlBinding.BindAttribute(row,"document_id"			,id);			
			SqlBinding.BindAttribute(row,"Created_by_user_name"	,createdByName);
			SqlBinding.BindAttribute(row,"last_modified_by"		,lastModifiedByID);
			SqlBinding.BindAttribute(row,"document_status_id"	,documentStatus);			
			SqlBinding.BindAttribute(row,"last_modification_date",modificationDate);			
			SqlBinding.BindAttribute(row,"note"					,note);			
			SqlBinding.BindAttribute(row,"attachment_name"		,attachmentName);			
			SqlBinding.BindAttribute(row,"summary"				,summary);				
			SqlBinding.BindAttribute(row,"last_modified_login_name",lastModifiedByName);
			SqlBinding.BindAttribute(row,"document_type_id"		,documentType);	
			SqlBinding.BindAttribute(row,"created_by_id"		,createdByID);		
			SqlBinding.BindAttribute(row,"PublishedinSLG"		,sPublishedinSLG);

			// The bound last-modified ID is then marked null. WriteXMLSaveParameter sends the
			// current user's ID in that position regardless.
			lastModifiedByID.IsNull = true;

			// setReadOnly runs before state is set to Unchanged, so its confidential check sees
			// whatever state the object had before this call.
			setReadOnly();
			state = DocumentState.Unchanged;	
			// Clearing the change flags makes the values just bound the baseline, so Changed()
			// reports false until something is edited.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Visible
		{
			get
			{
				// The view check follows the same single-domain or any-domain choice as
				// setReadOnly.
				if (_anyViewUpdatePermitted)
                {
                    return Cache.InformationDomains.AnyViewPermitted(this.InformationDomain);
                }
	
				return Cache.InformationDomains.ViewPermitted(this.InformationDomain);
			}
		}
	
		public bool Deleted
		{
			get
			{
				return state == DocumentState.Deleted;		
			}
		}

		public string LocalFilename
		{
			get
			{
				return localFilename;
			}
			set
			{
				localFilename = value;
			}
		}

		public string EncryptedFileName
		{
			get
			{
				return encryptedFileName;
			}
			set
			{
				encryptedFileName = value;
			}
		}

        public bool BSchoolAdmin
        {
            get
            {
                return bschoolAdmin.Value;
            }
            set
            {
                bschoolAdmin.Value = value;
            }
        }
        public bool BFromDelete
        {
            get
            {
                return bFromDelete.Value;
            }
            set
            {
                bFromDelete.Value = value;
            }
        }

        public bool BAuditLogUpdate
        {
            get
            {
                return bAuditLogUpdate.Value;
            }
            set
            {
                bAuditLogUpdate.Value = value;
            }
        }

        public void WriteXMLSaveParameter(DatabaseXMLParameter parm)
        {
            // read-only checks
            setReadOnly();

            // Nothing is appended for a document the user cannot see or may not edit, so invisible
            // or read-only changes are silently not saved.
            if (this.Visible && !this.Readonly)
            {
                switch (state)
                {
                    case DocumentState.New:
                        // Values are appended in the order of paramNames. The main linked entity
                        // fills the context pair, and the sub-entity fills the entity pair, or the
                        // main entity again when there is no sub-entity.
                        parm.AppendData(
                            (int)this.State,
                            this.IDAttribute,
                            this.NoteAttribute,
                            this.SummaryAttribute,
                            this.AttachmentNameAttribute,
                            this.DocumentTypeAttribute,
                            this.InformationDomainAttribute,
                            (ModificationDateAttribute.IsNull ? null : this.LastModificationDate.ToString("s")),
                            Cache.CurrentUser.UserID,
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.ID : null),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.EntityType.IDAttribute : null),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null && this.linkedEntities.SubEntity != null) ?
                            this.linkedEntities.SubEntity.ID :
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.ID : null)),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null && this.linkedEntities.SubEntity != null) ?
                            this.linkedEntities.SubEntity.EntityType.IDAttribute :
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.EntityType.IDAttribute : null)),
                            this.CreatedByIDAttribute,
                            this.DocumentStatusAttribute,
                //added DocType&INfoDomain - these might have been updated
                            "1");  //for audit log update
                        break;
                    case DocumentState.Updated:
                        // In this branch state is Updated, so Changed() returns true and the
                        // audit-log flag is always set, which sends 1.
                        this.BAuditLogUpdate = this.BAuditLogUpdate || this.Changed();
                        parm.AppendData(
                            (int)this.State,
                            this.IDAttribute,
                            this.NoteAttribute,
                            this.SummaryAttribute,
                            this.AttachmentNameAttribute,
                            this.DocumentTypeAttribute,
                            this.InformationDomainAttribute,
                            (ModificationDateAttribute.IsNull ? null : this.LastModificationDate.ToString("s")),
                            Cache.CurrentUser.UserID,
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.ID : null),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.EntityType.IDAttribute : null),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null && this.linkedEntities.SubEntity != null) ?
                            this.linkedEntities.SubEntity.ID :
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.ID : null)),
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null && this.linkedEntities.SubEntity != null) ?
                            this.linkedEntities.SubEntity.EntityType.IDAttribute :
                            ((this.linkedEntities != null && this.linkedEntities.MainEntity != null) ? this.linkedEntities.MainEntity.EntityType.IDAttribute : null)),
                            this.CreatedByIDAttribute,
                            this.DocumentStatusAttribute,
                            this.BAuditLogUpdate ? 1 : 0);
                        break;
                    // Only the state and the ID are sent for a deletion, and an ID of zero or
                    // below marks a document that was never stored, so nothing is appended for it.
                    case DocumentState.Deleted:
                        //they may have created and deleted the doc at the same time - if so we should just ignore it
                        if (id.Value > 0)
                            parm.AppendData(
                                (int)this.State,
                                this.ID,
                                null, null, null, null, null, null, null,
                                null, null, null, null, null, null);
                        break;
                }
            }
        }

		public static string[] GetXMLColumnNames()
		{
			// The names are in the same order as the values WriteXMLSaveParameter appends for New
			// and Updated documents.
			return paramNames;
		}

		int	IComparable.CompareTo(Object obj)
		{
			// The argument is cast without a check, so a non-Document argument throws
			// InvalidCastException. For example, IDs 5 and 9 give -1, and 9 and 5 give 1.
			return ( this.ID == ((Document) obj).ID) ? 0 :
				(this.ID < ((Document) obj).ID) ? -1 : 1;
		}

        // Attribute accessors
        public IntegerAttribute IDAttribute
        {
            get
            {
                return id;
            }
        }

        public IntegerAttribute LastModifiedByIDAttribute
        {
            get
            {
                return lastModifiedByID;
            }
        }

        public StringAttribute LastModifiedByNameAttribute
        {
            get
            {
                return lastModifiedByName;
            }
        }

        public IntegerAttribute InformationDomainAttribute
        {
            get
            {
                // A stored domain of 0 falls back to the document type's default domain attribute,
                // so the save row carries that domain instead of 0.
                if (informationDomain.Value == 0 && !documentType.IsNull)
                {
                    return DocumentType.DefaultInformationDomain;
                }

                return informationDomain;
            }
        }

        public StringAttribute NoteAttribute
        {
            get
            {
                return note;
            }
        }

        public StringAttribute AttachmentNameAttribute
        {
            get
            {
                return attachmentName;
            }
        }

        public StringAttribute SummaryAttribute
        {
            get
            {
                return summary;
            }
        }

        public DateTimeAttribute ModificationDateAttribute
        {
            get
            {
                return modificationDate;
            }
        }
        public EntityAttribute DocumentTypeAttribute
        {
            get
            {
                return documentType;
            }
        }

        public BoolAttribute ReadOnlyAttribute
        {
            get
            {
                return readOnly;
            }
        }

        public IntegerAttribute CreatedByIDAttribute
        {
            get
            {
                return createdByID;
            }
        }

        public StringAttribute CreatedByNameAttribute
        {
            get
            {
                return createdByName;
            }
        }
        public EntityAttribute DocumentStatusAttribute
        {
            get
            {
                return documentStatus;
            }
        }

        public BoolAttribute BSchoolAdminAttribute
        {
            get
            {
                return bschoolAdmin;
            }
        }
        public BoolAttribute BFromDeleteAttribute
        {
            get
            {
                return bFromDelete;
            }
        }

        public BoolAttribute BAuditLogUpdateAttribute
        {
            get
            {
                return bAuditLogUpdate;
            }
        }

        public StringAttribute PublishedINSLGAttribute
        {
            get
            {
                return sPublishedinSLG;
            }
        }

        public int ID
        {
            get
            {
                return id.Value;
            }
            set
            {
                // UpdateState runs first, so any ID change on a stored document marks it Updated.
                UpdateState();
                id.Value = value;
            }
        }

        public string Note
        {
            get
            {
                return note.Value;
            }
            set
            {
                UpdateState();
                note.Value = value;
            }
        }

        /// The inf domain is set to 0 when it has no value - UNKNOWN_INFORMATION_DOMAIN otherwise it
        /// corresponds to ABSENCE_DOCUMENTS, 
        public InformationDomainEnum InformationDomain
        {
            get
            {
                // A stored integer that is not a defined enum value is reported as
                // UNKNOWN_INFORMATION_DOMAIN instead of as an undefined enum value.
                InformationDomainEnum testInfDomain;
                testInfDomain = (InformationDomainEnum)informationDomain.Value;
                if (!Enum.IsDefined(typeof(InformationDomainEnum), testInfDomain))
                    return InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN;
                else
                    return testInfDomain;
            }
            set
            {
                // An undefined value is stored as 0. The setter does not call UpdateState, but it
                // recalculates the read-only flags for the new domain.
                informationDomain.Value = (!Enum.IsDefined(typeof(InformationDomainEnum), value) ? 0 : (int)value);
                setReadOnly();
            }
        }

        public string AttachmentName
        {
            get
            {
                return attachmentName.Value;
            }
            set
            {
                UpdateState();
                attachmentName.Value = value;
            }
        }

        public string Summary
        {
            get
            {
                return summary.Value;
            }
            set
            {
                UpdateState();
                // Surrounding spaces are trimmed before storing, so a null value throws here.
                summary.Value = value.Trim(); // just taking out the leading and trailing spaces
            }
        }

        // The requirement for lastModificationDate not being null is being deferred to after the initial version but will eventually appear in Document
        public DateTime LastModificationDate
        {
            get
            {
                return modificationDate.Value;
            }
            set
            {
                UpdateState();
                modificationDate.Value = value;
            }
        }

        public string LastModifiedByName
        {
            get
            {
                return lastModifiedByName.Value;
            }
        }

        public int LastModifiedByID
        {
            // This property is write-only, and only the constructor sets it.
            set
            {
                UpdateState();
                lastModifiedByID.Value = value;
            }
        }

        public DocumentType DocumentType
        {
            get
            {
                return documentType.Value as DocumentType;
            }
            set
            {
                // DocumentType and DocumentStatus do not call UpdateState, so their changes show
                // only through the attribute change flags that Changed() checks.
                documentType.Value = value;
            }
        }
        public DocumentStatus DocumentStatus
        {
            get
            {
                return documentStatus.Value as DocumentStatus;
            }
            set
            {
                documentStatus.Value = value;
            }
        }

        public bool Readonly
        {
            get
            {
                return readOnly.Value;
            }
            set
            {
                //not a persistence flag - at present only by workflow usage
                readOnly.Value = value;
                // The flag is pushed down to the editable attributes so that their own ReadOnly
                // settings follow it.
                attachmentName.ReadOnly = value;
                summary.ReadOnly = value;
                note.ReadOnly = value;
                documentType.ReadOnly = value;
                // The ID attribute becomes read-only whatever value is given.
                id.ReadOnly = true;
                lastModifiedByName.ReadOnly = value;
                createdByName.ReadOnly = value;
                documentStatus.ReadOnly = value;
            }
        }

        public int CreatedByID
        {
            set
            {
                createdByID.Value = value;
            }
        }

        public string CreatedByName
        {
            get
            {
                return createdByName.Value;
            }
        }
        public string PublishedinSLG
        {
            get
            {
                return sPublishedinSLG.Value;
            }
            set
            {
                sPublishedinSLG.Value = value;
            }
        }
        public DocumentLinkedEntitys LinkedEntities
        {
            get
            {
                return linkedEntities;
            }
            set
            {
                linkedEntities = value;
            }

        }

        // Implement State Pattern
        public void UpdateState()
        {
            // A New document stays New; any other state, Deleted included, becomes Updated.
            if (state != DocumentState.New)
            {
                state = DocumentState.Updated;
            }
        }
        public DocumentState State
        {
            get
            {
                return state;
            }
            set
            {
                // Assignments are ignored when the document is not visible to the current user, so
                // Delete has no effect on such a document.
                if (this.Visible)
                {
                    state = value;
                }
            }
        }

        // Just used by the offline functionality
        public void ApplyDefaults()
        {
            // linkedEntities, its MainEntity and DocumentType must all be non-null. The link is
            // rebuilt from the main entity's ID and the type's major entity code.
            linkedEntities = new DocumentLinkedEntitys(new DocumentLinkedEntity(linkedEntities.MainEntity.ID, this.DocumentType.MajorEntityCode));
        }

        public virtual void ResetState()
        {
            state = DocumentState.Unchanged;
        }
        public void Delete()
        {
            this.State = DocumentState.Deleted;
        }

		/// <summary>
		/// Checks the file extension and passes if the file is valid to be added as Doc to SYMETRO else throws a validation error
		/// </summary>
		private bool validateFileExtension(ValidationErrors errors)
		{
			// Each entry includes the leading dot, because FileInfo.Extension returns the last
			// extension with its dot.
			string[] strInvalidExtension = {".exe", ".com", ".vbs",".dll",".bat"};
			
			// A null or empty local file name passes without checks.
			if (this.LocalFilename != null && "" != localFilename )
			{
				FileInfo oInfo = new FileInfo(this.LocalFilename);
				foreach(string ext in strInvalidExtension)
				{
					// The comparison ignores case and looks only at the last extension.
					// "report.pdf.EXE" gives ".EXE" and is rejected, while "setup.exe.txt" gives
					// ".txt" and passes.
					if (String.Compare(oInfo.Extension, ext,true) == 0)
					{
						errors.Add(new ValidationError("This type of file cannot be uploaded","",null));
						return false;
					}
				}
			}
			return true;
		}

		public bool Valid()
		{
			// The error list is cleared first, so after a call it holds only the errors from this
			// validation.
			ValidationErrors.Clear();
			bool result = AbstractAttribute.Valid(this,ValidationErrors);

			if(result)
			{
				// The extension is checked only when the attributes are already valid, so at most
				// one extension error is added.
				result = validateFileExtension(this.ValidationErrors);
			}

			return result;
		}

		public bool IsOffline()
		{
			// A document counts as offline when the cache of watched documents holds one with the
			// same attachment name.
			if(DocManagementCache.WatchedDocuments.ByAttachmentName(AttachmentName) != null)
			{
				return true;
			}

			return false;
		}

		public bool IsReadOnlyOffline()
		{
			Document oWatchedDoc = DocManagementCache.WatchedDocuments.ByAttachmentName(AttachmentName);
			// This reads the watched copy's LocalReadOnly, not this instance's.
			return (oWatchedDoc != null && oWatchedDoc.LocalReadOnly==true);
		}

		public bool Changed()
		{
			bool		changed;

			// Any attribute change or any state other than Unchanged counts as a change, so a New
			// or Deleted document is always reported as changed.
			changed =	AbstractAttribute.Changed(this) || state != DocumentState.Unchanged; 

			return changed;
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);			
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);

			// Only Updated falls back to Unchanged; New and Deleted keep their state after
			// attribute values are reverted.
			if(state == DocumentState.Updated)
			{
				state = DocumentState.Unchanged;
			}
		}

		public void Assign(Document document)
		{
			DoAssign(document);
		}

		/// <summary>
		/// This copies values, null flags, read-only flags and state from the source document. It
		/// also updates the source itself: the source gets a fresh modification date when changed,
		/// and it is promoted to Updated.
		/// </summary>
		protected virtual void DoAssign(Document document)
		{
			id.Value							= document.id.Value;
			id.IsNull							= document.id.IsNull;
			
			lastModifiedByID.Value				= document.lastModifiedByID.Value;
			lastModifiedByID.IsNull				= document.lastModifiedByID.IsNull;
			lastModifiedByName.Value			= document.lastModifiedByName.Value;
			lastModifiedByName.IsNull			= document.lastModifiedByName.IsNull;

			informationDomain.Value				= document.informationDomain.Value;
			informationDomain.IsNull			= document.informationDomain.IsNull;

			summary.Value						= document.summary.Value;
			summary.IsNull						= document.summary.IsNull;
			
			attachmentName.Value				= document.attachmentName.Value;
			attachmentName.IsNull				= document.attachmentName.IsNull;
			note.Value							= document.note.Value;
			note.IsNull							= document.note.IsNull;
			
			if(document.Changed())
			{
				// The chained assignment writes the current time into both the source and this
				// copy, so after Assign they carry the same new date.
				modificationDate.Value				= document.modificationDate.Value = DateTime.Now;
			}
			else
			{				
				modificationDate.Value				= document.modificationDate.Value;
			}

			modificationDate.IsNull				= document.modificationDate.IsNull;
			documentType.Value					= document.documentType.Value;
			documentType.IsNull					= document.documentType.IsNull;
			createdByID.Value					= document.createdByID.Value;
			createdByID.IsNull					= document.createdByID.IsNull;
			createdByName.IsNull				= document.createdByName.IsNull;
			createdByName.Value					= document.createdByName.Value;
			documentStatus.Value				= document.documentStatus.Value;
			documentStatus.IsNull				= document.documentStatus.IsNull;
			sPublishedinSLG.IsNull				= document.documentType.IsNull;
			sPublishedinSLG.Value				= document.sPublishedinSLG.Value;
			
			localFilename						= document.localFilename;			
			// The linked-entity collection is shared by reference, so the two documents use the
			// same DocumentLinkedEntitys object.
			linkedEntities						= document.linkedEntities;

			// The Readonly setter sets many attribute flags at once, including forcing ID
			// read-only. The lines after it then overwrite each attribute flag with the source's
			// exact value, so this order must stay.
			Readonly							= document.Readonly;
			id.ReadOnly							= document.id.ReadOnly;
			lastModifiedByID.ReadOnly			= document.lastModifiedByID.ReadOnly;
			lastModifiedByName.ReadOnly			= document.lastModifiedByName.ReadOnly;
			summary.ReadOnly					= document.summary.ReadOnly;
			attachmentName.ReadOnly				= document.attachmentName.ReadOnly;
			note.ReadOnly						= document.note.ReadOnly;
			modificationDate.ReadOnly			= document.modificationDate.ReadOnly;
			documentType.ReadOnly				= document.documentType.ReadOnly;
			createdByID.ReadOnly				= document.createdByID.ReadOnly;
			createdByName.ReadOnly				= document.createdByName.ReadOnly;
			documentStatus.ReadOnly				= document.documentStatus.ReadOnly;

			encryptedFileName					= document.EncryptedFileName;

			// The source is promoted first so that the state copied below reflects its pending
			// edits.
			if(document.Changed() && document.state == DocumentState.Unchanged)
			{
				document.state = DocumentState.Updated;
			}
			state = document.state;
			// A copy that ends up Unchanged has its change flags cleared, so Changed() on it
			// returns false.
			if(state == DocumentState.Unchanged)
			{
				ClearChangeFlags();
			}			
		}

		public XmlElement ToXml(XmlDocument xml)
		{
			XmlElement documentElement = xml.CreateElement("Document");
			
			// ID, date, DocType and ReadOnly are set through InnerXml because their text is
			// numeric or boolean. Free-text fields use text nodes, so their characters are
			// escaped.
			XmlNode element = xml.CreateElement("Id");
			element.InnerXml = this.ID.ToString();
			documentElement.AppendChild(element);

			element = xml.CreateElement("LastModificationDate");
			element.InnerXml = this.LastModificationDate.ToOADate().ToString();	
			documentElement.AppendChild(element);

			element = xml.CreateElement("AttachmentName");
			element.AppendChild(xml.CreateTextNode(this.AttachmentName));	
			documentElement.AppendChild(element);

			element = xml.CreateElement("LastModifiedByName");
			element.AppendChild(xml.CreateTextNode(this.LastModifiedByName));	
			documentElement.AppendChild(element);

			element = xml.CreateElement("LocalFilename");
			element.AppendChild(xml.CreateTextNode(this.LocalFilename));	
			documentElement.AppendChild(element);

			element = xml.CreateElement("Note");
			element.AppendChild(xml.CreateTextNode(this.Note));	
			documentElement.AppendChild(element);  

			element = xml.CreateElement("Summary");
			element.AppendChild(xml.CreateTextNode(this.Summary));	
			documentElement.AppendChild(element);
		
			element = xml.CreateElement("DocType");		
			// The document type must be set, or reading its ID here throws.
			element.InnerXml = this.documentType.Value.ID.ToString();
			documentElement.AppendChild(element);

			element = xml.CreateElement("EncryptedFileName");
			// EncryptedFileName must be non-null for this ToString call.
			string encrytedFileString = this.EncryptedFileName.ToString();
			element.AppendChild(xml.CreateTextNode(encrytedFileString));
			documentElement.AppendChild(element);
			
			element = xml.CreateElement("ReadOnly");
			// Readonly is written here and read back into LocalReadOnly by the XML constructor.
			element.InnerXml = this.Readonly.ToString();;
			documentElement.AppendChild(element);

			// DocStatus is written only when a status is set.
			if (documentStatus.Value != null)
			{
				element = xml.CreateElement("DocStatus");
				element.AppendChild(xml.CreateTextNode(documentStatus.Value.ID.ToString()));	
				documentElement.AppendChild(element);
			}

			return documentElement;
		}

		public void SetInformationDomain(InformationDomainEnum domain)
		{
			// This sets the domain on each attribute object and does not change the document's own
			// stored domain value.
			id.InformationDomain					= domain;
			lastModifiedByID.InformationDomain		= domain;
			lastModifiedByName.InformationDomain	= domain;
			informationDomain.InformationDomain		= domain;
			summary.InformationDomain				= domain;			
			attachmentName.InformationDomain		= domain;
			note.InformationDomain					= domain;
			modificationDate.InformationDomain		= domain;
			documentType.InformationDomain			= domain;
			readOnly.InformationDomain				= domain;
			createdByID.InformationDomain			= domain;
			createdByName.InformationDomain			= domain;
			documentStatus.InformationDomain		= domain;
		}

		public object Clone()
		{
			// The default constructor runs first, using up a negative ID and doing cache lookups,
			// and then Assign overwrites its values with this document's values.
			Document copy = new Document();
			copy.Assign(this);
			return copy;
		}

		private void	setDescription()
		{
			// These labels name the two entity attributes.
			documentType.Description = "Type";
			documentStatus.Description = "Status";
		}

		public void UpdateAuditLog(bool docUploaded)
		{
			// The flag is overwritten, and in the Updated save branch it stays true once set.
			this.BAuditLogUpdate = docUploaded;
		}

		// any doc that is configured...PRIVATE or CONFIDENTIAL - if 'createdBy' checks that the current user is the creator
		public bool AvailableForCurrentUser()
		{
            // PUBLIC documents are always available and PRIVATE ones only to their creator. For
            // CONFIDENTIAL documents the cache decides, and a null status or any other code counts
            // as available.
            if (DocumentStatus != null)
			{
				if(DocumentStatus.Code=="PUBLIC")
                {
                    return true;
                }

				if(DocumentStatus.Code=="PRIVATE")
  				{
					return (CreatedByIDAttribute.Value == Cache.CurrentUser.UserID);
				}

				if(DocumentStatus.Code=="CONFIDENTIAL")
				{                    
					return DocManagementCache.AreConfidentialDocumentsAvailable();
				}
			}

            return true;
		}
	
	
		/// <summary>
		/// This stays null unless a linking constructor, Assign or the property sets it, and the
		/// save code checks it before each use.
		/// </summary>
		private DocumentLinkedEntitys	linkedEntities = null;
		/// <summary>
		/// This drives WriteXMLSaveParameter, Changed and UndoChanges. UpdateState, populate,
		/// ResetState and the State setter change it.
		/// </summary>
		protected DocumentState       	state;

		protected IntegerAttribute			id						= new IntegerAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected IntegerAttribute			lastModifiedByID		= new IntegerAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected StringAttribute			lastModifiedByName		= new StringAttribute(0,255,InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected IntegerAttribute			informationDomain		= new IntegerAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected StringAttribute			summary					= new StringAttribute(1,255,InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected StringAttribute			attachmentName			= new StringAttribute(0,255,InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected StringAttribute			note					= new StringAttribute(0,4000,InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected DateTimeAttribute			modificationDate		= new DateTimeAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		/// <summary>
		/// The type and status attributes refer to collections in the document-management cache,
		/// from which their values are chosen.
		/// </summary>
		protected EntityAttribute			documentType			= new EntityAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN,new AbstractCollectionReference(DocManagementCache.GetDocumentTypes),true);
		protected BoolAttribute				readOnly				= new BoolAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected IntegerAttribute			createdByID				= new IntegerAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected StringAttribute			createdByName			= new StringAttribute(0,255,InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected EntityAttribute			documentStatus			= new EntityAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN,new AbstractCollectionReference(DocManagementCache.GetDocumentStatus),true);
		protected BoolAttribute				bschoolAdmin			= new BoolAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected BoolAttribute				bFromDelete				= new BoolAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
		protected BoolAttribute				bAuditLogUpdate			= new BoolAttribute(InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);
        protected StringAttribute           sPublishedinSLG         = new StringAttribute(0, 255, InformationDomainEnum.UNKNOWN_INFORMATION_DOMAIN);

		/// <summary>
		/// When true, the permission checks accept view or update rights on any domain instead of
		/// the document's own domain.
		/// </summary>
		private bool						_anyViewUpdatePermitted = false;
		
		public ValidationErrors				ValidationErrors		= new ValidationErrors();
		/// <summary>
		/// This marks a local offline copy as read-only and is separate from the permission-based
		/// Readonly flag.
		/// </summary>
		public bool							LocalReadOnly			= false;

        
		private string						localFilename = "";
		private string						encryptedFileName = "";

		/// <summary>
		/// This is shared by every instance, and nextNewID decrements it.
		/// </summary>
		private static int					lastNewID = 0;

        /// <summary>
        /// Their order matches the order of the values that WriteXMLSaveParameter appends.
        /// </summary>
        private static readonly string[] paramNames = new string[] { 
			"status","doc_id","note","summary","attachment_name","type","domain","mod_date","userid",
			"context_id","context_type_id","entity_id","entity_type_id","created_by_id", "doc_status","audit_log_update"};
    }
}
