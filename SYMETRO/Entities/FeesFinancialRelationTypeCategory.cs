/*
 * Read-only category lookups used as the allowed values of FeesFinancialRelationType's category,
 * plus a collection that builds one category per data row.
 */
using System.Data;

namespace SYMETRO.Entities
{
    #region FeesFinancialRelationTypeCategory entity

    public class FeesFinancialRelationTypeCategory : AbstractDataLookup
    {
        #region constructors

        public FeesFinancialRelationTypeCategory()
        {

        }

        /// <summary>
        /// Binds ID, code and description from the row. Active is always set to true because no
        /// active column is read.
        /// </summary>
        public FeesFinancialRelationTypeCategory(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_category_id", IDAttribute);
            SqlBinding.BindAttribute(dataRow, "code", CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
            active.Value = true;
        }
        #endregion
    }

    #endregion

    #region FeesFinancialRelationTypeCategorys collection

    public class FeesFinancialRelationTypeCategorys : AbstractCollection
    {

        #region contructors
        public FeesFinancialRelationTypeCategorys() {      
        }

        public FeesFinancialRelationTypeCategorys(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                base.Add(new FeesFinancialRelationTypeCategory(dataRow));
            }
        }

        public FeesFinancialRelationTypeCategorys(DataRowCollection dataRows)
        {
            foreach (DataRow dataRow in dataRows)
            {
                base.Add(new FeesFinancialRelationTypeCategory(dataRow));
            }
        }
        #endregion

        /// <summary>
        /// `new` hides the base Add only for callers holding this type; through an
        /// AbstractCollection reference the base Add runs instead.
        /// </summary>
        public new void Add(FeesFinancialRelationTypeCategory item)
        {
            base.Add(item);
        }

       
    }
    #endregion FeesFinancialRelationTypeCategorys collection
}
