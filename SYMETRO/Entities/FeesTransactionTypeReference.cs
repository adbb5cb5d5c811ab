/*
 * Fixed lookup entry built from supplied values rather than a data row.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesTransactionTypeReference.
	/// </summary>
	public class FeesTransactionTypeReference : AbstractLookup
	{
        /// <summary>
        /// The base always receives true for active, whatever is passed.
        /// </summary>
        public FeesTransactionTypeReference(int id, string code, string description, bool active)
			: base (id, code, description, true)
		{
		}
    }
}
