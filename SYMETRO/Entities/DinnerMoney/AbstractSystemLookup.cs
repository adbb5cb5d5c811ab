/*
 * Base for lookup entities with an integer ID, a required code and a required description, created
 * with bounds of 1 to 10 and 1 to 30. Each value is exposed both as an attribute and as a plain
 * value. The row constructor runs populate, which binds the ID from a column that the subclass
 * names, and binds code and description from fixed columns. The explicit IIDCodeDescriptionEntity
 * members go through internal virtual properties, so derived classes can change the ID, code or
 * description that collections see.
 */
using System;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay ("LookupValueID={lookupValueID}, Code={code}, Description={description}")]
	public abstract class AbstractSystemLookup : IIDCodeDescriptionEntity
	{
		#region Fields

		protected readonly IntegerAttribute lookupValueID = new IntegerAttribute(InformationDomainEnum.None);
		protected readonly StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.None);
		protected readonly StringAttribute description = new StringAttribute(1, 30, InformationDomainEnum.None);

		#endregion Fields

		#region Constructors

		protected AbstractSystemLookup()
		{
			// Code and description are marked required, but the ID is not.
			code.Required = true;
			description.Required = true;
		}

		/// <summary>
		/// populate is virtual and runs inside this constructor, so a derived override executes
		/// before the derived constructor's own body has run.
		/// </summary>
		protected AbstractSystemLookup(DataRow dataRow) : this()
		{
			populate (dataRow);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// populate reads this column name during construction, so an override must not depend on
		/// state that the derived constructor sets.
		/// </summary>
		internal abstract string LookupValueIDColumnName
		{
			get;
		}

		public StringAttribute CodeAttribute
		{
			get
			{
				return this.code;
			}
		}

		public StringAttribute DescriptionAttribute
		{
			get
			{
				return this.description;
			}
		}

		public string Code
		{
			get
			{
				return this.code.Value;
			}
			set
			{
				this.code.Value = value;
			}
		}

		public string Description
		{
			get
			{
				return this.description.Value;
			}
			set
			{
				this.description.Value = value;
			}
		}

		#endregion Properties

		#region IIDCodeDescriptionEntity Members

		int IIDCodeDescriptionEntity.ID
		{
			get
			{
				return IDForIIDCodeDescriptionEntity;
			}
		}

		string IIDCodeDescriptionEntity.Code
		{
			get
			{
				return CodeForIIDCodeDescriptionEntity;
			}
		}

		string IIDCodeDescriptionEntity.Description
		{
			set { }
			get
			{
				return DescriptionForIIDCodeDescriptionEntity;
			}
		}

		/// <summary>
		/// Allow descendant classes access.
		/// </summary>
		internal virtual int IDForIIDCodeDescriptionEntity
		{
			get
			{
				return this.lookupValueID.Value;
			}
		}

		/// <summary>
		/// Allow descendant classes access.
		/// </summary>
		internal virtual string CodeForIIDCodeDescriptionEntity
		{
			get
			{
				return this.code.Value;
			}
		}

		/// <summary>
		/// Allow descendant classes access.
		/// </summary>
		internal virtual string DescriptionForIIDCodeDescriptionEntity
		{
			get
			{
				return this.description.Value;
			}
		}

		#endregion IIDCodeDescriptionEntity Members

		#region Methods

		protected virtual void populate(DataRow dataRow)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException ("dataRow");
			}

			// The ID column comes from the subclass, while code and description use the fixed
			// column names "code" and "description".
			SqlBinding.BindAttribute (dataRow, LookupValueIDColumnName, lookupValueID);
			SqlBinding.BindAttribute (dataRow, "code", code);
			SqlBinding.BindAttribute (dataRow, "description", description);
		}

		public override string ToString()
		{
			// Shows the description attribute's text, not the code.
			return description.ToString();
		}

		#endregion Methods
	}
}
