using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>A collection of FeesCharge instances</summary>
    [Serializable()]
    public class FeesCharges : AbstractCollectionBase
    {

        /// <summary>Constructor</summary>
        public FeesCharges()
            : base()
        {
        }


        // ---------------------------------------------------
        // --       IEntityCollection interface             --
        // ---------------------------------------------------

        #region IEntityCollection

        /// <summary>
        /// Returns InformationDomainEnum.Weak
        /// </summary>
        /// <value>Weak</value>
        public override InformationDomainEnum InformationDomain
        {
            get { return InformationDomainEnum.Weak; }
        }


        /// <summary>
        /// Returns FeesCharge type
        /// </summary>

        protected override Type MemberEntityType
        {
            get { return typeof(FeesCharge); }
        }

        #endregion


        // ---------------------------------------------------
        // --       Additional Methods                      --
        // ---------------------------------------------------

        #region additional methods

        /// <summary>Adds one new FeesCharge for each row of the table.</summary>
        /// <param name="dataTable">Charges table</param>
        public override void Populate(DataTable dataTable)
        {
            // Adds one FeesCharge per row, loaded from that row.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                FeesCharge charge = new FeesCharge();
                charge.Populate(dataRow);
                List.Add(charge);
            }
            // Clears the change flags so the newly loaded items do not count as unsaved changes.
            ClearChangeFlags();
        }

        /// <summary>Add a FeesCharge instance to the list</summary>
        /// <param name="chargeSummary">A FeesCharge instance</param>
        public int Add(FeesCharge chargeSummary)
        {
            return List.Add(chargeSummary);
        }


        /// <summary>Adds the charges of another collection that are not already present</summary>
        /// <param name="chargeSummarys">The collection whose charges are added</param>
        public void Add(FeesCharges chargeSummarys)
        {
            // Skips any charge already in the list, matching them as IList.IndexOf does.
            // Self-merging adds nothing.
            foreach (FeesCharge obj in chargeSummarys.List)
            {
                if (List.IndexOf(obj) < 0)
                {
                    List.Add(obj);
                }
            }
        }


        /// <summary>Remove a FeesCharge from the list</summary>
        /// <param name="chargeSummary">Charge to be removed</param>
        public void Remove(FeesCharge chargeSummary)
        {
            List.Remove(chargeSummary);
        }

        /// <summary>Gets the List as a CollectionBase</summary>
        /// <returns>CollectionBase</returns>
        public System.Collections.CollectionBase GetList()
        {
            // The list is cast with "as", so this returns null when the list is not a
            // CollectionBase.
            return List as CollectionBase;
        }


        /// <summary>Get the index of a charge</summary>
        /// <param name="obj">Charge object</param>
        /// <returns>index number</returns>
        public int IndexOf(Object obj)
        {
            return List.IndexOf(obj);
        }

        /// <summary>Adds one new charge for each charge of the source collection</summary>
        /// <param name="summarys">Source collection</param>
        public void Assign(FeesCharges summarys)
        {
            FeesCharge item;
            // Each new charge is a clone of the source charge, as CloneTo on the collection makes
            // them: built through its own type's constructor, then given the source's values.
            foreach (FeesCharge fromItem in summarys)
            {
                item = (FeesCharge)fromItem.Clone();
                Add(item);
            }
        }

        #endregion


        // ---------------------------------------------------
        // --             ArrayList Implementation          --
        // --                --  IList --                   --
        // ---------------------------------------------------
        #region Properties

        /// <summary>Gets or sets the charge at the given index</summary>
        /// <value>A FeesCharge instance</value>
        public new FeesCharge this[int index]
        {
            // Returns null when the stored item is not a FeesCharge. An index out of range throws.
            get { return List[index] as FeesCharge; }
            set { List[index] = value; }
        }

        #endregion
    }
}
