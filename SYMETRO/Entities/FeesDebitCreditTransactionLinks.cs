/*
 * Keeps an in-memory list of links between debit and credit transactions, loaded from a DataTable
 * or copied from another list. It answers lookups keyed by debit id and credit id: the allocation
 * id of a link, the amount of one link, and the totals for a debit or a credit. It also hands out
 * negative ids for new links. Change tracking, validation and undo are passed down to each link in
 * turn. Populate and Assign both end by clearing change flags, so freshly loaded contents count as
 * unchanged until edited. GeSaveXMLContent has every link append its row to one XML parameter,
 * then renders that parameter with the link type's column names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection of links between debit and credit transactions.
	/// </summary>
	public class FeesDebitCreditTransactionLinks : CollectionBase
	{
		public FeesDebitCreditTransactionLinks()
		{
		}
		
		/// <summary>
		/// Fills the new collection straight from the table's rows, with change flags already
		/// cleared.
		/// </summary>
		public FeesDebitCreditTransactionLinks(DataTable dataTable)
		{
			this.Populate(dataTable);
		}

		public void Populate(DataTable dataTable)
		{
			// Rows are appended to whatever the collection already holds; nothing is cleared
			// first, so calling Populate twice keeps both sets of links.
			foreach (DataRow row in dataTable.Rows)
			{
				this.Add(new FeesDebitCreditTransactionLink(row));
			}
            // Cleared after loading so links read from the database do not count as changed.
            this.ClearChangeFlags();
		}

		public void Add(FeesDebitCreditTransactionLink newItem)
		{
			this.InnerList.Add(newItem);
		}

        public void Remove(FeesDebitCreditTransactionLink removeItem)
        {
            this.InnerList.Remove(removeItem);
        }

        public void Remove(int index)
        {
            this.RemoveAt(index);
        }

        /// <summary>
        /// Matches are gathered into a separate list first, because removing items from the
        /// underlying ArrayList while enumerating it makes the enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public void RemoveForCredit(int creditId)
        {
            FeesDebitCreditTransactionLinks toBeDeleted = new FeesDebitCreditTransactionLinks();
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                if (link.CreditTransactionId == creditId)
                {
                    toBeDeleted.Add(link);
                }
            }
            foreach (FeesDebitCreditTransactionLink link in toBeDeleted)
            {
                this.Remove(link);
            }
        }
		/// <summary>
		/// Returns the DebitAllocationId of the first link matching both ids, or 0 when none
		/// matches, so callers cannot tell a missing link from one whose allocation id is 0.
		/// </summary>
		public int CheckIfLinkExists(int debitId, int creditId)
		{
			int debitAllocationId = 0;
			foreach (FeesDebitCreditTransactionLink link in this)
			{
				if (link.DebitTransactionId == debitId && link.CreditTransactionId == creditId)
				{
                    debitAllocationId = link.DebitAllocationId;
					break;
				}
			}
			return debitAllocationId;
		}

		/// <summary>
		/// Only the first link matching both ids is used, and 0.0 is returned when none matches;
		/// the result is rounded to two places, so 10.456 comes back as 10.46.
		/// </summary>
		public double GetAllocatedAmount(int debitId, int creditId)
		{
			double allocatedAmount = 0.0;
			foreach (FeesDebitCreditTransactionLink link in this)
			{
				if (link.DebitTransactionId == debitId && link.CreditTransactionId == creditId)
				{
					allocatedAmount = link.AmountAllocated;
					break;
				}
			}
            return Math.Round(allocatedAmount,2);
		}
		
        /// <summary>
        /// Used to calculate the total amount allocated to the debit record from the linking records
        /// </summary>
        /// <param name="debitId">ID of the Debit record</param>
        /// <returns>double representing amount allocated in debit record </returns>
		public double GetDebitAllocatedAmount(int debitId)
		{
			double allocatedAmount = 0.0;
            // Holds links already counted, so that a second link with the same debit and credit
            // pair is not added again.
            List<FeesDebitCreditTransactionLink> debitIds = new List<FeesDebitCreditTransactionLink>();
			foreach (FeesDebitCreditTransactionLink link in this)
			{
                FeesDebitCreditTransactionLink link1 = link;
				if (link.DebitTransactionId == debitId)
				{
                    // A matching link is added only if no counted link has the same pair; with
                    // links debit 5/credit 9 for 20, debit 5/credit 9 for 30 and debit 5/credit 10
                    // for 15, the total is 20 + 15 = 35.
                    if (debitIds.Find(tempLink => tempLink.CreditTransactionId
                        == link1.CreditTransactionId && tempLink.DebitTransactionId
                        == link1.DebitTransactionId) == null)
                    {
                        allocatedAmount += link.AmountAllocated;
                        debitIds.Add(link);
                    }
				}
			}
            return Math.Round(allocatedAmount, 2);
		}

        /// <summary>
        /// Unlike the debit total, every match is summed with no duplicate check, so the two debit
        /// 5/credit 9 links above give 50 for credit 9.
        /// </summary>
        public double GetCreditAllocatedAmount(int creditId)
        {
            double allocatedAmount = 0.0;
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                if (link.CreditTransactionId == creditId)
                {
                    allocatedAmount += link.AmountAllocated;
                }
            }
            return Math.Round(allocatedAmount, 2);
        }

		/// <summary>
		/// Ids for links not yet saved are negative and depend on the current count: an empty list
		/// gives -1, and three links give -4.
		/// </summary>
		public int GetNewLinkId()
		{
			int newId = 0;
            if (this.Count == 0)
            {
                newId = -1;
            }
            else
            {
                newId = -this.Count - 1;
            }
			return newId;
		}

        /// <summary>
        /// Empties this list and builds a fresh link for each source link, filled through the
        /// link's Assign, so this list holds its own instances rather than the source's.
        /// </summary>
        public void Assign(FeesDebitCreditTransactionLinks newLinks)
        {
            this.Clear();
            foreach (FeesDebitCreditTransactionLink link in newLinks)
            {
                FeesDebitCreditTransactionLink newLink = new FeesDebitCreditTransactionLink();
                newLink.Assign(link);
                this.Add(newLink);
            }
            // Copied contents become the new baseline, so Changed() is false until a link is
            // edited.
            this.ClearChangeFlags();
        }

        /// <summary>
        /// Stops at the first changed link; an empty collection reports false.
        /// </summary>
        public bool Changed()
        {
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                if (link.Changed())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Fails on the first invalid link; an empty collection is valid.
        /// </summary>
        public bool Valid()
        {
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                if (!link.Valid())
                {
                    return false;
                }
            }
            return true;
        }
        public void ClearChangeFlags()
        {
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                link.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Undoes edits to the links currently held; adding or removing links is not reversed.
        /// </summary>
        public void UndoChanges()
        {
            foreach (FeesDebitCreditTransactionLink link in this)
            {
                link.UndoChanges();
            }
        }


        /// <summary>
        /// Builds a string containing the XML representation of the object for saving purposes.
        /// </summary>
        /// <returns>string containing XML representation</returns>
        public string GeSaveXMLContent()
        {
            // One parameter gathers a row from every link before the XML is rendered.
            DatabaseXMLParameter innerdataparam = new DatabaseXMLParameter();

            foreach (FeesDebitCreditTransactionLink link in this)
            {
                link.BuildSaveXML(innerdataparam);
            }
            return innerdataparam.XMLContent(FeesDebitCreditTransactionLink.GetXMLColumnNames());
        }

	}
}
