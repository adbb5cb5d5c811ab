namespace SYMETRO.Entities
{
	/// <summary>
	/// A telephone together with the person it belongs to.
	/// </summary>
	public class PersonalTelephone
	{
		private PersonSummary person;
		private Telephone phone;

		public PersonSummary Person
		{
			get { return person; }			
		}
		public Telephone Phone
		{
			get { return phone; }
		}

		/// <summary>
		/// Both objects read the same row, so it must hold the telephone columns and the person
		/// summary columns.
		/// </summary>
		public PersonalTelephone(System.Data.DataRow row)
		{
			phone = new Telephone ( row );
			person = new PersonSummary ( row );
		}

		public PersonalTelephone(PersonSummary person, Telephone phone)
		{
			this.phone = phone;
			this.person = person;
		}
	}
}
