using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Template for summary statements. It holds no fields of its own, so all its state lives in
    /// the base; this class only fixes the key column, sections and tags.
    /// </summary>
    public class SummaryStatementLetterTemplate : AbstractRichTextTemplate
    {
        /// <summary>
        /// Entity name as displayed in the client
        /// </summary>
        public static readonly string ENTITY_NAME = "Summary Statement Letter Template";

        public SummaryStatementLetterTemplate() : base(InformationDomainEnum.LeaGlobal)
        { }
        public SummaryStatementLetterTemplate(InformationDomainEnum domain) : base(domain)
        { }
        public SummaryStatementLetterTemplate(InformationDomainEnum domain, DataRow dataRow)
            : base(domain, dataRow)
        { }

        /// <summary>
        /// Always places the copy in LeaGlobal, whatever domain the source was created with; use
        /// the overload below to choose another.
        /// </summary>
        public SummaryStatementLetterTemplate(SummaryStatementLetterTemplate that) : base(InformationDomainEnum.LeaGlobal, that)
        { }
        public SummaryStatementLetterTemplate(InformationDomainEnum domain, SummaryStatementLetterTemplate that)
            : base(domain, that)
        { }

        
        /// <summary>
        /// Typed to this class, so only another summary statement template can be assigned; the
        /// copying itself is done by the base.
        /// </summary>
        public void Assign(SummaryStatementLetterTemplate that)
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
            // Must match the name of the key column in the template's database table.
            get { return "summary_statement_letter_template_id"; }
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
                // Returns a new array on each call, so a caller that changes it does not change
                // the list for others. Offers period start and end dates rather than credit or
                // debt levels.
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
                // Four balance tags cover brought forward, meals, transactions and carried
                // forward, where the creditor and debtor templates have a single current balance.
                return new string[] { STUDENT_NAME, STUDENT_FORENAME, STUDENT_SURNAME, STUDENT_YEAR_GROUP, STUDENT_REG_GROUP, 
                                        STUDENT_ADDRESSEE, STUDENT_ADDRESS_BLOCK, STUDENT_SALUTATION, STUDENT_BALANCE_BROUGHT_FORWARD, STUDENT_MEALS_TOTAL, 
                                        STUDENT_TRANSACTIONS_TOTAL, STUDENT_BALANCE_CARRIED_FORWARD};
            }
        }

        #endregion


    }
}
