namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information regarding the options available for term, Month and Year end processing
    /// </summary>
    public class FeesEndOption : AbstractLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Entity Identifier</param>
        /// <param name="code">Code Identifier</param>
        /// <param name="description">Description Identifier</param>
        /// <param name="active">Active</param>
        public FeesEndOption(int id, string code, string description, bool active) : base(id, code, description, true) { }
    }

  
}
