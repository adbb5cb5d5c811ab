/*
 * Start and end date pair kept as DateAttribute objects, where a null end date means an open range
 * that reads as DBMaxDate. The EndDate setter turns any date on DBMaxDate's day back into null, so
 * reading and writing an open end round-trips. Comparison methods treat both ends as inclusive,
 * and ranges sort by start date only.
 */
using System;
using System.Data;
using System.Diagnostics;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("StartDate={startDate}, EndDate={endDate}")]
	public class DateRange : IComparable
	{
		public static readonly DateTime DBMaxDate;

		/// <summary>
		/// DBMaxDate is the day of DateAttribute.DBMaxDate at 23:59, which EndDate returns for an
		/// open end.
		/// </summary>
		static DateRange()
		{
			DateTime dateOnly = DateAttribute.DBMaxDate.Date;
			DBMaxDate = dateOnly.AddHours(23).AddMinutes(59);
		}

		protected readonly DateAttribute startDate = new DateAttribute(DateAttribute.DBMinDate, DateAttribute.DBMaxDate, InformationDomainEnum.None);
		protected readonly DateAttribute endDate = new DateAttribute(DateAttribute.DBMinDate, DateAttribute.DBMaxDate, InformationDomainEnum.None);

		/// <summary>
		/// Start is required while end is optional, so an open-ended range is allowed.
		/// </summary>
		protected DateRange(InformationDomainEnum domain)
		{
			setInformationDomain(domain);

			startDate.Required = true;
			endDate.Required = false;
			endDate.Mode = DateAttribute.DateMode.Date;

			startDate.Description = "Start Date";
			endDate.Description = "End Date";
		}

		public DateRange(DateTime startDate, DateTime endDate, InformationDomainEnum domain)
			: this(domain)
		{
			StartDate = startDate;
			EndDate = endDate;
		}

		/// <summary>
		/// Copies through the EndDate property, so an open end arrives as DBMaxDate and the setter
		/// stores it as null again.
		/// </summary>
		public DateRange(DateRange dateRange)
			: this(dateRange.StartDate, dateRange.EndDate, dateRange.startDate.InformationDomain)
		{
		}

		public DateRange(DataRow dataRow, InformationDomainEnum domain)
			: this(domain)
		{
			populate(dataRow);
		}

		#region Properties

		public DateAttribute StartDateAttribute
		{
			get { return startDate; }
		}
		public DateAttribute EndDateAttribute
		{
			get { return endDate; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { startDate.Value = value; }
		}
		public DateTime EndDate
		{
			get
			{
				if (!endDate.IsNull)
				{
					return endDate.Value;
				}

				// We don't use DateTime.MaxValue because of SQL server dates being out of range. This is consistent
				// with the C# client and SqlBinding.CSharpValue()
				return DBMaxDate;
			}
			set
			{
				// Only the calendar day is checked, so any time on DBMaxDate's day clears the end
				// date.
				if (value.Date == DBMaxDate.Date)
				{
					endDate.Value = DateTime.MinValue;
					endDate.IsNull = true;
				}
				else
					endDate.Value = value;
			}
		}

		public int Duration
		{
			// Inclusive day count from the whole days of the difference. For example, a start on
			// the 1st at 00:00 and an end on the 3rd at 23:59 give 2 days plus 1, so 3.
			get { return (EndDate - StartDate).Days + 1; }
		}

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			if (!(obj is DateRange))
			{
				throw new ArgumentException("Object must be of type DateRange.");
			}
			DateRange that = (DateRange)obj;
			return this.StartDate.CompareTo(that.StartDate);
		}

		#endregion

		protected virtual void setInformationDomain(InformationDomainEnum domain)
		{
			startDate.InformationDomain = domain;
			endDate.InformationDomain = domain;
		}

		protected virtual void populate(DataRow dataRow)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}

			SqlBinding.BindAttribute(dataRow, "start_date", startDate);
			SqlBinding.BindAttribute(dataRow, "end_date", endDate);
		}

		public bool Intersects(DateRange dateRange)
		{
			// Both ends are inclusive, so ranges sharing only one instant still intersect.
			return (this.EndDate >= dateRange.StartDate && dateRange.EndDate >= this.StartDate);
		}

		public bool Preceeds(DateRange dateRange)
		{
			TimeSpan toleranceSpan = dateRange.StartDate.Subtract(this.EndDate);
			// 600000000 ticks is one minute. So this range precedes the other when the other
			// starts between zero and sixty seconds after this one ends.
			return (toleranceSpan.Ticks >= 0 && toleranceSpan.Ticks <= 600000000);
		}

		public bool Succeeds(DateRange dateRange)
		{
			TimeSpan toleranceSpan = this.StartDate.Subtract(dateRange.EndDate);
			return (toleranceSpan.Ticks >= 0 && toleranceSpan.Ticks <= 600000000);
		}

		public bool IntersectsOrAdjoins(DateRange dateRange)
		{
			return (this.Intersects(dateRange) || this.Preceeds(dateRange) || this.Succeeds(dateRange));
		}

		public DateRange Intersection(DateRange dateRange)
		{
			DateTime maxStartDate = this.StartDate > dateRange.StartDate ? this.StartDate : dateRange.StartDate;
			DateTime minEndDate = this.EndDate < dateRange.EndDate ? this.EndDate : dateRange.EndDate;
			// Disjoint ranges give null. The result takes this range's information domain.
			if (maxStartDate > minEndDate)
				return null;
			else
				return new DateRange(maxStartDate, minEndDate, startDate.InformationDomain);
		}

		public bool Contains(DateRange dateRange)
		{
			return (StartDate <= dateRange.StartDate && EndDate >= dateRange.EndDate);
		}

		public bool ContainsDate(DateTime date)
		{
			return (StartDate <= date && EndDate >= date);
		}

		public bool IsEqual(DateRange dateRange)
		{
			return (StartDate == dateRange.StartDate && EndDate == dateRange.EndDate);
		}

		public override string ToString()
		{
			return String.Concat(startDate, " - ", endDate);
		}
	}
}
