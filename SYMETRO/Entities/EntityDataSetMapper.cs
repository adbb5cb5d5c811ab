namespace SYMETRO.Entities
{
    /// <summary>
    /// Maps entities to and from data sets.
    /// </summary>
    public class EntityDataSetMapper
    {
        /// <summary>An entity that lists its attributes for a mapper.</summary>
        public interface IGetAttributes
        {
            AbstractAttribute[] Attributes();
        }
    }
}
