/*
 * Fills a collection with one FeesBillElement per DataTable row, adding each through the
 * IIDCodeDescriptionEntityCollection interface; the parameterless constructor leaves it empty.
 */
#region

using System.Data;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesBillElements.
    /// </summary>
    public class FeesBillElements : AbstractCollection
    {
        public FeesBillElements()
        {
        }

        public FeesBillElements(DataTable dataTable)
        {
            this.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                ((IIDCodeDescriptionEntityCollection)this).Add(new FeesBillElement(dataRow));
            }
        }
    }
}
