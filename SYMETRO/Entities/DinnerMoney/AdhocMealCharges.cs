/*
 * Builds a collection of ad hoc meal charges from a data table, an array of related rows, or the
 * child elements of an XML node. The table and row overloads add to what is already held. The XML
 * overload clears the collection first, then runs each new charge through
 * ConsequentialChangesAddUpdate before adding it.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// AdhocMealCharges entity model collection class.
    /// </summary>
    public class AdhocMealCharges
        : AbstractMealCharges
    {
        /// <summary>
        /// 
        /// </summary>
        public AdhocMealCharges(InformationDomainEnum domain)
            : base(domain)
        {
        }

        /// <summary>
        /// Populate the collection of AdhocMealCharge using a Data Table
        /// </summary>
        /// <param name="dataTable"></param>
        public void Populate(DataTable dataTable)
        {
            // A null table throws; the array overload has no such check.
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // Each row becomes a charge through the DataRow constructor, which binds the values
            // and applies the read-only rule.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new AdhocMealCharge(dataRow));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRows"></param>
        public void Populate(DataRow[] dataRows)
        {
            // This is used with DataRow.GetChildRows, so it receives only the charges of one
            // definition.
            foreach (DataRow dataRow in dataRows)
            {
                Add(new AdhocMealCharge(dataRow));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealDefinitionID"></param>
        public void Populate(XmlElement element, int mealDefinitionID)
        {
            // A null element is rejected before the collection is cleared, so existing items
            // survive a bad call.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Existing items are discarded, so the XML replaces the whole collection.
            Value.Clear();
            // Every child node is cast to XmlElement, so the node must contain only element
            // children.
            foreach ( XmlElement mealChargeElement in element.ChildNodes )
            {
                // Each charge takes the same meal definition ID and is marked New by its XML
                // constructor.
                AdhocMealCharge adhocMealCharge = new AdhocMealCharge(mealChargeElement, mealDefinitionID);
                // The text describing consequential changes is collected here and not used.
                string consequentialChanges;
                // Each new charge is run through ConsequentialChangesAddUpdate before it is added,
                // so it sees only the charges added earlier in this loop.
                ConsequentialChangesAddUpdate(adhocMealCharge, AdhocMealCharge.ENTITY_NAME, false, out consequentialChanges);

                Add(adhocMealCharge);
            }
        }
    }
}
