using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// This class holds a collection of MealOptions Items extending AbstractCollection
	/// </summary>
	public class MealOptions : AbstractCollection
	{
        /// <summary>
        /// Merges rows by MealOptionID. Unknown IDs are added, and known ones are updated in place
        /// so existing references to them stay valid.
        /// </summary>
        public void AddOrUpdate(DataTable dataTable)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            MealOption newMealOption;
            MealOption oldMealOption;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                newMealOption = new MealOption(dataRow);
                oldMealOption = (MealOption)this.ItemByID(newMealOption.MealOptionID);
                if (oldMealOption == null)
                {
                    ((IIDCodeDescriptionEntityCollection)this).Add(newMealOption);
                }
                else
                {
                    // Update is handed the old item while it still holds its previous values. Only
                    // after that are the new values copied in.
                    Update(oldMealOption, newMealOption);
                    oldMealOption.Assign(newMealOption);
                }
            }
        }

        /// <summary>
        /// Gets the meal options available for indicated date in their original order.
        /// </summary>
        /// <param name="mealDate">Date for which to retrieve meal options</param>
        /// <returns>List of meal options for the date</returns>
        public IList<MealOption> GetForDate(DateTime mealDate)
        {

            List<MealOption> mealOptions = new List<MealOption>();

            foreach (MealOption mealOption in this)
            {
                // This is exact DateTime equality, so a mealDate with a time part only matches
                // options stored with that same time.
                if (mealOption.MealDate == mealDate)
                {
                    mealOptions.Add(mealOption);
                }
            }

            return mealOptions;
        }
	}
}
