/*
 * Searches people by name through stored procedures and returns the rows as a
 * PersonSummaryCollection, which is also kept in the Persons property. Each name search appends
 * the database's any-match wildcard and swaps the application's wildcards for the database's
 * before sending the names. The procedure is picked from the method's DatabaseCommand attributes
 * by the ID passed to createDatabaseCommandFromAttribute, depending on whether a role is given.
 * GetDuplicates works differently: it sends the names unchanged and returns a separate Persons
 * list without touching Persons.
 */
using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This is the class to process Person's Browsing
    /// </summary>
    public sealed class PersonBrowse : ProcessBase
    {
        /// <summary>
        /// Holds the results of the last name search; each search clears it and then replaces it
        /// with a collection built from the new rows.
        /// </summary>
        private PersonSummaryCollection persons = new PersonSummaryCollection();

        public PersonBrowse()
        {} 

        public PersonSummaryCollection Persons
        {
            get { return persons; }
            set { persons = value; }
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRole", ID = "BY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_AnyRole", ID = "ANY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse", ID = "BROWSE")]
        public PersonSummaryCollection GetPersons(string surname, string forename, Role role, DateTime effectiveDate)
        {
            // Clears the previous instance first, so a reference taken from Persons earlier is
            // emptied before the new collection replaces it.
            persons.Clear();

            // The database wildcard is appended before the application wildcards are swapped, so
            // Sm becomes Sm plus one database wildcard. A name already ending in the application's
            // any-match wildcard ends with two database wildcards in a row, and a null or empty
            // name becomes just the wildcard.
            surname += Cache.CurrentDatabase.WildcardAny;
            forename += Cache.CurrentDatabase.WildcardAny;

            surname = surname.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
            forename = forename.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);

            surname = surname.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
            forename = forename.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);

            IDbCommand dbCommand = null;

            // With no role, the BROWSE procedure is used and no role bit is sent; otherwise
            // BY_ROLE receives the role's RoleBit.
            if (role == null)
            {
                dbCommand = createDatabaseCommandFromAttribute("BROWSE");
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);
            }
            else
            {
                dbCommand = createDatabaseCommandFromAttribute("BY_ROLE");
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@rolebit", role.RoleBit);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);
            }


            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            // The same collection built from the table is stored in Persons and returned.
            persons = new PersonSummaryCollection(dataTable);

            return persons;
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRole", ID = "BY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_AnyRole", ID = "ANY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse", ID = "BROWSE")]
        public PersonSummaryCollection GetPersons(string surname, string forename, Role role, DateTime effectiveDate, bool onlyStaff)
        {
            // Only forwards its arguments; the command is built inside GetPersonsWithStaff.
            return GetPersonsWithStaff(surname, forename, role, effectiveDate, onlyStaff);
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_AnyRole", ID = "ANY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRole", ID = "BY_ROLE")]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse", ID = "BROWSE")]
        public PersonSummaryCollection GetPersonsWithStaff(string surname, string forename, Role role, DateTime effectiveDate, bool onlyStaff)
        {
            persons.Clear();

            surname += Cache.CurrentDatabase.WildcardAny;
            forename += Cache.CurrentDatabase.WildcardAny;

            surname = surname.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
            forename = forename.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);

            surname = surname.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
            forename = forename.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);

            IDbCommand dbCommand = null;

            // onlyStaff is sent to the procedure as 1 or 0.
            int displayonlyStaff = 0;
            if (onlyStaff)
            {
                displayonlyStaff = 1;
            }
            else
            {
                displayonlyStaff = 0;
            }



            // The staff flag is added only in the role branch below; without a role, BROWSE gets
            // surname, forename and effective date alone.
            if (role == null)
            {
                dbCommand = createDatabaseCommandFromAttribute("BROWSE");
                dbCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);
            }
            else
            {
                dbCommand = createDatabaseCommandFromAttribute("BY_ROLE");
                dbCommand.CommandType = CommandType.StoredProcedure;


                DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@rolebit", role.RoleBit);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@displayonlyStaff", displayonlyStaff);
            }


            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            persons = new PersonSummaryCollection(dataTable);

            return persons;
        }

        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRole")]
        public PersonSummaryCollection GetPersons(string surname, string forename, Role role, DateTime effectiveDate, int exemployee_person_id)
        {
            // role is used without a null check, so this overload needs a role; its single
            // attribute has no ID, so the command is created without one.
            persons.Clear();

            surname += Cache.CurrentDatabase.WildcardAny;
            forename += Cache.CurrentDatabase.WildcardAny;

            surname = surname.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
            forename = forename.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);

            surname = surname.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
            forename = forename.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@rolebit", role.RoleBit);

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);

            // The ex-employee id is passed straight through as an extra parameter.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@exemployee_person_id", exemployee_person_id);


            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            persons = new PersonSummaryCollection(dataTable);

            return persons;
        }


        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_Browse_byRoleNoDate", ID = "BY_ROLE")]
        public PersonSummaryCollection GetPersonsByRole(string surname, string forename, Role role)
        {
            // Matches the role branch of GetPersons but sends no effective date; role must not be
            // null.
            persons.Clear();

            surname += Cache.CurrentDatabase.WildcardAny;
            forename += Cache.CurrentDatabase.WildcardAny;

            surname = surname.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
            forename = forename.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);

            surname = surname.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
            forename = forename.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);

            IDbCommand dbCommand = dbCommand = createDatabaseCommandFromAttribute("BY_ROLE");
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", surname);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", forename);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@rolebit", role.RoleBit);

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            persons = new PersonSummaryCollection(dataTable);

            return persons;
        } 

        /// <summary>
        /// The people with the same surname and forename as the person given, for the duplicate
        /// check before a student is added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_PersonBrowse_BrowseDuplicates")]
        public Persons GetDuplicates(Person p)
        {
            // Sends surname and forename exactly as held on p, with no wildcards, and fills a new
            // Persons list that is returned without changing the Persons property.
            Persons duplicates = new Persons();

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", p.Surname);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", p.Forename);

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            foreach (DataRow row in dataTable.Rows)
            {
                // Each row fills a new Person through Populate rather than through the
                // Person(DataRow) constructor.
                Person person = new Person();
                person.Populate(row);
                duplicates.Add(person);
            }

            return duplicates;
        }
    }
}
