using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// AbstractDataLookup holds the definition for lookup entities whose values are kept in attributes,
    /// so that they can be bound to database rows.
    /// </summary>
    public abstract class AbstractDataLookup : IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity
    {
        /// <summary>
        /// the ID of this instance.
        /// </summary>
        protected IntegerAttribute id          = new IntegerAttribute( 0, Int32.MaxValue, InformationDomainEnum.INVALID );
        /// <summary>
        /// the code of this instance.
        /// </summary>
        protected StringAttribute  code        = new StringAttribute ( 0, 60, InformationDomainEnum.INVALID );
        /// <summary>
        /// the description of this instance.
        /// </summary>
        protected StringAttribute  description = new StringAttribute ( 0, 100, InformationDomainEnum.INVALID );
        /// <summary>
        /// the active status of this instance.
        /// </summary>
        protected BoolAttribute    active      = new BoolAttribute   ( InformationDomainEnum.INVALID );

        /// <summary>
        /// Constructor
        /// </summary>
        protected AbstractDataLookup()
        {
        }

        /// <summary>
        /// ID attribute.
        /// </summary>
        public IntegerAttribute IDAttribute          { get { return id; } }
        /// <summary>
        /// Code attribute.
        /// </summary>
        public StringAttribute  CodeAttribute        { get { return code; } }
        /// <summary>
        /// Description attribute.
        /// </summary>
        public StringAttribute  DescriptionAttribute { get { return description; } }
        /// <summary>
        /// Active attribute.
        /// </summary>
        public BoolAttribute    ActiveAttribute      { get { return active; } }

        /// <summary>
        /// Gets and sets the Id value for this record.
        /// </summary>
        public Int32   ID          { get { return id.Value; } set { id.Value = value; } }
        /// <summary>
        /// Gets and sets the Code value for this record.
        /// </summary>
        public String  Code        { get { return code.Value; } set { code.Value = value; } }
        /// <summary>
        /// Gets and sets the Description value for this record.
        /// </summary>
        public String  Description { get { return description.Value; } set { description.Value = value; } }
        /// <summary>
        /// Gets and sets the Active status of this record.
        /// </summary>
        public Boolean Active      { get { return active.Value; } set { active.Value = value; } }

        /// <summary>
        /// Override method returns a displayable version of this instance.
        /// </summary>
        /// <returns>the description.</returns>
        public override string ToString()
        {
            // The description is the display text, so a list bound to these entities shows the
            // description rather than the code or the ID.
            return Description;
        }
    }
}
