using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of FeesTransaction. Contains status methods indicating whether this collection
	/// has changed, contains valid objects. Contains methods to clear change flags and an undo changes method
	/// 
	/// Methods are provided to load a matching list from another collection of transactions
	/// </summary>
	public class FeesTransactions : ListAttribute
	{
        public FeesTransactions()
        {
        }

        /// <summary>
        /// Constructor - sets the domain of the underlying list attribute. Does not populate from any source
        /// </summary>
        /// <param name="domain">Domain required by collection</param>
        public FeesTransactions(InformationDomainEnum domain) : base(domain)
		{
		}

        /// <summary>
        /// Constructor - sets the domain of the underlying list attribute and populates the collection with the
        /// entries from the data table supplied
        /// </summary>
        /// <param name="domain">Domain required by collection</param>
        /// <param name="dataTable">Data table to populate collection from</param>
        public FeesTransactions(InformationDomainEnum domain, DataTable dataTable) : base(domain)
        {
            // Populate clears the list first, so this constructor always starts from exactly the
            // rows in the table.
            Populate(dataTable);
        }

        //Populates the collection from a data table supplied
        public void Populate(DataTable dataTable)
        {
            // Empties the list so a repeated Populate replaces the contents rather than appending
            // to them.
            Value.Clear();
            foreach (DataRow tmpRow in dataTable.Rows)
            {
                // Each row becomes one transaction, in table row order; an empty table leaves the
                // collection empty.
                FeesTransaction newTransaction = new FeesTransaction(tmpRow);
                // Flags are cleared because freshly loaded rows are not user edits, so Changed()
                // and the save XML skip them until edited.
                newTransaction.ClearChangeFlags();
                Add(newTransaction);
            }
        }

        //Populates the collection from a data table supplied with the required payer payfor link
        public void Populate(DataTable dataTable, int payerPayforLinkId)
        {
            // Cleared first, so only the rows matching the link id remain afterwards.
            Value.Clear();
			
            // Keeps only rows whose "payer student link id" column equals the id, compared as
            // quoted text. For example, id 42 gives the filter [payer student link id] = '42'.
            DataRow[] rowsFiltered = dataTable.Select("[payer student link id] = \'" + payerPayforLinkId + "\'");
            // With no matching rows the collection is left empty.
            foreach (DataRow tmpRow in rowsFiltered)
            {
                FeesTransaction newTransaction = new FeesTransaction(tmpRow);
                newTransaction.ClearChangeFlags();
                Add(newTransaction);
            }
        }
		

		/// <summary>
		/// Methods providing access to the underlying collection
		/// </summary>
		/// <param name="transaction"></param>
		public void Add(FeesTransaction transaction)
		{
			Value.Add(transaction);
		}

		/// <summary>
		/// Methods providing access to the underlying collection
		/// </summary>
		/// <param name="index"></param>
		/// <param name="transaction"></param>
		public void Insert(int index, FeesTransaction transaction)
		{
			Value.Insert(index, transaction);
		}

		/// <summary>
		/// Methods providing access to the underlying collection
		/// </summary>
		/// <param name="index"></param>
		public void Remove(int index)
		{
			// Out-of-range indexes, including negative ones, are ignored rather than throwing.
			if(index >= 0 && index < Value.Count)
			{
				Value.RemoveAt(index);
			}
		}

		/// <summary>
		/// Methods providing access to the underlying collection
		/// </summary>
		/// <param name="transaction"></param>
		public void Remove(FeesTransaction transaction)
		{
			Value.Remove(transaction);
		}


		/// <summary>
		/// Methods providing access to the underlying collection
		/// </summary>
		/// <param name="itemIndex"></param>
		/// <returns>FeesTransaction</returns>
		public FeesTransaction Item(int itemIndex)
		{
			// Returns null rather than throwing when the stored item is not a FeesTransaction; an
			// out-of-range index still throws.
			return Value[itemIndex] as FeesTransaction;
		}

		/// <summary>
		/// Loads a list of transactions with debit or credit entries, according to
		/// the parameter supplied, from the current collection.
		/// </summary>
		/// <param name="debitCredit"></param>
		/// <returns>FeesTransactions</returns>
		public FeesTransactions LoadTransactions(string debitCredit)
		{
			// The result holds the same transaction objects, not copies, so edits made through it
			// also show in this collection.
			FeesTransactions returnTransactions = new FeesTransactions(InformationDomainEnum.Database);

			foreach(FeesTransaction tmpTransaction in Value)
			{
				// The match is an exact string comparison against the base type code, so case and
				// spacing must match.
				if(tmpTransaction.TransactionBaseType.CodeAttribute.Value == debitCredit)
				{
					returnTransactions.Add(tmpTransaction);
				}
			}
			return returnTransactions;
		}

        /// <summary>
        /// Creates a fresh copy of transactions from the collection supplied
        /// Clears any previous instances
        /// </summary>
        /// <param name="newTrans"></param>
        public void CreateCopy(FeesTransactions newTrans)
        {
            // Any existing items are discarded before the copies are added.
            Value.Clear();
            foreach (FeesTransaction tmpTransaction in newTrans.Value)
            {
                // Each source item is copied into a new object through Assign, so later edits to
                // the copy leave the source unchanged.
                FeesTransaction feeTrans = new FeesTransaction();
                feeTrans.Assign(tmpTransaction);
                Add(feeTrans);
            }
        }

		/// <summary>
		/// Assigns the current collection with the transactions supplied.
		/// Creates new copiers rather than references.
		/// </summary>
		/// <param name="transactionLines"></param>
		public void Assign(FeesTransactions transactionLines)
		{
			Value.Clear();
			foreach (FeesTransaction tmpTransaction in transactionLines.Value)
			{
				// Uses the copy constructor instead of Assign, and adds to Value directly rather
				// than through Add.
				Value.Add(new FeesTransaction(tmpTransaction));
			}
		}

		/// <summary>
		/// Indicates if the transaction collection has changed
		/// </summary>
		/// <returns>True if any transaction has changes</returns>
		public bool Changed()
		{
			// Stops at the first changed transaction; an empty collection reports no change.
			foreach (FeesTransaction tmpTransaction in Value)
			{
				if(tmpTransaction.Changed())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Implementation of the IAttribute interface
		/// </summary>
		/// <returns>IList</returns>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		/// <summary>
		/// Gets the xml content of changed transactions in the collection
		/// </summary>
		/// <returns>XML string content of all changed transactions</returns>
		public virtual string GetSaveXMLContent()
		{
			// Only changed transactions are written, so an unchanged collection yields XML with
			// the column names and no data rows.
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			
			foreach (FeesTransaction tmpTransaction in Value)
			{
				if(tmpTransaction.Changed())
				{
					tmpTransaction.GenerateXML(xmlParameter);
				}
			}
			// The column order must match the order in which GenerateXML fills its parameter
			// array.
			return xmlParameter.XMLContent(FeesTransaction.GetXMLColumnNames());
		}
		
		/// <summary>
		/// Extends isChanged to provide transaction changed indications
		/// </summary>
		/// <returns>IsChanged</returns>
		protected override bool isChanged()
		{
			// The list's own change state is checked first, and the item loop runs only when the
			// list itself is unchanged.
			bool returnBool = base.isChanged();

			if(!returnBool)
			{
				foreach (FeesTransaction tmpTransaction in Value)
				{
					returnBool = returnBool || tmpTransaction.Changed();
					if(returnBool)
					{
						break;
					}
				}
			}
			return returnBool;
		}

		/// <summary>
		/// Extends valid to take account of invalid transaction values
		/// </summary>
		/// <returns>Validity</returns>
		public override bool Valid()
		{
			// The collection is valid only if the list and every item are valid; checking stops at
			// the first invalid item.
			bool returnValue = base.Valid();
			foreach (FeesTransaction tmpTransaction in Value)
			{
				returnValue = returnValue && tmpTransaction.Valid();
				if(!returnValue)
				{
					break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Method to clear the change flags and the items within the collection change flags
		/// </summary>
		public override void ClearChangeFlag()
		{
			// Clears the list's own flag before each item's flags, so a later Changed() reports no
			// change.
			base.ClearChangeFlag();
			foreach (FeesTransaction tmpTransaction in Value)
			{
				tmpTransaction.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Undoes the changes made to the collection and to all items within it
		/// </summary>
		public override void UndoChanges()
		{
			// Reverts the list first and then each item that remains in it.
			base.UndoChanges();
			foreach (FeesTransaction tmpTransaction in Value)
			{
				tmpTransaction.UndoChanges();
			}
		}
	}
}
