/*
 * Represents a region read from a data row, with id, code and name held as attributes in an
 * AttributesCollection that copying and flag clearing walk. Both public constructors chain to the
 * private one so the collection exists before any binding or copying, and both end by clearing
 * change flags. The ID property ignores writes, so its value comes only from the row or from
 * Assign.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Region.
	/// </summary>
	public class Region : IIDCodeDescriptionEntity
	{
		#region Variables
		AttributesCollection attributes;
		private IntegerAttribute id = new IntegerAttribute();
		private StringAttribute code = new StringAttribute(1, 10);
		private StringAttribute description = new StringAttribute(1, 32);
		#endregion
		private Region() 
		{
			attributes = new AttributesCollection(this); 
		}
		public Region(DataRow row): this()
		{
			SqlBinding.BindAttribute(row, "region_id", id);
			SqlBinding.BindAttribute(row, "region_code", code, "-");
			SqlBinding.BindAttribute(row, "region_name", description, "-");
			// Clearing after binding leaves a freshly loaded region with no change flags set.
			ClearChangeFlag();
		}

		public Region(Region sourceRegion): this()
		{ 
			// Assign copies every attribute value from the source, and the flags are then cleared
			// so the copy starts unflagged.
			Assign(sourceRegion); 
			ClearChangeFlag();
		}

		public void Assign(Region region)
		{
			this.Attributes.CloneValues(region.Attributes);
		}
		public virtual void ClearChangeFlag()
		{
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				attribute.ClearChangeFlag();
			}
		}

		#region Properties
		public IntegerAttribute IDAttribute
		{get{return id;}}

		public StringAttribute CodeAttribute { get{return code;}}

		public StringAttribute DescriptionAttribute { get{return description;}}

		#endregion

		#region Interface IIDCodeDescriptionEntity
		// Implement Interface IIDCodeDescriptionEntity

		public int ID
		{	
			get{return id.Value;}
			set{}
		}
		public string Code
		{	
			get{return code.Value;}
			set{code.Value = value;}
		}
		public string Description
		{	
			get{return description.Value;}
			set{description.Value = value;}
		}
		public override string ToString()
		{
			return this.Description;
		}
		public AttributesCollection Attributes
		{	
			get {return attributes;}
		}	
		int IIDCodeDescriptionEntity.ID
		{
			get {return ID;}
		}
		string IIDCodeDescriptionEntity.Code
		{
			get {return Code;}
		}
		string IIDCodeDescriptionEntity.Description
		{
			get {return Description;}
			set {Description = value;}
		}
		#endregion
	}
}
