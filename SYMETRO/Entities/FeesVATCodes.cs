/*
 * Fills a ListAttribute backed by an ArrayList with one FeesVATCode per DataTable row, clearing
 * earlier contents first so each Populate replaces the list.
 */
#region

using System.Collections;
using System.Data;


#endregion

namespace SYMETRO.Entities
{
    public class FeesVATCodes : ListAttribute
    {
        public FeesVATCodes() : base() {}

        public FeesVATCodes(DataTable dataTable) : base()
        {
            Populate(dataTable);
        }

        public void Populate(DataTable dataTable)
        {
            this.Value.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Value.Add(new FeesVATCode(dataRow));
            }
        }

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
