namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesApplyChargeDatabaseFields.
	/// </summary>
	public class FeesApplyChargeDatabaseFields : AbstractCollection
	{
		/// <summary>
		/// Constructor for feesApplyChargeDatabaseFields.
		/// </summary>
		public FeesApplyChargeDatabaseFields() : base(){}
        
		/// <summary>
		/// Method that adds a feesApplyChargeDatabaseField to the collection.
		/// </summary>
		/// <param name="item">The feesApplyChargeDatabaseField instance to add.</param>
		public void Add(FeesApplyChargeDatabaseField item)
		{
			// Typed wrapper so only FeesApplyChargeDatabaseField items are added through this
			// method.
			base.Add(item);
		}

		/// <summary>
		/// Method that returns an instance of feesApplyChargeDatabaseField hold at a certain index.
		/// </summary>
		/// <param name="index">The index of the required feesApplyChargeDatabaseColumn.</param>
		/// <returns>The feesApplyChargeDatabaseColumn instance held at index</returns>
		public new FeesApplyChargeDatabaseField Item(int index)
		{
			// Returns null when the item at index is of another type.
			return base.Item(index) as FeesApplyChargeDatabaseField;
		}
	
	}
}
