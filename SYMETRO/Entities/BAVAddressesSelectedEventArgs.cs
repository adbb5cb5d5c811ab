/*
 * Carries the address collection chosen in a selection event; the reference is fixed at
 * construction and exposed read-only.
 */
namespace SYMETRO.Entities
{
	public class BAVAddressesSelectedEventArgs
	{
		private readonly BAVAddresses entityObject;

		public BAVAddressesSelectedEventArgs( BAVAddresses bavAddresses )
		{
			entityObject = bavAddresses;
		}
		public BAVAddresses SelectedBAVAddresses
		{
			get{ return entityObject; }
		}
	}
}
