using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
    /// <summary>
    /// What is to happen to a member of staff's next of kin at the next save.
    /// </summary>
    public enum NextOfKinState
    {
        None,
        Add,
        Edit,
        Delete
    }

    /// <summary>
    /// How a next of kin is related to the member of staff (one of the staff lookup values).
    /// </summary>
    public class NextOfKinRelationshipType : EmployeeLookupValue
    {
        /// <summary>The staff lookup list the relationships are in.</summary>
        public const string LOOKUP = "NextOfKinRelationship";

        public NextOfKinRelationshipType()
        {
        }

        public NextOfKinRelationshipType(DataRow row) : base(row)
        {
        }
    }

    /// <summary>
    /// A member of staff's next of kin: a person, how they are related, their telephones and
    /// addresses.
    /// </summary>
    public class NextOfKin : PersonSummary
    {
        // The tables of a next of kin, from the first one given.
        private const int TABLE_PERSON = 0;
        private const int TABLE_TELEPHONES = 1;
        private const int TABLE_ADDRESSES = 2;
        private const int TABLE_COHABITEES = 3;

        private NextOfKinState state = NextOfKinState.None;
        private EntityAttribute relationshipType = EmployeeUtilities.LookupAttribute(NextOfKinRelationshipType.LOOKUP, InformationDomainEnum.Personal);
        private TelephoneCollection telephones = new TelephoneCollection(InformationDomainEnum.Personal);
        private PersonAddressCollection residencys = new PersonAddressCollection(InformationDomainEnum.PersonAddress);

        public NextOfKin()
        {
        }

        /// <summary>Loads the next of kin from its tables (person, telephones, addresses, cohabitees).</summary>
        protected override void doPopulate(DataTableCollection tables)
        {
            populate(tables, 0);
        }

        /// <summary>Loads the next of kin from its tables, starting at the index given.</summary>
        public void Populate(DataTableCollection tables, int firstTable)
        {
            populate(tables, firstTable);
            ClearChangeFlag();
        }

        private void populate(DataTableCollection tables, int firstTable)
        {
            DataTable table = Employee.Table(tables, firstTable + TABLE_PERSON);
            if (table == null || table.Rows.Count == 0)
            {
                return;
            }
            doPopulate(table.Rows[0]);
            SqlBinding.BindAttribute(table.Rows[0], "relationship_type_id", relationshipType);
            if ((table = Employee.Table(tables, firstTable + TABLE_TELEPHONES)) != null)
            {
                telephones.Load(table, InformationDomainEnum.Personal);
            }
            if ((table = Employee.Table(tables, firstTable + TABLE_ADDRESSES)) != null)
            {
                residencys.Load(table, Employee.Table(tables, firstTable + TABLE_COHABITEES) ?? new DataTable(), PersonType.Contact);
            }
        }

        /// <summary>Takes the person, relationship, telephones and addresses of another next of kin.</summary>
        public void Assign(NextOfKin nextOfKin)
        {
            base.Assign(nextOfKin);
            relationshipType.Assign(nextOfKin.relationshipType);
            telephones.Value.Clear();
            foreach (object telephone in nextOfKin.telephones.Value)
            {
                telephones.Value.Add(telephone);
            }
            residencys.Clear();
            foreach (PersonAddress address in nextOfKin.residencys)
            {
                residencys.Add(address);
            }
        }

        public NextOfKinState State
        {
            get { return state; }
            set { state = value; }
        }

        public override bool Changed()
        {
            return base.Changed() || residencys.State != AddressState.Unchanged;
        }

        /// <summary>The values held become the unchanged ones, and nothing is left to do at a save.</summary>
        public void ClearChangeFlag()
        {
            ClearChangeFlags();
            foreach (PersonAddress address in residencys)
            {
                address.ClearChangeFlags();
            }
            state = NextOfKinState.None;
        }

        public EntityAttribute RelationshipTypeAttribute
        {
            get { return relationshipType; }
        }

        public NextOfKinRelationshipType RelationshipType
        {
            get { return relationshipType.Value as NextOfKinRelationshipType; }
            set { relationshipType.Value = value; }
        }

        public TelephoneCollection Telephones
        {
            get { return telephones; }
        }

        public PersonAddressCollection Residencys
        {
            get { return residencys; }
        }

        /// <summary>The next of kin's name, with their title, as lists show it.</summary>
        public string NextOfKinDisplayName
        {
            get { return TitleFullName; }
        }
    }

    /// <summary>
    /// Someone to contact about a member of staff (other than their next of kin).
    /// </summary>
    public class StaffContact : EmployeeRecord
    {
        private const InformationDomainEnum DOMAIN = InformationDomainEnum.Personal;

        private IntegerAttribute id = new IntegerAttribute(DOMAIN);
        private IntegerAttribute personId = new IntegerAttribute(DOMAIN);
        private StringAttribute name = new StringAttribute(1, 100, DOMAIN);
        private EntityAttribute relationshipType = EmployeeUtilities.LookupAttribute(NextOfKinRelationshipType.LOOKUP, DOMAIN);
        private StringAttribute telephone = new StringAttribute(0, 30, DOMAIN);
        private IntegerAttribute priority = new IntegerAttribute(0, DOMAIN);

        public StaffContact()
        {
        }

        public StaffContact(DataRow row) : this()
        {
            bind(row);
            ClearChangeFlag();
        }

        private void bind(DataRow row)
        {
            SqlBinding.BindAttribute(row, "staff_contact_id", id);
            SqlBinding.BindAttribute(row, "person_id", personId);
            SqlBinding.BindAttribute(row, "name", name);
            SqlBinding.BindAttribute(row, "relationship_type_id", relationshipType);
            SqlBinding.BindAttribute(row, "telephone", telephone);
            SqlBinding.BindAttribute(row, "priority", priority);
        }

        /// <summary>Loads the contact from the first row of the first table.</summary>
        public void Populate(DataTableCollection tables)
        {
            if (tables.Count > 0 && tables[0].Rows.Count > 0)
            {
                bind(tables[0].Rows[0]);
            }
        }

        /// <summary>The contact as the staff save procedures read it.</summary>
        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement contact = document.CreateElement("staffContact");
            append(document, contact, "staff_contact_id", id.Value.ToString());
            append(document, contact, "person_id", personId.Value.ToString());
            append(document, contact, "name", name.Value);
            append(document, contact, "relationship_type_id", relationshipType.IsNull ? string.Empty : relationshipType.Value.ID.ToString());
            append(document, contact, "telephone", telephone.Value);
            append(document, contact, "priority", priority.Value.ToString());
            append(document, contact, "status", StateToString());
            return contact;
        }

        private static void append(XmlDocument document, XmlElement parent, string tagName, string text)
        {
            XmlElement tag = document.CreateElement(tagName);
            tag.InnerText = text;
            parent.AppendChild(tag);
        }
    }

    /// <summary>A member of staff's contacts.</summary>
    public class StaffContacts : EmployeeRecords<StaffContact>
    {
        public StaffContacts(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public void Load(DataTable table)
        {
            Value.Clear();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Add(new StaffContact(row));
                }
            }
        }

        /// <summary>The contacts with something to save.</summary>
        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement contacts = document.CreateElement("staffContacts");
            foreach (StaffContact contact in this)
            {
                if (contact.State != EmployeeState.Unchanged)
                {
                    contacts.AppendChild(contact.ToXml(document));
                }
            }
            return contacts;
        }
    }
}
