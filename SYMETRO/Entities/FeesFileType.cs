namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains the various fierl formats which are available for processing via the content license
    /// </summary>
    public class FeesFileType : AbstractLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Id Identifier</param>
        /// <param name="code">Code Identifier</param>
        /// <param name="description">Description Identifier</param>
        /// <param name="active">Active Status</param>
        public FeesFileType(int id, string code, string description, bool active)
            : base(id, code, description, active)
        {
        }
    }
}
