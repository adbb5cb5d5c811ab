/*
 * Keeps FeesGeneralLedger records in a ListAttribute. It fills the list from a DataTable, searches
 * and sorts it, and builds one save XML string for selected records. Changed and ClearChangeFlags
 * run across each record's own tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;
using AttributeDomains = SYMETRO.Entities.InformationDomainEnum;

namespace SYMETRO.Entities
{
    public class FeesGeneralLedgers : ListAttribute
    {
        #region Constructor Methods

        protected override IList createEmptyList() { return new ArrayList(); }

        public FeesGeneralLedgers()
            : base(AttributeDomains.PersonalInfo)
        {
        }

        public FeesGeneralLedgers(DataTable dataTable)
            : base(AttributeDomains.PersonalInfo)
        {
            this.Populate(dataTable);
        }

        /// <summary>
        /// Appends rather than replaces, so a second call adds the rows again. The list's own flag
        /// is cleared so loading does not count as a change.
        /// </summary>
        public void Populate(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Value.Add(new FeesGeneralLedger(dataRow));
            }

            base.ClearChangeFlag();
        }

        /// <summary>
        /// Linear scan with case-sensitive string equality. An empty list returns false, and the
        /// same holds for ContainsGlCode.
        /// </summary>
        public bool ContainsGlType(string glType)
        {
            foreach (FeesGeneralLedger item in this.Value)
            {
                if (item.GlType == glType)
                {
                    return true;
                }
            }
            return false;
        }
        public bool ContainsGlCode(string glCode)
        {
            foreach (FeesGeneralLedger item in this.Value)
            {
                if (item.GlCode == glCode)
                {
                    return true;
                }
            }
            return false;
        }

        public void SortByGlType()
        {
            List<FeesGeneralLedger> feesSortOrderItemSorted = new List<FeesGeneralLedger>();
            foreach (FeesGeneralLedger feesGeneralOrderItem in this.Value)
            {
                feesSortOrderItemSorted.Add(feesGeneralOrderItem);
            }
            // List.Sort is not stable, so records with equal GlType may swap places. The result is
            // copied back into the same Value list instead of replacing it.
            feesSortOrderItemSorted.Sort(delegate(FeesGeneralLedger s1, FeesGeneralLedger s2) { return s1.GlType.CompareTo(s2.GlType); });

            this.Value.Clear();
            foreach (FeesGeneralLedger feesGeneralOrderItem in feesSortOrderItemSorted)
            {
                this.Value.Add(feesGeneralOrderItem);
            }
        }

        #endregion

        #region XML Method

        public string  GetSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (FeesGeneralLedger feesGeneralLedger in this.Value)
            {
                // Only Status 0 or 2 is written, so a record with status 1 or 3 is left out of the
                // XML.
                if (feesGeneralLedger.Status == 0 || feesGeneralLedger.Status == 2)
                feesGeneralLedger.GenerateXML(xmlParameter);
            }

            return xmlParameter.XMLContent(FeesGeneralLedger.GetSaveXMLColumnNames());
        }

        #endregion

        #region Change Tracking Methods

        /// <summary>
        /// Hidden with new, so it runs only through a FeesGeneralLedgers reference. Status 2 counts
        /// as changed even with no edited attribute. Once result is true, || skips Changed() on
        /// later records.
        /// </summary>
        public new bool Changed()
        {
            bool result = false;
            foreach (FeesGeneralLedger feesGeneralLedgerItem in this.Value)
            {
                result = ((result || feesGeneralLedgerItem.Changed() || feesGeneralLedgerItem.Status == 2));
            }
            return result;
        }

        /// <summary>
        /// Clears each record's flags but not the list's own flag, which Populate clears through
        /// base.ClearChangeFlag.
        /// </summary>
        public new void ClearChangeFlags()
        {
            foreach (FeesGeneralLedger feesGeneralLedgerItem in this.Value)
            {
                feesGeneralLedgerItem.ClearChangeFlags();
            }
        }

        #endregion
    }
}
