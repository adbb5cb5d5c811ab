/*
 * Exception that reports a locked process, built from database error parameters: the first
 * parameter is the locker's name, and the second, a braced date-time, is split into a display date
 * and time. Message puts all three into the fixed locked-process text.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes.DinnerMoney {
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Publishable)]
	public sealed class DataBaseExceptionProcessLocked : Entities.DatabaseException {
		public static readonly int ExceptionID = 812391240;

		private const string MSG_PROCESS_LOCKED = "This option is not currently available as it has been locked by {0} on" 
				                                + " {1} at {2} to allow back-dating of meal definition changes.\r\n" 
				                                + "Once changes are complete,please use Tools | Dinner Money | Unlock Meal"
				                                + " Processing to re-enable this route.";
		
		private readonly string name;
		private readonly string time;
		private readonly string date;

		public override string Message {
			get {
                // The arguments go in the order name, date, time, so the date fills {1} after "on"
                // and the time fills {2} after "at".
                return string.Format(MSG_PROCESS_LOCKED, name, date, time);
			}
		}
		public string Name
		{
			[CoverageExcludeAttribute]
			get
			{
				return name;
			}
		}
		public string Time
		{
			[CoverageExcludeAttribute]
			get
			{
				return time;
			}
		}
		public string Date
		{
			[CoverageExcludeAttribute]
			get
			{
				return date;
			}
		}
		public DataBaseExceptionProcessLocked(string[] errorParameters) {
			// Missing parameters fall back to UnknownText, so with only one parameter both date
			// and time become UnknownText. Both values come from the second parameter, and if it
			// is not exactly the braced date-time form, its raw text is used for both.
			name = errorParameters.Length > 0 ? errorParameters[0] : Entities.Cache.UnknownText;
			date = errorParameters.Length > 1 ? Utilities.ChangeDateFormatToShowDate(errorParameters[1]) : Entities.Cache.UnknownText;
			time = errorParameters.Length > 1 ? Utilities.ChangeDateFormatToShowTime(errorParameters[1]) : Entities.Cache.UnknownText;            
		}       
	}
}
