using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// AbstractLookup holds the abstract definition for lookup entities.
    /// note that no database calls are made to build instances of this class.
    /// all instances of this class must exist for the duration of the run-time of the application.
    /// </summary>
    public abstract class AbstractLookup : IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity, IComparable
    {
        /// <summary>
        /// holds all String value to do with codes and descriptions.
        /// </summary>
        protected String code;
        /// <summary>
        /// holds the description returned by both Description and ToString.
        /// </summary>
        protected String des;
        /// <summary>
        /// the ID of this instance.
        /// </summary>
        protected Int32 id;
        /// <summary>
        /// set only by the constructor. Active has no setter, so an instance keeps the state it was
        /// built with.
        /// </summary>
        protected Boolean active;

        /// <summary>
        /// constructor for lookup values.
        /// </summary>
        /// <param name="id">Integer ordinal ID</param>
        /// <param name="code">Alpha-Numeric XML and database code.</param>
        /// <param name="description">English Description.</param>
        protected AbstractLookup(Int32 id, String code, String description, Boolean active)
        {
            this.id = id;
            des = description;
            this.code = code;
            this.active = active;
        }
        /// <summary>
        /// Gets and sets the Id value for this record.
        /// </summary>
        public Int32 ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets and sets the Code value for this record.
        /// </summary>
        public String Code { get { return code; } set { code = value; } }
        /// <summary>
        /// Gets and sets the Description value for this record.
        /// </summary>
        public String Description { get { return des; } set { des = value; } }
        /// <summary>
        /// Gets the Active (or Obsolete) status of this record.
        /// </summary>
        public Boolean Active { get { return active; } }
        /// <summary>
        /// Override method returns a displayable version of this instance.
        /// </summary>
        /// <returns>umm... a string.</returns>
        public override string ToString()
        {
            return Description;
        }
        /// <summary>
        /// supports the IComparable interface by comparing alpha-numeric descriptions.
        /// </summary>
        /// <param name="obj">the AbstractLookup entity to compare to this.</param>
        /// <returns>integer suitable for sorting algorithms.</returns>
        public Int32 CompareTo(object obj)
        {
            // obj must be a non-null AbstractLookup. Any other type throws InvalidCastException,
            // and null throws NullReferenceException when Description is read.
            String othersDescription = ((AbstractLookup)obj).Description;
            // ordering is by description only, not by ID or code, and String.CompareTo uses the
            // current culture. A null description on the other instance sorts it before this one,
            // and a null description on this instance throws.
            return Description.CompareTo(othersDescription);
        }
    }
}
