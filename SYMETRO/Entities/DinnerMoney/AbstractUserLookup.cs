/*
 * Adds a required active flag to the system lookup and raises the description length limit to 100.
 * populate binds the base columns first and then the active column.
 */
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay ("LookupValueID={lookupValueID}, Code={code}, Description={description}, Active={active}")]
	public abstract class AbstractUserLookup : AbstractSystemLookup, IIDCodeDescriptionInactiveEntity
	{
		#region Fields

		protected readonly BoolAttribute active = new BoolAttribute(InformationDomainEnum.None);

		#endregion Fields

		#region Constructors

		protected AbstractUserLookup()
		{
			description.MaxLength = 100;
			active.Required = true;
		}

		/// <summary>
		/// This chains to this(), which uses the base's parameterless constructor, so populate runs
		/// only once and only after the description limit and the required flag are set.
		/// </summary>
		protected AbstractUserLookup(DataRow dataRow) : this()
		{
			populate (dataRow);
		}

		#endregion Constructors

		#region Properties

		public BoolAttribute ActiveAttribute
		{
			get
			{
				return active;
			}
		}

		public bool Active
		{
			get
			{
				return this.active.Value;
			}
			set
			{
				this.active.Value = value;
			}
		}

		#endregion Properties

		#region IIDCodeDescriptionInactiveEntity Members

		bool IIDCodeDescriptionInactiveEntity.Active
		{
			get
			{
				return active.Value;
			}
		}

		#endregion IIDCodeDescriptionInactiveEntity Members

		#region Methods

		protected override void populate(DataRow dataRow)
		{
			base.populate (dataRow);
			SqlBinding.BindAttribute (dataRow, "active", active);	
		}

		#endregion Methods
	}
}
