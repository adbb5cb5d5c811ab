/*
 * Saves name case-change settings. Save checks ReadOnly, builds an XML parameter through
 * GetCaseChangeSaveXMLContent, and runs the stored procedure inside a transaction. The XML has one
 * row per role and name part, only for the role groups flagged on entity. Each row holds the role
 * name, "TC" or "U", a name-part number, the role bit from LookupCache and a priority.
 */
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// Function Library &amp; Module
	/// Name format name maintenance tool. 
	/// </summary>
	public sealed class MaintainNameFormat : AbstractProcess
	{
		/// <summary>
		/// Numbering starts at 1 (surname=1, legal_surname=2, forename=3, chosen_forename=4,
		/// midname=5). These numbers go into the NamePart column, so reordering members changes the
		/// saved data.
		/// </summary>
		public enum namePartEnum
		{
			surname = 1,
			legal_surname,
			forename,
			chosen_forename,
			midname
		}

		// the entity being maintained
		public FormatName entity = new FormatName();

		/// <summary>
		/// Constructor
		/// </summary>
        public MaintainNameFormat() { }

		/// <summary>
		/// Save the changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_FormatNames")]
		public bool Save(bool surnameTC, bool forenameTC, bool middleNameTC, bool chosenNameTC)
		{
			// Stays false, with no database call, when the process is ReadOnly.
			bool success = false;
			// Update the database
			if (!ReadOnly)
			{
				IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;
			
				addCommandParameter(dbCommand, "@RoleCaseChange_xml", GetCaseChangeSaveXMLContent(surnameTC, forenameTC, middleNameTC, chosenNameTC));

				// If ExecuteNoResult throws, Commit and success=true are skipped and the exception
				// reaches the caller, since nothing here catches it.
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					Cache.CurrentDatabase.ExecuteNoResult ( dbCommand );
					transaction.Commit();
					success = true;
				}
			}
			return success;
		}

		/// <summary>
		/// Builds the RoleCaseChange save xml
		/// </summary>
		/// <returns>Xml documemnt containing the save details</returns>
		public string GetCaseChangeSaveXMLContent(bool surnameTC, bool forenameTC, bool middleNameTC, bool chosenNameTC)
		{
			// Get the change case bits
			string legalsurnameChangeCase = surnameTC ? "TC" : "U";			//surname is duplicated as legal surname.
			// Each flag maps to "TC" when true and "U" otherwise. The surname flag alone drives
			// both the surname and legal_surname rows.
			string forenameChangeCase = forenameTC ? "TC" : "U";
			string midnameChangeCase = middleNameTC ? "TC" : "U";
			string cefChangeCase = chosenNameTC ? "TC" : "U";
	
			DatabaseXMLParameter paras = new DatabaseXMLParameter();
				
			// Students and applicants share the same four flags but use their own role bits, with
			// priorities 1 and 2. Each role is looked up by its name string in LookupCache.Roles.
			if (entity.ProcessStudents)
			{
				int studentRoleBit = SYMETRO.Entities.LookupCache.Roles["Student"].RoleBit;
				int applicantRoleBit = SYMETRO.Entities.LookupCache.Roles["Applicant"].RoleBit;

				BuildCaseChangeSaveXML(paras, "Student", legalsurnameChangeCase, (int)namePartEnum.surname, studentRoleBit, 1);
				BuildCaseChangeSaveXML(paras, "Student", legalsurnameChangeCase, (int)namePartEnum.legal_surname, studentRoleBit, 1);
				BuildCaseChangeSaveXML(paras, "Student", forenameChangeCase, (int)namePartEnum.forename, studentRoleBit, 1);
				BuildCaseChangeSaveXML(paras, "Student", midnameChangeCase, (int)namePartEnum.midname, studentRoleBit, 1);
				BuildCaseChangeSaveXML(paras, "Student", cefChangeCase, (int)namePartEnum.chosen_forename, studentRoleBit, 1);

				BuildCaseChangeSaveXML(paras, "Applicant", legalsurnameChangeCase, (int)namePartEnum.surname, applicantRoleBit, 2);
				BuildCaseChangeSaveXML(paras, "Applicant", legalsurnameChangeCase, (int)namePartEnum.legal_surname, applicantRoleBit, 2);
				BuildCaseChangeSaveXML(paras, "Applicant", forenameChangeCase, (int)namePartEnum.forename, applicantRoleBit, 2);
				BuildCaseChangeSaveXML(paras, "Applicant", midnameChangeCase, (int)namePartEnum.midname, applicantRoleBit, 2);
				BuildCaseChangeSaveXML(paras, "Applicant", cefChangeCase, (int)namePartEnum.chosen_forename, applicantRoleBit, 2);
			}

			if (entity.ProcessStaff)
			{
				int employeeRoleBit = SYMETRO.Entities.LookupCache.Roles["Employee"].RoleBit;

				BuildCaseChangeSaveXML(paras, "Employee", legalsurnameChangeCase, (int)namePartEnum.surname, employeeRoleBit, 3);
				BuildCaseChangeSaveXML(paras, "Employee", legalsurnameChangeCase, (int)namePartEnum.legal_surname,  employeeRoleBit, 3);
				BuildCaseChangeSaveXML(paras, "Employee", forenameChangeCase, (int)namePartEnum.forename, employeeRoleBit, 3);
				BuildCaseChangeSaveXML(paras, "Employee", midnameChangeCase, (int)namePartEnum.midname, employeeRoleBit, 3);
				BuildCaseChangeSaveXML(paras, "Employee", cefChangeCase, (int)namePartEnum.chosen_forename, employeeRoleBit, 3);
			}

			// Contacts and agents get only surname, legal surname and forename rows, so the
			// middle-name and chosen-name flags do not affect them. With all four groups on there
			// are 5+5+5+3+3 = 21 rows.
			if (entity.ProcessContacts)
			{
				int contactRoleBit = SYMETRO.Entities.LookupCache.Roles["Contact"].RoleBit;

				BuildCaseChangeSaveXML(paras, "Contact", legalsurnameChangeCase, (int)namePartEnum.surname, contactRoleBit, 4);
				BuildCaseChangeSaveXML(paras, "Contact", legalsurnameChangeCase, (int)namePartEnum.legal_surname, contactRoleBit, 4);
				BuildCaseChangeSaveXML(paras, "Contact", forenameChangeCase, (int)namePartEnum.forename, contactRoleBit, 4);
			}

			if (entity.ProcessAgents)
			{
				int agentRoleBit = SYMETRO.Entities.LookupCache.Roles["Agent"].RoleBit;

				BuildCaseChangeSaveXML(paras, "Agent", legalsurnameChangeCase, (int)namePartEnum.surname, agentRoleBit, 5);
				BuildCaseChangeSaveXML(paras, "Agent", legalsurnameChangeCase, (int)namePartEnum.legal_surname, agentRoleBit, 5);
				BuildCaseChangeSaveXML(paras, "Agent", forenameChangeCase, (int)namePartEnum.forename, agentRoleBit, 5);
			}

			// The column names label each appended value by position, so they must match the order
			// used in BuildCaseChangeSaveXML.
			return paras.XMLContent(GetSaveXMLColumnNames());
		}

		/// <summary>
		/// Builds the XML for the NameRole.
		/// </summary>
		public void BuildCaseChangeSaveXML(DatabaseXMLParameter xmlParameter, string role, string caseChange, int namePart, int rolebit, int priority)
		{
			// Values are appended in the same order as GetSaveXMLColumnNames: role, case change,
			// name part, role bit, priority.
			xmlParameter.AppendData(new object[] {role, caseChange, namePart, rolebit, priority});
        }

		/// <summary>
		/// Retrieves the correct columnames to match save method.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			// Five names, one for each value in a row built by BuildCaseChangeSaveXML.
			return new string[] {"RoleType", "ChangeCase", "NamePart", "Role_Bit", "Priority" };
		}
	}
}
