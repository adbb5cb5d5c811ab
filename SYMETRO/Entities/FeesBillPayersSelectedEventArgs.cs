namespace SYMETRO.Entities
{
	/// <summary>
	/// Carries the chosen bill payer ids as one XML string, passed through unchanged.
	/// </summary>
	public class FeesBillPayersSelectedEventArgs
	{
		private readonly string billPayerIdsXML;
		public FeesBillPayersSelectedEventArgs(string billPayerIdsXML)
		{
			this.billPayerIdsXML = billPayerIdsXML;
		}

		/// <summary>
		/// Gets the XML holding the ids of the selected bill payers.
		/// </summary>
		public string BillPayerIdsXML
		{
			get {return billPayerIdsXML;}
		}
	}
}
