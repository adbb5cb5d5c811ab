/*
 * A fixed lookup of three "fix by" options with IDs 1 to 3 and codes N, A and P, all active.
 */
using SYMETRO.Entities;


namespace SYMETRO.Entities
{
	public class FeesFixBy : AbstractDataLookup
	{
        public FeesFixBy() { }
        public FeesFixBy(int id, string code, string description, bool active)
        {
            IDAttribute.Value = id;
            CodeAttribute.Value = code;
            DescriptionAttribute.Value = description;
            ActiveAttribute.Value = active;
        }
	}
    public class FeesBys : AbstractCollection
    {
        public FeesBys()
        {
            // Each new FeesBys holds its own three items in this order.
            this.Add(new FeesFixBy(1, "N", "Not Fix", true));
            this.Add(new FeesFixBy(2, "A", "Fix Amount", true));
            this.Add(new FeesFixBy(3, "P", "Fix Percentage", true));
        }
    }
}
