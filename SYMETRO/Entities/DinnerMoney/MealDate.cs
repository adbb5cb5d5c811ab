using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// One meal date, read-only once loaded.
	/// </summary>
	public class MealDate
	{
        /// <summary>
        /// Used to format strings.
        /// </summary>
        private const string HEADER_FORMAT = "ddd\r\ndd/MM\r\nDinner";

        /// <summary>
        /// Date Attribute.
        /// </summary>
        public DateAttribute DateAttribute
        {
            get { return date; }
        }

        /// <summary>
        /// Date.
        /// </summary>
        public DateTime Date
        {
            get { return date.Value; }
        }

        protected readonly DateAttribute date = new DateAttribute(DateTime.MinValue, DateTime.MaxValue, InformationDomainEnum.DinnerMoney);

		public MealDate()
		{
            // The date cannot be edited through the attribute; it is only set by binding.
            date.ReadOnly = true;
		}

		public MealDate(DataRow dataRow) : this()
		{
            if (dataRow == null ) throw new ArgumentNullException("dataRow");

            SqlBinding.BindAttribute(dataRow, "date", date);
		}

        public bool IsToday
        {
            // Compares the date parts only, so the time of day is ignored.
            get { return date.Value.Date == DateTime.Today; }
        }


        /// <summary>
        /// Formats the date for the report header. This is a multi-line string ("\r\n" is used as a line delimiter).
        /// </summary>
        /// <returns>The formatted string.</returns>
        public string ToHeaderString()
        {
            // Three lines: day name, day/month, then "Dinner".
            return date.ToString(HEADER_FORMAT);
        }
	}

}
