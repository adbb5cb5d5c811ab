/*
 * Holds a typed list of group permissions, filled mainly from data rows that each give an action
 * and a scope. Add(DataRow) merges a row into any entry that already has its action, so entries
 * added that way stay one per action; GetActionPermission finds that entry by linear search.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	public class GroupPermissions : CollectionBase
	{
		public GroupPermissions()
		{
		}

		public GroupPermission this[int index]
		{
			get
			{
				return (GroupPermission)List[index];
			}
		}

		/// <summary>
		/// Appends without merging, so it can put a second entry for an action in the list.
		/// </summary>
		public int Add(GroupPermission item)
		{
			return List.Add(item);
		}

		public void Add(DataRow row)
		{
			String actionName = row["action"].ToString();
			String scopeName = row["scope"].ToString();

			GroupPermission groupPermission = new GroupPermission(actionName, scopeName);
			// A row whose action and scope both come out as their defaults is dropped.
			if(groupPermission.Action != default(PermissionAction) ||
			   groupPermission.Scope != default(PermissionScope))
			{
			    GroupPermission actionPermission = this.GetActionPermission(groupPermission.Action);
				if(actionPermission != null)
				{
                    // A scope other than ALL never replaces the scope already stored for that
                    // action.
                    if( groupPermission.Scope == PermissionScope.ALL)
                    {
                        actionPermission.Scope = PermissionScope.ALL;
                    }
				}
				else
				{
					List.Add(groupPermission);
				}
			}
		}

		public GroupPermission GetActionPermission(PermissionAction action)
		{
			foreach(GroupPermission groupPermission in List)
			{
				if(groupPermission.Action == action)
				{
					return groupPermission;
				}
			}
			return null;
		}

		public void Remove(GroupPermission item)
		{
			List.Remove(item);
		}

		public int IndexOf(GroupPermission item)
		{
			return List.IndexOf(item);
		}

		public bool Contains(GroupPermission item)
		{
			return List.Contains(item);
		}
	}
}
