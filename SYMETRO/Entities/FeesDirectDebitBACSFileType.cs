namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information of the various types of BACS definition files
    /// </summary>
    public class FeesDirectDebitBACSFileType : AbstractLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="code"></param>
        /// <param name="description"></param>
        /// <param name="active"></param>
        public FeesDirectDebitBACSFileType(int id, string code, string description, bool active)
            : base(id, code, description, active)
        {
        }
    }
}
