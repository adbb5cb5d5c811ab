namespace SYMETRO.Entities
{
	/// <summary>
	/// Event reminder pattern which is a combination of the
	/// ReminderPeriodInAdvance & ReminderPattern used by other clients
	/// </summary>
	public class ReminderInfo
	{
		public ReminderPatternEnum ReminderPattern {get; set;}
        public int PeriodInAdvance { get; set; }

		public ReminderInfo()
		{
            // Defaults to no reminder with a zero advance period.
            ReminderPattern = ReminderPatternEnum.None;
            PeriodInAdvance = 0;
		}
	}
}
