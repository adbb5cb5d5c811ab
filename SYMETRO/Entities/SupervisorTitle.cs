/*
 * A supervisor title entity with an integer ID and a description, exposed as an
 * IIDCodeDescriptionEntity whose code is the ID as text. Every constructor first builds an
 * AttributesCollection over this object. Assign and ClearChangeFlag both work through that
 * collection, so copying and flag clearing act on whatever attributes it holds, including those of
 * subclasses.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Data;

	public class SupervisorTitle : IIDCodeDescriptionEntity
	{
		#region Members

		private AttributesCollection        attributes; 
         
		private IntegerAttribute            id              = new IntegerAttribute(InformationDomainEnum.Read);
		private StringAttribute             description     = new StringAttribute(1, 30, InformationDomainEnum.Read);
		
		#endregion

		#region Constructors

		public SupervisorTitle():base()
		{
            attributes = new AttributesCollection(this);
		}
		
		public SupervisorTitle(DataRow row) : this()
		{
			SqlBinding.BindAttribute(row,"supervisor_title_id",id);
			// The extra "-" argument is passed only for the description binding.
			SqlBinding.BindAttribute(row,"description",description,"-");
            
			ClearChangeFlag();
		}
		
		public SupervisorTitle(SupervisorTitle title) : this()
		{
            // Flags are cleared after copying, so a copied title starts out as unchanged.
            Assign(title);
            ClearChangeFlag();
        }

		#endregion

		#region Interface Implementations

		public virtual void Assign(SupervisorTitle title)
		{
            Attributes.CloneValues(title.Attributes, true);
		}
		
		public virtual void ClearChangeFlag()
		{
			foreach (AbstractAttribute attribute in Attributes)		
				attribute.ClearChangeFlag();
		}

		public IntegerAttribute IDAttribute
		{
			get { return id; }
		}

		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}

		public int Id 
		{ 
			get {return id.Value; }
			set {id.Value = value; }
		}

		public string Description 
		{
			get {return description.Value; }
			set {description.Value = value; }
		}

        public AttributesCollection Attributes
        {
            get { return attributes; }
        }
		
		#endregion

        #region IIDCodeDescriptionEntity Members
        int IIDCodeDescriptionEntity.ID
        {
            get { return Id; }
        }

        string IIDCodeDescriptionEntity.Code
        {
            // For example, ID 12 gives the code "12".
            get { return Id.ToString(); }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get { return Description; }
            // Unlike the getter-only Code, the description can be changed through the interface.
            set { Description = value; }
        }
        #endregion

		#region Object override methods
		override public string ToString() 
		{
			return Description; 
		}
		#endregion
	}
}
