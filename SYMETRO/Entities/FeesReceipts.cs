namespace SYMETRO.Entities
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Xml;

    /// <summary>
    /// Summary description for FeesReceipts.
    /// </summary>
    public class FeesReceipts : AbstractCollectionBase
    {
        /// <summary>
        /// Constructor for the Fees Receipts collection
        /// </summary>
        public FeesReceipts()
        {
        }

        public override InformationDomainEnum InformationDomain
        {
            get { return InformationDomainEnum.Transaction; }
        }

        /// <summary>
        /// The collection member type
        /// </summary>
        protected override System.Type MemberEntityType
        {
            get { return typeof(FeesReceipt); }
        }

        /// <summary>
        /// Populates the collection from a table
        /// </summary>
        /// <param name="dataTable">Table to pull data from</param>
        public override void Populate(DataTable dataTable)
        {

        }

        /// <summary>
        /// Creates an XML representation of the collection
        /// </summary>
        /// <returns></returns>
        public XmlDocument ToXml()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("DataElemets");
            document.AppendChild(root);
            foreach (object o in this)
            {
                FeesBill abill = (FeesBill)o;
            }
            return document;
        }

        /// <summary>
        /// Adds a receipt to the collection
        /// </summary>
        /// <param name="rec">Fees Receipt</param>
        public int Add(FeesReceipt rec)
        {
            // Unlike the collection overload, this adds the receipt even if it is already present.
            return List.Add(rec);
        }

        /// <summary>
        /// Used to add another collection of fees receipts to this collection
        /// </summary>
        /// <param name="recs">Fees Receipts to Add</param>
        public void Add(FeesReceipts recs)
        {
            foreach (FeesReceipt r in recs)
            {
                // Receipts already in this collection by IndexOf equality are skipped, so merging
                // the same collection twice adds nothing new.
                if (List.IndexOf(r) < 0)
                {
                    List.Add(r);
                }
            }
        }

        /// <summary>
        /// Removes a receipt from the collection
        /// </summary>
        /// <param name="rec"></param>
        public void Remove(FeesReceipt rec)
        {
            List.Remove(rec);
        }

        /// <summary>
        /// Method for returning the count of receipts in this collection that can be saved
        /// </summary>
        /// <returns>The number of receipts to be saved</returns>
        public int CountOfShouldSave()
        {
            Int32 countOfToBeSaved = 0;
            foreach (FeesReceipt receipt in this)
            {
                // Counts transaction lines rather than receipts: a receipt with three unnumbered
                // lines adds 3, and only receipts both processed and marked to save count.
                if (receipt.ProcessLine && receipt.ShouldSave)
                {
                    // Have to match the behaviour on the SBS so we use the same criteria of counting receipts in the line
                    foreach (FeesTransactionBatchLine receiptLine in receipt.TransactionLines.Value)
                    {
                        // Previously we counted process_numer == 0, but we now count those that don't have a receipt value.
                        // Testing is therefore focusing on receipt_value = null rather than the process_number (as this entity
                        // no longer hooks onto the process number)
                        if (!receiptLine.HasReceiptNumber)
                        {
                            ++countOfToBeSaved;
                        }
                    }
                }
            }
            return countOfToBeSaved;
        }

        /// <summary>
        /// Method for returning the count of single receipts in this collection
        /// </summary>
        /// <returns>The number of single receipts to be saved</returns>
        public int CountOfSingleReceipts()
        {
            Int32 countOfToBeSaved = 0;
            foreach (FeesReceipt receipt in this)
            {
                // Same line-level count as CountOfShouldSave but ignores ShouldSave, so receipts
                // not being saved still count.
                if (receipt.ProcessLine)
                {
                    // Have to match the behaviour on the SBS so we use the same criteria of counting receipts in the line
                    foreach (FeesTransactionBatchLine receiptLine in receipt.TransactionLines.Value)
                    {
                        if (!receiptLine.HasReceiptNumber)
                        {
                            ++countOfToBeSaved;
                        }
                    }
                }
            }
            return countOfToBeSaved;
        }

        /// <summary>
        /// Method for returning the count of receipts that need to be printed later on
        /// </summary>
        /// <returns>The number of receipts that need their printing deferring</returns>
        public int CountOfReceiptsToPrint()
        {
            Int32 countOfToBeSaved = 0;
            foreach (FeesReceipt receipt in this)
            {
                // We print it even if the receipt does not have to be saved as there might be a receipt number already available
                if (receipt.ProcessLine)
                {
                    // Have to match the behaviour on the SBS so we use the same criteria of counting receipts in the line
                    foreach (FeesTransactionBatchLine receiptLine in receipt.TransactionLines.Value)
                    {

                        // Previously we counted process_numer == 0, but we now count those that don't have a receipt value.
                        // Testing is therefore focusing on receipt_value = null rather than the process_number (as this entity
                        // no longer hooks onto the process number)
                        if (!receiptLine.HasReceiptNumber)
                        {
                            // Counts receipts, not lines: the break stops at the first unnumbered
                            // line, so a receipt adds at most 1.
                            ++countOfToBeSaved;
                            break;
                        }
                    }
                }
            }
            return countOfToBeSaved;
        }

        /// <summary>
        /// Method for returning the count of receipts that need to be emailed or re-emailed; every processed receipt
        /// with at least one transaction line is counted
        /// </summary>
        /// <returns>The number of receipts that need to be emailed</returns>
        public int CountOfReceiptsToEmailAndReEmail()
        {
            Int32 countOfToBeSaved = 0;
            foreach (FeesReceipt receipt in this)
            {
                if (receipt.ProcessLine)
                {
                    // Have to match the behaviour on the SBS so we use the same criteria of counting receipts in the line
                    foreach (FeesTransactionBatchLine receiptLine in receipt.TransactionLines.Value)
                    {
                        // The loop only tests for at least one line; the break means each
                        // processed receipt with any lines adds exactly 1, and one with none adds
                        // 0.
                        ++countOfToBeSaved;
                        break;
                    }
                }
            }
            return countOfToBeSaved;
        }

        /// <summary>Return the collection in the form of a multi purpose collection class
		/// Uses type List which supports the more advanced Collection capabilities
		/// - searching, sorting, CopyTo.
		/// </summary>
		public CollectionBase GetList()
		{
			return List as CollectionBase;
		}

        /// <summary>Return the collection in XML format as a string. This method is here for process
        /// testing purposes only, but also can be used in error logging.</summary>
		public string GetSaveXMLContentForAuditLog()
        {
            DatabaseXMLParameter sqlBinding = new DatabaseXMLParameter();
            foreach (FeesReceipt receipt in this)
            {
                foreach (FeesTransactionBatchLine transactionLine in receipt.TransactionLines.Value)
                {
                    transactionLine.BuildSaveXMLForAuditLog(sqlBinding);
                }
            }
            // Lines from every receipt go into one XML parameter in collection order, using the
            // audit-log column set.
            return sqlBinding.XMLContent(FeesReceipt.GetSaveXMLColumnNamesForAuditLog());
        }

        /// <summary>
        /// Gets the index of an object from the collection of it's subobject is the same as the one asked.
        /// Implemented as AbstractDataLookup.Equals() is virtual
        /// </summary>
        /// <param name="obj">The object or subobject to search for against the standard members</param>
        /// <returns>the index of the first member that maches else -1</returns>
        public int IndexOf(object obj)
        {
            return List.IndexOf(obj);
        }

		/// <summary>Access individual items in the collection by index</summary>
		public FeesReceipt this[int index]
		{
            get { return List[index] as FeesReceipt; }
            set { List[index] = value; }
		}
    }
}
