/*
 * Loads, holds and saves one person's next-of-kin record and, separately, a staff contact record,
 * each through its own stored procedure. Load and LoadStaffContact replace the held object with
 * one built from the returned tables and clear its change flag. Save sends the held next of kin
 * and replaces it with the returned data when there is any. Telephone matching is handed to a
 * MaintainOtherTelephones process that is either owned by this process or supplied through the
 * property setter.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml;

using SYMETRO.Processes;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Process representing the maintenance of next of kin information for a given student...
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.NotPublished)]
    public sealed class EditNextOfKin : AbstractProcess
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public EditNextOfKin()
        {
            // The group and lookup caches are populated when the process is created, before any
            // Load call.
            GroupCache.Populate();
            LookupCache.Populate();

            // The default matcher is owned by this process. Telephones are registered only through
            // the setter below, not here.
            matchingTelephonesProcess = new MaintainOtherTelephones(this);
        }

        /// <summary>
        /// The next of kin being managed by the process
        /// </summary>
        public NextOfKin NextOfKin
        {
            get { return currentNextOfKin; }
            set { currentNextOfKin = value; }
        }

        public StaffContact StaffContact
        {
            get { return currentStaffContact; }
            set { currentStaffContact = value; }
        }

        /// <summary>
        /// The process used to match the next of kin's telephone numbers.
        /// </summary>
        public MaintainOtherTelephones MatchingTelephonesProcess
        {
            get { return matchingTelephonesProcess; }
            set
            {
                // Assigning a matcher registers the held next of kin's telephones with it at once,
                // so the next of kin should already be loaded.
                matchingTelephonesProcess = value;
                initiateTelephoneMatching();
            }
        }

        /// <summary>
        /// Utility method to abstract activating the matching telephone numbers process.
        /// </summary>
        private void initiateTelephoneMatching()
        {
            // am i using the process owned process or one borrowed from another process?
            if (matchingTelephonesProcess.OwningProcess == this)
            {
                // A matcher owned by this process is replaced with a fresh one owned by this
                // process, while one owned by another process is kept and shared.
                matchingTelephonesProcess = new MaintainOtherTelephones(this);
            }

            // Registers the telephone collection of whichever next of kin is held now; Load and
            // Save build new NextOfKin objects without registering them.
            matchingTelephonesProcess.RegisterTelephoneCollection(NextOfKin.Telephones);
        }

        public void CeaseTelephoneMatching()
        {
            // Deregisters the telephones of the next of kin held at the time of the call, which
            // after a Load or Save is the newly built object.
            matchingTelephonesProcess.DeRegisterTelephoneCollection(NextOfKin.Telephones);
        }

        /// <summary>
        /// Gets the next of kin details for the student.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.sta_pix_EditNextOfKin_LoadNextOfKin")]
        public void Load(int personID, DateTime effectiveDate)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            
            addCommandParameter(cmd, "@person_id", personID);
            addCommandParameter(cmd, "@effective_date", effectiveDate);

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            currentNextOfKin = new NextOfKin();
            currentNextOfKin.Populate(ds.Tables);
            // Clearing the change flag makes the freshly loaded object count as unchanged until it
            // is edited.
            currentNextOfKin.ClearChangeFlag();
        }

        /// <summary>
        /// Saves the next of kin information
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.sta_pix_EditNextOfKin_SaveNextOfKin")]
        public void Save()
        {
            NextOfKinRelationshipType holdRelationshipType = new NextOfKinRelationshipType();
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlRoot = xmlDoc.CreateElement("nextOfKin");
            xmlDoc.AppendChild(xmlRoot);

            // Telephones are the only child of the nextOfKin root, so the @xml parameter carries
            // just the telephone data.
            xmlRoot.AppendChild(currentNextOfKin.Telephones.ToXml(xmlDoc));

            addCommandParameter(cmd, "@xml", xmlDoc.OuterXml);

            addCommandParameter(cmd, "@person_id", currentNextOfKin.ID);
            addCommandParameter(cmd, "@title_id", currentNextOfKin.TitleAttribute);
            addCommandParameter(cmd, "@forename", currentNextOfKin.ForenameAttribute);
            addCommandParameter(cmd, "@surname", currentNextOfKin.SurnameAttribute);
            addCommandParameter(cmd, "@midname", currentNextOfKin.MiddleNameAttribute);
            addCommandParameter(cmd, "@aggregate_role", currentNextOfKin.RoleAttribute);
            // The relationship type is captured before the save and given back afterwards, since
            // the object may be rebuilt from the returned tables.
            holdRelationshipType = currentNextOfKin.RelationshipType;
            addCommandParameter(cmd, "@residencys_XML", currentNextOfKin.Residencys.GetResidencysSaveXML());
            addCommandParameter(cmd, "@addresses_XML", currentNextOfKin.Residencys.GetResidencysAddressSaveXML());
            addCommandParameter(cmd, "@cohabitees_XML", currentNextOfKin.Residencys.GetCohabiteesSaveXML());

            using (DatabaseTransaction t = new DatabaseTransaction())
            {
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);

                t.Commit();

                // When the first returned table has no rows, the held object is kept; otherwise it
                // is replaced by one built from the results.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    currentNextOfKin = new NextOfKin();
                    currentNextOfKin.Populate(ds.Tables);
                }
                currentNextOfKin.RelationshipType = holdRelationshipType;
                // After the relationship type is restored, the change flag is cleared so the saved
                // state counts as unchanged.
                currentNextOfKin.ClearChangeFlag();
            }
        }

        /// <summary>
        /// Gets the staff contact details.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.sta_pix_EditNextOfKin_LoadStaffContact")]
        public void LoadStaffContact(int personID, DateTime effectiveDate)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            addCommandParameter(cmd, "@person_id", personID);
            addCommandParameter(cmd, "@effective_date", effectiveDate);

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            currentStaffContact = new StaffContact();
            currentStaffContact.Populate(ds.Tables);
            // As in Load, the change flag is cleared so the loaded contact starts out unchanged.
            currentStaffContact.ClearChangeFlag();
        }

        /// <summary>
        /// The next of kin object maintained by this process.
        /// </summary>
        private NextOfKin currentNextOfKin = new NextOfKin();

        /// <summary>
        /// Current staff contact object
        /// </summary>
        private StaffContact currentStaffContact = new StaffContact();

        /// <summary>
        /// matching telephone process
        /// </summary>
        private MaintainOtherTelephones matchingTelephonesProcess;
    }
}
