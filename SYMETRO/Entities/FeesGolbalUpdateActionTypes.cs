/*
 * Provides a fixed in-memory lookup of five global update action types, all active, built in the
 * constructor.
 */
namespace SYMETRO.Entities
{
    public class FeesGolbalUpdateActionType : AbstractLookup
    {
        public FeesGolbalUpdateActionType(int id, string code, string description, bool active)
            : base(id, code, description, active)
        {
        }
    }

    public class FeesGolbalUpdateActionTypes : AbstractCollection
    {
        public FeesGolbalUpdateActionTypes()
            : base()
        {
            // Items are added with ids in the order 1, 4, 5, 2, 3 rather than by id. Each code
            // begins with a space, so an exact code match must include it.
            this.Add(new FeesGolbalUpdateActionType(1, " U", "Update Charges", true));
            this.Add(new FeesGolbalUpdateActionType(4, " DAC", "Delete All Charges", true));
            this.Add(new FeesGolbalUpdateActionType(5, " DRC", "Delete Recurred Charges", true));
            this.Add(new FeesGolbalUpdateActionType(2, " D", "Delete Specific Charge", true));
            this.Add(new FeesGolbalUpdateActionType(3, " C", "Change Charge", true));
        }
    }
}
