/*
 * Describes the charge forecast letter template by overriding base-class members with its ID
 * column name and fixed, ordered lists of section, letter-level and student-level tag names;
 * construction, copying and assignment all pass straight to the base class.
 */
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	public class ChargeForecastLetterTemplate: AbstractRichTextTemplate
	{
		/// <summary>
		/// Parameterless form fixes the domain to ChargeForecastLetterTemplate, whereas the
		/// overloads taking a domain let a caller choose one.
		/// </summary>
		public ChargeForecastLetterTemplate() : base( InformationDomainEnum.ChargeForecastLetterTemplate ) { }

		public ChargeForecastLetterTemplate( InformationDomainEnum domain ) : base( domain ) { }

		public ChargeForecastLetterTemplate( InformationDomainEnum domain, DataRow dataRow ) : base( domain, dataRow ) { }

		/// <summary>
		/// Copy constructor likewise fixes the domain to ChargeForecastLetterTemplate instead of
		/// taking one from the caller.
		/// </summary>
		public ChargeForecastLetterTemplate( ChargeForecastLetterTemplate that ) : base( InformationDomainEnum.ChargeForecastLetterTemplate, that ) { }

		public ChargeForecastLetterTemplate( InformationDomainEnum domain, ChargeForecastLetterTemplate that ) : base( domain, that ) { }


		/// <summary>
		/// Only forwards to the base Assign, since this class declares no fields of its own to
		/// copy.
		/// </summary>
		public void Assign( ChargeForecastLetterTemplate that )
		{
			base.Assign( that );
		}

		internal override string templateIDColumnName
		{
			get
			{
				// Name of the column holding this template's ID.
				return "charge_forecast_letter_template_id";
			}
		}

		/// <summary>
		/// Iterator, so a fresh sequence in this fixed order is produced on each enumeration.
		/// </summary>
		public override IEnumerable<string> SectionNames
		{
			get
			{
				yield return SECTION_LETTER;
				yield return SECTION_NOTE_IN_LIEU;
				yield return SECTION_UNKNOWN_MEAL_TYPE;
				yield return SECTION_UNKNOWN_MEAL_CHARGE;
				yield return SECTION_EMPTY_RUN;
			}
		}

		public override IEnumerable<string> LetterTagNames
		{
			get
			{
				yield return LETTER_LEA_NUMBER;
				yield return LETTER_SCHOOL_NUMBER;
				yield return LETTER_SCHOOL_NAME;
				yield return LETTER_PRINTED_ON_DATE_LONG;
				yield return LETTER_PRINTED_ON_DATE_SHORT;
				yield return LETTER_PRINTED_AT_TIME;
				yield return LETTER_PRINTED_BY_LOGIN_NAME;
				yield return LETTER_PRINTED_BY_FULL_NAME;
				yield return LETTER_APPLICATION_VERSION;
				yield return LETTER_PROJECTED_TO_BE;
				yield return LETTER_PERIOD_START_DATE;
				yield return LETTER_PERIOD_END_DATE;
				yield return LETTER_TEXT_STUDENT;
				yield return LETTER_TEXT_STUDENTS;
				yield return LETTER_TEXT_YEAR_GROUP;
				yield return LETTER_TEXT_REG_GROUP;
			}
		}

		/// <summary>
		/// Per-student tags, kept separate from the letter-wide tags listed above.
		/// </summary>
		public override IEnumerable<string> StudentTagNames
		{
			get
			{
				yield return STUDENT_NAME;
				yield return STUDENT_FORENAME;
				yield return STUDENT_SURNAME;
				yield return STUDENT_YEAR_GROUP;
				yield return STUDENT_REG_GROUP;
				yield return STUDENT_ADDRESSEE;
				yield return STUDENT_ADDRESS_BLOCK;
				yield return STUDENT_SALUTATION;
				yield return STUDENT_FORECAST_MEAL_CHARGES;
				yield return STUDENT_BALANCE_BROUGHT_FORWARD;
				yield return STUDENT_AMOUNT_DUE;
			}
		}

		public static readonly string ENTITY_NAME = "Charge Forecast Letter Template";
	}
}
