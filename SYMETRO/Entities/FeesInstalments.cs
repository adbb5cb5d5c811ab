namespace SYMETRO.Entities
{
    using System;
    using System.Data;
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// This class represents a collection of instalments.
    /// </summary>
    public class FeesInstalments : ListAttribute
    {
        #region Constructors

        public FeesInstalments()
        {
        }

        /// <summary>
        /// Initializes a new instance of the FeesInstalments class.
        /// </summary>
        /// <param name="domain">The InformationDomainEnum.</param>
        public FeesInstalments(InformationDomainEnum domain) : base(domain) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the FeesInstalments class.
        /// </summary>
        /// <param name="domain">The domain of the collection.</param>
        /// <param name="dataTable">The datatable to populate the collecion.</param>
        /// <param name="payerPayForLinkId">The payer payfor link id.</param>
        public FeesInstalments(InformationDomainEnum domain, DataTable dataTable, int payerPayForLinkId) : base(domain)
        {
            // Only rows whose payer_payfor_link_id equals the argument are loaded.
            Populate(dataTable, payerPayForLinkId);
        }

        /// <summary>
        /// Initializes a new instance of the FeesInstalments class.
        /// </summary>
        /// <param name="domain">The InformationDomainEnum.</param>
        /// <param name="dataTable">The Datatable.</param>
        public FeesInstalments(InformationDomainEnum domain, DataTable dataTable) : base(domain)
        {
            Populate(dataTable);
        }

        #endregion

        #region Populate

        /// <summary>
        /// This method populates the given collection object.
        /// </summary>
        /// <param name="dataTable">The datatable to populate the collecion.</param>
        /// <param name="payerPayForLinkId">The payer payfor link id.</param>
        public void Populate(DataTable dataTable, int payerPayForLinkId)
        {
            // The list is cleared first, so the collection ends up holding only this link's
            // instalments.
            this.Value.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The cast to int throws if payer_payfor_link_id is DBNull.
                if ((int)dataRow["payer_payfor_link_id"] == payerPayForLinkId)
                {
                    Add(new FeesInstalment(dataRow));
                }
            }
        }

        /// <summary>
        /// This method populates the given collection object.
        /// </summary>
        /// <param name="dataRows">The array of data rows.</param>
        public void Populate(DataRow[] dataRows)
        {
            // Every row in the array is loaded; no filter is applied here.
            this.Value.Clear();
            foreach (DataRow dataRow in dataRows)
            {
                Add(new FeesInstalment(dataRow));
            }
        }

        /// <summary>
        /// This method inserts value from datatable into the collection
        /// </summary>
        /// <param name="dataTable">datatable for collection</param>
        /// 
        public void Populate(DataTable dataTable)
        {
            this.Value.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new FeesInstalment(dataRow));
            }
        }

        #endregion Populate
     
        #region FeesInstalments public methods
        public void Add (FeesInstalment schedule)
        {
            this.Value.Add(schedule);
        }

        public void Insert (int index, FeesInstalment schedule)
        {
            this.Value.Insert(index,schedule);
        }

        public void Remove (int index)
        {
            // An out-of-range index is ignored silently.
            if( index >=0 && index < this.Value.Count )
            {
                this.Value.RemoveAt(index);
            }
        }

        public void Remove (FeesInstalment schedule)
        {
            this.Value.Remove(schedule);
        }

        public FeesInstalment Item(int itemIndex)
        {
            return this.Value[itemIndex] as FeesInstalment;
        }
        #endregion FeesInstalments public members

        #region Standard Methods

        /// <summary>
        /// Tells this entity to clear its change flags.
        /// </summary>
        public void ClearChangeFlags ()
        {
            // Tell this object to clear its change flags
            this.ClearChangeFlag();

            // Tell the object's elements to clear their change flags
            foreach (FeesInstalment schedule in Value) 
            {
                schedule.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Checks to see whether the entity has changed.
        /// </summary>
        /// <returns>Returns true if the entity has changed.</returns>
        public bool Changed ()
        {
            // Tell the object to check for changes within its elements
            bool changed = base.Changed();
            foreach (FeesInstalment schedule in Value) 
            {
                changed = changed || schedule.Changed();
                // An instalment marked Deleted counts as a change even if none of its attributes
                // changed, because Status is not an attribute.
                if (schedule.Status == FeesEntityStatusEnum.Deleted)
                {
                    changed = true;
                }
            }
            return changed;
        }

        #endregion Standard Methods        

        #region Get methods

        /// <summary>
        /// This method calculates the total amount of the instalments.
        /// </summary>
        /// <returns>Returns the total amount of the instalments.</returns>
        public double CalclulateTotalInstalments()
        {
            double totalInstalments = 0;
            foreach (FeesInstalment currentInstalment in this.Value)
            {
                // Deleted instalments are excluded. For example, amounts of 100, 50 and a deleted
                // 30 give a total of 150.
                if (currentInstalment.Status != FeesEntityStatusEnum.Deleted)
                {
                    totalInstalments += currentInstalment.Amount;
                }
            }
            return totalInstalments;
        }

        /// <summary>
        /// This method calculates the total amount of unprocesed instalments.
        /// </summary>
        /// <returns>Returns the total amount of unprocessed instalments.</returns>
        public double CalclulateTotalInstalmentsForUnprocessed()
        {
            double totalInstalments = 0;
            foreach (FeesInstalment currentInstalment in this.Value)
            {
                // An unprocessed instalment is one whose processed date is DateTime.MinValue.
                // Unlike the other total, deleted instalments are not excluded here.
                if (currentInstalment.ProcessedDate == new DateTime(1, 1, 1))
                {
                    totalInstalments += currentInstalment.Amount;
                }
            }
            return totalInstalments;
        }

        /// <summary>
        /// This method counts the total number of instalments.
        /// </summary>
        /// <returns>Returns the total number of instalments.</returns>
        public int InstalmentCount() 
        {
            int instalments = 0;
            foreach (FeesInstalment currentInstalment in this.Value)
            {
                if (currentInstalment.Status != FeesEntityStatusEnum.Deleted)
                {
                    instalments += 1;
                }
            }
            return instalments;
        }

        /// <summary>
        /// This method finds the zero based index of the instalment in the Value. If not found, -1 is returned.
        /// </summary>
        /// <param name="instalment">The instalment to find the index of.</param>
        /// <returns>Returns the index of the instalment in the Value. If not found, -1 is returned.</returns>
        public int IndexOf(FeesInstalment instalment)
        {
            int count = 0;
            foreach (FeesInstalment currentInstalment in this.Value)
            {
                // Instalments are matched by InstalmentId, not by reference, so two new
                // instalments that share an id resolve to the first one.
                if (currentInstalment.InstalmentId == instalment.InstalmentId)
                {
                    return count;
                }
                count += 1;
            }
            return -1;
        }

        /// <summary>
        /// This method counts the number of unprocessed instalments.
        /// </summary>
        /// <returns>Returns the number of unprocessed instalments.</returns>
        public int InstalmentCountOfUnprocessed()
        {
            int instalments = 0;
            foreach (FeesInstalment currentInstalment in this.Value)
            {
                // This count excludes Deleted instalments, unlike
                // CalclulateTotalInstalmentsForUnprocessed, so the count and the total can
                // describe different sets.
                if ((currentInstalment.Status != FeesEntityStatusEnum.Deleted) && (currentInstalment.ProcessedDate == new DateTime(1, 1, 1)))
                {
                    instalments += 1;
                }
            }
            return instalments;
        }
        #endregion Get Methods


        #region XML based SaveInstalments() logic

        /// <summary>
        /// To build XML of the instalments.
        /// </summary>
        /// <param name="xmlDoc">Parameter of type XmlDocument.</param>
        public void GetSaveXMLForInstalments(XmlDocument xmlDoc)
        {
            // The document must already have a root element, because each instalment appends its
            // row to DocumentElement.
            foreach (FeesInstalment instalment in this.Value)
            {
                instalment.GenerateXMLForInstalments(xmlDoc);
            }
        }

        /// <summary>
        /// This method returns SaveXML of the data table.
        /// </summary>
        /// <param name="xmlParameter">Database XML parameter built from the data table.</param>
        /// <returns>Returns the SaveXML of the datatable.</returns>
        public string GetSaveXML(DatabaseXMLParameter xmlParameter)
        {
            foreach (FeesInstalment instalment in this.Value)
            {
                instalment.GenerateXML(xmlParameter);
            }
            // The caller's parameter may already hold data, which would be included in the content
            // returned here.
            return xmlParameter.XMLContent(FeesInstalment.GetSaveXMLColumnNames());
        }
        #endregion

        #region XML based SaveInstalments() logic

        /// <summary>
        /// This method returns SaveXML of the collection.
        /// </summary>
        /// <returns>Returns the SaveXML of the collection.</returns>
        public string GetSaveXML()
        {
            //Create the XML parameter generator
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            //For every item in the collection add it to the XML parameters
            foreach (FeesInstalment instalment in this.Value)
            {
                instalment.GenerateXML(xmlParameter);
            }
            return xmlParameter.XMLContent(FeesInstalment.GetSaveXMLColumnNames());
        }

        #endregion

        #region Collection Internal logic

        /// <summary>
        /// Implements AbstractCollection.createEmptyList. This method creates an empty list to contain objects of the required type.
        /// </summary>
        /// <returns></returns>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        #endregion Collection Internal logic
    }
}
