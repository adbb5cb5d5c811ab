/*
 * A fixed two-entry list built in the constructor: code T for a guest and F for on roll.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PXGuests.
	/// </summary>
	/// 
	public class PXGuests : AbstractCollection
	{
		public PXGuests()
		{
			this.Add(new PXGuest(PXGuestType.PXGuest, "T", "Guest", true));
			this.Add(new PXGuest(PXGuestType.NotPXGuest, "F", "On Roll", true));
		}

		public void Add(PXGuest p)
		{
			base.Add(p);
		}

		public PXGuest	Item(int index)
		{
			return base.Item(index) as PXGuest;
		}
		public PXGuest	Item(string code)
		{
			// Null or empty codes are looked up as "U".
			if(code == null || code == "")
			{
				return base.ItemByCode("U") as PXGuest;
			} 
			else 
			{
				return base.ItemByCode(code) as PXGuest;
			}
		}
	}
}
