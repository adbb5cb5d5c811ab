/*
 * Searches for people through two stored procedures and keeps the result in Persons. One procedure
 * filters by a single role id, and the other by a list of role names sent as XML. Both pass
 * surname and forename through the base wildcard replacement. Both add the selected-person XML
 * parameter only when it is not an empty string, then rebuild Persons from the first returned
 * table with change flags cleared. The constructor populates the fees cache and creates the
 * PersonBrowse entity. Undo, Valid, ClearChangeFlags and Changed are handed to Persons, so a
 * search must have run before any of them is called.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class FeesPersonBrowse : AbstractProcess, IValidateable
	{
		private const string PROCGETPERSONBYROLE = "symetro.Fees_pix_FeesGetPersonsByRole";
        private const string PROC_GET_SPECIFIC_PERSONS = "symetro.Fees_pix_FeesGetSpecificPersons";

        /// <summary>
        /// Parameter names shared by both searches, so the two procedures must use the same names
        /// for surname, forename and the selected-person XML.
        /// </summary>
        private const string PARAM_ROLE = "@role_id";
		private const string PARAM_INTAKEGROUP = "@intake_group";
		private const string PARAM_SURNAME = "@surname";
		private const string PARAM_FORNAME = "@forename";
        private const string PARAM_ROLESXML = "@rolesXML";
        private const string PARAM_SELECTED_PERSONXML = "@selectedPersonXML";

		public FeesPersons Persons;
		/// <summary>
		/// Fully qualified because inside this namespace the bare name FeesPersonBrowse resolves to
		/// this process class, not to the entity.
		/// </summary>
		public SYMETRO.Entities.FeesPersonBrowse PersonBrowse;

		public FeesPersonBrowse()
		{
			// Fills the fees cache before any search is made from this process.
			FeesCache.Populate();
			this.PersonBrowse = new SYMETRO.Entities.FeesPersonBrowse();
		}


		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesGetPersonsByRole")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetPersonsByRole(int RoleId, string Surname, string Forname, string selectedPersonXML)
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ROLE, RoleId);
			// Surname and forename go through the base wildcard replacement before reaching the
			// procedure, so the user's wildcard character is translated rather than passed
			// literally.
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_SURNAME, base.ReplaceWildcardAny(Surname));
			DatabaseCommandCreator.addCommandParameter(cmd, PARAM_FORNAME, base.ReplaceWildcardAny(Forname));

            // Only an exact empty string omits the parameter; a null string is not equal to "" and
            // is still added.
            if (selectedPersonXML != "")
            {
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_SELECTED_PERSONXML, selectedPersonXML);
            }

            Database db = Cache.CurrentDatabase;
			DataSet data = db.RetrieveDataSet(cmd);

			this.Persons = new FeesPersons();
			// Reads the first table without checking that one exists, so the procedure must always
			// return at least one result set.
			this.Persons.Populate(data.Tables[0].Rows, data.Tables[0].Columns);
			this.Persons.ClearChangeFlags();
		}

        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesGetSpecificPersons")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetSpecificRolePerson(string surname, string forname, string[] roles, string selectedPersonXML)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_SURNAME, base.ReplaceWildcardAny(surname));
            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_FORNAME, base.ReplaceWildcardAny(forname));
            // The role names travel as one XML parameter built by GetRolesXML instead of one
            // parameter per role.
            DatabaseCommandCreator.addCommandParameter(cmd, PARAM_ROLESXML, GetRolesXML(roles));
            if (selectedPersonXML != "")
            {
                DatabaseCommandCreator.addCommandParameter(cmd, PARAM_SELECTED_PERSONXML, selectedPersonXML);
            }

            Database db = Cache.CurrentDatabase;
            DataSet data = db.RetrieveDataSet(cmd);

            this.Persons = new FeesPersons();
            this.Persons.Populate(data.Tables[0].Rows, data.Tables[0].Columns);
            this.Persons.ClearChangeFlags();
        }


        /// <summary>
        /// Appends each role name as one data item and renders them under the single column name
        /// Person_Desc. For example, roles {"Student", "Parent"} give two items. An empty array
        /// gives none, and a null array throws in the foreach.
        /// </summary>
        private string GetRolesXML(string[] roles)
        {
            DatabaseXMLParameter rolesXML = new DatabaseXMLParameter();
            foreach (string role in roles)
            {
                rolesXML.AppendData(role);
            }
            return rolesXML.XMLContent(new string[] { "Person_Desc" });
        }

		/// <summary>
		/// Persons is null until GetPersonsByRole or GetSpecificRolePerson has run, so this and the
		/// three methods below throw if called first.
		/// </summary>
		public void Undo()
		{
			this.Persons.UndoChanges();
		}

        public bool Valid()
        {
            return this.Persons.Valid();
        }

        public void ClearChangeFlags()
        {
            this.Persons.ClearChangeFlags();
        }

        public bool Changed()
        {
            return this.Persons.Changed();
        }
    }
}
