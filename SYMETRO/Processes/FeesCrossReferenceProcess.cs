namespace SYMETRO.Processes
{
	/// <summary>
	/// The process of the fees cross-reference screen (charges by year group) that hosts the two
	/// cross-reference reports. The reports only keep it: they print the table they are given.
	/// Its drill-down rows are the entity SYMETRO.Entities.FeesCrossReferenceDetail.
	/// </summary>
	public class FeesCrossReferenceDetail : AbstractProcess
	{
	}
}
