
/*
 * Provides a fixed lookup of eight miscellaneous sort orders, and runs change tracking, validation
 * and undo over every entry in turn.
 */
namespace SYMETRO.Entities
{
    public class FeesMiscSortOrderTypes : AbstractCollection
    {
        public FeesMiscSortOrderTypes() : base()
        {
            // The pupil labels are read from Cache.UserInterfaceLabel at construction, so their
            // text stays fixed for the life of this collection.
            this.Add(new FeesSortOrderType(1, "PUPIL REF", Cache.UserInterfaceLabel("Pupil") + " Ref", true));
            this.Add(new FeesSortOrderType(2, "FORENAME", "Forename", true));
            this.Add(new FeesSortOrderType(3, "SURNAME", "Surname", true));
            this.Add(new FeesSortOrderType(4, "PUPIL STATUS", Cache.UserInterfaceLabel("Pupil") + " Status", true));
            this.Add(new FeesSortOrderType(5, "TIER", "Tier", true));
            this.Add(new FeesSortOrderType(6, "HOUSE", "House", true));
            this.Add(new FeesSortOrderType(7, "BOARDER", "Boarder", true));
            this.Add(new FeesSortOrderType(8, "REGGROUP", "Reg Group", true));
        }

        public void Add(FeesSortOrderType feesSortOrderType)
        {
            base.Add(feesSortOrderType);
        }

        /// <summary>
        /// Returns null if the entry at index is not a FeesSortOrderType.
        /// </summary>
        public override IIDCodeDescriptionEntity Item(int index)
        {
            return base.Item(index) as FeesSortOrderType;
        }

        #region Methods

        /// <summary>
        /// Once one entry reports changed, || skips Changed() on the rest. An empty collection
        /// gives false.
        /// </summary>
        public bool Changed()
        {
            bool result = false;
            foreach (FeesSortOrderType feesSortOrderType in this)
            {
                result = ((result || feesSortOrderType.Changed()));
            }

            return result;
        }

        /// <summary>
        /// Once one entry is invalid, &amp;&amp; skips Valid() on the rest. An empty collection
        /// gives true.
        /// </summary>
        public bool Valid()
        {
            bool result = true;
            foreach (FeesSortOrderType feesSortOrderType in this)
            {
                result = ((result && feesSortOrderType.Valid()));
            }

            return result;
        }

        public void ClearChangeFlags()
        {
            foreach (FeesSortOrderType feesSortOrderType in this)
            {
                feesSortOrderType.ClearChangeFlags();
            }
        }

        public void UndoChanges()
        {
            foreach (FeesSortOrderType feesSortOrderType in this)
            {
                feesSortOrderType.UndoChanges();
            }
        }

        #endregion
    }
}
