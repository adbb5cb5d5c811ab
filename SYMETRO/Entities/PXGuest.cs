namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for PXGuest.
	/// </summary>
	public class PXGuest : AbstractLookup
	{
		/// <summary>
		/// The enum value is cast to int to give the lookup ID.
		/// </summary>
		public PXGuest(PXGuestType id, string code, string description, bool active) : base((int) id, code, description, active)
		{}

		public string GetPXGuest
		{
			get{return Code;}
		}
	}
}
