namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAssociatedPersonStatuses.
	/// </summary>
	public class FeesAssociatedPersonStatuses : AbstractCollection
	{
		public FeesAssociatedPersonStatuses()
		{
            // add all the associated person statuses to the collection
            this.Add(new FeesAssociatedPersonStatus(1, "A", "Current", true));
            this.Add(new FeesAssociatedPersonStatus(2, "I", "Past or Future", true));
		}
        
    }
}
