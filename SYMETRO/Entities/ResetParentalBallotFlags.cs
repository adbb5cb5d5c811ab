using System;

namespace SYMETRO.Entities
{

    /// <summary>
    /// <para>Entity used to give options for a ClearBallots process</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>

    public class ResetParentalBallotFlags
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
        /// <para>Gets and sets the IncludPreAdmissionStudents whose ballot to be cleared.</para>
        /// </summary>
        public bool IncludPreAdmissionStudents
        {
            get { return includePreAdmissionStudents.Value; }
            set { includePreAdmissionStudents.Value = value; }
        }

        /// <summary>
        /// <para>A bool atribute to include pre admitted students.</para>
        /// </summary>
        /// 
        public BoolAttribute IncludePreAdmissionStudentsAttribute
        {
            // Exposes the attribute itself so callers can bind to it and see its change and
            // validation state; the bool property only carries the value.
            get { return includePreAdmissionStudents; }
        }

        /// <summary>
        /// <para>A date attribute to set effective date.</para>
        /// </summary>
        /// 
        public DateAttribute EffectiveDateAttributeAttribute
        {
            get { return effectiveDate; }
        }


        /// <summary>
        /// Bounded by Cache.DBMinDate and Cache.DBMaxDate so Valid() rejects dates the database
        /// column cannot hold.
        /// </summary>
        private readonly DateAttribute effectiveDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.WRITE_IN_32_BIT);
        private readonly BoolAttribute includePreAdmissionStudents = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        ///  Initialises a new instance of the <c> reset parental ballot </c> class.
        /// </summary>
        public ResetParentalBallotFlags()
        {
        }

        /// <summary>
        /// <para>Clears all the flags of ResetParentalBallotFlags.</para>
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Validates all the flags of ResetParentalBallotFlags.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the flags is valid or not. It is valid if it returns true.</para>
        /// </returns>
        /// 
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// <para>Gets the changed flags of ResetParentalBallot.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the flags changed or not.</para>
        /// </returns>
        /// 
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Undos changed flags if any.</para>
        /// </summary>
        /// 
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

    }
}
