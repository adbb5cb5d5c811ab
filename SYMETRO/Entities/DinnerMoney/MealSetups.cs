using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// This class holds a list of MealSetup items
	/// </summary>
    public class MealSetups : List<MealSetup>
    {
        /// <summary>
        /// Parameterised constructor.
        /// </summary>
        public MealSetups(DataTable dataTable)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new MealSetup(dataRow));
            }
        }

		/// <summary>
		/// Gets the meal setup for a specified meal date.
		/// </summary>
		public MealSetup GetForDate(DateTime mealDate)
		{
			// Setups are searched in row order, and the first one whose range contains the date is
			// returned. If none does, the result is null.
			foreach (MealSetup mealSetup in this)
			{
				if (mealSetup.ContainsDate(mealDate))
				{
					return mealSetup;
				}
			}

			return null;
		}
    }
}
