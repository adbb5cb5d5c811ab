/*
 * A typed list of DataSummarySection objects on CollectionBase; Add drops the index that List.Add
 * returns.
 */
namespace SYMETRO.Entities
{
    public class DataSummarySections : System.Collections.CollectionBase
    {
        public DataSummarySections()
        {
        }

        public void Add(DataSummarySection dataSummarySection)
        {
            this.List.Add(dataSummarySection);
        }
    }
}
