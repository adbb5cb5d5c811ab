/*
 * Extends Address with a person's residence there: a residence id, start and end dates, an address
 * type, notes, the person's summary and the cohabitees linked to that address. Row-based
 * construction loads the base address and picks the person type, which fixes the allowed address
 * types. It then binds the residence columns, copies the matching cohabitees and clears the change
 * flags, so a freshly loaded row counts as unchanged. State turns field changes into New or
 * Updated. BuildResidencySaveXML writes one eight-value row, in GetSaveXMLColumnNames order, only
 * when something needs saving.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class PersonAddress : Address, IComparable, IPersonAddress, IAddress
    {
        protected IntegerAttribute residenceID;
        protected DateTimeAttribute startDate;
        protected DateTimeAttribute endDate;
        protected EntityAttribute addressType;
        protected StringAttribute notes;
        /// <summary>
        /// Private because changes must go through the PersonType setter, which also swaps the
        /// address type's valid-values delegate.
        /// </summary>
        private SYMETRO.Entities.PersonType personType;
        protected PersonSummary person;
        /// <summary>
        /// Starts as an empty collection, so Cohabitees is non-null unless a caller assigns null
        /// through the setter.
        /// </summary>
        protected Cohabitees cohabitees = new Cohabitees();

        public PersonAddress() : this(InformationDomainEnum.PersonAddress)
        {
        }

        /// <summary>
        /// CreateAttributes has to run first, because the lines after it set values and attach
        /// validators on those attribute objects. A new address starts today, and it cannot pass
        /// validation without an address type.
        /// </summary>
        public PersonAddress(InformationDomainEnum informationDomin) : base(informationDomin)
        {
            this.CreateAttributes(informationDomin);
            this.startDate.Value = DateTime.Today.Date;
            this.endDate.MinLength = 1;
            this.startDate.ValidationDelegate += new Valid(this.startDateValidator);
            this.endDate.ValidationDelegate += new Valid(this.endDateValidator);
            this.addressType.ValidationDelegate += new Valid(this.addressTypeValidator);
            this.addressType.Required = true;
        }

        /// <summary>
        /// Both dates are bounded to the Cache.DBMinDate to Cache.DBMaxDate range. Notes are
        /// limited to 0 to 50 characters. Every attribute gets the same domain.
        /// </summary>
        private void CreateAttributes(InformationDomainEnum informationDomain)
        {
            this.residenceID = new IntegerAttribute(informationDomain);
            this.startDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, informationDomain);
            this.endDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, informationDomain);
            this.addressType = new EntityAttribute(informationDomain);
            this.notes = new StringAttribute(0, 50, informationDomain);
        }

        public PersonAddress(DataRow row, Cohabitees cohabitees, PersonType personType) : this(InformationDomainEnum.PersonAddress, row, cohabitees, personType)
        {
        }

        /// <summary>
        /// Runs the default constructor, so validators and defaults exist, then overwrites the
        /// attribute values with the source's and copies its state.
        /// </summary>
        public PersonAddress(PersonAddress source) : this()
        {
            base.Attributes.CloneValues(source.Attributes);
            this.State = source.State;
        }

        /// <summary>
        /// Clears the flags through the static helper and forces the state to Unchanged. The
        /// instance ClearChangeFlag below only resets flags.
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            this.State = AddressState.Unchanged;
        }

        /// <summary>
        /// The person type is set from the argument first, then overridden when the row's
        /// address_type column holds "B". For example, a Student row with address_type "B" ends up
        /// BillPayer and is offered the bill payer address types. The change flags are cleared
        /// last, so the values bound here are not reported as edits.
        /// </summary>
        public PersonAddress(InformationDomainEnum informationDomin, DataRow row, Cohabitees cohabitees, PersonType personType) : this(informationDomin)
        {
            base.Load(row);
            this.PersonType = personType;
            if (row.Table.Columns.Contains("address_type") && !row.IsNull("address_type") && (row["address_type"].ToString() == "B"))
            {
                this.PersonType = SYMETRO.Entities.PersonType.BillPayer;
            }
            SqlBinding.BindAttribute(row, "residence_id", this.residenceID);
            SqlBinding.BindAttribute(row, "start_date", this.startDate);
            SqlBinding.BindAttribute(row, "end_date", this.endDate);
            SqlBinding.BindAttribute(row, "lookup_value_id", this.addressType);
            SqlBinding.BindAttribute(row, "notes", this.notes);
            this.person = new PersonSummary(row);
            // Cohabitees are copied after all the binding, matched against this address's ID as it
            // stands once the row is loaded.
            this.copyLinkedCohabitees(cohabitees);
            this.ClearChangeFlag();
        }

        /// <summary>
        /// Extends the base reset to this class's own five attributes. The person type, person and
        /// cohabitees are not touched.
        /// </summary>
        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();
            this.startDate.ClearChangeFlag();
            this.endDate.ClearChangeFlag();
            this.residenceID.ClearChangeFlag();
            this.addressType.ClearChangeFlag();
            this.notes.ClearChangeFlag();
        }

        /// <summary>
        /// Rolls back the base fields, then each residence attribute, in the same set that
        /// ClearChangeFlag covers.
        /// </summary>
        public override void UndoChanges()
        {
            base.UndoChanges();
            this.startDate.UndoChanges();
            this.endDate.UndoChanges();
            this.residenceID.UndoChanges();
            this.addressType.UndoChanges();
            this.notes.UndoChanges();
        }

        /// <summary>
        /// Assign does not copy residenceID, so the duplicate keeps a freshly constructed residence
        /// id. It also gets a new address id and is marked New.
        /// </summary>
        public static PersonAddress DuplicateAddress(Address source)
        {
            PersonAddress duplicate = new PersonAddress();
            duplicate.Assign(source);
            duplicate.ID = Address.GetNextAddressId();
            duplicate.State = AddressState.New;
            return duplicate;
        }

        /// <summary>
        /// Each value is copied together with its IsNull flag, so blank fields stay blank. The
        /// valid-values delegate is copied directly and the field is written, not the property, so
        /// the PersonType switch does not run. A source that is not a PersonAddress only copies the
        /// base address part.
        /// </summary>
        public override void Assign(Address address)
        {
            if (address is PersonAddress)
            {
                PersonAddress personAddress = (PersonAddress)address;
                this.startDate.Value = personAddress.startDate.Value;
                this.startDate.IsNull = personAddress.startDate.IsNull;
                this.endDate.Value = personAddress.endDate.Value;
                this.endDate.IsNull = personAddress.endDate.IsNull;
                this.addressType.Value = personAddress.addressType.Value;
                this.addressType.IsNull = personAddress.addressType.IsNull;
                this.addressType.ValidValuesDelegate = personAddress.addressType.ValidValuesDelegate;
                this.notes.Value = personAddress.notes.Value;
                this.notes.IsNull = personAddress.notes.IsNull;
                this.personType = personAddress.personType;
            }
            base.Assign(address);
        }

        public IntegerAttribute ResidenceIDAttribute
        {
            get
            {
                return this.residenceID;
            }
        }
        public DateTimeAttribute StartDateAttribute
        {
            get
            {
                return this.startDate;
            }
        }
        public DateTimeAttribute EndDateAttribute
        {
            get
            {
                return this.endDate;
            }
        }
        public EntityAttribute AddressTypeAttribute
        {
            get
            {
                return this.addressType;
            }
        }
        public StringAttribute NotesAttribute
        {
            get
            {
                return this.notes;
            }
        }
        public int ResidenceID
        {
            get
            {
                return this.residenceID.Value;
            }
            set
            {
                this.residenceID.Value = value;
            }
        }
        public DateTime StartDate
        {
            get
            {
                return this.startDate.Value;
            }
            set
            {
                this.startDate.Value = value;
            }
        }
        public DateTime EndDate
        {
            get
            {
                return this.endDate.Value;
            }
            set
            {
                this.endDate.Value = value;
            }
        }
        public AddressType AddressType
        {
            get
            {
                return this.addressType.Value as AddressType;
            }
            set
            {
                this.addressType.Value = value;
            }
        }
        public string Notes
        {
            get
            {
                return this.notes.Value;
            }
            set
            {
                this.notes.Value = value;
            }
        }
        public PersonType PersonType
        {
            get
            {
                return this.personType;
            }
            set
            {
                this.personType = value;
                // Each listed person type points the address type at its own PersonCache list. Any
                // other value leaves the previous delegate in place.
                switch (this.PersonType)
                {
                    case PersonType.Student:
                        {
                            this.addressType.ValidValuesDelegate = new AbstractCollectionReference(PersonCache.GetAddressTypesforStudent);
                            break;
                        }
                    case PersonType.BillPayer:
                        {
                            this.addressType.ValidValuesDelegate = new AbstractCollectionReference(PersonCache.GetAddressTypesforBillPayer);
                            break;
                        }
                    case PersonType.Agent:
                        {
                            this.addressType.ValidValuesDelegate = new AbstractCollectionReference(PersonCache.GetAddressTypesforAgent);
                            break;
                        }
                    case PersonType.Contact:
                        {
                            this.addressType.ValidValuesDelegate = new AbstractCollectionReference(PersonCache.GetAddressTypesforContact);
                            break;
                        }
                    case PersonType.Staff:
                        {
                            this.addressType.ValidValuesDelegate = new AbstractCollectionReference(PersonCache.GetAddressTypesforStaff);
                            break;
                        }
                }
            }
        }
        public PersonSummary Person
        {
            get
            {
                return this.person;
            }
            set
            {
                this.person = value;
            }
        }
        public Cohabitees Cohabitees
        {
            get
            {
                return this.cohabitees;
            }
            set
            {
                this.cohabitees = value;
            }
        }

        /// <summary>
        /// Replaces the current list with new Cohabitee objects filled by Assign, taking only those
        /// whose AddressId equals this address's ID. The caller's instances are not placed in this
        /// list.
        /// </summary>
        private void copyLinkedCohabitees(Cohabitees cohabitees)
        {
            this.Cohabitees.Clear();
            foreach (Cohabitee sourceCohabitee in cohabitees)
            {
                if (sourceCohabitee.AddressId == this.ID)
                {
                    Cohabitee cohabitee = new Cohabitee();
                    cohabitee.Assign(sourceCohabitee);
                    this.Cohabitees.Add(cohabitee);
                }
            }
        }

        private bool startDateValidator()
        {
            // A hidden start date is never reported as blank.
            if (this.StartDateAttribute.Visible && this.StartDateAttribute.IsNull)
            {
                this.StartDateAttribute.ValidationFailureDescription = "Start Date cannot be blank";
                return false;
            }
            return true;
        }

        private bool endDateValidator()
        {
            // A blank end date passes, and so does an end equal to the start. For example, an end
            // one day before the start fails, while the same day passes.
            if (this.EndDateAttribute.Visible && (!this.EndDateAttribute.IsNull && (this.StartDate > this.EndDate)))
            {
                this.EndDateAttribute.ValidationFailureDescription = "End Date must be greater than the Start Date";
                return false;
            }
            return true;
        }

        private bool addressTypeValidator()
        {
            // The message is reset on each run, so an earlier failure text does not remain once a
            // type is chosen.
            this.addressType.ValidationFailureDescription = "";
            if (this.AddressType == null)
            {
                this.addressType.ValidationFailureDescription = "Address type cannot be empty";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inclusive at both ends. A blank start or end leaves that side open, so an address with
        /// both blank is current on every date.
        /// </summary>
        public bool IsCurrent(DateTime effectiveDate)
        {
            return ((this.StartDateAttribute.IsNull || (this.StartDate <= effectiveDate)) && (this.EndDateAttribute.IsNull || (this.EndDate >= effectiveDate)));
        }

        public bool IsFuture(DateTime effectiveDate)
        {
            return (!this.StartDateAttribute.IsNull && (this.StartDate > effectiveDate));
        }

        public bool IsPast(DateTime effectiveDate)
        {
            return (!this.EndDateAttribute.IsNull && (this.EndDate < effectiveDate));
        }

        /// <summary>
        /// Current is tested before Future. For example, a start after the effective date fails
        /// IsCurrent and passes IsFuture, giving Future. Anything that is neither counts as Past.
        /// </summary>
        public ResidencyState GetResidencyState(DateTime effectiveDate)
        {
            if (this.IsCurrent(effectiveDate))
            {
                return ResidencyState.Current;
            }
            if (this.IsFuture(effectiveDate))
            {
                return ResidencyState.Future;
            }
            return ResidencyState.Past;
        }

        /// <summary>
        /// A base state other than Unchanged wins. Otherwise an edit to the start date, end date,
        /// type or notes gives New when ResidenceID is 0 or less, and Updated when it is positive.
        /// A change to residenceID alone does not alter the state.
        /// </summary>
        public override AddressState State
        {
            get
            {
                AddressState state = base.State;
                if (state == AddressState.Unchanged)
                {
                    if (((this.startDate.Changed() || this.endDate.Changed()) || this.addressType.Changed()) || this.notes.Changed())
                    {
                        if (this.ResidenceID <= 0)
                        {
                            state = AddressState.New;
                        }
                        else
                        {
                            state = AddressState.Updated;
                        }
                    }
                }
                return state;
            }
            set
            {
                base.State = value;
            }
        }

        public void BuildResidencySaveXML(DatabaseXMLParameter xmlParameter)
        {
            // A row is written for a new residence whose id was changed, for any edit to the
            // dates, type or notes, or for a deleted address.
            if ((this.ResidenceIDAttribute.Changed() && (this.ResidenceID <= 0)) || (((((this.startDate.Changed() || this.endDate.Changed()) || this.addressType.Changed()) || this.notes.Changed()) || (this.State == AddressState.Deleted))))
            {
                object[] values = new object[8];
                values[0] = this.Person.ID;
                values[1] = this.ResidenceID;
                values[2] = this.ID;
                // A missing address type is sent as 0.
                values[3] = (this.AddressType != null) ? this.AddressType.ID : 0;
                values[4] = this.StartDate.ToString("yyyy-MM-dd");
                // The start date is sent without a time, while the end date carries hours and
                // minutes. A blank end date is sent as an empty string.
                values[5] = this.EndDateAttribute.IsNull ? "" : this.EndDate.ToString("yyyy-MM-dd HH:mm");
                // A residence id of 0 or less is always sent as "I", whatever the address state
                // is.
                values[6] = (this.ResidenceID <= 0) ? "I" : this.StateToString();
                values[7] = this.Notes;
                xmlParameter.AppendData(values);
            }
        }

        /// <summary>
        /// Each cohabitee appends its own rows to the same parameter, after any residency row.
        /// </summary>
        public void BuildResidenceCohabiteesSaveXML(DatabaseXMLParameter xmlParameter)
        {
            foreach (Cohabitee cohabitee in this.Cohabitees)
            {
                cohabitee.BuildCohabiteeSaveXML(xmlParameter);
            }
        }

        /// <summary>
        /// These names match the positions in the values array built by BuildResidencySaveXML, so
        /// both must change together.
        /// </summary>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] { "person_id", "residence_id", "address_id", "type", "start_date", "end_date", "status", "notes" };
        }

        public override void SetReadOnly()
        {
            // Makes every attribute read-only through the base attribute set.
            base.Attributes.SetAllReadOnly(true);
        }

        /// <summary>
        /// If either side lacks an address type, the result is 1. Otherwise addresses sort by type
        /// code, ignoring case, then by start date in ascending order. For example, with equal
        /// codes, an earlier start on this side returns -1.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            PersonAddress first = this;
            PersonAddress other = obj as PersonAddress;
            if ((first.AddressType == null) || (other.AddressType == null))
            {
                return 1;
            }
            int result = string.Compare(first.AddressType.Code, other.AddressType.Code, true);
            if (result != 0)
            {
                return result;
            }
            if (first.StartDate == other.StartDate)
            {
                return 0;
            }
            if (first.StartDate >= other.StartDate)
            {
                return 1;
            }
            return -1;
        }
    }
}
