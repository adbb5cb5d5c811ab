/*
 * Looks up people through three browse stored procedures and turns each returned row into a
 * Person. All three clear and refill one shared Persons collection and return that same instance,
 * so a later call replaces any results a caller still holds from an earlier one. The four-argument
 * GetPersons overload instead hands off to PersonBrowseShim and leaves that collection untouched.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for PersonBrowse.
	/// </summary>
	public sealed class PersonBrowse : AbstractProcess
	{
		public PersonBrowse()
		{
			LookupCache.Populate();
		}

		/// <summary>
		/// Gets/Sets the Persons
		/// </summary>
		public Persons Persons
		{
			get { return persons; }
			set { persons = value; }
		}
		/// <summary>
		/// Created once per instance and reused by every lookup rather than replaced.
		/// </summary>
		private Persons persons = new Persons();
		/// <summary>
		/// Calls symetro.sta_pix_PersonBrowse_Browse stored procedure
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_PersonBrowse_Browse")]
		public Persons GetPersons(string surname, string forename)
		{
			persons.Clear();

			surname = surname.Replace('?', '_') + "%";
			forename = forename.Replace('?', '_') + "%";

			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, "@surname", ReplaceWildcards(surname)+"%");
			DatabaseCommandCreator.addCommandParameter(cmd, "@forename", ReplaceWildcards(forename)+"%");

			DataTable data = Cache.CurrentDatabase.RetrieveDataTable(cmd);

			foreach(DataRow row in data.Rows)
			{
				Person p = new Person();
				p.Populate(row);
				persons.Add(p);
			}

			return persons;
		}

		/// <summary>
		/// Calls symetro.sta_pix_PersonBrowse_GetPerson stored procedure with given ID
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_PersonBrowse_GetPerson")]
		public Persons GetSinglePerson(int id)
		{
			// Clearing first means an id with no rows returns an empty collection rather than the
			// previous results.
			persons.Clear();

			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", id);
			DataTable data = Cache.CurrentDatabase.RetrieveDataTable(cmd);

			foreach(DataRow row in data.Rows)
			{
				Person p = new Person();
				p.Populate(row);
				persons.Add(p);
			}

			return persons;
		}

		/// <summary>
		/// Calls symetro.sta_pix_PersonBrowse_BrowseDuplicates stored procedure with a Person Object
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_PersonBrowse_BrowseDuplicates")]
		public Persons GetDuplicates(Person p)
		{
			persons.Clear();
			
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			// Only the surname and forename are sent, unchanged and with no wildcard mapping.
			DatabaseCommandCreator.addCommandParameter(cmd, "@surname", p.Surname);
			DatabaseCommandCreator.addCommandParameter(cmd, "@forename", p.Forename);

			DataTable data = Cache.CurrentDatabase.RetrieveDataTable(cmd);

			foreach(DataRow row in data.Rows)
			{
				Person person = new Person();
				person.Populate(row);
				persons.Add(person);
			}

			return persons;
		}

		/// <summary>
		/// Calls the GetPersons method from the PersonBrowseShim class
		/// </summary>
		public Entities.PersonSummaryCollection GetPersons(string surname, string forename, Role role, DateTime effectiveDate)
		{
			return PersonBrowseShim.GetPersons(surname, forename, role, effectiveDate);
		}
	}
}
