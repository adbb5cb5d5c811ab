/*
 * A supervisor title tied to a base group type, with main and allow-simultaneous flags added to
 * SupervisorTitle. It can be built empty, from a data row, from a plain title plus the group
 * settings, or from another group title. The data-row constructor and the title-plus-settings
 * constructor clear change flags after setting the extra fields, so those values count as loaded
 * rather than edited.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Data;

	public class GroupSupervisorTitle : SupervisorTitle
	{
		#region Members

		/// <summary>
		/// The base group type ID defaults to 1 until a row or constructor sets it.
		/// </summary>
		private IntegerAttribute baseGroupTypeID	= new IntegerAttribute(1, InformationDomainEnum.Read);
		
		public BoolAttribute		main	= new BoolAttribute(InformationDomainEnum.Read);
		public BoolAttribute		allowSimultaneous	= new BoolAttribute(InformationDomainEnum.Read);

		#endregion

		#region Constructors

		public GroupSupervisorTitle() : base()
		{}

        /// <summary>
        /// The base constructor copies the shared title attributes, and the group-specific settings
        /// are then applied on top.
        /// </summary>
        public GroupSupervisorTitle(int typeId, SupervisorTitle title, bool bMain, bool simultaneous) : base(title)
        {
            baseGroupTypeID.Value = typeId;
            main.Value = bMain;
            allowSimultaneous.Value = simultaneous;
            ClearChangeFlag();
        }

		public GroupSupervisorTitle(DataRow row) :base(row)
		{
            SqlBinding.BindAttribute(row, "base_group_type_id", baseGroupTypeID);
            SqlBinding.BindAttribute(row, "main", main);
            SqlBinding.BindAttribute(row, "allow_simultaneous", allowSimultaneous);
			ClearChangeFlag();
		}
		
		public GroupSupervisorTitle(GroupSupervisorTitle title) :base(title)
		{}

		#endregion

		#region Interface implementations

		public IntegerAttribute BaseGroupTypeIDAttribute 
		{
			get	{ return baseGroupTypeID; }
		}

		public BoolAttribute MainAttribute
		{
			get	{ return main; }
		}

		public BoolAttribute AllowSimultaneousAttribute
		{
			get	{ return allowSimultaneous; }
		}

		#endregion

		#region Accessors

		public int BaseGroupTypeID 
		{
			get {return baseGroupTypeID.Value; }
			set {baseGroupTypeID.Value = value; }
		}
		
		public bool Main
		{
			get {return main.Value; }
			set {main.Value = value; }
		}

		public bool AllowSimultaneous
		{
			get {return allowSimultaneous.Value; }
			set {allowSimultaneous.Value = value; }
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
