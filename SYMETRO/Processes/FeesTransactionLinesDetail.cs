/*
 * Loads and edits the allocation of debit transactions to the credit held by one batch line.
 * Static methods run lookup stored procedures: two of them fill the shared studentSummarys and
 * billPayerStudents fields, and the rest return a new entity. Instance methods work on the
 * collections handed to the constructor and on tempTransactionLinks, which collects loaded and
 * edited debit–credit links. GetTransactionAllocations builds currentAllocations and loads links,
 * and SetAllocation then edits a link and recalculates amounts in that same currentAllocations
 * list, so it needs a prior load. Changed reports pending edits across the batch line, the debits
 * and the working links.
 */
using Database = SYMETRO.Entities.Database;
using SYMETRO.Entities;
using Cache = SYMETRO.Entities.Cache;

using System.Data;


namespace SYMETRO.Processes
{
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.THIRD_PARTY_APPLICATION)]
	public sealed class FeesTransactionLinesDetail : ProcessBase
	{
		/// <summary>
		/// Reads and writes the value of billGiroNoFrom, the lower bound that GetBillNos and
		/// GetGiroNos send.
		/// </summary>
		public int BillGiroNoFrom
		{
			get
			{
				return billGiroNoFrom.Value;
			}
			set
			{
				billGiroNoFrom.Value = value;
			}
		}

		/// <summary>
		/// Reads and writes the value of billGiroNoTo, the upper bound that GetBillNos and
		/// GetGiroNos send.
		/// </summary>
		public int BillGiroNoTo
		{
			get
			{
				return billGiroNoTo.Value;
			}
			set
			{
				billGiroNoTo.Value = value;
			}
		}

		public SYMETRO.Entities.FeesTransactionBatchLines BatchLines
		{
			get
			{
				return batchLines;
			}
		}

		public SYMETRO.Entities.FeesTransactionBatchLine BatchLine
		{
			get
			{
				return batchLine;
			}
		}

		public SYMETRO.Entities.FeesTransactions AllocateTransactions
		{
			get
			{
				return allocateTransactions;
			}
		}

		public SYMETRO.Entities.FeesTransactions FailedTransactions
		{
			get
			{
				return failedTransactions;
			}
		}

		public SYMETRO.Entities.FeesTransactions CurrentAllocations
		{
			get
			{
				return currentAllocations;
			}
		}

		public SYMETRO.Entities.FeesDebitCreditTransactionLinks TransactionLinks
		{
			get
			{
				return transactionLinks;
			}
		}

		public SYMETRO.Entities.FeesDebitCreditTransactionLinks TempTransactionLinks
		{
			get
			{
				return tempTransactionLinks;
			}
		}

		public SYMETRO.Entities.IntegerAttribute BillGiroNoFromAttribute
		{
			get
			{
				return billGiroNoFrom;
			}
		}

		public SYMETRO.Entities.IntegerAttribute BillGiroNoToAttribute
		{
			get
			{
				return billGiroNoTo;
			}
		}

		/// <summary>
		/// Static, so one copy is shared by every instance. Each PopulatePupils call replaces it,
		/// and GetPupilsForPayer reads it.
		/// </summary>
		public static SYMETRO.Entities.FeesStudentSummarys studentSummarys = new SYMETRO.Entities.FeesStudentSummarys();
		/// <summary>
		/// Static and shared like studentSummarys. Each PopulateOutstandingBalance call replaces
		/// it.
		/// </summary>
		public static SYMETRO.Entities.FeesBillPayerStudents billPayerStudents = new SYMETRO.Entities.FeesBillPayerStudents();
		SYMETRO.Entities.FeesTransactionBatchLine batchLine;
		SYMETRO.Entities.FeesTransactionBatchLines batchLines;
		SYMETRO.Entities.FeesTransactions allocateTransactions;
		/// <summary>
		/// Starts empty. Each GetFailedTransactions call replaces it.
		/// </summary>
		SYMETRO.Entities.FeesTransactions failedTransactions = new SYMETRO.Entities.FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);
		SYMETRO.Entities.FeesDebitCreditTransactionLinks transactionLinks;
		/// <summary>
		/// Working set of links. GetTransactionAllocations adds the caller's links and any loaded
		/// ones, SetAllocation creates or updates entries, and Changed checks it for edits.
		/// </summary>
		SYMETRO.Entities.FeesDebitCreditTransactionLinks tempTransactionLinks = new SYMETRO.Entities.FeesDebitCreditTransactionLinks();
		SYMETRO.Entities.FeesTransactions currentAllocations;
		public SYMETRO.Entities.FeesBillGiroDetails BillGiroDetails = new SYMETRO.Entities.FeesBillGiroDetails(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

		/// <summary>
		/// Built with bounds 0 and 999999. The same attribute serves as the bill-number lower bound
		/// and the giro-number lower bound.
		/// </summary>
		SYMETRO.Entities.IntegerAttribute billGiroNoFrom = new SYMETRO.Entities.IntegerAttribute(0, 999999, InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);
		/// <summary>
		/// Built with bounds 0 and 99999. It is the upper bound for both bill and giro searches.
		/// </summary>
		SYMETRO.Entities.IntegerAttribute billGiroNoTo = new SYMETRO.Entities.IntegerAttribute(0, 99999, InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

		/// <summary>
		/// Keeps the caller's batch line, batch lines, debits to allocate, existing links and
		/// current allocations. The working links and failed transactions are created by the field
		/// initializers and are not passed in.
		/// </summary>
		public FeesTransactionLinesDetail(SYMETRO.Entities.FeesTransactionBatchLine batchLine, SYMETRO.Entities.FeesTransactionBatchLines batchLines, SYMETRO.Entities.FeesTransactions allocateTransactions, SYMETRO.Entities.FeesDebitCreditTransactionLinks transactionLinks, SYMETRO.Entities.FeesTransactions currentAllocations)
		{
			this.batchLines = batchLines;
			this.batchLine = batchLine;
			this.allocateTransactions = allocateTransactions;
			this.transactionLinks = transactionLinks;
			this.currentAllocations = currentAllocations;
		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_PopulatePupils")]
		public static void PopulatePupils(int payerId)
		{
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@payerId", payerId);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			// RetrieveDataSet will straight fill since we are not in a transaction cope
			DataSet ds = db.RetrieveDataSet(command);
			// Replaced before the row check, so a payer with no rows clears the previous payer's
			// pupils.
			studentSummarys = new FeesStudentSummarys();

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				studentSummarys.Populate(ds.Tables[0]);

				// Matches each row to a summary by its ID column and sets BFTransactionExists to
				// true only when BFTransaction reads as "5". Either branch breaks, so only the
				// first summary with that PersonID is touched. For example, a row with ID 12 and
				// BFTransaction 5 gives summary 12 the value true. A DBNull column is not null, so
				// it reaches the text comparison and yields false.
				foreach (DataRow dataRow in ds.Tables[0].Rows)
				{
					foreach (FeesStudentSummary studentSummary in studentSummarys.Value)
					{
						if (studentSummary.PersonID == System.Convert.ToInt32(dataRow["ID"]))
						{
							if ((dataRow["BFTransaction"]) != null &&
								(dataRow["BFTransaction"].ToString() == "5"))
							{
								studentSummary.BFTransactionExists = true;
								break;
							}
							else
							{
								studentSummary.BFTransactionExists = false;
								break;
							}
						}
					}
				}
			}
		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_PopulateRelations")]
		public static void PopulateOutstandingBalance(int payerId)
		{
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@payerId", payerId);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			// RetrieveDataSet will straight fill since we are not in a transaction cope
			DataSet ds = db.RetrieveDataSet(command);
			// Replaced before the row check, so no rows leaves an empty collection. The rows are
			// loaded with the BillPayer kind.
			billPayerStudents = new FeesBillPayerStudents();

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				billPayerStudents.Populate(ds.Tables[0], FeesBillPayerStudentEnum.BillPayer);
			}
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulatePayer")]
		public static SYMETRO.Entities.FeesBillPayerSummary PopulatePayer(string payerRef)
		{
			// A new summary is returned even when no row comes back, so callers get an unpopulated
			// entity, not null. Only the first row is used.
			SYMETRO.Entities.FeesBillPayerSummary payerSummary = new FeesBillPayerSummary();
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@payerRef", payerRef);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			// RetrieveDataSet will straight fill since we are not in a transaction cope
			DataSet ds = db.RetrieveDataSet(command);

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				payerSummary.Populate(ds.Tables[0].Rows[0]);
			}
			return payerSummary;
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulateBillDetail")]
		public static SYMETRO.Entities.FeesBillGiroDetail PopulateBillDetail(int billNo)
		{
			// Returns an unpopulated entity when the bill number finds nothing. Only the first row
			// fills it.
			SYMETRO.Entities.FeesBillGiroDetail scanDetail = new FeesBillGiroDetail();
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@billNo", billNo);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				scanDetail.Populate(ds.Tables[0].Rows[0]);
			}
			return scanDetail;
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_PopulateGiroDetail")]
		public static SYMETRO.Entities.FeesBillGiroDetail PopulateGiroDetail(int giroNo)
		{
			// Same pattern as PopulateBillDetail, but keyed by giro number.
			SYMETRO.Entities.FeesBillGiroDetail scanDetail = new FeesBillGiroDetail();
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@giroNo", giroNo);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				scanDetail.Populate(ds.Tables[0].Rows[0]);
			}
			return scanDetail;
		}

		/// <summary>
		/// Copies the static studentSummarys into a fresh collection through the
		/// IIDCodeDescriptionEntityCollection interface. It reflects whichever payer PopulatePupils
		/// loaded last.
		/// </summary>
		public static SYMETRO.Entities.AbstractCollection GetPupilsForPayer()
		{
			SYMETRO.Entities.AbstractCollection pupils = new AbstractCollection();

			foreach (SYMETRO.Entities.FeesStudentSummary pupil in studentSummarys.Value)
			{
				((IIDCodeDescriptionEntityCollection)pupils).Add(pupil);
			}
			return pupils;
		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_GetBillNos")]
		public void GetBillNos()
		{
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			// Both bounds come from the attribute fields, so the BillGiroNoFrom and BillGiroNoTo
			// properties must be set before calling.
			DatabaseCommandCreator.addCommandParameter(command, "@billNoFrom", billGiroNoFrom.Value);
			DatabaseCommandCreator.addCommandParameter(command, "@billNoTo", billGiroNoTo.Value);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			// RetrieveDataSet will straight fill since we are not in a transaction cope
			DataSet ds = db.RetrieveDataSet(command);
			// Replaced before the row check, so an empty range clears earlier results.
			BillGiroDetails = new FeesBillGiroDetails(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				BillGiroDetails.Populate(ds.Tables[0]);
			}
		}

		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionLinesDetail_GetGiroNos")]
		public void GetGiroNos()
		{
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			// Uses the same two attributes as GetBillNos, now sent as giro bounds.
			DatabaseCommandCreator.addCommandParameter(command, "@giroNoFrom", billGiroNoFrom.Value);
			DatabaseCommandCreator.addCommandParameter(command, "@giroNoTo", billGiroNoTo.Value);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			// RetrieveDataSet will straight fill since we are not in a transaction cope
			DataSet ds = db.RetrieveDataSet(command);
			BillGiroDetails = new FeesBillGiroDetails(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

			if (ds.Tables[0].Rows.Count > 0)
			{
				// Populate batches and give entities a LoadedState!
				BillGiroDetails.Populate(ds.Tables[0]);
			}
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_GetNextPaymentNo")]
		public int GetNextPaymentNo(int payer_transaction_batch_id)
		{
			// Stays 0 when the procedure returns no row. Otherwise it is the first column of the
			// first row.
			int newSeqNo = 0;
			IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@payer_transaction_batch_id", payer_transaction_batch_id);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			if (ds.Tables[0].Rows.Count > 0)
			{
				newSeqNo = System.Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());
			}
			return newSeqNo;
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_GetTransactionAllocations")]
		public void GetTransactionAllocations(int payerStudentLinkId, string transBaseType)
		{
			bool found = false;
			// Captured before any loading, so edits the user made earlier can be told apart from
			// flags set by this load.
			bool linksChanged = tempTransactionLinks.Changed();
			//Find debits for this student
			SYMETRO.Entities.FeesTransactions thisStudentDebits = new FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

			// Reset first, so the early return for a blank or debit type leaves an empty list.
			currentAllocations = new FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);

			// A blank type (after Trim) or any casing of "DEBIT" ends the method. For example,
			// "Debit" upper-cases to "DEBIT" and returns, while " debit " with spaces does not
			// match.
			if ((transBaseType.Trim() == "") || (transBaseType.ToUpper() == "DEBIT"))
			{
				return;
			}

			// Collects the debits already in allocateTransactions that belong to this student
			// link.
			foreach (SYMETRO.Entities.FeesTransaction transaction in allocateTransactions.Value)
			{
				if (transaction.PayerStudentLinkIdAttribute.Value == payerStudentLinkId)
				{
					thisStudentDebits.Add(transaction);
				}
			}

			//Populate the link objects
			foreach (SYMETRO.Entities.FeesDebitCreditTransactionLink transactionLink in transactionLinks)
			{
				// Every caller link is added to the working set on each call.
				tempTransactionLinks.Add(transactionLink);
				//If I find a credit transaction that matches this payer transaction id then I know I have loaded the alloactions before => found = true
				if (transactionLink.CreditTransactionIdAttribute.Value == batchLine.PayerTransactionIDAttribute.Value)
				{
					found = true;
				}
			}

			// Only when no link already credits this batch line's transaction are debits and links
			// fetched from the database.
			if (!found)
			{
				IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(FeesCache));
				command.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(command, "@payerStudentLinkId", payerStudentLinkId);

				SYMETRO.Entities.Database db = Cache.CurrentDatabase;
				DataSet ds = db.RetrieveDataSet(command);

				// Table 0 holds the student's debits.
				if (ds.Tables.Count > 0)
				{
					thisStudentDebits.Populate(ds.Tables[0]);

					// Second table is the transaction links for thes collection of debits
					if (ds.Tables.Count == 2)
					{
						// Added one by one, because Populate would clear the flags of earlier edits too.
						foreach (SYMETRO.Entities.FeesDebitCreditTransactionLink loadedLink in new SYMETRO.Entities.FeesDebitCreditTransactionLinks(ds.Tables[1]))
						{
							tempTransactionLinks.Add(loadedLink);
						}
					}
				}

			}

			// Clears flags after loading, unless earlier edits are pending, so that only user edits count in Changed.
			if (!linksChanged)
			{
				tempTransactionLinks.ClearChangeFlags();
			}

			//Now populate this pupil's DEBITS with their amounts

			currentAllocations = thisStudentDebits.LoadTransactions(SYMETRO.Entities.FeesCache.defaultTransactionTypes.ItemByCode("DEBIT").Code.Trim());
			currentAllocations.ClearChangeFlag();

			foreach (SYMETRO.Entities.FeesTransaction transaction in currentAllocations.Value)
			{
				// AmountAllocated is the part of this debit covered by the batch line's credit.
				// Outstanding subtracts the debit's links to all credits. For example, a debit of
				// 100 with 30 from this credit and 20 from another gets 30 allocated and 50
				// outstanding.
				double amtAll = tempTransactionLinks.GetAllocatedAmount(transaction.PayerTransactionId, batchLine.PayerTransactionID);
				double total = tempTransactionLinks.GetDebitAllocatedAmount(transaction.PayerTransactionId);

				transaction.AmountAllocated = amtAll;
				transaction.AmountOutstandingAttribute.Value = transaction.Amount - total;
			}
		}

		/// <summary>
		/// Writes debit.AmountAllocated into the link between this debit and the credit, then
		/// refreshes that debit's figures in currentAllocations.
		/// </summary>
		public void SetAllocation(SYMETRO.Entities.FeesTransaction debit, int creditTransactionId)
		{
			double amtAll = tempTransactionLinks.GetAllocatedAmount(debit.PayerTransactionId, creditTransactionId);

			int linkId = 0;
			linkId = tempTransactionLinks.CheckIfLinkExists(debit.PayerTransactionId, creditTransactionId);
			// CheckIfLinkExists returns 0 when no link joins this debit and credit. In that case a
			// link is created with an id from GetNewLinkId.
			if (linkId == 0)
			{
				// We have a new link	
				int newLinkId = 0;
				newLinkId = tempTransactionLinks.GetNewLinkId();
				FeesDebitCreditTransactionLink newLink = new FeesDebitCreditTransactionLink();

				newLink.DebitAllocationId = newLinkId;
				newLink.DebitTransactionId = debit.PayerTransactionId;
				newLink.CreditTransactionId = creditTransactionId;
				newLink.AmountAllocated = debit.AmountAllocated;
				tempTransactionLinks.Add(newLink);
			}
			else
			{
				// We have an changed link
				foreach (SYMETRO.Entities.FeesDebitCreditTransactionLink transactionLink in tempTransactionLinks)
				{
					// The existing link is found by its DebitAllocationId, and only the first
					// match is updated.
					if (transactionLink.DebitAllocationId == linkId)
					{
						transactionLink.AmountAllocated = debit.AmountAllocated;
						break;
					}
				}
			}

			// Recalculates only the matching debit. For example, a debit of 100 already linked for
			// 20 to another credit, with 40 entered here, shows 40 allocated and 100 − 60 = 40
			// outstanding.
			foreach (SYMETRO.Entities.FeesTransaction transaction in currentAllocations.Value)
			{
				if (transaction.PayerTransactionId == debit.PayerTransactionId)
				{
					//Remember to recalculate the amounts!
					double allocated = tempTransactionLinks.GetAllocatedAmount(debit.PayerTransactionId, creditTransactionId);
					double total = tempTransactionLinks.GetDebitAllocatedAmount(debit.PayerTransactionId);

					transaction.AmountAllocatedAttribute.Value = allocated;
					transaction.AmountOutstandingAttribute.Value = transaction.Amount - total;
					break;
				}
			}
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesTransactionLinesDetail_GetFailedTransactions")]
		public void GetFailedTransactions(int transactionId)
		{
			// Built with ProcessBase's own createDatabaseCommandFromAttribute, unlike the other
			// methods, which pass FeesCache to DatabaseCommandCreator.
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@transactionId", transactionId);

			SYMETRO.Entities.Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(command);

			// Replaced before the row check, so a transaction with no failures leaves an empty
			// list.
			failedTransactions = new FeesTransactions(InformationDomainEnum.BACK_OFFICE_ADMINISTRATION);
			if (ds.Tables[0].Rows.Count > 0)
			{
				failedTransactions.Populate(ds.Tables[0]);
			}
		}

		public bool Changed()
		{
			bool changed = false;

			// The || operators short-circuit, so once one part reports a change the later Changed
			// calls are skipped. batchLine must not be null.
			changed = batchLine.Changed();
			changed = changed || allocateTransactions.Changed();
			changed = changed || tempTransactionLinks.Changed();
			return (changed);
		}

		/// <summary>
		/// The parameter hides the batchLine field, so the line acted on is the argument, not the
		/// one passed to the constructor.
		/// </summary>
		public void DeleteTransactionBatchLine(SYMETRO.Entities.FeesTransactionBatchLine batchLine)
		{
			// reset line sequence numbers
			if (batchLine.Status == FeesEntityStatusEnum.New)
			{
				BatchLines.Value.Remove(batchLine);
				int seqNo = 0;
				seqNo = batchLine.SequenceNoAttribute.Value;
				foreach (SYMETRO.Entities.FeesTransactionBatchLine b in BatchLines.Value)
				{
					if (b.SequenceNoAttribute.Value > seqNo)
					{
						b.SequenceNoAttribute.Value = b.SequenceNoAttribute.Value - 1;
					}
				}
			}
			else
			{
				// to be deleted for reals when the save is called.
				batchLine.Status = FeesEntityStatusEnum.Deleted;
			}


		}
	}
}
