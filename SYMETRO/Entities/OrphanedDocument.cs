/*
 * A Document subtype for a file that has no record, carrying a proposed new attachment name, a
 * selection flag and the file's creation and write times. The parameterless constructor attaches
 * file-name validation to the new name. The information constructor chains to it and then copies
 * the name, the local file name and the times. DoAssign extends the base copy, so Clone produces a
 * full copy that includes these extra fields.
 */
using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for OrphanedDocument.
	/// </summary>
	public class OrphanedDocument : Document
	{
		public OrphanedDocument() : base()
		{
			// Every validation of the new name runs newAttachmentValid through this delegate.
			newAttachmentName.ValidationDelegate += new Valid(newAttachmentValid);
		}

		public OrphanedDocument(OrphanedDocumentInformation fileInfo)
			: this()
		{
			AttachmentName = fileInfo.AttachmentName;
			LocalFilename = fileInfo.LocalFileName;
			this.creationTime = fileInfo.CreationTime;
			this.lastWriteTime = fileInfo.LastWriteTime;
		}

		private StringAttribute newAttachmentName = new StringAttribute(0,255,InformationDomainEnum.INFODOM_CURRENT_DATA);
		private BoolAttribute selected = new BoolAttribute(InformationDomainEnum.INFODOM_CURRENT_DATA);

		// transient not for persistence
		private DateTime creationTime;
		private DateTime lastWriteTime;

		public StringAttribute NewAttachmentNameAttribute
		{
			get {return newAttachmentName;}
		}

		public string NewAttachmentName
		{
			get { return newAttachmentName.Value; }
			set {newAttachmentName.Value = value;}
		}

		public DateTime CreationTime
		{
			get {return this.creationTime;}
		}

		public DateTime LastWriteTime
		{
			get {return this.lastWriteTime;}
		}

		public bool Selected
		{
			get {return this.selected.Value;}
			set {this.selected.Value = value;}
		}

		/// <summary>
		/// Casts the source to OrphanedDocument. Null flags are copied along with the values, so
		/// unset attributes stay unset in the copy.
		/// </summary>
		protected override void DoAssign (Document document)
		{
			base.DoAssign(document);
			this.creationTime = ((OrphanedDocument)document).creationTime;
			this.lastWriteTime = ((OrphanedDocument)document).lastWriteTime;
			this.selected.Value = ((OrphanedDocument)document).selected.Value;  ((AbstractAttribute)this.selected).IsNull = ((AbstractAttribute)((OrphanedDocument)document).selected).IsNull;
			this.newAttachmentName.Value = ((OrphanedDocument)document).newAttachmentName.Value;  ((AbstractAttribute)this.newAttachmentName).IsNull = ((AbstractAttribute)((OrphanedDocument)document).newAttachmentName).IsNull;
		}

		/// <summary>
		/// Hides the base Clone with new, so only calls made through an OrphanedDocument reference
		/// get an OrphanedDocument copy.
		/// </summary>
		public new object Clone()
		{
			OrphanedDocument copy = new OrphanedDocument();
			copy.Assign(this);
			return copy;
		}

		/// <summary>
		/// Clears the failure text when the name passes, so a message from an earlier failed check
		/// does not remain.
		/// </summary>
		public bool newAttachmentValid ()
		{
			if (SYMETRO.Utilities.FileSystemUtilities.ContainsInvalidFileNameCharacters (newAttachmentName.Value))
			{
				this.newAttachmentName.ValidationFailureDescription = "File names cannot contain invalid characters";
				return false;
			}
			this.newAttachmentName.ValidationFailureDescription = "";
			return true;
		}

		public new void ClearChangeFlags()
		{
			// After the base clear, forces the state to Unchanged and clears the change flags of
			// this object's attributes as well.
			base.ClearChangeFlags();
			this.state = DocumentState.Unchanged;
			AbstractAttribute.ClearChangeFlags(this);
		}
	}
}
