// REPLACEMENT: see SYMETRODllResolution.cs.
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETROInterface
{
    /// <summary>
    /// Imports a tab-separated file of payments (a header line naming the payer, pupil and amount
    /// columns, then a line a payment) as a new fees transaction batch.
    /// </summary>
    public class TPAFessProcessTransactionDetails
    {
        private readonly string batchName;
        private readonly string fileName;

        public TPAFessProcessTransactionDetails(string batchName, string fileName)
        {
            this.batchName = batchName;
            this.fileName = fileName;
        }

        /// <summary>
        /// Reads the file, has the server check its lines, and saves the valid ones as a batch of
        /// cash payments named after the batch name; false when the file can't be read or the
        /// batch isn't saved (the processes show why as status messages).
        /// </summary>
        public bool Go()
        {
            FeesImportProcess import = new FeesImportProcess();
            import.ImportTextFileName = fileName;
            if (!import.ReadTextFile(true))
            {
                return false;
            }

            FeesTransactionBatchDetail batch = new FeesTransactionBatchDetail();
            batch.AddNew();
            batch.TransactionBatch.DescriptionAttribute.Value = batchName;
            // Imported lines are payments received: the batch is a receipts batch and cash is the
            // one type whose imported lines the batch groups into a payment per payer.
            batch.CurrentEntryHeader.TransactionTypeAttribute.Value = cashTransactionType();
            batch.TransactionBatch.SetBatchLine(batch.GetNewBatchLine());
            batch.GenerateBatchLinesforImportedData(import.GetValidTransactionData());
            // Reselecting the entry mode totals the batch's lines, as the screen does after adding them.
            batch.CurrentEnterBy = batch.CurrentEnterBy;
            return batch.Save();
        }

        private static FeesTransactionTypeSummary cashTransactionType()
        {
            foreach (FeesTransactionTypeSummary type in SYMETRO.Entities.FeesCache.GetTransactionTypeSummarys())
            {
                if (type.TransactionTypeCode == "CASH")
                {
                    return type;
                }
            }
            return null;
        }
    }
}
