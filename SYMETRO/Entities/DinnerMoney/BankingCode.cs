using System;
using System.Data;
namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Summary description for BankingCode.
	/// </summary>
	public class BankingCode : BankingCodeSummary, IValidateable
	{
        #region Fields (5) 

        public ValidationErrors ValidationErrors = new ValidationErrors();
        /// <summary>
		/// The "friendly" term for the bankingCode domain entity within the system.
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Banking Code");
        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// All five fields are required; the bank code, description, cost code and detail are also
        /// checked by StringRequired.
        /// </summary>
        public BankingCode()
		{
			bankCode.ValidationDelegate = new Valid(bankCode_ValidationDelegate);
			description.ValidationDelegate = new Valid(description_ValidationDelegate);
			costCode.ValidationDelegate = new Valid(costCode_ValidationDelegate);
			detail.ValidationDelegate = new Valid(detail_ValidationDelegate);
			bankCode.Required = true;
			description.Required = true;
			costCode.Required = true;
			detail.Required = true;
			active.Required = true;
		    // -1 marks an unsaved code; clearing the change flag stops this default alone from
		    // counting as a change.
		    bankingCodeID.Value = -1;
		    bankingCodeID.ClearChangeFlag();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BankingCode"/> class.
		/// </summary>
		public BankingCode(DataTable dataTable)
			: this()
		{
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");
            // Exactly one row is expected; zero or many rows throw.
            if (dataTable.Rows.Count != 1)
                throw new ArgumentException(string.Format(
                    "Row count should be {0} (not {1}) within table",
                    1, dataTable.Rows.Count),
                    "dataTable");
            DataRow row = dataTable.Rows[0];
			Populate(row);
		}
        #endregion Constructors 

        #region Methods (6) 

        /// <summary>
        /// Banking code valid value method.
        /// </summary>
        /// <returns></returns>
        private bool bankCode_ValidationDelegate()
        {
            return Validation.StringRequired(bankCode);
        }

        /// <summary>
        /// Description valid value method.
        /// </summary>
        /// <returns></returns>
        private bool description_ValidationDelegate()
        {
            return Validation.StringRequired(description);
        }

        /// <summary>
        /// Cost code valid value method.
        /// </summary>
        /// <returns></returns>
        private bool costCode_ValidationDelegate()
        {
            return Validation.StringRequired(costCode);
        }

        /// <summary>
        /// Detail valid value method.
        /// </summary>
        /// <returns></returns>
        private bool detail_ValidationDelegate()
        {
            return Validation.StringRequired(detail);
        }

		/// <summary>
		/// Validate the BankingCode, checking required fields and other business rules.
		/// </summary>
		/// <returns></returns>
		public bool Valid()
		{
		    // Errors from the previous call are dropped before the attributes are checked again.
		    ValidationErrors.Clear();
		    AbstractAttribute.Valid(
		        this, ValidationErrors);
			return ValidationErrors.Count == 0;
		}

		/// <summary>
		/// Indicates whether any of the <see cref="AbstractAttribute"/>s have changes.
		/// </summary>
		/// <returns><lang cref="true"/> if any of the <see cref="AbstractAttribute"/>s have changes; otherwise <c>false</c>.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}


		/// <summary>
		/// Clears any changes.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Undoes any changes made to the data.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
        #endregion Methods 
    }
}
