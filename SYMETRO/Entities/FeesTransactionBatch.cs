/*
 * Extends the batch summary with a bill giro number range, the batch line being edited, and
 * collections of lines, transactions and debit/credit links used when allocating. The constructor
 * creates every collection, so none starts null. Populate fills the batch from a summary row and
 * separate line and allocation tables. UndoChanges, ClearChangeFlags and Valid act on the batch's
 * own attributes and also on some of the child collections.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Payer transaction batch
	/// </summary>
	public class FeesTransactionBatch : FeesBatchSummary, IValidateable
	{
		public FeesTransactionBatchEntryHeaders BatchEntryHeaders ;
		
		/// <summary>
		/// Lower and upper bounds of a giro number range; each attribute accepts 0 to 999999.
		/// </summary>
		private IntegerAttribute	billGiroNoFrom = new IntegerAttribute  (0,999999,InformationDomainEnum.Internal);
		private IntegerAttribute	billGiroNoTo = new IntegerAttribute  (0,999999, InformationDomainEnum.Internal);

		public int BillGiroNoFrom
		{
			get
			{
				return billGiroNoFrom.Value;
			}
			set
			{
				this.billGiroNoFrom.Value = value;
			}
		}

		public int BillGiroNoTo
		{
			get
			{
				return billGiroNoTo.Value;
			}
			set
			{
				this.billGiroNoTo.Value = value;
			}
		}

		public IntegerAttribute BillGiroNoFromAttribute
		{
			get
			{
				return this.billGiroNoFrom;
			}
		}

		public IntegerAttribute BillGiroNoToAttribute
		{
			get
			{
				return this.billGiroNoTo;
			}
		}

		/// <summary>
		/// batch line - use this to manipulate row fields
		/// </summary>
		private FeesTransactionBatchLine			batchLine;

		/// <summary>
		/// Holds whatever line SetBatchLine last stored; it is null until that method is called.
		/// </summary>
		public FeesTransactionBatchLine BatchLine
		{
			get
			{
				return batchLine;
			}
		}

		/// <summary>
		/// Filled from the batch lines table by the four-argument Populate; UndoChanges,
		/// ClearChangeFlags and Valid(ValidationErrors) all include it.
		/// </summary>
		public FeesTransactionBatchLines			BatchLines;


		public FeesTransactions						AllocateTransactions;  // for pre posting only
		public FeesDebitCreditTransactionLinks		TransactionLinks;

		// added for allocation only
		public FeesTransactions						CurrentDebitAllocations;

		public FeesDebitCreditTransactionLinks		TempTransactionLinks;
		public FeesTransactions						CurrentAllocations;
		public FeesTransactions						FailedTransactions;
		public FeesTransactions						AllocationsForReceipts;


		/// <summary>
		/// default constructor
		/// </summary>

		public FeesTransactionBatch()
		{
			BatchEntryHeaders = new FeesTransactionBatchEntryHeaders( InformationDomainEnum.Internal );
			BatchLines = new FeesTransactionBatchLines(InformationDomainEnum.Internal);
			AllocateTransactions = new FeesTransactions(InformationDomainEnum.Internal);
			TransactionLinks = new FeesDebitCreditTransactionLinks();
			CurrentDebitAllocations = new FeesTransactions(InformationDomainEnum.Internal);
			TempTransactionLinks =  new FeesDebitCreditTransactionLinks();
			CurrentAllocations = new FeesTransactions(InformationDomainEnum.Internal);
			FailedTransactions = new FeesTransactions(InformationDomainEnum.Internal); ;
			AllocationsForReceipts = new FeesTransactions(InformationDomainEnum.Internal);

			// we dont want the screen editting the number these are set in post
			TotalEntriesAttribute.ReadOnly = true;
			TotalAmountAttribute.ReadOnly = true;
			BatchNoAttribute.ReadOnly = true;

			// Runs the override below, so the new batch and its child collections start with no
			// change flags set from the setup above.
			ClearChangeFlags();
		}

		public void Populate( DataRow dataRow, DataTable tableEntryHeaders, DataTable tableBatchLines, DataTable tableAllocations)
		{
			// The summary row is bound first; then lines and receipt allocations are loaded from
			// their own tables.
			Populate( dataRow );
			BatchLines.Populate( tableBatchLines );
			AllocationsForReceipts.Populate( tableAllocations );
		}


		public override void UndoChanges()
		{
			AbstractAttribute.UndoChanges( this);
			BatchEntryHeaders.UndoChanges();
			BatchLines.UndoChanges();
			AllocateTransactions.UndoChanges();
		}

		public string BuildBatchSaveXML( )
		{
			// A new parameter is made on each call, so data from earlier calls is not carried
			// over. BuildSaveXML appends this batch's values, and XMLContent renders them under
			// the summary's save column names.
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			this.BuildSaveXML(xmlParameter);
			return xmlParameter.XMLContent(FeesBatchSummary.GetSaveXMLColumnNames());
		}

		public void SetBatchLine (FeesTransactionBatchLine batchLine)
		{
			// Stores the caller's line object itself and clears its flags, so only edits made
			// after this call count as changes.
			this.batchLine = batchLine;
			this.batchLine.ClearChangeFlags();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			BatchEntryHeaders.ClearChangeFlag();
			BatchLines.ClearChangeFlag();
			AllocateTransactions.ClearChangeFlag();
			TransactionLinks.ClearChangeFlags();
			CurrentDebitAllocations.ClearChangeFlag();
			AllocateTransactions.ClearChangeFlag();
		}

		public override bool Valid()
		{
			return base.Valid();
		}


		public bool Valid(ValidationErrors Errors)
		{
			bool valid = true;
			// The &= below evaluates BatchLines.Valid even if the batch's own check failed. The &&
			// after it checks AllocateTransactions only when both earlier checks passed.
			valid = this.Valid();
			valid &= BatchLines.Valid();
			valid = valid && AllocateTransactions.Valid();
			return valid;
		}

		public override bool Changed()
		{
			return base.Changed();
		}
	}
}
