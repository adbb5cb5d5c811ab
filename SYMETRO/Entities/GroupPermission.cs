/*
 * Pairs a permission action with a scope. The string constructor maps the exact labels "View",
 * "Edit", "View Membership", "Edit Membership", "All" and "Own" onto the enums and leaves NONE for
 * anything else.
 */
using System;

namespace SYMETRO.Entities
{
	public class GroupPermission
	{
		private PermissionAction action;
		private PermissionScope scope;


		public PermissionAction Action
		{
			get {return action; }
		}

		/// <summary>
		/// Scope can be changed after construction; Action is fixed once set.
		/// </summary>
		public PermissionScope Scope
		{
			get { return scope; }
			set { scope = value; }
		}


		public GroupPermission(PermissionAction aAction, PermissionScope aScope)
		{
			action = aAction;
			scope = aScope;
		}

		/// <summary>
		/// Matching is exact and case-sensitive: "view", a trailing space or null falls through its
		/// switch without an exception and keeps NONE.
		/// </summary>
		public GroupPermission(string sAction, string sScope)
		{
			PermissionAction pAction = PermissionAction.NONE;
			PermissionScope pScope = PermissionScope.NONE;

			switch (sAction)
			{
				case "View":
					pAction = PermissionAction.VIEW;
					break;
				case "Edit":
					pAction = PermissionAction.EDIT;
					break;
				case "View Membership":
					pAction = PermissionAction.VIEWMEMBER;
					break;
				case "Edit Membership":
					pAction = PermissionAction.EDITMEMBER;
					break;
			}

			switch (sScope)
			{
				case "All":
					pScope = PermissionScope.ALL;
					break;
				case "Own":
					pScope = PermissionScope.OWN;
					break;
			}


			action = pAction;
			scope = pScope;
		}
	}
}
