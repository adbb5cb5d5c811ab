/*
 * Extends a date range with an event instance ID, a description and a narrative, all read from the
 * same database row as the base range. Description prefers the narrative whenever the narrative is
 * non-null. Assigning to Description always writes the description attribute only.
 * setInformationDomain is overridden so that changing the domain reaches the three attributes
 * declared here as well as the base ones.
 */
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Extends the date range, to include a description.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, Description={Description}")]
    public class NamedDateRange : DateRange
    {
        protected IntegerAttribute eventInstanceID = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
        protected StringAttribute description = new StringAttribute(true, InformationDomainEnum.DinnerMoney);
        protected StringAttribute narrative = new StringAttribute(0, 60, InformationDomainEnum.DinnerMoney);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NamedDateRange() : base(InformationDomainEnum.DinnerMoney) {}

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        public NamedDateRange(DataRow dataRow) : this()
        {
            // populate is virtual, so a subclass override runs here too. Term calls populate
            // itself only in its own row constructor, which chains to the default constructor and
            // not to this one.
            populate(dataRow);
        }

        /// <summary>
        /// Event Instances ID Attribute.
        /// </summary>
        public IntegerAttribute EventInstanceIDAttribute
        {
            get { return eventInstanceID; }
        }

        /// <summary>
        /// Description Attribute.
        /// </summary>
        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        /// <summary>
        /// Narrative Attribute.
        /// </summary>
        public StringAttribute NarrativeAttribute
        {
            get { return narrative; }
        }

        /// <summary>
        /// Event Instances ID.
        /// </summary>
        public int EventInstanceID
        {
            get { return eventInstanceID.Value; }
        }

        /// <summary>
        /// Description.
        /// </summary>
        public string Description
        {
            // Example: with the narrative "Half term" and the description "Autumn", this returns
            // "Half term". Setting Description to "X" changes the result only while the narrative
            // is null.
            get { return narrative.IsNull ? description.Value : narrative.Value; }

            set { description.Value = value; }
        }

        /// <summary>
        /// Narrative.
        /// </summary>
        public string Narrative {
            get { return narrative.Value; }

            set { narrative.Value = value; }
        }

        protected override void setInformationDomain(InformationDomainEnum domain)
        {
            base.setInformationDomain(domain);
            // Without these three lines, the attributes declared in this class would keep the
            // domain given at construction.
            eventInstanceID.InformationDomain = domain;
            description.InformationDomain = domain;
            narrative.InformationDomain = domain;
        }

        protected override void populate(DataRow dataRow)
        {
            // The base populate binds its own columns before the three columns specific to this
            // class.
            base.populate(dataRow);
            SqlBinding.BindAttribute(dataRow, "event_instance_id", eventInstanceID);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "narrative", narrative);
        }
    }
}
