namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information regarding the various End (Month,Year and Term Report Generation)
    /// </summary>
    public class FeesEndOptions : AbstractCollection
    {
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public FeesEndOptions()
        {
            this.Clear();
            // Month End is offered only when month-end processing is switched on in the income
            // parameters. Ids stay fixed, so id 1 is absent instead of the ids being renumbered.
            if (FeesCache.ParameterIncome.MonthEndProcessing == true)
            {
                this.Add(new FeesEndOption(1, "Month End", "Month End", true));
            }
            this.Add(new FeesEndOption(2, "Year End", "Year End", true));
            this.Add(new FeesEndOption(3, "Term End", "Term End", true));
        }
    }
}
