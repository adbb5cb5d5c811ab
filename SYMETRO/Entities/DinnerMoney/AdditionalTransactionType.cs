/*
 * Lookup value for one additional transaction type, built from a DataRow by the
 * AbstractSystemLookup base. The overridden column name tells the base which column holds the ID,
 * exposed here through lookupValueID. The two-letter constants are the type codes, such as cash
 * refund and balance transfer.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	public class AdditionalTransactionType : AbstractSystemLookup
	{
		public const string CASH_REFUND_CODE = "CR";
		public const string EXTERNAL_REFUND_CODE = "ER";
		public const string RETURNED_PAYMENT_CODE = "RP";
		public const string BALANCE_TRANSFER_CODE = "BT";
		public const string PAYMENT_REVERSAL_CODE = "PR";
		public const string TRANSACTION_REVERSAL_CODE = "TR";
		public const string WRITE_OFF_CODE = "WO";
		public const string EXTERNAL_ADJUSTMENT_CODE = "XA";
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Additional Transaction Type");

		public AdditionalTransactionType(DataRow dataRow)
			: base(dataRow)
		{
		}

		#region Properties

		public IntegerAttribute AdditionalTransactionTypeIDAttribute
		{
			get { return lookupValueID; }
		}

		public int AdditionalTransactionTypeID
		{
			get { return lookupValueID.Value; }
		}

		#endregion

		internal override string LookupValueIDColumnName
		{
			get { return "additional_transaction_type_id"; }
		}
	}
}
