/*
 * Holds one event type's settings as a set of attribute objects, each tied to the current
 * information year, and exposes every setting both as its attribute object and as a plain typed
 * value. The DataRow constructor first runs the default constructor, which builds the attribute
 * collection and sets the display labels. It then binds each column into its attribute and clears
 * the change flags. Changed, UndoChanges and ClearChangeFlags all walk that same collection, and
 * Validate hands the whole object to AbstractAttribute.Valid. Derived flags classify the type by
 * its concurrency rule letter or its code, and comparison orders instances by display order alone,
 * which EventTypes.Sort depends on.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Event Type Information
    /// </summary>
    public class EventType: IIDCodeDescriptionEntity, System.IComparable
    {
        #region Private Members
        // Collection of value attributes
        private AttributesCollection attributes;

        // Members for public properties
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.CurrentInformationYear);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.CurrentInformationYear);
        private StringAttribute description = new StringAttribute(1, 32, InformationDomainEnum.CurrentInformationYear);
        private IntegerAttribute colourNum = new IntegerAttribute(0, int.MaxValue, InformationDomainEnum.CurrentInformationYear);
        /// <summary>
        /// concurrencyRule is created with 1 and 1, and NonConcurrent and Contiguous compare its
        /// whole value against the single letters N and C.
        /// </summary>
        private StringAttribute concurrencyRule = new StringAttribute(1, 1, InformationDomainEnum.CurrentInformationYear);
        private BoolAttribute allowDefaultTime = new BoolAttribute(InformationDomainEnum.CurrentInformationYear);
        private BoolAttribute system = new BoolAttribute(InformationDomainEnum.CurrentInformationYear);
        private DoubleAttribute defaultDuration = new DoubleAttribute(InformationDomainEnum.CurrentInformationYear);
        private BoolAttribute allowMultiple = new BoolAttribute(InformationDomainEnum.CurrentInformationYear);
        private StringAttribute defaultRegStatus = new StringAttribute(0, 36, InformationDomainEnum.CurrentInformationYear);
        private StringAttribute defaultTTStatus = new StringAttribute(0, 1, InformationDomainEnum.CurrentInformationYear);
        private StringAttribute defaultSiteStatus = new StringAttribute(0, 1, InformationDomainEnum.CurrentInformationYear);
        private IntegerAttribute displayOrder = new IntegerAttribute(InformationDomainEnum.CurrentInformationYear);
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public EventType()
        {
            // The collection is built from this instance before any label is set; Changed,
            // UndoChanges and ClearChangeFlags only iterate this collection, so an attribute takes
            // part in change tracking only if it is reachable through it.
            attributes = new AttributesCollection(this);

            // Because the DataRow constructor chains here with this(), every loaded instance also
            // gets these labels.
            id.Description = "Event Type ID";
            code.Description = "Event Type Code";
            description.Description = "Event Type Description";
            colourNum.Description = "Colour";
            concurrencyRule.Description = "Concurrency Rule";
            allowDefaultTime.Description = "Allow Default Event Time";
            system.Description = "System Flag";
            defaultDuration.Description = "Default Event Duration";
            allowMultiple.Description = "Allow Multiple Events";
            defaultRegStatus.Description = "Default Registration Status";
            defaultTTStatus.Description = "Default Timetable Status";
            defaultSiteStatus.Description = "Default School State";
            displayOrder.Description = "Display Order";
        }

        /// <summary>
        /// Load Event Type details for a provided data row.
        /// </summary>
        /// <param name="row"></param>
        public EventType( DataRow row ): this()
        {
            // Column names are matched exactly as written here; only code and description pass the
            // extra "-" argument to the binder.
            SqlBinding.BindAttribute(row, "event_type_id", id);
            SqlBinding.BindAttribute(row, "code", code, "-");
            SqlBinding.BindAttribute(row, "description", description, "-");
            SqlBinding.BindAttribute(row, "colour", colourNum);
            SqlBinding.BindAttribute(row, "concurency_rule", concurrencyRule);
            SqlBinding.BindAttribute(row, "system", system);
            SqlBinding.BindAttribute(row, "allow_default_time", allowDefaultTime);
            SqlBinding.BindAttribute(row, "default_duration", defaultDuration);
            SqlBinding.BindAttribute(row, "allow_multiple", allowMultiple);
            SqlBinding.BindAttribute(row, "default_reg_status", defaultRegStatus);
            SqlBinding.BindAttribute(row, "default_tt_status", defaultTTStatus);
            SqlBinding.BindAttribute(row, "default_site_status", defaultSiteStatus);
            SqlBinding.BindAttribute( row, "display_order", displayOrder );

            // Runs after every binding, so the values just read from the row are not reported as
            // changes by Changed.
            ClearChangeFlags();
        }

        /// <summary>
        /// Has this object been changed since it was loaded from the database?
        /// </summary>
        /// <returns></returns>
        public bool Changed()
        {
            // Stops at the first attribute that reports a change; an empty collection yields
            // false.
            foreach (AbstractAttribute attribute in attributes)
            {
                if (attribute.Changed()) return true;
            }
            return false;
        }

        /// <summary>
        /// validate this object
        /// </summary>
        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();
            // Results come back only through the errors list passed in, so callers test its
            // contents to see whether the object passed.
            AbstractAttribute.Valid(this, errors);
            return errors;
        }

        /// <summary>
        /// Undo any changes made since this object was created/loaded
        /// </summary>
        public void UndoChanges()
        {
            // Iterates through the Attributes property, which returns the same collection that
            // Changed walks directly.
            foreach (AbstractAttribute a in Attributes) a.UndoChanges();
        }

        /// <summary>
        /// Marks every attribute as unchanged; the DataRow constructor calls it after binding.
        /// </summary>
        public void ClearChangeFlags()
        {
            foreach (AbstractAttribute a in Attributes) a.ClearChangeFlag();
        }

        #region Public Properties

        /// <summary>
        /// The ...Attribute properties hand out the attribute objects themselves, so callers can
        /// reach attribute state such as IsNull, which EventTypes.Add checks on
        /// DisplayOrderAttribute.
        /// </summary>
        public IntegerAttribute IDAttribute
        {
            get { return id; }
        }

        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        public StringAttribute CodeAttribute
        {
            get { return code; }
        }

        public StringAttribute ConcurrencyRuleAttribute
        {
            get { return concurrencyRule; }
        }

        public BoolAttribute AllowDefaultTimeAttribute
        {
            get { return allowDefaultTime; }
        }

        public BoolAttribute SystemAttribute
        {
            get { return system; }
        }

        public IntegerAttribute DisplayOrderAttribute
        {
            get { return displayOrder; }
        }

        public DoubleAttribute DefaultDurationAttribute
        {
            get { return defaultDuration; }
        }

        public BoolAttribute AllowMultipleAttribute
        {
            get { return allowMultiple; }
        }

        public StringAttribute DefaultRegStatusAttribute
        {
            get { return defaultRegStatus; }
        }

        public StringAttribute DefaultTTStatusAttribute
        {
            get { return defaultTTStatus; }
        }

        public StringAttribute DefaultSiteStatusAttribute
        {
            get { return defaultSiteStatus; }
        }

        /// <summary>
        /// The typed properties read and write the Value of the matching attribute, so a setter
        /// here goes through the same attribute that Changed and UndoChanges examine.
        /// </summary>
        public int ID
        {
            get { return this.id.Value; }
            set { this.id.Value = value; }
        }

        public string Description
        {
            get { return this.description.Value; }
            set { this.description.Value = value; }
        }

        public string Code
        {
            get { return this.code.Value; }
            set { this.code.Value = value; }
        }

        public string ConcurrencyRule
        {
            get { return concurrencyRule.Value; }
            set { concurrencyRule.Value = value; }
        }

        public bool AllowDefaultTime
        {
            get { return allowDefaultTime.Value; }
            set { allowDefaultTime.Value = value; }
        }

        public bool SystemFlag
        {
            get { return system.Value; }
            set { system.Value = value; }
        }

        /// <summary>
        /// CompareTo sorts by this value; EventTypes.Add sets it to the collection count when the
        /// attribute is null, so a new item sorts last.
        /// </summary>
        public int DisplayOrder
        {
            get { return displayOrder.Value; }
            set { displayOrder.Value = value; }
        }

        public double DefaultDuration
        {
            get { return defaultDuration.Value; }
            set { defaultDuration.Value = value; }
        }
        public bool AllowMultiple
        {
            get { return allowMultiple.Value; }
            set { allowMultiple.Value = value; }
        }
        public string DefaultRegStatus
        {
            get { return defaultRegStatus.Value; }
            set { defaultRegStatus.Value = value; }
        }
        public string DefaultTTStatus
        {
            get { return defaultTTStatus.Value; }
            set { defaultTTStatus.Value = value; }
        }
        public string DefaultSiteStatus
        {
            get { return defaultSiteStatus.Value; }
            set { defaultSiteStatus.Value = value; }
        }
        /// <summary>
        /// True for "N" or "n"; Contiguous does the same for C, so at most one of the two is true
        /// and any other rule makes both false.
        /// </summary>
        public bool NonConcurrent
        {
            get { return 0 == String.Compare(ConcurrencyRule, "N", true); }
        }
        public bool Contiguous
        {
            get { return 0 == String.Compare(ConcurrencyRule, "C", true); }
        }
        /// <summary>
        /// Case-insensitive match of Code against six codes: AcadYear, AttYear, PublicHol,
        /// Half-Term, Holiday and Term; any other code, such as Inset, gives false.
        /// </summary>
        public bool AllDayOnlyEvent
        {
            get
            {
                return String.Compare(Code, EventTypes.AcadYear, true) == 0 ||
                String.Compare(Code, EventTypes.AttYear, true) == 0 ||
                String.Compare(Code, EventTypes.BankHoliday, true) == 0 ||
                String.Compare(Code, EventTypes.HalfTerm, true) == 0 ||
                String.Compare(Code, EventTypes.Holiday, true) == 0 ||
                0 == String.Compare(Code, EventTypes.Term, true);
            }
        }
        /// <summary>
        /// PublicHol appears here and in AllDayOnlyEvent, so a bank holiday type is both
        /// all-day-only and one-day-only, while Inset is only one-day-only.
        /// </summary>
        public bool OneDayOnlyEvent
        {
            get
            {
                return String.Compare(Code, EventTypes.BankHoliday, true) == 0 ||
                0 == String.Compare(Code, EventTypes.Inset, true);
            }
        }

        /// <summary>
        /// Object to string returns a default value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Description;
        }

        public AttributesCollection Attributes
        {
            get { return attributes; }
        }

        #endregion

        #region IIDCodeDescriptionEntity members

        /// <summary>
        /// Through the interface, ID and Code are read-only while Description stays writable, each
        /// forwarding to the public property.
        /// </summary>
        int IIDCodeDescriptionEntity.ID
        {
            get { return ID; }
        }

        string IIDCodeDescriptionEntity.Code
        {
            get { return Code; }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get { return Description; }
            set { Description = value; }
        }

        #endregion

        #region IComparable members

        /// <summary>
        /// Orders by DisplayOrder only; equal orders return 0 whatever the code or description, so
        /// ties have no defined order after EventTypes.Sort. The argument is cast with as and must
        /// be an EventType.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            EventType et = obj as EventType;
            if( DisplayOrder < et.DisplayOrder ) return -1;
            if( DisplayOrder > et.DisplayOrder ) return 1;
            return 0;
        }
        #endregion
    }
}
