/*
 * Typed item and collection classes for four group types, each built on AbstractGroup and
 * AbstractGroups with its BaseGroupTypeEnum value fixed in the constructor. A collection can be
 * filled from a DataTable, and each row becomes one item tagged with the collection's
 * BaseGroupType. The typed Add and Item members hand off to the base collection and cast its
 * results, so lookups by index or code return the concrete type. Tiers adds two placeholder tiers
 * and can filter rows on a Current column. The enums at the end list permission, group type,
 * browsing and state values.
 */
#region Using directives

using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;

#endregion

namespace SYMETRO.Entities
{
	#region SENStatus

	public class SENStatus : AbstractGroup
	{
		public SENStatus() 
			: base (BaseGroupTypeEnum.SENSTATUS)
		{
		}

		public SENStatus(BaseGroupType type, DataRow row)
			: base(type, row)
		{
		}

		public override string ToString() 
		{
			// A description that starts with "<", such as a placeholder label in angle brackets,
			// is shown alone; otherwise a ShortName of "K" and a Description of "Support" gives "K
			// - Support".
			if (Description.StartsWith("<"))
				return Description;
			return ShortName + " - " + Description; 
		}
	}

	public class SENStatuses : AbstractGroups
	{
		public SENStatuses() 
			: base (BaseGroupTypeEnum.SENSTATUS) 
		{
		}

		public SENStatuses(DataTable dataTable) 
			: base(BaseGroupTypeEnum.SENSTATUS) 
		{
			foreach( DataRow row in dataTable.Rows ) 
			{
				// BaseGroupType here is the value the base constructor just set, so every row
				// becomes a SENSTATUS item.
				Add(new SENStatus(BaseGroupType, row));
			}
		}

		public void Add(SENStatus senStatus)
		{
			base.Add( senStatus );
		}

		/// <summary>
		/// The new modifier hides the base Item, so callers get a SENStatus directly; the cast
		/// throws InvalidCastException if the base returns a different kind of group.
		/// </summary>
		public new SENStatus Item(int index) 
		{
			return (SENStatus)base.Item(index);
		}

		public new SENStatus Item(string code ) 
		{
			return (SENStatus)base.ItemByCode(code);
		}
	}
	#endregion

	#region Tier

	public class Tier : AbstractGroup
	{
		public Tier() 
			: base (BaseGroupTypeEnum.TIER)
		{
		}

		public Tier(BaseGroupType type, DataRow row)
			: base(type, row)
		{
		}
	}

	public class Tiers : AbstractGroups
	{
		/// <summary>
		/// Each get builds a new Tier, so a caller can change the returned object without affecting
		/// later calls. ID -1 and the None wildcard code set it apart from TierAny, which uses ID
		/// 0.
		/// </summary>
		public static Tier TierNone
		{
			get
			{
				return new Tier
				{
					ID = -1, 
					Description = labelNone,
					ShortName = labelNone,
					Code = Cache.WildcardNone
				};
			}
		}

		public static Tier TierAny
		{
			get
			{
				return new Tier
				{
					ID = 0,
					Description = labelAny,
					ShortName = labelAny,
					Code = Cache.WildcardAny
				};
			}
		}

		private static string labelNone
		{
			get
			{
				// The None label is used unchanged, while labelAny wraps its label in angle
				// brackets.
				return String.Format("{0}", Cache.UserInterfaceLabel("None"));
			}
		}

		private static string labelAny
		{
			get
			{
				return String.Format("<{0}>", Cache.UserInterfaceLabel("Any"));
			}
		}

		public Tiers(DataTable table)
			: base(BaseGroupTypeEnum.TIER)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new Tier(BaseGroupType, row));
			}
		}

		public Tiers(DataTable table, Boolean onlyCurrent)
			: base(BaseGroupTypeEnum.TIER)
		{
			IntegerAttribute current;
			foreach (DataRow row in table.Rows)
			{
				current = new IntegerAttribute(InformationDomainEnum.UnitedKingdom);
				SqlBinding.BindAttribute(row, "Current", current);

				// When onlyCurrent is false, every row is kept; when it is true, a row is kept
				// only if its Current column binds to 1.
				if (current.Value == 1 || !onlyCurrent)
				{
					Add(new Tier(BaseGroupType, row));
				}
			}
		}

		public void Add(Tier group)
		{
			base.Add( group );
		}

		public new Tier Item(int index) 
		{
			return (Tier)base.Item(index);
		}

		public new Tier Item(string code ) 
		{
			return (Tier)base.ItemByCode(code);
		}

		/// <summary>
		/// Inserts straight into the underlying list at position and moves later items down one
		/// place; position must be between zero and the current count.
		/// </summary>
		public void AddAt(int position, Tier tier)
		{
			List.Insert(position, tier);
		}
	}

	#endregion

	#region Travel
	public class Travel : AbstractGroup
	{
		public Travel() 
			: base (BaseGroupTypeEnum.TRAVEL)
		{
		}

		public Travel(BaseGroupType type, DataRow row)
			: base(type, row)
		{
		}
	}

	public class Travels : AbstractGroups
	{
		public Travels() 
			: base (BaseGroupTypeEnum.TRAVEL) 
		{
		}

		public Travels(DataTable table)
			: base(BaseGroupTypeEnum.TRAVEL) 
		{
			foreach( DataRow row in table.Rows ) 
			{
				Add(new Travel(BaseGroupType, row));
			}
		}

		public void Add(Travel group)
		{
			base.Add( group );
		}

		public new Travel Item(int index) 
		{
			return (Travel)base.Item(index);
		}

		public new Travel Item(string code ) 
		{
			return (Travel)base.ItemByCode(code);
		}
	}
	#endregion

	#region YearGroup
	public class YearGroup : AbstractGroup
	{
		public YearGroup() 
			: base (BaseGroupTypeEnum.YEARGP)
		{
		}

		public YearGroup(BaseGroupType type, DataRow row)
			: base(type, row)
		{
		}
	}

	public class YearGroups : AbstractGroups
	{
		public YearGroups(DataTable table)
			: base(BaseGroupTypeEnum.YEARGP)
		{
			foreach(DataRow row in table.Rows)
			{
				Add(new YearGroup(BaseGroupType, row));
			}
		}

		public YearGroups() 
			: base (BaseGroupTypeEnum.YEARGP) 
		{
		}

		public void Add(YearGroup group)
		{
			base.Add( group );
		}

		public new YearGroup Item(int index) 
		{
			return (YearGroup)base.Item(index);
		}

		public new YearGroup Item(string code ) 
		{
			return (YearGroup)base.ItemByCode(code);
		}
	}
	#endregion

	#region GroupEnums
	
	/// <summary>
	/// Each enum member has an explicit number, so its value stays the same if members are added or
	/// reordered.
	/// </summary>
	public enum PermissionAction
	{
		NONE = 0,
		VIEW = 1,
		EDIT = 2,
		VIEWMEMBER = 3,
		EDITMEMBER = 4
	}

	public enum PermissionScope
	{
		NONE = 0,
		ALL = 1,
		OWN = 2
	}

	/// <summary>
	/// Each group class passes its own member to the base, for example TIER 41 for Tier and YEARGP
	/// 24 for YearGroup.
	/// </summary>
	public enum BaseGroupTypeEnum 
	{
		UNKNOWN = 0,
		ACADEMIC = 1,
		CLASS = 2,
		COURSE = 3,
		NCYEAR = 4, 
		EXAMSEASON = 5,
		ASSESSMENT  = 6,
		HOME = 7,
		ETHNIC = 8,
		ETHNICCAT = 9,
		LANGCAT = 10,
		LANGUAGE = 11,
		RECOUP = 12,
		RELIGCAT = 13,
		RELIGION = 14,
		INTERNAL = 15,
		SYSTEM = 16,
		PASTORAL = 17,
		ATTEND = 18,
		BOARDER = 19,
		HOUSE = 20,
		INTAKE = 21,
		REGGRP = 22,
		MISCELL = 23,
		YEARGP = 24,
		LESSONMNTR = 25,
		PERSONAL = 26,
		DIET = 27,
		MEAL = 28,
		ROUTE = 29,
		SPNEED = 30,
		TRAVEL = 31,
		STAFFRLTD = 32,
		STAFF = 33,
		USERDEF = 34,
		USER = 35,
		ETHNICSRC = 36,
		DRAVITEC = 37,
		DFESEAL = 38,
		DFESTONGUE = 39,
		CAREAUTH = 40,
    TIER = 41,
		SENSTATUS = 42,
    SENSTACAT = 43,
    PICOHORT = 44, 
    PARAMEDSPT = 45,
    DISCOVER = 46,
    LANGUAGESRC = 47,
    ENGPROFICIENCY = 48
	}

	public enum GroupTypeBrowsableEnum 
	{
		Browsable = 0,
		NotBrowsable = 1,
		BrowsableButSuppressed = 2
	}

	public enum GroupStateEnum 
	{
		Active = 0,
		Inactive = 1,
		Obselete = 2
	}

	#endregion
}
