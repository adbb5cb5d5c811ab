/*
 * Lightweight lookup entry holding only an ID and a description. Code and ToString both return the
 * description, and Active is always true.
 */
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class BAVLookup  : IIDCodeDescriptionInactiveEntity
	{
		private int id = new int();
		private string description;

		public BAVLookup() 
		{
		}

		public BAVLookup(int id, string desc) : this()
		{
			this.id = id;
			this.description = desc;
		}
		
		public string Description
		{
			get{ return this.description; }
			set{ this.description = value; }
		}
		
		public int ID
		{
			get{ return this.id; }
			set{ this.id = value; }
		}
		
		public string Code 
		{
			get { return this.description; }
		}
		
		public bool Active 
		{
			get { return true; }
		}
		
		public override string ToString()
		{
			return this.Description;
		}
	}
}
