/*
 * A payment type lookup built from a data row by the base lookup class. It exposes the base ID
 * attribute as its payment type ID and defines a set of string codes for payment types.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	public class PaymentType : AbstractSystemLookup
	{
		#region Constants
		public const string BANKABLE_CODE			= "B" ;
		public const string CASH_CODE				= "C" ;
		public const string CHEQUE_CODE				= "CH";
		public const string OTHER_CODE				= "O" ;
		public const string INTERNET_CODE			= "I" ;
		public const string STANDING_ORDER_CODE		= "SO";
		public const string DIRECT_DEBIT_CODE		= "DD";
		public const string CREDIT_DEBIT_CARD_CODE	= "CDC";
		public const string EXTERNAL_CODE			= "X";

		/// <summary>
		/// Text.ReplaceTexts queries the label cache for every replaceable term, but none of those
		/// terms occurs in this text, so the value stays as written.
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Payment Type");
        #endregion

		#region Constructors
        public PaymentType() { }

		public PaymentType(DataRow dataRow)
			: base(dataRow)
		{
		}
		#endregion
		#region Properties
		public IntegerAttribute PaymentTypeIDAttribute
		{
			get
			{
				return lookupValueID;
			}
		}

		public int PaymentTypeID
		{
			get
			{
				return lookupValueID.Value;
			}
		}
		#endregion

		#region Overridden properties
		internal override string LookupValueIDColumnName
		{
			get
			{
				return "payment_type_id";
			}
		}
		#endregion
	}
}
