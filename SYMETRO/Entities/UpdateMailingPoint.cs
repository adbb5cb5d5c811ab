using System;

namespace SYMETRO.Entities
{

    /// <summary>
    /// <para>Entity used to give options for a UpdateMailingPoint process</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>

    public class UpdateMailingPoint
    {
        /// <summary>
        /// <para>Gets and sets the Effective date of the process.</para>
        /// </summary>
        public DateTime EffectiveDate
        {
            get { return effectiveDate.Value; }
            set { effectiveDate.Value = value; }
        }


        /// <summary>
        /// <para>A date attribute to set effective date.</para>
        /// </summary>
        /// 
        public DateAttribute EffectiveDateAttributeAttribute
        {
            // Gives direct access to the attribute for binding and validation; EffectiveDate only
            // reads and writes its value.
            get { return effectiveDate; }
        }

        /// <summary>
        /// Bounded by Cache.DBMinDate and Cache.DBMaxDate, so Valid() fails for any date outside
        /// the database range.
        /// </summary>
        private readonly DateAttribute effectiveDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        ///  Initialises a new instance of the <c> UpdateMailingPoint </c> class.
        /// </summary>
        public UpdateMailingPoint()
        {
        }

        /// <summary>
        /// <para>Clears all the attribute of UpdateMailingPoint.</para>
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Validates all the attribute of UpdateMailingPoint.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the attribute is valid or not. It is valid if it returns true.</para>
        /// </returns>
        /// 
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// <para>Gets the changes occur in the UpdateMailingPoint attributes.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the UpdateMailingPoint attribute changed or not.</para>
        /// </returns>
        /// 
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Undos the changes in the current instance of all the change flags.</para>
        /// </summary>
        /// 
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
    }
}
