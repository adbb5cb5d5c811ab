using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// The process implementation for the edit VAT rate process.
    /// </summary>
	public class EditVATRate : AbstractProcess
	{
		/// <summary>
		/// Process name.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditVATRate";
		
		/// <summary>
		/// Both references are held, not copied, so edits change the collection's own entry.
		/// </summary>
		private VATRate vatRate;
		private VATRates vatRates;
		
		/// <summary>
		/// Constructor for the edit vat rate process.
		/// </summary>
		/// <param name="vatRate">The current vat rate owned by the collection.</param>
		/// <param name="vatRates">The collection.</param>
		public EditVATRate(VATRate vatRate, VATRates vatRates)
		{
			this.vatRate = vatRate;
			this.vatRates = vatRates;
		}
		
		
		/// <summary>
		/// Indicates whether user is allowed to use this process.
		/// </summary>
		public bool CanUpdate
		{
			get 
			{
				// Checked against the reports-activity domain, not the main DinnerMoney domain
				// that the other edit processes use.
				return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DinnerMoneyReportsActivity);
			}
		}


		/// <summary>
		/// The current vat rate owned by the collection.
		/// </summary>
		public VATRate VATRate
		{
			get { return vatRate; }
		}
		
		/// <summary>
		/// The collection.
		/// </summary>
		public VATRates VATRates
		{
			get { return vatRates; }
		}
		

		/// <summary>
		/// Determine if the instance is still valid.
		/// </summary>
		/// <returns>True if valid, otherwise false.</returns>
		public bool Valid()
		{
		    return vatRate != null && vatRate.Valid();
		}
		
		
		/// <summary>
		/// Determine if any changes have been made since the last load.
		/// </summary>
		/// <returns>True if changes made, otherwise false.</returns>
        public bool Changed()
		{
            return vatRate != null && vatRate.Changed();
		}		
		
	}
}
