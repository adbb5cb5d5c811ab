/*
 * Holds one group type row and works out whether that type can be browsed. The DataRow constructor
 * binds the columns and then runs SetBrowsable. LoadPermission adds permission rows one at a time
 * and can only lower canBrowse, so LoadPermissions or another SetBrowsable call must follow it to
 * get the final value. The browse result depends on the view, edit, view-member and edit-member
 * permissions, on HasGroups, and on the two fixed code lists.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class BaseGroupType : IIDCodeDescriptionEntity
	{
		IntegerAttribute baseGroupTypeID = new IntegerAttribute(0);
		StringAttribute code = new StringAttribute(false);
		StringAttribute	description = new StringAttribute(false);
		BoolAttribute allowSimultaneous = new BoolAttribute();
		BoolAttribute includeInAnnual = new BoolAttribute();
		BoolAttribute hasGroups = new BoolAttribute();
		EntityAttribute baseGroups = new EntityAttribute();
		GroupPermissions groupPermissions = new GroupPermissions();
		/// <summary>
		/// Starts as NotBrowsable; the parameterless constructor never changes it until
		/// SetBrowsable runs.
		/// </summary>
		GroupTypeBrowsableEnum canBrowse = GroupTypeBrowsableEnum.NotBrowsable;

		public BaseGroupType()
		{
		}

		public BaseGroupType(DataRow row)
		{
			SqlBinding.BindAttribute(row, "base_group_type_id", this.baseGroupTypeID);
			SqlBinding.BindAttribute(row, "code", this.code);
			SqlBinding.BindAttribute(row, "description", this.description);
			SqlBinding.BindAttribute(row, "allow_simultaneous", this.allowSimultaneous);
			SqlBinding.BindAttribute(row, "include_in_annual", this.includeInAnnual);
			SqlBinding.BindAttribute(row, "has_groups", this.hasGroups);
			// Runs before any permission rows are loaded, so the value set here holds only until
			// permissions are loaded and SetBrowsable runs again.
			SetBrowsable();
		}

		public void LoadPermission(DataRow row)
		{
			groupPermissions.Add(row);

			GroupPermission viewPermission = this.GroupPermissions.GetActionPermission(PermissionAction.VIEW);
			GroupPermission editPermission = this.GroupPermissions.GetActionPermission(PermissionAction.EDIT);
			
      // Need to cater for EDIT_MEMBERSHIP and VIEW_MEMBERSHIP  
      
      GroupPermission viewmemberPermission = this.GroupPermissions.GetActionPermission(PermissionAction.VIEWMEMBER);
      GroupPermission editmemberPermission = this.GroupPermissions.GetActionPermission(PermissionAction.EDITMEMBER);
    
			// Lowers canBrowse only when all four permissions are absent; it never raises it,
			// which is left to SetBrowsable.
			if(viewPermission == null
				&& editPermission == null
        && viewmemberPermission == null
        && editmemberPermission == null)
			{
				canBrowse = GroupTypeBrowsableEnum.NotBrowsable;
			}
		}

		public void LoadPermissions( DataTable table )
		{
			foreach( DataRow row in table.Rows )
			{
				LoadPermission( row );
			}
			// Recomputes from the full permission set once every row has been added, replacing
			// whatever LoadPermission left.
			SetBrowsable();
		}

		public void SetBrowsable()
		{
			// Starts at Browsable, and each check below can only lower it; the first check that
			// applies returns. For example, a Diet type with a VIEW permission, HasGroups true and
			// a code outside the non-browsable list ends as BrowsableButSuppressed.
			canBrowse = GroupTypeBrowsableEnum.Browsable;

			GroupPermission viewPermission = this.GroupPermissions.GetActionPermission(PermissionAction.VIEW);
			GroupPermission editPermission = this.GroupPermissions.GetActionPermission(PermissionAction.EDIT);
			GroupPermission viewmemberPermission = this.GroupPermissions.GetActionPermission(PermissionAction.VIEWMEMBER);
      GroupPermission editmemberPermission = this.GroupPermissions.GetActionPermission(PermissionAction.EDITMEMBER);
      
			if (viewPermission == null
				&& editPermission == null
        && viewmemberPermission == null
        && editmemberPermission == null)
			{
				canBrowse = GroupTypeBrowsableEnum.NotBrowsable;
				return;
			}

			// Always disable types which are in the list.
			if (NotBrowsableGroupTypes.NonBrowsableTypes.IndexOf(this.Code) >= 0
				||this.HasGroups == false)
			{
				canBrowse = GroupTypeBrowsableEnum.NotBrowsable;
				return;
			}

			// Check for types which are to be suppressed from the browce tree.
			if (BrowsableButSuppressedTypes.SuppressedTypeslist.IndexOf(this.Code) >= 0)
			{
				// Reached only when some permission is present, the type has groups and its code
				// is not in the non-browsable list.
				canBrowse = GroupTypeBrowsableEnum.BrowsableButSuppressed;
			}
		}

		public Int32 ID
		{
			get{return baseGroupTypeID.Value;}
		}
		
		public string Description
		{
			get{return description.Value;}
			set{description.Value = value;}
		}

		public string Code
		{
			get{return code.Value;}
		}
		
		public bool AllowSimultaneous
		{
			get{return allowSimultaneous.Value;}
		}
		
		public bool IncludeInAnnual
		{
			get{return includeInAnnual.Value;}
		}

		public bool HasGroups
		{
			get{return hasGroups.Value;}
		}

		public GroupTypeBrowsableEnum CanBrowse
		{
			get{return canBrowse;}
		}

		/// <summary>
		/// Returns whatever the baseGroups attribute holds; nothing in this class assigns it, so
		/// callers set it through BaseGroupsAttribute.
		/// </summary>
		public IIDCodeDescriptionEntity BaseGroups
		{
			get{return baseGroups.Value;}
		}

		public override string ToString()
		{
			return Description;
		}

		public IntegerAttribute IdAttribute
		{
			get{return baseGroupTypeID;}
		}

		public StringAttribute CodeAttribute
		{
			get{return code;}
		}

		public StringAttribute DescriptionAttribute
		{
			get{return description;}
		}
		
		public EntityAttribute BaseGroupsAttribute
		{
			get{return baseGroups;}
		}

		public GroupPermissions GroupPermissions
		{
			get{return groupPermissions;}
		}

		public BoolAttribute IncludeInAnnualAttribute
		{
			get{return includeInAnnual;}
		}

		public BoolAttribute HasGroupsAttribute
		{
			get{return hasGroups;}
		}

		public BoolAttribute AllowSimultaneousAttribute
		{
			get{return allowSimultaneous;}
		}
	}
}
