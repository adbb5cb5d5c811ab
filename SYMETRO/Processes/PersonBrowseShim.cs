/*
 * Static helper, hidden from editor completion, that creates a new PersonBrowse for each call and
 * returns its four-argument GetPersons result, so calls share no browse state.
 */
using System;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class PersonBrowseShim
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static PersonSummaryCollection GetPersons(string surname, string forename, Role role, DateTime effectiveDate)
        {
            PersonBrowse process = new PersonBrowse();
            
            return process.GetPersons(surname, forename, role, effectiveDate);
        }
    }
}
