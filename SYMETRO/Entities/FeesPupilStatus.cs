

/*
 * A plain lookup value for a pupil status filter.
 */
namespace SYMETRO.Entities
{
    public class FeesPupilStatus : AbstractLookup
	{
		public FeesPupilStatus(int id, string code, string description, bool active) : base(id, code, description, active)
		{
		}
	}
}
