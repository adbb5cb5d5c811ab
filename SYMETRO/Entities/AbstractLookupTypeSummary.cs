using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// summary for the domain lookup
    /// </summary>
    public abstract class AbstractLookupTypeSummary : IIDEntity
    {
        /// <summary>
        /// the list of validation errors
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();


        /// <summary>
        /// the lookup type ID
        /// </summary>
        protected IntegerAttribute lookupTypeID = new IntegerAttribute(0, InformationDomainEnum.INVALID);
        /// <summary>
        /// the lookup area
        /// </summary>
        protected EntityAttribute lookupArea = new EntityAttribute(true, InformationDomainEnum.INVALID, new AbstractCollectionReference(LookupMaintenanceCache.GetLookupAreas));
        /// <summary>
        /// the lookup mode
        /// </summary>
        protected EntityAttribute lookupMode = new EntityAttribute(true, InformationDomainEnum.INVALID, new AbstractCollectionReference(LookupMaintenanceCache.GetLookupModes));
        /// <summary>
        /// the code
        /// </summary>
        protected StringAttribute code = new StringAttribute(true, InformationDomainEnum.INVALID);
        /// <summary>
        /// the description
        /// </summary>
        protected StringAttribute description = new StringAttribute(1, 32, InformationDomainEnum.INVALID);

        /// <summary>
        /// Constructor
        /// </summary>
        protected AbstractLookupTypeSummary() { }

        /// <summary>
        /// LookupTypeId attribute of this domain lookup type
        /// </summary>
        public IntegerAttribute LookupTypeIDAttribute { get { return lookupTypeID; } }
        /// <summary>
        /// lookup area
        /// </summary>
        public EntityAttribute LookupAreaAttribute { get { return lookupArea; } }
        /// <summary>
        /// lookup mode
        /// </summary>
        public EntityAttribute LookupModeAttribute { get { return lookupMode; } }
        /// <summary>
        /// code
        /// </summary>
        public StringAttribute CodeAttribute { get { return code; } }
        /// <summary>
        /// description
        /// </summary>
        public StringAttribute DescriptionAttribute { get { return description; } }

        /// <summary>
        /// lookup type ID
        /// </summary>
        public Int32 LookupTypeID { get { return lookupTypeID.Value; } }
        /// <summary>
        /// Lookup area usage
        /// </summary>
        public LookupArea LookupArea { get { return lookupArea.Value as LookupArea; } set { lookupArea.Value = value; } }
        /// <summary>
        /// Lookup mode
        /// </summary>
        public LookupMode LookupMode { get { return lookupMode.Value as LookupMode; } set { lookupMode.Value = value; } }
        /// <summary>
        /// domain type code
        /// </summary>
        public String Code { get { return code.Value; } set { code.Value = value; } }
        /// <summary>
        /// displayed description
        /// </summary>
        public String Description { get { return description.Value; } set { description.Value = value; } }


        #region Protected Methods
        /// <summary>
        /// lookup area Code
        /// </summary>
        protected String getLookupAreaCode()
        {
            // returns an empty string rather than null when no area is set, so callers need no
            // null check.
            if (lookupArea.Value != null)
                return lookupArea.Value.Code;
            else
                return "";
        }

        /// <summary>
        /// lookup mode Code
        /// </summary>
        protected String getLookupModeCode()
        {
            // returns an empty string rather than null when no mode is set.
            if (lookupMode.Value != null)
                return lookupMode.Value.Code;
            else
                return "";
        }
        #endregion
        #region Public Methods and properties (Interface and derived classes)

        /// <summary>
        /// checks if this is a statutory static, or a statutory data type.
        /// </summary>
        public Boolean IsStatutory
        {
            get
            {
                // false when no mode is set, without throwing. Otherwise true only for the three
                // statutory mode codes.
                return lookupMode.Value != null
                            &&
                       ((lookupMode.Value.Code == LookupMode.STATUTORY_CATEGORY_CODE)
                                    ||
                        (lookupMode.Value.Code == LookupMode.STATUTORY_CATEGORY_FIXED_CODE)
                                    ||
                        (lookupMode.Value.Code == LookupMode.STATUTORY_FIXED_CODE));
            }
        }

        /// <summary>
        /// force the derived class to define its creation from a database row.
        /// </summary>
        /// <param name="dataRow">a db table row as defined by the particular implementation.</param>
        public abstract void Populate(DataRow dataRow);

        #endregion

        /// <summary>
        /// Returns the description of the lookup type
        /// </summary>
        /// <returns>the description string</returns>
        public override string ToString()
        {
            // the description is the display text for lists and grids.
            return Description;
        }

        /// <summary>
        /// explicit implementation, so callers using IIDEntity see the same text as Description.
        /// </summary>
        string IIDEntity.Description
        {
            get
            {
                return Description;
            }
        }

        int IIDEntity.ID
        {
            get
            {
                // through IIDEntity, the ID is the lookup type ID.
                return LookupTypeID;
            }
            // the assigned value is discarded, so the ID cannot be changed through IIDEntity.
            set
            {
            }
        }
    }
}
