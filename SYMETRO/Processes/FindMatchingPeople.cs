/*
 * Looks up people who may be the same as a given person by running stored procedures and turning
 * each result row into both a Person and an AddressSummary, so the Persons and AddressSummarys
 * lists are filled in step, row for row. Search() takes surname, forename, date of birth and
 * gender from the Person property. SearchClone takes names and gender as arguments but still reads
 * the date of birth from Person. The four-argument Search uses its own procedure, with
 * wildcard-padded names. A list of ids to ignore, set by Search(object[]) or SearchClone, stays in
 * the object and is reused by later Search() calls.
 */
using System;
using System.Data;

using SYMETRO;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed class FindMatchingPeople : ProcessBase
    {
        private const string SEARCH_PROCEDURE = "symetro.sta_pix_findMatchingPeople_Browse";

        // The parameter names used
        private const string PARAM_SURNAME = "@surname";
        private const string PARAM_FORENAME = "@forename";
        private const string PARAM_GENDER = "@gender";
        private const string PARAM_DOB = "@dob";

        private const string PARAM_Matched_People_Scope= "@matchedPeopleScope";

        // used to ignor people when matching e.g. when excluding the current person
        private object[] peopleToIgnor;

        /// <summary>
        /// Every search rebuilds both lists together, one entry per result row, so index n in
        /// Persons and index n in AddressSummarys come from the same row.
        /// </summary>
        private Persons persons = new Persons();
        private AddressSummarys addresssummarys = new AddressSummarys();

        /// <summary>
        /// Search() and SearchClone read their criteria from this person, so set it before calling
        /// them; SearchClone uses only its date of birth.
        /// </summary>
        private Person person = new Person();
        /// <summary>
        /// Sent unchanged to both matching searches; it starts empty, so a search run without
        /// setting MatchedPeopleScope sends an empty string.
        /// </summary>
        private string matchedPeopleScope = string.Empty;
                
        #region Constructors
        public FindMatchingPeople()
        {
            // Fills the shared LookupCache the first time a FindMatchingPeople is created, if
            // nothing has filled it yet.
            if (!SYMETRO.Entities.LookupCache.Initialised)
            {
                LookupCache.Populate();                
            }
        }
        #endregion Constructors


        #region Properties

        public Persons Persons
        {
            get { return persons; }
            set { persons = value; }
        }

        public AddressSummarys AddressSummarys
        {
            get { return addresssummarys; }
            set { addresssummarys = value; }
        }

        
        public Person Person
        {
            get { return person; }
            set { person = value; }
        }

        public string MatchedPeopleScope
        {
            get { return matchedPeopleScope; }
            set { matchedPeopleScope = value; }
        }

        #endregion Properties

        public void Search(object[] idsToIgnor)
        {
            // The field keeps these ids after the search, so later calls to the parameterless
            // Search also exclude them until SearchClone or this overload replaces the list;
            // passing null turns the exclusion off.
            peopleToIgnor = idsToIgnor;
            Search();
        }

        /// <summary>
        /// Clear down any previously located people and search for all people with a similar name and date of birth
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute(SEARCH_PROCEDURE)]
        public void SearchClone(string forename, string surname, string gender, object[] ignorIds)
        {
            persons.Clear();
            // Replaces any exclusion list left by an earlier call, including with null, in which
            // case no ignore parameter is sent.
            peopleToIgnor = ignorIds;

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_SURNAME, surname);
            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_FORENAME, forename);
            // The date of birth comes from the Person property, not from the arguments, so Person
            // must hold the wanted date before this call.
            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_DOB, person.DateOfBirthAttribute);

            // Only an empty string is tested here, so an empty gender leaves the gender parameter
            // off.
            if (gender != "")
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@Gender", gender);
            }


            // Each id is appended in turn, and the whole list goes to the procedure as one XML
            // parameter built by XMLContent with the name PersonID.
            if (peopleToIgnor != null)
            {
                SYMETRO.Entities.DatabaseXMLParameter dBXmlParam = new SYMETRO.Entities.DatabaseXMLParameter();
                foreach (object o2ig in peopleToIgnor)
                {
                    dBXmlParam.AppendData(o2ig);
                }

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@people_to_ignor", dBXmlParam.XMLContent("PersonID"));
            }

            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_Matched_People_Scope, matchedPeopleScope);

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            // New collections are built from the rows instead of refilling the one cleared above,
            // so a caller holding the old Persons object keeps an emptied instance.
            persons = new Persons();
            addresssummarys = new AddressSummarys();
            foreach (DataRow row in dataTable.Rows)
            {
                persons.Add(new Person(row));
                addresssummarys.Add(new AddressSummary(row));
            }
        }

        /// <summary>
        /// Clear down any previously located people and search for all people with a similar name and date of birth
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute(SEARCH_PROCEDURE)]
        public void Search()
        {
            // Clears the current Persons instance, so a reference taken earlier is emptied even
            // though a new collection replaces it below; AddressSummarys keeps its old entries
            // until the results arrive.
            persons.Clear();

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_SURNAME, person.Surname);
            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_FORENAME, person.Forename);
            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_DOB, person.DateOfBirthAttribute);
  

            // Gender is sent only when it is set and its code is not U; otherwise the parameter is
            // left off.
            if (!person.GenderAttribute.IsNull && !(person.GenderAttribute.Value.Code.Equals("U")))
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_GENDER, person.GenderAttribute.Value.Code);
            }


            // Uses whatever exclusion list an earlier Search(object[]) or SearchClone left in the
            // field.
            if (peopleToIgnor != null)            
            {
                SYMETRO.Entities.DatabaseXMLParameter dBXmlParam = new SYMETRO.Entities.DatabaseXMLParameter();
                foreach (object o2ig in peopleToIgnor)
                {
                    dBXmlParam.AppendData(o2ig);
                }

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@people_to_ignor", dBXmlParam.XMLContent("PersonID"));
            }

            DatabaseCommandCreator.addCommandParameter(dbCommand, PARAM_Matched_People_Scope, matchedPeopleScope);

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            persons = new Persons();
            addresssummarys = new AddressSummarys();
            foreach (DataRow row in dataTable.Rows)
            {
                persons.Add(new Person(row));
                addresssummarys.Add(new AddressSummary(row));
            }
        }


        /// <summary>
        /// Clear down any previously located people and search for all people with a similar name and date of birth
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.ra_pix_Applicant_BrowseDuplicates")]
        public void Search(string forename, string surname, System.DateTime dateofbirth, string gender)
        {
            // Both the person list and AddressSummarys are replaced here, so they stay in step.
            persons = new Persons();
            addresssummarys = new AddressSummarys();

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            string storedProcSurname = surname;
            string storedProcForename = forename;
            // Ends each name with the application's any-match wildcard unless it already has one;
            // for example Smi becomes Smi plus one wildcard, while a name already ending in it is
            // left as is. Surname and forename must not be null, since EndsWith is called on them.
            if (!storedProcSurname.EndsWith(Cache.WildcardAny))
            {
                storedProcSurname += Cache.WildcardAny;
            }
            if (!storedProcForename.EndsWith(Cache.WildcardAny))
            {
                storedProcForename += Cache.WildcardAny;
            }


            // ReplaceWildcards turns the application's wildcards, including the trailing one just
            // added, into the current database's wildcards.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@Surname", ReplaceWildcards(storedProcSurname));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@Forename", ReplaceWildcards(storedProcForename));

            // Dates on or before 1 January 1900, including the DateTime.MinValue default, add no
            // date parameter, so only the names and any gender are sent.
            if ((dateofbirth > DateTime.MinValue) && (dateofbirth > DateTime.Parse("01/01/1900")))
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@DateOfBirth", dateofbirth);
            }

            if (gender != "")
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@Gender", gender);
            }

            DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);
            int i = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                i++;
                persons.Add(new Person(row));
                addresssummarys.Add(new AddressSummary(row));

            }
        }

        /// <summary>
        /// Returns null unchanged; otherwise swaps every occurrence of the application's any-match
        /// wildcard for the current database's.
        /// </summary>
        public string ReplaceWildcardAny(string val)
        {
            if (val == null)
            {
                return val;
            }
            else
            {
                return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
            }
        }

        /// <summary>
        /// Returns null unchanged; otherwise swaps every occurrence of the application's
        /// single-character wildcard for the current database's.
        /// </summary>
        public string ReplaceWildcardSingle(string val)
        {
            if (val == null)
            {
                return val;
            }
            else
            {
                return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
            }
        }
        /// <summary>
        /// Applies the any-match swap first and then the single-character swap to its result.
        /// </summary>
        public string ReplaceWildcards(string val)
        {

            if (val == null)
            {
                return val;
            }
            else
            {
                return ReplaceWildcardSingle(ReplaceWildcardAny(val));
            }
        }

    }
}
