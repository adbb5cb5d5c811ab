namespace SYMETRO.Entities
{
    /// <summary>
    /// Constains information on the various BACS definition file collections
    /// </summary>
    public class FeesDirectDebitBACSFileTypes :AbstractCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeesDirectDebitBACSFileTypes() : base()
        {
            // This list is fixed in code and not loaded from the database. Ids 1 to 3 are the
            // values other code compares against.
            this.Add(new FeesDirectDebitBACSFileType(1,"NEW","New BACS File", true));
            this.Add(new FeesDirectDebitBACSFileType(2, "RESUBMISSION", "Re-Submission", true));
            this.Add(new FeesDirectDebitBACSFileType(3, "REFUND", "Refund", true));
        
        }
    }
}
