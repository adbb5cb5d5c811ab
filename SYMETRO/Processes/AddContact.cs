using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Represents a process for Entering a new contact
	/// </summary>
	
	public sealed class AddContact : AbstractContactProcess
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AddContact() : base()
		{
			// The process refuses to be built when its name is not in the available processes, and
			// it throws before any contact is created.
			if (!Cache.ProcessAvailable(this.GetType().Name)) throw new ProcessUnavailableException(this.GetType().Name);
			
			Add();
		}

		/// <summary>
		/// Создала пустой контакт
		/// </summary>
		public void Add()
		{
			// Every add begins from a new, empty Contact, including the one set up by Populate.
			Contact = new Contact();
		}

		/// <summary>
		/// There is nothing to populate, because this is a blank add
		/// </summary>
		public override void Populate(IIDEntity des)
		{
			// There is nothing to populate, because this is a blank add
			Add();
		}
	}
}
