/*
 * Keeps a schedule's collection dates in a list-valued attribute, fills it from database tables
 * and writes all of them into one save XML document. createEmptyList supplies an ArrayList as the
 * empty list for the base ListAttribute, and the methods here work on Value directly. Dates marked
 * Deleted stay in the list, so their status still reaches the save XML. The count methods skip
 * deleted dates, while Changed treats any deleted date as a change.
 */
using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	public class FeesScheduleCollectionDates : ListAttribute
	{
		#region Constructors
		public FeesScheduleCollectionDates()
		{
		}

		public FeesScheduleCollectionDates(InformationDomainEnum domain):
			base(domain)
		{
		}

		public FeesScheduleCollectionDates(InformationDomainEnum domain, DataTable dataTable) : base(domain)
		{
			Populate(dataTable);
		}
		#endregion Constructors

		#region Methods
		public void Populate(DataTable dataTable)
		{
			// Existing entries are dropped first, so repopulating replaces the contents rather
			// than appending.
			this.Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
                Add(new FeesScheduleCollectionDate(dataRow));                
			}
		}

		public void Populate(DataTable dataTable, int payerPayForLinkId)
		{
			this.Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Keeps only rows for the given payer link. A missing payer_payfor_link_id column
				// or a DBNull value in it throws, because the column is read and cast to int
				// directly.
				if ((int)(dataRow["payer_payfor_link_id"]) == payerPayForLinkId)
				{
                    Add(new FeesScheduleCollectionDate(dataRow));
				}
			}
		}
		
		public void Add (FeesScheduleCollectionDate schedule)
		{
			this.Value.Add(schedule);	
		}

        public void Insert(int index, FeesScheduleCollectionDate schedule)
        {
            this.Value.Insert(index, schedule);
        }

        /// <summary>
        /// Out-of-range indexes are ignored instead of throwing, unlike Item.
        /// </summary>
        public void Remove(int index)
        {
            if ((index >= 0) && (index < this.Value.Count))
            {
                this.Value.RemoveAt(index);
            }
        }

        public void Remove(FeesScheduleCollectionDate schedule)
        {
            // ArrayList.Remove matches with Equals, which for this class is reference equality,
            // removes the first match and does nothing when there is none. IndexOf matches by
            // InstalmentDateId instead.
            this.Value.Remove (schedule);
        }

        public FeesScheduleCollectionDate Item(int itemIndex)
        {            
            // An out-of-range index throws from the list. The as cast gives null if the entry is
            // not a FeesScheduleCollectionDate.
            return this.Value[itemIndex] as FeesScheduleCollectionDate;            
        }

        public void ClearChangeFlags()
        {
            // Clears the list attribute's own flag as well as every date's flags.
            this.ClearChangeFlag();

            foreach (FeesScheduleCollectionDate schedule in this.Value)
            {
                schedule.ClearChangeFlags();
            }
        }
        /// <summary>
        /// Matches on InstalmentDateId rather than reference, so a copy made with Assign is found
        /// at the original's position. Example: ids [5, -1, 7] searched with id -1 gives 1; no
        /// match gives -1.
        /// </summary>
        public int IndexOf(FeesScheduleCollectionDate instance)
        {
            int tmpIndex = 0;
            foreach (FeesScheduleCollectionDate testIndex in this.Value)
            {
                if (testIndex.InstalmentDateId == instance.InstalmentDateId)
                    return tmpIndex;
                tmpIndex++;
            }
            return -1;
        }

        /// <summary>
        /// Counts dates not marked Deleted; statuses New, Deleted and Unchanged give 2.
        /// </summary>
        public int CollectionCount()
        {
            int intCollectionCount = 0;
            foreach (FeesScheduleCollectionDate testCollection in this.Value)
            {
                if (testCollection.Status != FeesEntityStatusEnum.Deleted)
                { intCollectionCount++; }
            }
            return intCollectionCount;
        }

        /// <summary>
        /// Also leaves out dates whose start date attribute is read-only.
        /// </summary>
        public int CollectionCountOfUnprocessed()
        {
            int intCollectionCount = 0;
            foreach (FeesScheduleCollectionDate testCollection in this.Value)
            {
                if (testCollection.Status != FeesEntityStatusEnum.Deleted && !testCollection.StartDateAttribute.ReadOnly )
                { intCollectionCount++; }
            }
            return intCollectionCount;
        }

		/// <summary>
		/// Deleted dates make the list changed even when their attributes are untouched, since
		/// removal is carried only by status. Because of ||, each later date's Changed() is not
		/// evaluated once a change is found, but the Deleted check still runs for every date.
		/// </summary>
		public bool Changed()
		{
			bool changed = base.Changed();
			foreach (FeesScheduleCollectionDate date in this.Value)
			{
				changed = changed || date.Changed();
                if (date.Status == FeesEntityStatusEnum.Deleted) 
                {
                    changed = true;
                }
			}
			return changed;
		}

		#endregion Methods

        #region AttributeControl Methods
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
        #endregion

        #region XML
        /// <summary>
        /// One parameter gathers every date, deleted ones included, so the XML holds one record per
        /// list entry under the shared column names.
        /// </summary>
        public string GetSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (FeesScheduleCollectionDate date in this.Value)
            {
                date.GenerateXML(xmlParameter);
            }
            return xmlParameter.XMLContent(FeesScheduleCollectionDate.GetSaveXMLColumnNames());
        }
        #endregion
	}
}
