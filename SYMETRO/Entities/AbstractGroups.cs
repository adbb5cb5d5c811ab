using System;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A collection of groups that all belong to one base group type.
	/// </summary>
	public class AbstractGroups: AbstractCollection
	{
		private BaseGroupType baseGroupType;

		protected AbstractGroups()
		{
		}

		public AbstractGroups(BaseGroupTypeEnum groupType)
		{
			if (GroupCache.Initialised)
			{
				this.baseGroupType = GroupCache.BaseGroupTypes.ItemByCode
					(BaseGroupTypeCodesFixed.BaseGroupTypeCodes[groupType]) as BaseGroupType;
			}
		}

		/// <summary>
		/// The type is stamped onto a group only when this collection knows its type. Otherwise the
		/// group keeps whatever type it already had.
		/// </summary>
		public virtual void Add(AbstractGroup group)
		{
			if (baseGroupType != null)
			{
				group.BaseGroupType = this.BaseGroupType;
			}
			base.Add(group);
		}

		/// <summary>
		/// This is an exact, case-sensitive match, and it gives an empty collection when nothing
		/// matches. The result has no base type, so adding to it leaves each group's type
		/// unchanged.
		/// </summary>
		public virtual AbstractGroups ItemsByShortName(string shortName)
		{
			AbstractGroups retCol = new AbstractGroups();

			foreach (AbstractGroup group in this)
			{
				if(group.ShortName == shortName)
				{
					retCol.Add(group);
				}
			}

			return retCol;
		}

		/// <summary>
		/// Picks, in order: the only match whose Active is "A", else the only match whose Code
		/// equals shortName, else the first match. For example, with three matches where two have
		/// Code == shortName, the first match is returned. Returns null for a null or empty
		/// shortName, or when nothing matches.
		/// </summary>
		public virtual AbstractGroup DefaultItemByShortName( string shortName )
		{
			List<AbstractGroup> list;

			if (! String.IsNullOrEmpty(shortName))
			{
				AbstractGroups groups = this.ItemsByShortName(shortName);

				List<AbstractGroup> allGroups = new List<AbstractGroup>();

				foreach( AbstractGroup group in groups )
				{
					allGroups.Add( group );
				}

				list = allGroups.FindAll(delegate(AbstractGroup group){return group.Active == "A";});

				if (list.Count == 1)
				{
					return list[0];
				}

				list = allGroups.FindAll(delegate(AbstractGroup group){return group.Code == shortName;});

				if (list.Count == 1)
				{
					return list[0];
				}

				if (allGroups.Count > 0)
				{
					return allGroups[0];
				}
			}

			return null;
		}

		public BaseGroupType BaseGroupType
		{
			get{return baseGroupType;}
		}
	}
}
