/*
 * ID, code and description entity for an active lookup, with "T" and "F" as the codes for true and
 * false. Values are set through the exposed attributes or the Code and Description setters.
 * ActiveID has only a getter, so the ID changes only through ActiveIDAttribute.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Model of past symetro Active lookup table.
	/// </summary>
	public class Active : IIDCodeDescriptionEntity
	{
		#region Fields

		public const string TRUE_CODE = "T";
		public const string FALSE_CODE = "F";

		private IntegerAttribute activeID = new IntegerAttribute(InformationDomainEnum.None);
		private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.None);
		private StringAttribute description = new StringAttribute(1, 30, InformationDomainEnum.None);

		#endregion Fields

		#region Properties

		public IntegerAttribute ActiveIDAttribute
		{
			get
			{
				return this.activeID;
			}
		}

		public StringAttribute CodeAttribute
		{
			get
			{
				return code;
			}
		}

		public StringAttribute DescriptionAttribute
		{
			get
			{
				return description;
			}
		}

		/// <summary>
		/// Read-only view of the ID; assign it through ActiveIDAttribute.
		/// </summary>
		public int ActiveID
		{
			get
			{
				return this.activeID.Value;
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
				code.Value = value;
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

		/// <summary>
		/// The interface members read the same attributes directly, so interface callers and the
		/// public properties always see the same values.
		/// </summary>
		int IIDCodeDescriptionEntity.ID
		{
			get
			{
				return activeID.Value;
			}
		}

		string IIDCodeDescriptionEntity.Code
		{
			get
			{
				return code.Value;
			}
		}

		string IIDCodeDescriptionEntity.Description
		{
			set { }
			get
			{
				return description.Value;
			}
		}

		#endregion IIDCodeDescriptionEntity Members

		#region Methods

		/// <summary>
		/// Displays the description, the same text that the interface's Description getter returns.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}

		#endregion Methods
	}
}
