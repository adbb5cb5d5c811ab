/*
 * A lookup value for a bill print option, with an id, code, description and active flag; change
 * tracking, validation and undo are delegated to AbstractAttribute.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPrintOption.
	/// </summary>
	public class FeesPrintOption : AbstractLookup, IValidateable
	{
		public FeesPrintOption(int id, string code, string description, bool active) : base(id, code, description, active)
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
