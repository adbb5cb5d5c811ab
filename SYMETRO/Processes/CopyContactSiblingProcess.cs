/*
 * Loads one student's summary, contacts and siblings from a single stored procedure that returns
 * them as three result tables. The results are kept in properties that callers can read or
 * replace.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed class CopyContactSiblingProcess : ProcessBase
    {
        // Declarations
        private const int TABLE_STUDENT = 0;
        /// <summary>
        /// Contacts come second and siblings third in the procedure's result.
        /// </summary>
        private const int TABLE_CONTACT = 1;
        private const int TABLE_SIBLING = 2;


        /// <summary>
        /// These are empty objects until LoadStudentContactsAndSiblings runs, so the properties are
        /// not null unless a caller sets them to null.
        /// </summary>
        private Siblings siblings = new Siblings();
        private StudentContacts studentContacts = new StudentContacts();
        private PersonSummary personSummary = new PersonSummary();
        public CopyContactSiblingProcess() : base()
        {
            LookupCache.Populate();
            ContactCache.Populate();
        }

        public StudentContacts StudentContacts
        {
            get { return studentContacts; }
            set { studentContacts = value; }
        }

        public Siblings Siblings
        {
            get { return siblings; }
            set { siblings = value; }
        }

        public PersonSummary PersonSummary
        {
            get { return personSummary; }
            set { personSummary = value; }
        }

        // Loads the student's summary, contacts and siblings.
        [DatabaseCommand("symetro.sta_pix_EditStudentInformation_GetContactsAndSiblings")]
        public void LoadStudentContactsAndSiblings(IIDEntity studentSummary)
        {
            DataSet d = null;
            IDbCommand dbcmd = createDatabaseCommandFromAttribute();
            dbcmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbcmd, "@PersonId", studentSummary.ID);
            d = Cache.CurrentDatabase.RetrieveDataSet(dbcmd, false);
            // Once any table is returned, tables 1 and 2 are read as well, so the procedure must
            // return all three. The summary is replaced only when the student table has a row;
            // otherwise the previous summary is kept.
            if (d.Tables.Count > 0)
            {
                if (d.Tables[TABLE_STUDENT].Rows.Count > 0)
                {
                    personSummary = new PersonSummary(d.Tables[TABLE_STUDENT].Rows[0]);
                }
                studentContacts = new StudentContacts(d.Tables[TABLE_CONTACT]);
                siblings = new Siblings(d.Tables[TABLE_SIBLING]);
            }

        }

    }



}
