using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// VAT code summaries keyed by VATCodeID; Update keeps the list sorted after each change.
    /// </summary>
    public class VATCodeSummarys : AbstractCollection
    {
 
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("VAT Codes");
 
        public VATCodeSummarys() : base() {}
         
        /// <summary>
        /// Initializes a new instance of the VATCodeSummarys class based upon the given
        /// DataTable
        /// </summary>			
        public VATCodeSummarys(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // Without Finance view permission the collection stays empty rather than throwing, so
            // callers see no VAT codes at all.
            if (!Entities.Cache.InformationDomains.ViewPermitted(InformationDomainEnum.Finance))
                return;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new VATCodeSummary(dataRow));
            }

        }   

        /// <summary>
        /// Adds the specified VATCodeSummary
        /// </summary>		
        public void Add(VATCodeSummary vatCodeSummary)
        {
            if (vatCodeSummary == null)
                throw new ArgumentNullException("vatCodeSummary");

            base.Add(vatCodeSummary);
        }

        /// <summary>
        /// Update the VATCodeSummary in the collection if it exists, 
        /// the  VATCodeSummary is added otherwise
        /// </summary>		
        public void Update(VATCodeSummary vatCodeSummary)
        {
            if (vatCodeSummary == null)
                throw new ArgumentNullException("vatCodeSummary");

            // Lookup is by VATCodeID only, so two summaries with the same ID are treated as the
            // same entry.
            VATCodeSummary vatCodeSummaryInCollection =
                ItemByID(vatCodeSummary.VATCodeID) as VATCodeSummary;

            if (vatCodeSummaryInCollection != null)
            {
                // The base Update runs before Assign, while the stored item still holds its old
                // values.
                Update(vatCodeSummaryInCollection, vatCodeSummary);
                vatCodeSummaryInCollection.Assign(vatCodeSummary);
            }
            else
            {
                // A new instance is added, never the argument itself, so later changes by the
                // caller do not reach the collection.
                VATCodeSummary vatCodeSummaryToAdd = new VATCodeSummary();

                vatCodeSummaryToAdd.Assign(vatCodeSummary);

                this.Add(vatCodeSummaryToAdd);
            }

            // Sorting follows every update or add, so the order depends on how the items compare.
            Sort();
        }

        /// <summary>
        /// Remove the VATCodeSummary from the collection if it exists
        /// </summary>		
        public void Remove(VATCodeSummary vatCodeSummary)
        {
            if (vatCodeSummary == null)
                throw new ArgumentNullException("vatCodeSummary");

            VATCodeSummary vatCodeSummaryInCollection =
                ItemByID(vatCodeSummary.VATCodeID) as VATCodeSummary;

            // A summary whose ID is not present is ignored without error.
            if (vatCodeSummaryInCollection != null)
            {
                // The cast picks the base Remove overload for IIDCodeDescriptionEntity rather than
                // calling this method again.
                base.Remove((IIDCodeDescriptionEntity)vatCodeSummaryInCollection);
            }
        }

        /// <summary>
        /// This method sorts the contents of the collection.
        /// </summary>	
        public void Sort()
        {
            this.InnerList.Sort();
        }
    }
}
