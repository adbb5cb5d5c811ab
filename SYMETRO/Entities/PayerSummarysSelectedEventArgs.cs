/*
 * Carries the payer summaries chosen in a selection. They are handed in at construction and
 * exposed as SelectedPayers, and the readonly field keeps that reference from being replaced.
 */
namespace SYMETRO.Entities
{
	public class PayerSummarysSelectedEventArgs
	{
        private readonly FeesBillPayerSummarys entityObject;

		public PayerSummarysSelectedEventArgs(FeesBillPayerSummarys sums)
		{
            entityObject = sums;
		}

        public FeesBillPayerSummarys SelectedPayers
        {
            get { return entityObject; }
        }
	}
}
