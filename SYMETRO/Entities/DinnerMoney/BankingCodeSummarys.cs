using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Represents and contains a typesafe list of <see cref="BankingCodeSummary"/> items.
	/// </summary>
	public class BankingCodeSummarys : AbstractCollection
	{
        #region Constructors (2) 

        /// <summary>
		/// Initializes a new instance of the <see cref="BankingCodeSummarys"/> collection.
		/// </summary>
		public BankingCodeSummarys()
		{
            
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BankingCodeSummarys"/> collection
		/// and populates it with data from a <see cref="DataTable"/>.
		/// </summary>
		/// <param name="dataTable">A data table containing rows of banking codes.</param>
		/// <exception cref="ArgumentNullException">dataTable is null.</exception>
		public BankingCodeSummarys(DataTable dataTable)
			: this()
		{
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");
            // Without permission to view transaction data the list is left empty, not filled and
            // then hidden.
            if (!Entities.Cache.InformationDomains.ViewPermitted(InformationDomainEnum.TransactionOnly))
            {
                // not permitted to view these fields so return empty
                return;
            }
            foreach (DataRow dataRow in dataTable.Rows)
                Add(new BankingCodeSummary(dataRow));
		}

		public BankingCodeSummarys(XmlElement rootElement)
			: this()
		{
			// A missing BankingCodes element gives null and the loop then throws.
			XmlElement bankingCodes = rootElement["BankingCodes"];
			// GetElementsByTagName searches all descendants, so nested BankingCode elements are
			// picked up too.
			foreach (XmlElement element in bankingCodes.GetElementsByTagName("BankingCode"))
				Add(new BankingCodeSummary(element));
		}

        #endregion Constructors 

        #region Methods (4) 

        /// <summary>
		/// Returns the banking code with the specified banking code. If the specified banking code is
		/// not found then null is returned.
		/// </summary>
		/// <param name="code">The banking code to be searched for.</param>
		public BankingCodeSummary FindBankingCodeByCode(string code)
		{
			return (BankingCodeSummary)findItemByCode(code);
		}

		/// <summary>
		/// Returns the banking code with the specified description. If the specified description is
		/// not found then null is returned.
		/// </summary>
		/// <param name="description">The banking code description to be searched for.</param>
		public BankingCodeSummary FindBankingCodeByDescription(string description)
		{
			return (BankingCodeSummary)findItemByDescription(description);
		}

		/// <summary>
		/// Adds a banking code summary to the collection.
		/// </summary>
		/// <param name="bankingCodeSummary">The banking code details to be added to the collection.</param>
		/// <exception cref="ArgumentNullException">bankingCodeSummary is null.</exception>
		public void Add(BankingCodeSummary bankingCodeSummary)
		{
			if (bankingCodeSummary == null)
				throw new ArgumentNullException("bankingCodeSummary");
			base.Add(bankingCodeSummary);
		}



        /// <summary>
        /// Updates the specified banking code details in the collection. If there is no banking code
        /// with the same ID then it is added to the collection.
        /// </summary>
        /// <param name="bankingCodeSummary">The banking code details to be added to the collection.</param>
        /// <exception cref="ArgumentNullException">bankingCodeSummary is null.</exception>
		public void Update(BankingCodeSummary bankingCodeSummary)
		{
            if (bankingCodeSummary == null)
                throw new ArgumentNullException("bankingCodeSummary");
            // Match is by ID, so an imported code with a negative ID is added rather than merged.
            BankingCodeSummary updateBankingCodeSummary = ItemByID(bankingCodeSummary.BankingCodeID) as BankingCodeSummary;
            if (updateBankingCodeSummary != null)
            {
                // The collection-level Update runs before Assign, while the stored item still has
                // its old values.
                Update(updateBankingCodeSummary, bankingCodeSummary);
                updateBankingCodeSummary.Assign(bankingCodeSummary);
            }
            else // new bankingCode
            {
                BankingCodeSummary addBankingCodeSummary = new BankingCodeSummary();
				// A new copy is added, so later changes to the caller's object do not reach the
				// list.
				addBankingCodeSummary.Assign(bankingCodeSummary);
                Add(addBankingCodeSummary);
            }
            // Re-sorted after every update because a changed description can move the item.
            Sort();
		}


        /// <summary>
        /// Removes the bankingCodeSummary from the collection.
        /// </summary>
        /// <param name="bankingCodeSummary">The bankingCodeSummary to be removed.</param>
        /// <exception cref="ArgumentNullException">bankingCodeSummary is null.</exception>
        public void Remove(BankingCodeSummary bankingCodeSummary)
        {
            if (bankingCodeSummary == null)
                throw new ArgumentNullException("bankingCodeSummary");
            BankingCodeSummary itemBankingCodeSummary = ItemByID(bankingCodeSummary.BankingCodeID) as BankingCodeSummary;
            if (itemBankingCodeSummary != null)
                base.Remove(itemBankingCodeSummary);
        }

        /// <summary>
        /// Sorts BankingCodeSummary collection items by description.
        /// </summary>
        public void Sort()
        {
            // Uses the IComparable order of BankingCodeSummary, which is by description.
            InnerList.Sort();
        }
        #endregion Methods 
    }
}
