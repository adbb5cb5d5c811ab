namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesInstalmentTypes.
	/// </summary>
	public class FeesInstalmentTypes : AbstractCollection
	{

		/// <summary>
		/// This represents the collections of FeesInstalmentTypes entity.
		/// </summary>
		public FeesInstalmentTypes() : base()
		{
			// The ids 1 to 3 and codes A, P and U are fixed here, so these are the only three
			// choices the lookup offers.
			this.Add(new FeesInstalmentType(1, "A", "All", true));
			this.Add(new FeesInstalmentType(2, "P", "Processed", true));
			this.Add(new FeesInstalmentType(3, "U", "Unprocessed", true));
		}

		public void Add (FeesInstalmentType feesInstalmentType)
		{
			base.Add(feesInstalmentType);
		}
		
		public override IIDCodeDescriptionEntity Item(int index)
		{
			return base.Item(index) as FeesInstalmentType;
		}
		#region Standard Methods

		/// <summary>
		/// Checks to see whether the entity has changed.
		/// </summary>
		/// <returns>Returns true if the entity has changed.</returns>
		public bool Changed()
		{
			// Ask the object's elements whether they have changed
			bool changed = false;
			foreach (FeesInstalmentType feesInstalmentType in this)
			{
				// Because of the short-circuit, elements after the first changed one are not
				// checked.
				changed = changed || feesInstalmentType.Changed();
			}
			return changed;
		}
		
		/// <summary>
		/// Checks to see whether the entity is valid.
		/// </summary>
		/// <returns> Returns true if the entity is valid.	</returns>
		public bool Valid()
		{
			// Ask the object's elements whether they are valid
			bool valid = true;
			foreach (FeesInstalmentType feesInstalmentType in this)
			{
				// Validation stops at the first invalid element.
				valid = valid && feesInstalmentType.Valid();
			}
			return valid;
		}
		
		/// <summary>
		/// Tells this entity to clear its change flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			// Tell the object's elements to clear their change flags
			foreach (FeesInstalmentType feesInstalmentType in this)
			{
				feesInstalmentType.ClearChangeFlags();
			}
		}
		
		/// <summary>
		/// Discards any changes made to the entity.
		/// </summary>
		public void UndoChanges()
		{
			// Tell the object's elements to discard their changes
			foreach (FeesInstalmentType feesInstalmentType in this)
			{
				feesInstalmentType.UndoChanges();
			}
		}

		#endregion Standard Methods
	}
}
