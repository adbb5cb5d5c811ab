/*
 * Provides a fixed list of four sort choices, each a lookup with ID 1 to 4, the same label text as
 * code and description, and set active; the constructor adds them in that order.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesCancelBillsSortOrder.
	/// </summary>
	public class FeesCancelBillsSortOrder : AbstractLookup
	{
		/// <summary>
		/// Hands all four values unchanged to AbstractLookup.
		/// </summary>
		public FeesCancelBillsSortOrder(int id, string code, string description, bool active):
			base(id,code,description,active)
		{
		}
	}

	/// <summary>
	/// Summary description for FeesCancelBillsSortOrders.
	/// </summary>
	public class FeesCancelBillsSortOrders : AbstractCollection
	{
		public FeesCancelBillsSortOrders()
		{
			this.Add(new FeesCancelBillsSortOrder(1,BILL_NUMBER,BILL_NUMBER,true));
			this.Add(new FeesCancelBillsSortOrder(2,PUPIL_REF,PUPIL_REF,true));
			this.Add(new FeesCancelBillsSortOrder(3,PUPIL_NAME,PUPIL_NAME,true));
			this.Add(new FeesCancelBillsSortOrder(4,PAYER_REF,PAYER_REF,true));

		}

		#region Private Constants
		private	const string	BILL_NUMBER	= "Bill Number";
		private	const string	PUPIL_REF	= "Pupil Ref";
		private	const string	PUPIL_NAME	= "Pupil Name";
		private	const		string	PAYER_REF	= "Payer Ref";
		#endregion
	}
}
