/*
 * Defines one sort-order choice as a fixed lookup entry with an ID, code, description and active
 * flag. Its validation and change-tracking calls all pass to AbstractAttribute's shared helpers.
 */
namespace SYMETRO.Entities
{
	public class FeesSortOrderType:AbstractLookup, IValidateable
	{
		public FeesSortOrderType(int id, string code, string description, bool active) : base (id, code, description, active)
		{
		}
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}	
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
	}
}
