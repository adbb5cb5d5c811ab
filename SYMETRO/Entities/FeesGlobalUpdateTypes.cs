/*
 * Provides a fixed in-memory lookup of five global update types built in the constructor. They
 * have ids 1 to 5, short codes such as INCPER and plain descriptions, all active and none read
 * from a database.
 */
namespace SYMETRO.Entities
{
    public class FeesGlobalUpdateType : AbstractLookup
    {
        public FeesGlobalUpdateType(int id, string code, string description, bool active)
            : base(id, code, description, active)
        {
        }
    }

    public class FeesGlobalUpdateTypes : AbstractCollection
    {
        public FeesGlobalUpdateTypes()
            : base()
        {
            this.Add(new FeesGlobalUpdateType(1, "DECAMT", "Decrease By Amount", true));
            this.Add(new FeesGlobalUpdateType(2, "DECPER", "Decrease By Percentage", true));
            this.Add(new FeesGlobalUpdateType(3, "INCAMT", "Increase By Amount", true));
            this.Add(new FeesGlobalUpdateType(4, "INCPER", "Increase By Percentage", true));
            this.Add(new FeesGlobalUpdateType(5, "UPDAMT", "Update Amount", true));
        }
    }
}
