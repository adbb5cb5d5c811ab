/*
 * A typed list of DataSummary objects on CollectionBase, whose Add returns nothing.
 */
namespace SYMETRO.Entities
{
    public class DataSummarys : System.Collections.CollectionBase
    {
        public DataSummarys()
        {

        }

        public void Add(DataSummary dataSummary)
        {
            this.List.Add(dataSummary);
        }
    }
}
