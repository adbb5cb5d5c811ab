using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using SYMETRO.Entities;
using SYMETRO.Entities.PersonDataOutput;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>The person entities of part 022: the person cache, contact details and the person lists.</summary>
    public class PersonEntityTests
    {
        /// <summary>
        /// Each column is "name" or "name:Type". A suffix is resolved as System.&lt;Type&gt;
        /// (Int32, DateTime), and a column without one is a string. Each object[] is added by
        /// position, so it must follow the column order.
        /// </summary>
        static DataTable Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                string[] parts = column.Split(':');
                table.Columns.Add(parts[0], parts.Length > 1 ? Type.GetType("System." + parts[1]) : typeof(string));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Every lookup list shares the id, code, description, active shape.
        /// </summary>
        static DataTable Lookup(params object[][] rows)
        {
            return Table("lookup_value_id:Int32,code,description,active", rows);
        }

        /// <summary>Signs in with the Client domain and loads the person cache as its loader does.</summary>
        static void SignInWithPersonCache()
        {
            // Signs in under the Client information domain with no processes listed.
            Server.SignIn(new string[0], InformationDomainEnum.Client);
            DataSet lists = new DataSet();
            // The list order matters. The first list holds address types 1–4, and the second holds
            // email locations 11–12, which show as codes H/W in ToXml. The third holds telephone
            // locations 21–22, and the fourth holds telephone devices 31–32; the tests below
            // resolve both by these ids.
            lists.Tables.Add(Lookup(new object[] { 1, "H", "Home", "T" }, new object[] { 2, "W", "Work", "T" }, new object[] { 3, "SH", "Second home", "T" }, new object[] { 4, "B", "Billing", "T" }));
            lists.Tables.Add(Lookup(new object[] { 11, "H", "Home", "T" }, new object[] { 12, "W", "Work", "T" }));
            lists.Tables.Add(Lookup(new object[] { 21, "H", "Home", "T" }, new object[] { 22, "W", "Work", "T" }));
            lists.Tables.Add(Lookup(new object[] { 31, "T", "Telephone", "T" }, new object[] { 32, "M", "Mobile", "T" }));
            lists.Tables.Add(Lookup(new object[] { 41, "SIB", "Sibling", "T" }));
            PersonCache.Populate(lists);
        }

        /// <summary>
        /// One email at location 11 and one telephone with device 31 at location 21, both with main
        /// and primary set to 1. Each call builds fresh objects, so tests cannot see each other's
        /// edits.
        /// </summary>
        static Communication AnnsContactDetails()
        {
            return new Communication(InformationDomainEnum.Client,
                Table("email_id:Int32,person_id:Int32,location:Int32,main:Int32,primary:Int32,email_address,notes,use_for_fees_documents", new object[] { 51, 500, 11, 1, 1, "ann@home.org", "", "F" }),
                Table("telephone_id:Int32,person_id:Int32,device:Int32,location:Int32,number,main:Int32,primary:Int32,notes", new object[] { 61, 500, 31, 21, "01234 567890", 1, 1, "" }));
        }

        [Fact]
        public void ThePersonCacheHoldsThePickListsAndEachRolesAddressTypes()
        {
            SignInWithPersonCache();

            Assert.True(PersonCache.Initialised);
            Assert.Equal("Mobile", PersonCache.TelephoneDevices.ItemByCode("M").Description);
            // Each role gets a subset of the four address types: a student gets H and SH, a
            // contact gets H and W, and a bill payer gets H, W and B.
            Assert.Equal(new[] { "H", "SH" }, PersonCache.GetAddressTypesforStudent().Cast<AddressType>().Select(t => t.Code));
            Assert.Equal(new[] { "H", "W" }, PersonCache.GetAddressTypesforContact().Cast<AddressType>().Select(t => t.Code));
            Assert.Equal(new[] { "H", "W", "B" }, PersonCache.GetAddressTypesforBillPayer().Cast<AddressType>().Select(t => t.Code));
        }

        [Fact]
        public void EditedContactDetailsSaveAsXmlWithTheirStates()
        {
            SignInWithPersonCache();
            Communication contact = AnnsContactDetails();
            // Clearing the flags makes the loaded rows count as unchanged, so only the edits below
            // reach the save XML.
            contact.ClearChangeFlags();
            Assert.False(contact.Changed());

            // These edits yield one row of each kind: the deleted phone (D), the added mobile (I)
            // and the edited email (U).
            contact.Phones.Delete(contact.Phones.Item(0));
            Telephone mobile = new Telephone { PersonID = 500, Number = "07700 900123" };
            mobile.DeviceAttribute.Value = PersonCache.TelephoneDevices.ItemByCode("M");
            mobile.LocationAttribute.Value = PersonCache.TelephoneLocations.ItemByCode("H");
            mobile.SetPrimary();
            contact.Phones.Add(mobile);
            contact.Emails.Item(0).AddressAttribute.Value = "ann@example.org";

            Assert.True(contact.Changed());
            XElement[] phones = XElement.Parse(contact.Phones.GetTelephonesSaveXML()).Elements("row").ToArray();
            // A deleted row carries only its id and status D.
            Assert.Equal(new[] { "telephone_id=61", "status=D" }, phones[0].Attributes().Select(a => a.Name + "=" + a.Value));
            // The new phone's lookups appear as ids: device M is 32 and location H is 21.
            // SetPrimary gave it main and primary values of 1.
            Assert.Equal(new[] { "500", "32", "21", "07700 900123", "1", "1", "I" }, new[] { "person_id", "device", "location", "number", "main", "primary", "status" }.Select(c => (string)phones[1].Attribute(c)));
            XElement email = XElement.Parse(contact.Emails.GetEmailsSaveXML()).Elements("row").Single();
            // The unedited use_for_fees_documents keeps its F alongside the new address.
            Assert.Equal(new[] { "51", "ann@example.org", "F", "U" }, new[] { "email_id", "email_address", "use_for_fees_documents", "status" }.Select(c => (string)email.Attribute(c)));
        }

        [Fact]
        public void AStaffMainWorkEmailMustBeInOneOfTheSchoolsDomains()
        {
            SignInWithPersonCache();
            // Resetting clears the sign-in done above. The sign-in answer is re-primed so that its
            // last table lists the school email domains, one of them with capitals and a trailing
            // space.
            DatabaseServer.Reset();
            DatabaseServer.AddLogin(Server.Login, Server.Password);
            DatabaseServer.Answer(Server.SignInProcedure)
                .Table("user_id:Int32,person_id:Int32,login,short_name", new object[] { 7, 70, Server.Login, "TST" })
                .Table("process_name,read_only").Table("information_domain,can_update")
                .Table("school_id:Int32,school_name,lea_number,school_number", new object[] { 1, "Hill School", "123", "4567" })
                .Table("domain_name", new object[] { "@school.org" }, new object[] { "@Trust.org " });
            Assert.True(Cache.SignIn(".", "Sample", Server.Login, Server.Password));
            // ValidateDomain turns the domain rule on for this email.
            EMail email = new EMail { ValidateDomain = true };
            email.AddressAttribute.Value = "ann@gmail.com";
            email.LocationAttribute.Value = PersonCache.EmailLocations.ItemByCode("W");

            Assert.False(email.Valid());
            // The message lists the domains as returned, trimmed of the trailing space.
            Assert.Equal("Main work email addresses for Staff members should be in the following domain(s): <@school.org,@Trust.org>", email.AddressAttribute.ValidationFailureDescription);
            // The match ignores case, so School.org passes against @school.org.
            email.AddressAttribute.Value = "Ann@School.org";
            Assert.True(email.Valid());
            email.AddressAttribute.Value = "ann@gmail.com";
            // The same outside address passes once the location is home (H) instead of work (W).
            email.LocationAttribute.Value = PersonCache.EmailLocations.ItemByCode("H");
            Assert.True(email.Valid());
        }

        [Fact]
        public void ContactInformationLoadsAndWritesItsXml()
        {
            SignInWithPersonCache();

            XElement xml = XElement.Parse(AnnsContactDetails().ToXml());

            // ToXml writes lookups as codes (device T, location H) rather than ids, and status N
            // for the untouched row.
            Assert.Equal(new[] { "01234 567890", "T", "H", "N" }, new[] { "number", "device", "location", "status" }.Select(e => (string)xml.Element("phones").Element("phone").Element(e)));
            Assert.Equal(new[] { "ann@home.org", "H", "T", "N" }, new[] { "email_address", "location", "main", "status" }.Select(e => (string)xml.Element("emails").Element("email").Element(e)));
            // A row with null main and primary, built straight from a DataRow.
            Telephone unflagged = new Telephone(Table("telephone_id:Int32,person_id:Int32,device:Int32,location:Int32,number,main:Int32,primary:Int32",
                new object[] { 62, 500, 32, 21, "07700 900456", DBNull.Value, DBNull.Value }).Rows[0]);
            // The device still resolves through the cache, and the null primary flag reads as code
            // XXX.
            Assert.Equal(new[] { "Mobile", "XXX" }, new[] { unflagged.Device.Description, unflagged.Primary.Code });
            ECommunication info = new ECommunication { EmailAddress = "ann at home" };
            // Text that is not an address fails ECommunication's format check with this message.
            Assert.Equal("Invalid E-Mail address format", info.Validate().Item(0).Message);
        }

        [Fact]
        public void SearchResultsListPeopleByTheirChosenNames()
        {
            SignInWithPersonCache();

            PersonSummaryCollection found = new PersonSummaryCollection(Table("person_id:Int32,surname,forename,chosen_forename",
                new object[] { 500, "Smith", "Ann", "Annie" }, new object[] { 501, "Jones", "Bob", "" }));

            // Exists looks a person up by person_id.
            Assert.True(found.Exists(501));
            // ChosenListName is surname, comma, chosen forename; an empty chosen forename falls
            // back to the forename.
            Assert.Equal(new[] { "Smith, Annie", "Jones, Bob" }, found.Cast<PersonSummary>().Select(p => p.ChosenListName));
        }

        [Fact]
        public void TheDataToDeleteIsSummarisedAndOnlyUnprotectedPupilsArePreselected()
        {
            SignInWithPersonCache();
            DataSet tables = new DataSet();
            tables.Tables.Add(Table("name,data_sets,can_delete,message", new object[] { "Pupil", "1", "T", "" }));
            tables.Tables.Add(Table("entity,parent,key,parent_key,domain,permission,message", new object[] { "Exclusion", "Pupil", "exclusion_id", "person_id", "Behaviour", "3", "" }));
            tables.Tables.Add(Table("exclusion_id:Int32,person_id:Int32", new object[] { 9, 500 }));

            // The first table gives the deletable sets, the second describes the sections, and the
            // third holds the data. The data table ends up named after its section's entity,
            // Exclusion.
            DataSummary summary = new DataSummary(0, tables.Tables);
            DataTable pupils = Table("person_id:Int32,surname,everSEN,everInCare,protected,oustanding_fees,ever_dinner_money",
                new object[] { 500, "Smith", "F", "F", "F", "F", "F" }, new object[] { 501, "Jones", "T", "F", "F", "F", "F" });
            GdprDeleteJob job = new GdprDeleteJob(Table("gdpr_job_id:Int32,job_status,person_count:Int32,person_total:Int32", new object[] { 4, "Running", 10, 40 }).Rows[0]);

            Assert.True(summary.CanDelete);
            Assert.False(summary.IsEmpty);
            Assert.Equal(new[] { "Exclusion", "Exclusion" }, new[] { summary.Sections.Cast<DataSummarySection>().Single().Entity, tables.Tables[2].TableName });
            // Only the pupil whose flags are all F is preselected; everSEN = T keeps the second
            // pupil unselected.
            Assert.Equal(new[] { true, false }, pupils.Rows.Cast<DataRow>().Select(row => new PersonDeleteDomainPerson(row).Selected));
            Assert.Equal(new object[] { "Running", 10, 40 }, new object[] { job.Status, job.PersonCount, job.PersonTotal });
        }

        [Fact]
        public void PersonalDataOutputsAreAuditedAsXml()
        {
            SignInWithPersonCache();
            PDOAuditCollection audit = new PDOAuditCollection(Table("created_on:DateTime,person_name,rolename,created_by,output_file,note",
                new object[] { new DateTime(2024, 3, 5, 14, 7, 0), "Ann Smith", "Pupil", "TST", "ann.docx", "Subject access request" }));
            // This constructor takes rolename before person name, unlike the table's column order.
            audit.Value.Add(new PDOAudit(new DateTime(2024, 3, 6, 9, 0, 0), "Contact", "Bob Jones", "TST", "bob.docx", ""));
            DataTable user = Table("user_id:Int32,staffpermission,output_file_location", new object[] { 7, "T", "/tmp" });
            PDOCache settings = new PDOCache(user.Rows[0], user.Columns);

            XElement[] rows = XElement.Parse(audit.BuildSaveXML()).Elements("row").ToArray();

            // Save attributes come out in this order: created_on in ISO form, person_name,
            // created_by, output_file, note, and rolename last.
            Assert.Equal(new[] { "2024-03-05T14:07:00", "Ann Smith", "TST", "ann.docx", "Subject access request", "Pupil" }, rows[0].Attributes().Select(a => a.Value));
            Assert.Equal("Contact", (string)rows[1].Attribute("rolename"));
            // Created formats the time as day, short month, year, hours and minutes.
            Assert.Equal("05 Mar 2024 14:07", ((PDOAudit)audit.Value[0]).Created);
            // staffpermission T reads as true.
            Assert.Equal(new object[] { 7, true, "/tmp" }, new object[] { settings.UserID, settings.StaffPermission, settings.OutputFileLocation });
        }

        [Fact]
        public void ADeletedMainTelephoneLeavesTheLiveOneMain()
        {
            SignInWithPersonCache();
            // Two phones, both with main set to 1 and with primary values 1 and 2; the second is
            // then deleted.
            Communication contact = new Communication(InformationDomainEnum.Client,
                Table("email_id:Int32,person_id:Int32,location:Int32,main:Int32,primary:Int32,email_address,notes,use_for_fees_documents"),
                Table("telephone_id:Int32,person_id:Int32,device:Int32,location:Int32,number,main:Int32,primary:Int32,notes",
                    new object[] { 61, 500, 31, 21, "01234 567890", 1, 1, "" }, new object[] { 62, 500, 31, 22, "01234 111222", 1, 2, "" }));
            contact.ClearChangeFlags();
            contact.Phones.Delete(contact.Phones.Item(1));

            // With the second phone deleted, the remaining phones validate without errors.
            Assert.Equal(0, contact.Phones.Validate().Count);

            XElement row = XElement.Parse(contact.Phones.GetTelephonesSaveXML()).Elements("row").Single();
            // The deleted phone's row has only its id and status D; the untouched first phone
            // writes no row.
            Assert.Equal(new[] { "telephone_id=62", "status=D" }, row.Attributes().Select(a => a.Name + "=" + a.Value));
            // The live phone keeps main code T.
            Assert.Equal("T", contact.Phones.Item(0).Main.Code);
        }

        [Fact]
        public void ACopiedAddressIsSavedAsNewAndTheSourceKeepsItsEdits()
        {
            SignInWithPersonCache();
            Address source = new Address(Table("address_id:Int32,house_number,street_description,town,postcode",
                new object[] { 70, "3", "High Street", "Hill", "AB1 2CD" }).Rows[0]);
            // The source is edited before it is copied.
            source.Street = "Mill Lane";

            // The copy takes the edited street and is treated as new rather than as another save
            // of address 70.
            Address copy = source.CreateNewAddress();

            XElement row = XElement.Parse(copy.GetSaveXMLContent()).Elements("row").Single();
            Assert.Equal(new[] { "I", "Mill Lane" }, new[] { (string)row.Attribute("status"), (string)row.Attribute("Street") });
            Assert.True(source.Changed());
        }
    }
}
