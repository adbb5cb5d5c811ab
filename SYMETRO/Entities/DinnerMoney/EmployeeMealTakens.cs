using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Holds all loaded meals in one list and also keeps a per-person sub-collection that shares
	/// the same meal objects.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Count={Count}")]
	public class EmployeeMealTakens : IEnumerable<EmployeeMealTaken>, IValidateable
	{
        /// <summary>
        /// Maximum number of meals displayed.
        /// </summary>
		private const int MAX_DISPLAYED_DAYS = 21;

        private List<EmployeeMealTaken> list;
        private Dictionary<int, EmployeeMealTakens> byPerson;

        /// <summary>
        /// Validation errors.
        /// </summary>
        private ValidationErrors validationErrors = new ValidationErrors();

		/// <summary>
		/// Used for the per-person sub-collections, whose byPerson stays null, so the lookup
		/// methods on them return null or empty.
		/// </summary>
		private EmployeeMealTakens(int capacity)
		{
            list = new List<EmployeeMealTaken>(capacity);
		}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataTable">The results of calling <see cref="DinnerMoneyEntityBroker.ReadEmployeeMealTakens"/>
        /// </param>
        /// <exception cref="ArgumentNullException">dataTable is null.</exception>
		public EmployeeMealTakens(DataTable dataTable) : this(dataTable == null ? 0 : dataTable.Rows.Count)
		{
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            byPerson = new Dictionary<int, EmployeeMealTakens>(dataTable.Rows.Count);
            load(dataTable);
		}

        void load(DataTable dataTable)
        {
			foreach(DataRow dataRow in dataTable.Rows)
			{
                // Each meal's change flags are cleared right after population, so Changed reports
                // only later edits.
                EmployeeMealTaken mealTaken = new EmployeeMealTaken(dataRow);

                //  Set the initial state of this object.
                mealTaken.ClearChangeFlags();

                int personID = mealTaken.PersonIDAttribute.Value;
                // The first row for a person creates that person's sub-collection, sized for 21
                // days.
                if (!byPerson.ContainsKey(personID))
                {
                    EmployeeMealTakens personMealTakens = new EmployeeMealTakens(MAX_DISPLAYED_DAYS);
                    byPerson.Add(personID, personMealTakens);
                }

                list.Add(mealTaken);
				// The same object is placed in both lists, so edits through ForPerson are seen by
				// the whole collection.
				byPerson[personID].list.Add(mealTaken);
			}
        }

        #region ForPerson(int personID), ForPersonDate(int personID, DateTime date), ForPersonDates(int personID, DateTime start, DateTime end)
        /// <summary>
        /// Returns all the takens for the specified person.
        /// </summary>
        public EmployeeMealTakens ForPerson(int personID)
        {
            // Null, not an empty collection, when the person has no meals.
            EmployeeMealTakens personMealTakens = null;
            if (byPerson != null)
            {
                byPerson.TryGetValue(personID, out personMealTakens);
            }
            return personMealTakens;
        }

        /// <summary>
        /// Returns the meal taken for the specified person and date.
        /// </summary>
        public EmployeeMealTaken ForPersonDate(int personID, DateTime date)
        {
            if (byPerson != null)
            {
                EmployeeMealTakens personMealTakens = null;
                byPerson.TryGetValue(personID, out personMealTakens);

                if (personMealTakens != null)
                {
                    foreach (EmployeeMealTaken personMealTaken in personMealTakens)
                    {
                        // Matches on the calendar date only; if a person has two rows on one day,
                        // the first loaded is returned.
                        if (personMealTaken.MealDateAttribute.Value.Date == date.Date)
                        {
                            return personMealTaken;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a list of takens for the specified person and dates, inclusive.
        /// </summary>
        public List<EmployeeMealTaken> ForPersonDates(int personID, DateTime start, DateTime end)
        {
            // Both ends are inclusive and compared by date only; an unknown person gives an empty
            // list, never null.
            List<EmployeeMealTaken> personMealTakens = new List<EmployeeMealTaken>();
            if (byPerson != null)
            {
                EmployeeMealTakens employeeMealTakens = null;
                byPerson.TryGetValue(personID, out employeeMealTakens);
                if (employeeMealTakens != null)
                {
                    foreach (EmployeeMealTaken employeeMealTaken in employeeMealTakens)
                    {
                        DateTime date = employeeMealTaken.MealDateAttribute.Value;
                        if (date.Date >= start.Date && employeeMealTaken.MealDateAttribute.Value.Date <= end.Date)
                        {
                            personMealTakens.Add(employeeMealTaken);
                        }
                    }
                }
            }
            return personMealTakens;
        }
        #endregion

        /// <summary>
        /// Number of EmployeeMealTaken objects in this collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        #region Sort(IComparer<EmployeeMealTaken> employeeOrderComparer)
        /// <summary>
        /// Sorts the items in the collection using the specified comparer.
        /// </summary>
        /// <param name="employeeOrderComparer">The comparer.</param>
        public void Sort(IComparer<EmployeeMealTaken> employeeOrderComparer)
        {
            // Sorts only the main list; the per-person lists keep load order.
            list.Sort(employeeOrderComparer);
        }
        #endregion

        /// <summary>
        /// Build XML schema for save.
        /// </summary>
        public string GetEmployeeMealTakenSaveXMLContent()
        {
            //  Sort out save data to XML format.
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            // Any invalid meal makes the whole result null, and no partial XML is returned.
            foreach (EmployeeMealTaken employeeMealTaken in this)
            {
                //  Employee Meal taken must have valid fields before it can be saved.
                if (!employeeMealTaken.Valid())
                {
                    return null;
                }

                //  Build XML for this Employee Meal Taken instance.
                employeeMealTaken.BuildMealTakenSaveXML(xmlParameter);
            }

            //  Return XML contents.
            return xmlParameter.XMLContent(AbstractMealTaken.GetMealTakenXMLColumnNames());
        }


        #region IValidateable implementation
        /// <summary>
        /// Validation errors.
        /// </summary>
        public ValidationErrors ValidationErrors
        {
            get { return validationErrors; }
        }

        /// <summary>
        /// Is this a valid employee meal taken?
        /// </summary>
        /// <returns>True if no validation errors.</returns>
        public bool Valid()
        {
            // Errors are cleared and then refilled from the first invalid meal only; later meals
            // are not checked.
            validationErrors.Clear();
            foreach (EmployeeMealTaken employeeMealTaken in this)
            {
                if (!employeeMealTaken.Valid())
                {
                    foreach (ValidationError validationError in employeeMealTaken.ValidationErrors)
                    {
                        // Errors are copied with an empty property name and a null value, so they
                        // lose their link to the meal's fields.
                        validationErrors.Add(new ValidationError(validationError.Message, string.Empty, null));
                    }
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region IChangeable implementation
        /// <summary>
        /// Has a value in the meal taken in this collection changed since the initialisation from the database?
        /// </summary>
        public bool Changed()
        {
            foreach (EmployeeMealTaken change in this)
            {
                if (change.Changed()) return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes all changes to the state of meal taken in this collection.
        /// </summary>
        public void UndoChanges()
        {
            // Works over the main list, so every meal is covered once even though each sits in two
            // lists.
            foreach (EmployeeMealTaken employeeMealTaken in this)
            {
                employeeMealTaken.UndoChanges();
            }
        }

        /// <summary>
        /// Clears the change flag on all data attributes.
        /// </summary>
        public void ClearChangeFlags()
        {
            foreach (EmployeeMealTaken employeeMealTaken in this)
            {
                employeeMealTaken.ClearChangeFlags();
            }
        }
        #endregion

        #region IEnumerable<EmployeeMealTaken> Members

        public IEnumerator<EmployeeMealTaken> GetEnumerator()
        {
            // Encapsulation defeated for better performance.  Enumerators are not expected to be changed by the client.
            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Encapsulation defeated for better performance.  Enumerators are not expected to be changed by the client.
            return list.GetEnumerator();
        }

        #endregion
    }
}
