using System;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	#region BalanceType

	/// <summary>
	/// BalanceType class.
	/// </summary>
	public class BalanceType : AbstractSystemLookup
	{
		/// <summary>
		/// Balance type codes for credit and debt. They are compared as literal codes.
		/// </summary>
		public const string IN_CREDIT_CODE = "IC";
		public const string IN_DEBT_CODE = "ID";

		/// <summary>
		/// BalanceType constructor.
		/// </summary>
		public BalanceType()
			: base()
		{
		}

		#region Public Properties

		/// <summary>
		///  Get the Balance Type ID attribute.
		/// </summary>
		public IntegerAttribute BalanceTypeIDAttribute
		{
			get { return lookupValueID; }
		}

		/// <summary>
		/// Get the Balance Type ID.
		/// </summary>
		public int BalanceTypeID
		{
			get { return lookupValueID.Value; }
		}

		/// <summary>
		/// Get the Lookup Value ID column name.
		/// </summary>
		internal override string LookupValueIDColumnName
		{
			// An empty column name is returned for the lookup ID column.
			get { return string.Empty; }
		}

		#endregion
	}
	#endregion
}
