namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains a collection of the various file formats that are available for processing
    /// </summary>
    public class FeesFileTypes : AbstractCollection
    {
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public FeesFileTypes() : base()
        {
        }              

        /// <summary>
        /// Add a FeesFileType Item
        /// </summary>
        /// <param name="item">FeesFileType Item</param>
        public void Add(FeesFileType item)
        {
            // The typed overload accepts only file types, while the base Add stays reachable.
            base.Add(item);
        }

        /// <summary>
        /// Obtain given  FeesFileType Item
        /// </summary>
        /// <param name="index">value</param>
        /// <returns>FeesFileType item</returns>
        public new FeesFileType Item(int index)
        {
            // Returns null, not an exception, when the item at the index is not a FeesFileType.
            return base.Item(index) as FeesFileType;
        }
    }
}
