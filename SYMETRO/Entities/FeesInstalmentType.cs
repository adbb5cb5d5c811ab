namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for InstalmentType.
	/// </summary>
	public class FeesInstalmentType : AbstractLookup, IValidateable
	{
		/// <summary>
		/// A lookup entry defined by id, code, description and active flag. The collection below
		/// creates the only instances shown.
		/// </summary>
		public FeesInstalmentType(int id, string code, string description, bool active) : base(id, code, description, active) 
		{
		}
		
		/// <summary>
		/// Tells this entity to clear its change flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Checks to see whether the entity is valid.
		/// </summary>
		/// <returns>Returns true if the entity is valid.</returns>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// Checks to see whether the entity has changed.
		/// </summary>
		/// <returns>Returns true if the entity has changed.</returns>
		public bool Changed()
		{
			// A change is reported when any of the entry's attributes has changed.
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Discards any changes made to the entity.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
	}
}
