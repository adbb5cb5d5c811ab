using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// AbstractLookupType is the base class for all types of lookup type e.g.
    /// domain lookup type and curriculum lookup type
    /// </summary>
    public abstract class AbstractLookupType : IIDEntity, IValidateable
    {
        /// <summary>
        /// the container of validation errors.
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();


        /// <summary>
        /// the lookup type ID
        /// </summary>
        protected IntegerAttribute    lookupTypeID    = new IntegerAttribute(0, InformationDomainEnum.INVALID);
        /// <summary>
        /// the lookup area
        /// </summary>
        protected EntityAttribute     lookupArea = new EntityAttribute(true, InformationDomainEnum.INVALID, new AbstractCollectionReference(LookupMaintenanceCache.GetLookupAreas));
        /// <summary>
        /// the lookup mode
        /// </summary>
        protected EntityAttribute     lookupMode = new EntityAttribute(true, InformationDomainEnum.INVALID, new AbstractCollectionReference(LookupMaintenanceCache.GetLookupModes));
        /// <summary>
        /// the code
        /// </summary>
        protected StringAttribute     code       = new StringAttribute(true, InformationDomainEnum.INVALID);
        /// <summary>
        /// the description
        /// </summary>
        protected StringAttribute     description= new StringAttribute(1, 32, InformationDomainEnum.INVALID);

        /// <summary>
        /// Constructor
        /// </summary>
        protected AbstractLookupType() { }

        /// <summary>
        /// LookupTypeId attribute of this domain lookup type
        /// </summary>
        public IntegerAttribute LookupTypeIDAttribute { get { return lookupTypeID; } }
        /// <summary>
        /// lookup area
        /// </summary>
        public EntityAttribute  LookupAreaAttribute  { get { return lookupArea; } }
        /// <summary>
        /// lookup mode
        /// </summary>
        public EntityAttribute  LookupModeAttribute  { get { return lookupMode; } }
        /// <summary>
        /// code
        /// </summary>
        public StringAttribute  CodeAttribute        { get { return code; } }
        /// <summary>
        /// description
        /// </summary>
        public StringAttribute  DescriptionAttribute { get { return description; } }

        /// <summary>
        /// lookup type ID
        /// </summary>
        public Int32            LookupTypeID         { get { return lookupTypeID.Value; } }
        /// <summary>
        /// Lookup area usage
        /// </summary>
        public LookupArea       LookupArea           { get { return lookupArea.Value as LookupArea; } set { lookupArea.Value = value; } }
        /// <summary>
        /// Lookup mode
        /// </summary>
        public LookupMode       LookupMode           { get { return lookupMode.Value as LookupMode; } set { lookupMode.Value = value; } }
        /// <summary>
        /// domain type code
        /// </summary>
        public String           Code                 { get { return code.Value; } set { code.Value = value; } }
        /// <summary>
        /// displayed description
        /// </summary>
        public String           Description          { get { return description.Value; } set { description.Value = value; } }

        /// <summary>
        /// true if the user can change the this type's Description.
        /// </summary>
        public virtual Boolean CanChangeTypeDescription
        {
            get
            {
                // every permission flag in this class defaults to false. A derived lookup type
                // allows no edits until it overrides the flags it needs.
                return false;
            }
            
        }

        /// <summary>
        /// true if the user can add or delete values
        /// </summary>
        public virtual Boolean CanAddDeleteValue
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// true if the user can change the value's Code.
        /// </summary>
        public virtual Boolean CanChangeValueCode
        {
            get
            {

                return false;
            }
        }
        /// <summary>
        /// true if the user can change the value's Description.
        /// </summary>
        public virtual Boolean CanChangeValueDescription
        {
            get
            {

                return false;
            }
        }
        /// <summary>
        /// true if the user can change the value's Category.
        /// </summary>
        public virtual Boolean CanChangeValueCategory
        {
            get
            {

                return false;
            }
        }
        /// <summary>
        /// true if the user can change the value's Active state.
        /// </summary>
        public virtual Boolean CanChangeValueActive
        {
            get
            {

                return false;
            }
        }
        /// <summary>
        /// true if the user can change the value's Display Order.
        /// </summary>
        public virtual Boolean CanChangeValueDisplayOrder
        {
            get
            {

                return false;
            }
        }

        /// <summary>
        /// true if the selection includes a category id
        /// </summary>
        public virtual Boolean RequiresValueCategory
        {
            get
            {

                return false;
            }
        }
        /// <summary>
        /// the numbered category requirements follow the same rule as RequiresValueCategory: false
        /// unless a derived type overrides them.
        /// </summary>
        public virtual Boolean RequiresValueCategory2
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory3
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory4
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory5
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory6
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory7
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory8
        {
            get
            {

                return false;
            }
        }

        public virtual Boolean RequiresValueCategory9
        {
            get
            {

                return false;
            }
        }



        /// <summary>
        /// true if the value requires an active state.
        /// </summary>
        public virtual Boolean RequiresValueActive
        {
            get
            {

                return false;
            }
        }

        /// <summary>
        /// the singular description of the category for use by the gui.
        /// </summary>
        public virtual String CategoryText
        {
            get
            {
                // default labels for the gui. A derived type that overrides this should also
                // override CategoriesText so that the singular and plural labels match.
                return "Category";
            }
        }

        /// <summary>
        /// the plural description of the category for use by the gui.
        /// </summary>
        public virtual String CategoriesText
        {
            get
            {
                return "Categories";
            }
        }
        /// <summary>
        /// lookup area Code
        /// </summary>
        protected String getLookupAreaCode()
        {
            // returns an empty string rather than null when no area is set, so callers can compare
            // or concatenate without a null check.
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

        /// <summary>
        /// each derived type decides which columns of the row it reads.
        /// </summary>
        public abstract void Populate(DataRow dataRow);

        /// <summary>
        /// Check the validity of this entity.
        /// </summary>
        /// <returns>true if all subordinate AbstractAttribute-derived instances are well formed.</returns>
        public Boolean Valid()
        {
            // cleared first, so errors from an earlier call do not carry over and the count
            // reflects only this check.
            ValidationErrors.Clear();

            // collects the attribute problems of this instance into ValidationErrors.
            AbstractAttribute.Valid(this, ValidationErrors);

            // the entity is valid exactly when this check added no errors.
            return (ValidationErrors.Count == 0);
        }

        ///<summary>
        /// returns wheather or not a value has been changed
        /// </summary>
        /// <returns>true if a value has been changed</returns>
        public Boolean Changed()
        {
            return AbstractAttribute.Changed(this);
        }
        /// <summary>
        /// remove all changed markers from this object and all attributes
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// undoes all changes to the values of this instance.
        /// </summary>
        public virtual void UndoChanges()
        {
            // virtual, so a derived type that keeps state outside its attributes can undo that
            // state as well.
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// Returns the description of the lookup type
        /// </summary>
        /// <returns>the description string</returns>
        public override string ToString()
        {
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

        /// <summary>
        /// overload that loads from a set of tables rather than one row. Each derived type decides
        /// which tables it reads and how it uses processReadOnly.
        /// </summary>
        public abstract void Populate(DataTableCollection dataTables, Boolean processReadOnly);

        public abstract String GetLookupValuesSaveXMLContent();
    }
}
