namespace SYMETRO.Entities
{
	public enum TimeLineEventTypeEnum
	{
		/// <summary>
		/// Numbering starts at 1, so zero is not a valid event type.
		/// </summary>
		Original_Event = 1,
		Extra_Event,
		Clash_Event,
		Replacement_Event,
		NCC_Event,
		Rota_Event,
		Exam_Event,
		Covered_Event//this should be used for location covered events.
		}
}
