/*
 * Holds a batch's ID, description and status as change-tracked attributes, loaded from the
 * batch_id, batch_description and status_id columns. Validation requires a description that does
 * not start with a space, and errors collect in the public ValidationErrors list. Change tracking,
 * undo and validation call AbstractAttribute's static helpers with this object.
 */
using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class BAVBatch : IIDEntity
	{
		/// <summary>
		/// Cleared and refilled by each Valid call; read it after Valid returns false.
		/// </summary>
		public ValidationErrors ValidationErrors = new ValidationErrors();
		
		protected IntegerAttribute		batchID			= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		protected StringAttribute		description		= new StringAttribute( 1, 200, InformationDomainEnum.ToolsDatabase);
		protected IntegerAttribute		statusID		= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		
		public IntegerAttribute BatchIDAttribute
		{
			get{ return batchID; }
		}
		
		public StringAttribute DescriptionAttribute
		{
			get{ return description; }
		}
		
		public IntegerAttribute StatusIDAttribute
		{
			get{ return statusID; }
		}
		
		public int BatchID
		{
			get{ return batchID.Value; }
			set{ batchID.Value = value; }
		}
		
		public string Description
		{
			get{ return description.Value; }
			set{ description.Value = value; }
		}
		
		public int StatusID
		{
			get{ return statusID.Value; }
			set{ statusID.Value = value; }
		}
	
		public BAVBatch() 
		{
			initialiseAttributes();
		}
		
		public BAVBatch(DataRow dataRow) 
			: this()
		{
			Populate(dataRow);
		}

		public virtual void ClearChangeFlags() 
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Clears earlier errors and sets the description rules before checking the attributes.
		/// Returns true only when no error was added.
		/// </summary>
		public virtual bool Valid() 
		{
			ValidationErrors.Clear();
			initialiseAttributes();
			
			AbstractAttribute.Valid(this, ValidationErrors);
			
			return ValidationErrors.Count == 0;
		}
		
		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		
		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		
		/// <summary>
		/// ClearChangeFlags runs after binding so that the loaded values are not reported by
		/// Changed.
		/// </summary>
		public virtual void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow,"batch_id", batchID);
			SqlBinding.BindAttribute(dataRow,"batch_description", description);
			SqlBinding.BindAttribute(dataRow,"status_id", statusID);

			ClearChangeFlags();
		}

		private void initialiseAttributes()
		{
			DescriptionAttribute.Required = true;
			this.description.ValidationDelegate += new Valid(descriptionValid);
		}

		/// <summary>
		/// A null description passes this check and is left to the Required setting. Example: "
		/// Batch A" fails with the message below, while "Batch A" passes.
		/// </summary>
		private bool descriptionValid()
		{
			if( !description.IsNull && this.Description.StartsWith(" ") )
			{
				this.description.ValidationFailureDescription = "Description cannot start with a space";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Implements IID Interface. Call the BatchID property
		/// </summary>
		public int ID
		{
			get {return this.BatchID;}
			set {this.BatchID = value;}
		}
	}
}
