namespace SYMETRO.Entities
{
	/// <summary>
	/// Holds nothing more than the id of a person.
	/// </summary>
	public class PersonID : IIDEntity
	{
		protected int mID;

		/// <summary>
		/// Creates the instance with a zero id.
		/// </summary>
		public PersonID ()
		{
			// Zero is used here as the id of a person not yet assigned.
			mID = 0;
		}
		/// <param name="id">Id to assign to this instance.</param>
		public PersonID(int id)
		{
			mID = id;
		}
		public int ID
		{
			get { return mID; }
			set { mID = value; }
		}
		public string Description
		{
			// Always empty. This type carries only an id.
			get { return ""; }
		}

	}
					
}
