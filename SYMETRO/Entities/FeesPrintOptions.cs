/*
 * Builds the fixed list of two print options, 1 "CP" New Bills and 2 "OC" Only Changed. Change,
 * validity, flag clearing and undo are combined across the list.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPrintOptions.
	/// </summary>
	public class FeesPrintOptions : AbstractCollection
	{
		public FeesPrintOptions() : base()
		{
			Add(new FeesPrintOption(1, "CP", "New Bills", true));
			Add(new FeesPrintOption(2, "OC", "Only Changed", true));
		}

		public void Add(FeesPrintOption printOption)
		{
			base.Add(printOption);
		}

		/// <summary>
		/// Returns null when the stored item is not a FeesPrintOption, because of the as cast.
		/// </summary>
		public override IIDCodeDescriptionEntity Item(int index)
		{
			return base.Item(index) as FeesPrintOption;
		}

		public bool Changed() 
		{
			bool changed = false;
			foreach (FeesPrintOption sL in this) changed = changed || sL.Changed();
			return changed;
		}

		public bool Valid()
		{
			bool valid = true;
			foreach (FeesPrintOption sL in this) valid = valid && sL.Valid();
			return valid;
		}
		public void ClearChangeFlags()
		{
			foreach (FeesPrintOption sL in this) sL.ClearChangeFlags();
		}
		public void UndoChanges() 
		{
			foreach (FeesPrintOption sL in this) sL.UndoChanges();
		}
	}
}
