
/*
 * Represents an associated person's status as a lookup entry; the four-argument constructor writes
 * the base class's id, code, description and active attributes directly.
 */
namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesAssociatedPersonStatus.
    /// </summary>
    public class FeesAssociatedPersonStatus : AbstractDataLookup
	{
		public FeesAssociatedPersonStatus() {}

		public FeesAssociatedPersonStatus(int id, string code, string description, bool active)
		{
			this.id.Value = id;
			this.code.Value = code;
			this.description.Value = description;
			this.active.Value = active;
		}
	}
}
