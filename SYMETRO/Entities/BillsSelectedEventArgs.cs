namespace SYMETRO.Entities
{
	/// <summary>
	/// Data source for event arguments that are distributed
	/// when the user selects a bill.
	/// </summary>
	public class BillsSelectedEventArgs
	{
		/// <summary>
		/// Carries the bill numbers the user selected to event handlers.
		/// </summary>
		private readonly FeesBillNumbers entityObject;

		public BillsSelectedEventArgs(  FeesBillNumbers sums ) 
		{
			entityObject = sums;
		}

		public FeesBillNumbers SelectedBills
		{
			get{ return this.entityObject; }
		}
	}
}
