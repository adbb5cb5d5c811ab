using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBatchSummarys.
	/// </summary>
	public class FeesBatchSummarys : ListAttribute
	{
        public FeesBatchSummarys(InformationDomainEnum domain) : base( domain) { }

        public FeesBatchSummarys(InformationDomainEnum domain, DataTable dataTable) : base( domain)
        {
            Populate( dataTable);
        }

        // Populate from a datatable
        public void Populate(System.Data.DataTable dataTable)
        {
            // clear any existing data
            Value.Clear();
            // Unlike the other collections, change flags are not cleared after loading.
            foreach (DataRow dr in dataTable.Rows)
            {
                // populate the batch summary object
                Add(new FeesBatchSummary(dr));
			}
        }

        /// <summary>
		/// Add feesBatchSummary to list.
		/// </summary>
		/// <param name="batchSummary">The feesBatchSummary to add.</param>
		public void Add(FeesBatchSummary batchSummary)
		{
			Value.Add(batchSummary);
		}
		
		/// <summary>
		/// Insert feesBatchSummary to list at position specified by index.
		/// </summary>
		/// <param name="index">The zero-indexed of the position to remove the entryHeader.</param>
		/// <param name="batchSummary">The feesBatchSummary to insert.</param>
		public void Insert(int index, FeesBatchSummary batchSummary)
		{
			Value.Insert(index, batchSummary);
		}

		/// <summary>
		/// Remove feesBatchSummary at position specified by index.
		/// </summary>
		/// <param name="index">The zero-indexed of the position to remove the batchSummary.</param>
		public void Remove(int index)
		{
			if (index>=0 && index < Value.Count) 
			{
				Value.RemoveAt(index);
			}
		}

		/// <summary>
		/// Remove batchSummary from list
		/// </summary>
		/// <param name="batchSummary">The feesBatchSummary to remove.</param>
		public void Remove(FeesBatchSummary batchSummary)
		{
			Value.Remove(batchSummary);
		}

		/// <summary>
		/// Returns a batchSummary from the collection
		/// </summary>
		/// <param name="itemIndex">The index of the item within that collection</param>
		/// <returns>The feesBatchSummary instance held at that index.</returns>
		public FeesBatchSummary Item(int itemIndex)
		{
			// Returns null when the item is not a FeesBatchSummary; an out-of-range index throws.
			return Value[itemIndex] as FeesBatchSummary;
		}


        #region Save Xml method
        /// <summary>
        /// Method to return the collection as XML for use when saving.
        /// </summary>
        /// <returns></returns>
        public string GetBatchSummarySaveXMLContent()
        {
            // Every summary is written, changed or not.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            
            foreach (FeesBatchSummary feesBatchSummary in Value)
            {
                // call changed so that the creation status gets set correctly
                feesBatchSummary.Changed();
                feesBatchSummary.BuildSaveXML(xmlParam);
            }
            return xmlParam.XMLContent(FeesBatchSummary.GetSaveXMLColumnNames());
        }

        /// <summary>
        /// Same as the save above, but without calling Changed first, so each summary's creation
        /// status is left as the update screen set it.
        /// </summary>
        public string GetBatchSummaryForUpdateBillSaveXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            
            foreach (FeesBatchSummary feesBatchSummary in Value)
            {
                // pass in from update charges screen so allows the changed to get set correctly
                feesBatchSummary.BuildSaveXML(xmlParam);
            }
            return xmlParam.XMLContent(FeesBatchSummary.GetSaveXMLColumnNames());
        }

		#endregion
       
        // Override the virtual method from the base class.
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
	}
}
