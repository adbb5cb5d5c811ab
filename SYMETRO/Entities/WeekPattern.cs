using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A WeekPattern is a property of teaching events [indeed all periodic events] spanning
	/// a fixed number of days. WeekPatterns describe which days of a given event are
	/// actually valid. It is expected that different institutions with have different
	/// WeekPatterns but that the length of this pattern will be fixed; i.e. referencing the
	/// period in weeks is not possible. WeekPatterns are contained by calendars.
	/// </summary>
	public class WeekPattern
	{
		private AttributesCollection				attributes;
		/// <summary>
		/// Both dates are limited to the range the database can store, so a value outside it cannot
		/// be held by the attribute.
		/// </summary>
		private DateTimeAttribute					startDate			= new DateTimeAttribute(Cache.DBMinDate,Cache.DBMaxDate);
		private DateTimeAttribute					endDate				= new DateTimeAttribute(Cache.DBMinDate,Cache.DBMaxDate);
		/// <summary>
		/// Day of week is limited to 1 to 7.
		/// </summary>
		private IntegerAttribute					startDOW			= new IntegerAttribute(1,7);
		private StringAttribute						ttWeekPattern		= new StringAttribute(7,7);
		/// <summary>
		/// Registration pattern is fixed at 14 characters, twice the 7 of the timetable and school
		/// state patterns.
		/// </summary>
		private StringAttribute						regWeekPattern		= new StringAttribute(14,14);
		private StringAttribute                     siteWeekPattern     = new StringAttribute(7,7);

		#region Constructors
		public WeekPattern()
		{
			attributes						= new AttributesCollection(this);

			startDate.Description			= "Pattern Start Date";
			endDate.Description				= "Pattern End Date";
			startDOW.Description			= "Start Date of the Week";
			ttWeekPattern.Description		= "Timetable Pattern";
			regWeekPattern.Description		= "Registration Pattern";
			siteWeekPattern.Description		= "School State Pattern";
		}

		/// <summary>
		/// Loads each attribute from its column of the given row, then clears change flags.
		/// </summary>
		public WeekPattern(DataRow	row) : this()
		{
			SqlBinding.BindAttribute(row,"start_date"	,startDate);
			SqlBinding.BindAttribute(row,"end_date"		,endDate);
			SqlBinding.BindAttribute(row,"start_dow"	,startDOW);
			SqlBinding.BindAttribute(row,"tt_week_pattern"		,ttWeekPattern);
			SqlBinding.BindAttribute(row,"reg_week_pattern"		,regWeekPattern);
			SqlBinding.BindAttribute(row,"site_week_pattern"    ,siteWeekPattern);
			
			// Binding sets values and so marks them changed; clearing afterwards leaves a freshly
			// loaded pattern with no pending changes.
			ClearChangeFlags();
		}
		#endregion

		/// <summary>
		/// Only attributes listed in Attributes are cleared, so a new attribute field must also be
		/// reachable through that collection.
		/// </summary>
		public void ClearChangeFlags()
		{
			foreach(AbstractAttribute attribute in this.Attributes)
				attribute.ClearChangeFlag();
		}

		#region Properties
		public DateTimeAttribute		StartDateAttribute{get{return startDate;}}
		public DateTimeAttribute		EndDateAttribute{get{return endDate;}}
		public IntegerAttribute			StartDOWAttribute{get{return startDOW;}}
		public StringAttribute			TTWeekPatternAttribute{get{return ttWeekPattern;}}
		public StringAttribute			RegWeekPatternAttribute{get{return regWeekPattern;}}
		public StringAttribute			SiteWeekPatternAttribute{get{return siteWeekPattern;}}

		public DateTime	StartDate
		{
			get{return startDate.Value;}
			set{startDate.Value = value;}
		}
		public DateTime	EndDate
		{
			get{return endDate.Value;}
			set{endDate.Value = value;}
		}
		public int	StartDOW
		{
			get{return startDOW.Value;}
			set{startDOW.Value = value;}
		}
		public string	TTWeekPattern
		{
			get{return ttWeekPattern.Value;}
			set{ttWeekPattern.Value = value;}
		}
		public string	RegWeekPattern
		{
			get{return regWeekPattern.Value;}
			set{regWeekPattern.Value = value;}
		}
		public string	SiteWeekPattern
		{
			get{return siteWeekPattern.Value;}
			set{siteWeekPattern.Value = value;}
		}

		public AttributesCollection Attributes{get{return attributes;}}
		#endregion

	}
}
