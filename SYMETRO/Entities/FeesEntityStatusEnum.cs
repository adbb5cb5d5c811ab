/*
 * Record states with fixed integers 0 to 3, which sibling entities store as a plain int Status.
 */
using System.Windows.Forms;

namespace SYMETRO.Entities
{
    #region Other Enumerations
    //Parameter helper enumerations
    public enum FeesEntityStatusEnum //FeesEntityStatus
    {
        New = 0,
        Updated = 1,
        Deleted = 2,
        Unchanged = 3,
    }    
    #endregion    
}
