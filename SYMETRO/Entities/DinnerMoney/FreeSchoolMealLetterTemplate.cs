using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Template for free-meal review letters. Like the summary statement, it has no note-in-lieu
    /// section.
    /// </summary>
    public class FreeSchoolMealLetterTemplate : AbstractRichTextTemplate
    {
        /// <summary>
        /// Entity name as displayed in the client
        /// </summary>
        public static readonly string ENTITY_NAME = "Free School Meal Letter Template";

        public FreeSchoolMealLetterTemplate() : base(InformationDomainEnum.LeaGlobal)
        { }
        public FreeSchoolMealLetterTemplate(InformationDomainEnum domain) : base(domain)
        { }
        public FreeSchoolMealLetterTemplate(InformationDomainEnum domain, DataRow dataRow)
            : base(domain, dataRow)
        { }

        /// <summary>
        /// Always places the copy in LeaGlobal, whatever domain the source was created with; use
        /// the overload below to choose another.
        /// </summary>
        public FreeSchoolMealLetterTemplate(FreeSchoolMealLetterTemplate that) : base(InformationDomainEnum.LeaGlobal, that)
        { }
        public FreeSchoolMealLetterTemplate(InformationDomainEnum domain, FreeSchoolMealLetterTemplate that)
            : base(domain, that)
        { }

        
        /// <summary>
        /// Typed to this class, so only another free-meal template can be assigned; the copying
        /// itself is done by the base.
        /// </summary>
        public void Assign(FreeSchoolMealLetterTemplate that)
        {            
            base.Assign(that);            
        }

        //////////
        // Properties
        //////////
        #region Properties

        /// <summary>
        /// The name of the primary key column in the database
        /// </summary>
        internal override string templateIDColumnName
        {
            // Must match the name of the key column in the free-meal template table.
            get { return "free_school_meal_letter_template_id"; }
        }

        /// <summary>
        /// Gets the list of all the names of the different letter sections
        /// </summary>
        public override IEnumerable<string> SectionNames { get { return new string[] { SECTION_LETTER, SECTION_EMPTY_RUN }; } }

        /// <summary>
        /// Gets the list of all the names of the letter tags
        /// </summary>
        public override IEnumerable<string> LetterTagNames
        {
            get
            {
                // Returns a new array on each call. It shares the period start and end date tags
                // with the summary statement and has no balance-level tag.
                return new string[] { LETTER_LEA_NUMBER, LETTER_SCHOOL_NUMBER, LETTER_SCHOOL_NAME,
                                        LETTER_PRINTED_ON_DATE_LONG, LETTER_PRINTED_ON_DATE_SHORT, LETTER_PRINTED_AT_TIME, 
                                        LETTER_PRINTED_BY_LOGIN_NAME, LETTER_PRINTED_BY_FULL_NAME, LETTER_APPLICATION_VERSION,
                                        LETTER_PERIOD_START_DATE, LETTER_PERIOD_END_DATE,
                                        LETTER_TEXT_STUDENT, LETTER_TEXT_STUDENTS, LETTER_TEXT_YEAR_GROUP, LETTER_TEXT_REG_GROUP};
            }
        }

        /// <summary>
        /// Gets the list of all the names of the student tags
        /// </summary>
        public override IEnumerable<string> StudentTagNames
        {
            get
            {
                // Carries a review date instead of any balance tag.
                return new string[] { STUDENT_NAME, STUDENT_FORENAME, STUDENT_SURNAME, STUDENT_YEAR_GROUP, STUDENT_REG_GROUP, 
                                        STUDENT_ADDRESSEE, STUDENT_ADDRESS_BLOCK, STUDENT_SALUTATION, STUDENT_FREE_MEAL_REVIEW_DATE };
            }
        }

        #endregion


    }
}
