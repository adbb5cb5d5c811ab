/*
 * Builds an exception listing the VAT codes that lack a VAT rate at a banking return date, from
 * the parameters returned with a database error. The constructor maps up to six positional
 * parameters to table names, a tab-separated description list and a date, using UnknownText for
 * any that are missing. It then derives entity names from the table names. Message splits the
 * descriptions and picks singular or plural wording by how many there are.
 */
namespace SYMETRO.Processes.DinnerMoney {
	using System;
	using SYMETRO.Entities;

	/// <summary>
	/// Database Exception for VAT codes that have no VAT rate at the banking return date.
	/// </summary>
	[ThirdPartyPublication(default(ThirdPartyPublicationAttribute.enumType))]
	public sealed class DatabaseExceptionMissingVATRate : DatabaseException {
		public static int ExceptionID = -1489498965;

		private const string MSG_FORMAT_MISSING_VAT_RATE_SINGULAR = "The following {0} does not have a {1} for '{2}':\n\n{3}";
		private const string MSG_FORMAT_MISSING_VAT_RATE_PLURAL = "The following {0} do not have a {1} for '{2}':\n\n{3}";

		private readonly string tableName;
		private readonly string vatCodeTableName;
		private readonly string vatCodesTableName;
		private readonly string vatRateTableName;
		private readonly string entityName;
		private readonly string vatCodeEntityName;
		private readonly string vatCodesEntityName;
		private readonly string vatRateEntityName;
		private readonly string bankingReturnDate;
		private readonly string descriptions;

		public override string Message {
			get {
				// Descriptions arrive tab-separated, and each one is indented by three spaces so
				// the list is set off under the heading line.
				string[] descriptionSubstrings = this.descriptions.Split('\t');
				for (int i = 0; i < descriptionSubstrings.Length; i++) {
					descriptionSubstrings[i] = "   " + descriptionSubstrings[i];
				}

				// Exactly one piece selects the singular format and the VAT code entity name. For
				// "Milk\tJuice" there are two pieces, so the plural format and the VAT codes
				// entity name are used. An empty or missing description still splits into one
				// piece and reads as singular.
				string messageFormat = (descriptionSubstrings.Length == 1) ? MSG_FORMAT_MISSING_VAT_RATE_SINGULAR : MSG_FORMAT_MISSING_VAT_RATE_PLURAL;
				string messageVATCodeEntityName = (descriptionSubstrings.Length == 1) ? this.vatCodeEntityName : this.vatCodesEntityName;

				// The format puts two newlines before the list, and the list is joined with
				// Environment.NewLine, so "   Milk" and "   Juice" appear on separate lines.
				return string.Format(
					messageFormat,
					messageVATCodeEntityName,
					this.vatRateEntityName,
					this.bankingReturnDate,
					String.Join(Environment.NewLine, descriptionSubstrings));
			}
		}

		public string TableName {
			[CoverageExclude]
			get {
				return this.tableName;
			}
		}

		public string VATCodeTableName {
			[CoverageExclude]
			get {
				return this.vatCodeTableName;
			}
		}

		public string VATCodesTableName {
			[CoverageExclude]
			get {
				return this.vatCodesTableName;
			}
		}

		public string VATRateTableName {
			[CoverageExclude]
			get {
				return this.vatRateTableName;
			}
		}

		public string EntityName {
			[CoverageExclude]
			get {
				return this.entityName;
			}
		}

		public string VATCodeEntityName {
			[CoverageExclude]
			get {
				return this.vatCodeEntityName;
			}
		}

		public string VATCodesEntityName {
			[CoverageExclude]
			get {
				return this.vatCodesEntityName;
			}
		}

		public string VATRateEntityName {
			[CoverageExclude]
			get {
				return this.vatRateEntityName;
			}
		}

		public string BankingReturnDate {
			[CoverageExclude]
			get {
				return this.bankingReturnDate;
			}
		}

		public string Description {
			[CoverageExclude]
			get {
				return this.descriptions;
			}
		}

		/// <summary>
		/// Database Exception constructor.
		/// </summary>
		/// <param name="errorParameters">Additional parameters from database.</param>
		public DatabaseExceptionMissingVATRate(string[] errorParameters) {
			// Positions are fixed: 0 is the table, 1 the VAT code table, 2 the VAT codes table, 3
			// the VAT rate table, 4 the descriptions and 5 the banking return date.
			this.tableName = errorParameters.Length > 0 ? Utilities.ErrorParameterCleanup(errorParameters[0]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.vatCodeTableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.vatCodesTableName = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.vatRateTableName = errorParameters.Length > 3 ? Utilities.ErrorParameterCleanup(errorParameters[3]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			this.descriptions = errorParameters.Length > 4 ? Utilities.ErrorParameterCleanup(errorParameters[4]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;
			// Only the date goes through ChangeDateFormat instead of ErrorParameterCleanup.
			this.bankingReturnDate = errorParameters.Length > 5 ? Utilities.ChangeDateFormat(errorParameters[5]) : SYMETRO.Entities.DinnerMoney.Cache.UnknownText;

			// Entity names are derived after every table name is set, including any UnknownText
			// fallbacks.
			this.entityName = Utilities.EntityNameFromTableName(this.tableName);
			this.vatCodeEntityName = Utilities.EntityNameFromTableName(this.vatCodeTableName);
			this.vatCodesEntityName = Utilities.EntityNameFromTableName(this.vatCodesTableName);
			this.vatRateEntityName = Utilities.EntityNameFromTableName(this.vatRateTableName);
		}
	}
}
