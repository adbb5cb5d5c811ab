using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Template for letters to families in credit. Its section list adds a note-in-lieu section
    /// that the summary and free-meal templates lack.
    /// </summary>
    public class CreditorLetterTemplate : AbstractRichTextTemplate
    {
        /// <summary>
        /// Entity name as displayed in the client
        /// </summary>
        public static readonly string ENTITY_NAME = "Creditor Letter Template";

        public CreditorLetterTemplate() : base(InformationDomainEnum.LeaGlobal)
        { }
        public CreditorLetterTemplate(InformationDomainEnum domain) : base(domain)
        { }
        public CreditorLetterTemplate(InformationDomainEnum domain, DataRow dataRow)
            : base(domain, dataRow)
        { }

        /// <summary>
        /// Always places the copy in LeaGlobal, whatever domain the source was created with; use
        /// the overload below to choose another.
        /// </summary>
        public CreditorLetterTemplate(CreditorLetterTemplate that) : base(InformationDomainEnum.LeaGlobal, that)
        { }
        public CreditorLetterTemplate(InformationDomainEnum domain, CreditorLetterTemplate that)
            : base(domain, that)
        { }

        
        /// <summary>
        /// Typed to this class, so only another creditor template can be assigned; the copying
        /// itself is done by the base.
        /// </summary>
        public void Assign(CreditorLetterTemplate that)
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
            // Must match the name of the key column in the creditor template table.
            get { return "creditor_letter_template_id"; }
        }

        /// <summary>
        /// Gets the list of all the names of the different letter sections
        /// </summary>
        public override IEnumerable<string> SectionNames { get { return new string[] { SECTION_LETTER, SECTION_NOTE_IN_LIEU, SECTION_EMPTY_RUN }; } }

        /// <summary>
        /// Gets the list of all the names of the letter tags
        /// </summary>
        public override IEnumerable<string> LetterTagNames
        {
            get
            {
                // Returns a new array on each call. The credit level is a single tag here, where
                // the debtor template uses two.
                return new string[] { LETTER_LEA_NUMBER, LETTER_SCHOOL_NUMBER, LETTER_SCHOOL_NAME,
                                        LETTER_PRINTED_ON_DATE_LONG, LETTER_PRINTED_ON_DATE_SHORT, LETTER_PRINTED_AT_TIME, 
                                        LETTER_PRINTED_BY_LOGIN_NAME, LETTER_PRINTED_BY_FULL_NAME, LETTER_APPLICATION_VERSION,
                                        LETTER_LEVEL_OF_CREDIT, 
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
                // Balance is a single current figure, not the statement's brought- and
                // carried-forward amounts.
                return new string[] { STUDENT_NAME, STUDENT_FORENAME, STUDENT_SURNAME, STUDENT_YEAR_GROUP, STUDENT_REG_GROUP, 
                                        STUDENT_ADDRESSEE, STUDENT_ADDRESS_BLOCK, STUDENT_SALUTATION, STUDENT_CURRENT_BALANCE };
            }
        }

        #endregion


    }
}
