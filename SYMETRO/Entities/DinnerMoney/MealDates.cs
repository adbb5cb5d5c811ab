using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class MealDates : IEnumerable<MealDate>
    {
         private List<MealDate> dates;

        /// <summary>
        /// Constructor: populates data structures from the data table.
        /// </summary>
        /// <param name="dataTable">The data store.</param>
         public MealDates(DataTable dataTable)
         {
             // Rows are read in table order, and Range assumes the first and last rows are the
             // range ends.
             if (dataTable == null) throw new ArgumentNullException("dataTable");

             dates = new List<MealDate>(dataTable.Rows.Count);
             foreach (DataRow dataRow in dataTable.Rows)
             {
                 dates.Add(new MealDate(dataRow));
             }
         }


        /// <summary>
        /// Returns a printable representation of the range of the dates, including a range delimeter between ranges,
        /// e.g. "01/01/2007–31/01/2007".
        /// </summary>
         public string Range
         {
             get
             {
                 // No dates gives an empty string; one date gives that date alone; otherwise
                 // "first–last" with an en dash, for example "01/01/2007–31/01/2007".
                 switch (dates.Count)
                 {
                     case 0:
                         return string.Empty;

                     case 1:
                         return dates[0].DateAttribute.ToString();

                     default:
                         return dates[0].DateAttribute + "–" +
                                dates[dates.Count - 1].DateAttribute;
                 }
             }
         }

        /// <summary>
        /// Returns the number of items in the collection.
        /// </summary>
         public int Count
         {
             get { return dates.Count; }
         }

        /// <summary>
        /// Returns the date at the specified index.
        /// </summary>
        /// <param name="index">An index between 0, inclusive, and <see cref="Count"/>, exclusive.</param>
        /// <returns>The date in that slot.</returns>
        public MealDate this[int index]
		{
            get { return dates[index]; }
		}


		#region IEnumerable<MealDate> Members

		public IEnumerator<MealDate> GetEnumerator()
		{
            // Encapsulation defeated for better performance.  Enumerators are not expected to be changed by the client.
            return dates.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
            // Encapsulation defeated for better performance.  Enumerators are not expected to be changed by the client.
            return dates.GetEnumerator();
		}

		#endregion
    }
}
