namespace SYMETRO.Entities
{
	/// <summary>
	/// Data source for event arguments that are distributed
	/// when the user selects a batch.
	/// </summary>
	public class BatchSummarysSelectedEventArgs
	{
		/// <summary>
		/// Carries the batch summaries the user selected to event handlers.
		/// </summary>
		private readonly FeesBatchSummarys entityObject;

		public BatchSummarysSelectedEventArgs(  FeesBatchSummarys sums ) 
		{
			entityObject = sums;
		}

		public FeesBatchSummarys SelectedBatches
		{
			get{ return this.entityObject; }
		}
	}
}
