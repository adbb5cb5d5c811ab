using System;
using System.Data;
using System.Collections;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesApplyChargeEntryHeaders.
	/// </summary>
	public class FeesApplyChargeEntryHeaders : ListAttribute
	{
		public FeesApplyChargeEntryHeaders(InformationDomainEnum domain) : base( domain) {}

        public FeesApplyChargeEntryHeaders(InformationDomainEnum domain, DataTable dataTable) : base( domain)
        {
            Populate( dataTable);
        }

        // Populate from a data row
        public void Populate(System.Data.DataRow dataRow)
        {
            // populate the header object
            Add(new FeesApplyChargeEntryHeader(dataRow));
            // as we are populating from the database clear the changed flag
            ClearChangeFlag();

        }
        // Populate from a datatable
        public void Populate(System.Data.DataTable dataTable)
        {
            // clear any existing data
            Value.Clear();
            // Each row becomes one header; flags are cleared afterwards so loaded data reads as
            // unchanged.
            foreach (DataRow dr in dataTable.Rows)
            {
                // populate the header object
                this.Add(new FeesApplyChargeEntryHeader(dr));
			}
            // as we are populating from the database clear the changed flag
            ClearChangeFlag();

        }
	    /// <summary>
		/// Add feesApplyChargeEntryHeader to list.
		/// </summary>
		/// <param name="entryHeader">The entryHeader to add.</param>
		public void Add(FeesApplyChargeEntryHeader entryHeader)
		{
			Value.Add(entryHeader);
		}
		
		/// <summary>
		/// Insert feesApplyChargeEntryHeader to list at position specified by index.
		/// </summary>
		/// <param name="index">The zero-indexed of the position to remove the entryHeader.</param>
		/// <param name="entryHeader">The entryHeader to insert.</param>
		public void Insert(int index, FeesApplyChargeEntryHeader entryHeader)
		{
			Value.Insert(index, entryHeader);
		}

		/// <summary>
		/// Remove feesApplyChargeEntryHeader at position specified by index.
		/// </summary>
		/// <param name="index">The zero-indexed of the position to remove the entryHeader.</param>
		public void Remove(int index)
		{
			if (index>=0 && index < Value.Count) 
			{
				Value.RemoveAt(index);
			}
		}

		/// <summary>
		/// Remove entryHeader from list
		/// </summary>
		/// <param name="entryHeader">The entryHeader to remove.</param>
		public void Remove(FeesApplyChargeEntryHeader entryHeader)
		{
			Value.Remove(entryHeader);
		}

		/// <summary>
		/// Returns a feesApplyChargeEntryHeader from the collection
		/// </summary>
		/// <param name="itemIndex">The index of the item within that collection</param>
		/// <returns>The feesApplyChargeEntryHeader instance held at that index.</returns>
		public FeesApplyChargeEntryHeader Item(int itemIndex)
		{
			return Value[itemIndex] as FeesApplyChargeEntryHeader;
		}

        /// <summary>
        /// Returns a flag that details if the object has changed
        /// </summary>
        /// <returns>true if the object has changed otherwise false</returns>
        protected override bool isChanged()
        {
            bool changed = base.isChanged();

            if (changed == false)
            {
                // loop through the collected objects checking the change flags
                foreach (FeesApplyChargeEntryHeader applyChargeEntryHeader in Value)
                {
                    // check if the state as changed
                    if (applyChargeEntryHeader.Status == FeesChargeBatchEntryHeaderStatusEnum.Initialized
                        && applyChargeEntryHeader.Changed())
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Method that clears all the attribute change flags the underlying attributes.
        /// </summary>
        public override void ClearChangeFlag()
        {
            // loop through the collected objectts clearing the change flags
            foreach (FeesApplyChargeEntryHeader applyChargeEntryHeader in Value)
            {
                applyChargeEntryHeader.ClearChangeFlags();
            }
            base.ClearChangeFlag();
        }

        public bool Valid(ValidationErrors validationErrors)
        {
            // Headers whose entry type code is "-1" are skipped.
            bool valid = base.Valid();

            foreach (FeesApplyChargeEntryHeader feesApplyChargeEntryHeader in Value)
            {
                if (feesApplyChargeEntryHeader.ChargeEntryType.CodeAttribute.Value != "-1")
                {
                    feesApplyChargeEntryHeader.ValidationErrors(validationErrors);

                    // Any error already in validationErrors before the call also makes this false,
                    // because the shared error count is checked.
                    if (validationErrors.Count > 0)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Only the headers are undone; the list's own state is left as it is.
        /// </summary>
        public override void UndoChanges()
        {
            foreach (FeesApplyChargeEntryHeader applyChargeEntryHeader in Value)
            {
                applyChargeEntryHeader.UndoChanges();
            }
        }

        // Override the virtual method from the base class.
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
