using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Collection of PersonalTelephone details. A class that holds the collection for a PERSON
    /// </summary>
    public class PersonalTelephones : System.Collections.CollectionBase
    {
        /// <summary>
        /// Create an empty collection
        /// </summary>
        public PersonalTelephones() { }

        /// <summary>
        /// Create a collection from the PersonSummary.Telephones collection. Creates a PersonalTelephone record for each
        /// record in the personSummary collection
        /// </summary>
        /// <param name="telephones">PersonSummary.Telephones</param>
        /// <param name="person">Person to associate the additional details with</param>
        public PersonalTelephones(TelephoneCollection telephones, PersonSummary person)
        {
            // The `as` cast yields null for an element that is not a Telephone, and that null is
            // passed to PersonalTelephone as it stands.
            for (int l = 0; l < telephones.Value.Count; l++)
            {
                Telephone phone = telephones.Value[l] as Telephone;
                //Note, the "has changed" settings are prone to being changed by this constructor method.
                List.Add(new PersonalTelephone(person, phone));
            }
        }

        /// <summary>
        /// Create a collection from a data table of School Telephone records
        /// </summary>
        /// <param name="table">Table of School Telephone records, typically returned from PersonalTelephoneFacade</param>
        /// <remarks>
        /// The table details hold telephone and person details
        /// </remarks>
        public PersonalTelephones(DataTable table)
        {
            // Rows are added in table order with no sorting and no duplicate check.
            foreach (DataRow row in table.Rows)
                List.Add(new PersonalTelephone(row));
        }

        /// <summary>
        /// Determines the index position while searching for the telephone ID
        /// </summary>
        /// <param name="telephoneID">Phone ID to seek on</param>
        /// <returns>Position in the collection, or -1 if not found</returns>
        public int IndexOf(int telephoneID)
        {
            // Returns the position of the first item whose phone ID matches. The position comes
            // from List.IndexOf, which matches by Equals.
            foreach (PersonalTelephone detail in List)
                if (telephoneID == detail.Phone.ID)
                    return List.IndexOf(detail);
            return -1;
        }

        /// <summary>
        /// Returns a Telephone record at the specified location
        /// </summary>
        /// <param name="itemIndex">Search location</param>
        /// <returns>Telephone Value, note that this may be null!</returns>
        public Telephone Phone(int itemIndex)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            PersonalTelephone item = List[itemIndex] as PersonalTelephone;
            return item.Phone;
        }

        /// <summary>
        /// Adds a new entry to this collection
        /// </summary>
        /// <param name="item">Item to add to the collection</param>
        /// <returns>Status of the insertion</returns>
        /// <remarks>PersonalTelephone items are not identified as unique, in that multiple calls to the add function with the same item
        /// will add duplicate entries to the list. The programmer has to manage the duplication problem themselves, particularly when
        /// adding the same phone number to a list.
        /// </remarks>
        public int Add(PersonalTelephone item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Removed a record from this collection
        /// </summary>
        /// <param name="item">Item to remove</param>
        public void Remove(PersonalTelephone item)
        {
            // Removes the first item equal to the argument and does nothing when none is found.
            List.Remove(item);
        }

        /// <summary>
        /// Returns a PersonalTelephone object at the specified item
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public PersonalTelephone Item(int itemIndex)
        {
            // The `as` cast returns null for an element that is not a PersonalTelephone.
            return List[itemIndex] as PersonalTelephone;
        }
    }
}
