using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// represents all OtherSalesTakens
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public class OtherSalesTakens : List<OtherSalesTaken>, IValidateable
    {
        private readonly IntegerAttribute maxBankNumber = new IntegerAttribute(InformationDomainEnum.None);

        private const int TABLE_OTHER_SALES = 0;
        private const int TABLE_BANK_NUMBER = 1;
        private const int TABLE_COUNT = 2;

        /// <summary>
        /// Gets an attribute representing the maximum bank number previously used when other sales was taken on a register.
        /// </summary>
        public IntegerAttribute MaxBankNumberAttribute
        {
            get { return maxBankNumber; }
        }

        /// <summary>
        /// Gets the maximum bank number previously used when other sales was taken on a register.
        /// </summary>
        public int MaxBankNumber
        {
            get { return maxBankNumber.Value; }
        }

        #region Validation

        /// <summary>
        /// Other Sales Taken validation.
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();

        #endregion

        /// <summary>
        /// Populates this entity with details from the specified <see cref="DataSet"/>.
        /// </summary>
        /// <param name="dataSet">The <see cref="DataSet"/> containing the <see cref="DataTable"/>s holding the
        /// relevant data.</param>
        public OtherSalesTakens(DataSet dataSet)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }

            // The set must hold exactly two tables: the sales lines at index 0 and the bank number
            // at index 1.
            if (dataSet.Tables.Count != TABLE_COUNT)
            {
                throw new ArgumentException(string.Format("Table count should be {0} (not {1}) for set", TABLE_COUNT, dataSet.Tables.Count), "dataSet");
            }

            // The bank number table must hold exactly one row, otherwise the constructor throws.
            if (dataSet.Tables[TABLE_BANK_NUMBER].Rows.Count != 1)
            {
                throw new ArgumentException(string.Format("Row count should be {0} (not {1}) within table #{2} for set", 1, dataSet.Tables[TABLE_BANK_NUMBER].Rows.Count, TABLE_BANK_NUMBER), "dataSet");
            }

            maxBankNumber.ReadOnly = true;

            // Capacity is set in advance from the row count so the list does not grow as the lines
            // are added.
            Capacity = dataSet.Tables[TABLE_OTHER_SALES].Rows.Count;
            foreach (DataRow otherSalesRow in dataSet.Tables[TABLE_OTHER_SALES].Rows)
            {
                Add(new OtherSalesTaken(otherSalesRow));
            }

            DataRow maxBankNumberRow = dataSet.Tables[TABLE_BANK_NUMBER].Rows[0];
            SqlBinding.BindAttribute(maxBankNumberRow, "max_bank_number", maxBankNumber);
        }

        /// <summary>
        /// Totals the quantitys for the other sales.
        /// </summary>
        /// <returns>the total quantity</returns>
        public string GetTotalQuantity()
        {
            int quantity = 0;
            foreach (OtherSalesTaken entity in this)
            {
                // A single invalid quantity blanks the whole total rather than showing a partial
                // sum; null quantities are skipped.
                if (!entity.QuantityAttribute.Valid())
                {
                    return string.Empty;
                }
                else if (!entity.QuantityAttribute.IsNull)
                {
                    quantity += entity.Quantity;
                }
            }
            // Example: 1234 is shown as "1,234".
            return quantity.ToString("#,0");
        }

        /// <summary>
        /// Totals the amount payable (total cost) of quantity X charge
        /// </summary>
        /// <returns>the total amount payable</returns>
        public string GetTotalAmountPayable()
        {
            double amtPayable = 0.00;
            foreach (OtherSalesTaken entity in this)
            {
                // Only quantity is checked for validity; a line is added to the total only when
                // both quantity and charge are present.
                if (!entity.QuantityAttribute.Valid())
                {
                    return string.Empty;
                }
                else if (!entity.QuantityAttribute.IsNull && !entity.ChargeAttribute.IsNull)
                {
                    amtPayable += (entity.Quantity * entity.Charge);
                }
            }

            // With no lines there is no attribute to format with, so a fixed format with two
            // decimals is used.
            if (Count == 0)
            {
                return amtPayable.ToString("0.00");
            }

            // The first line's attribute supplies the money format, so every line is assumed to
            // share it.
            return this[0].AmountReceivedAttribute.ToFormattedString(amtPayable);
        }

        /// <summary>
        /// Totals the amount of money collected
        /// </summary>
        /// <returns>the total amount received</returns>
        public string GetTotalAmountReceived()
        {
            double amtReceived = 0.00;
            foreach (OtherSalesTaken entity in this)
            {
                // An invalid amount blanks the total rather than showing a partial sum.
                if (!entity.AmountReceivedAttribute.Valid())
                {
                    return string.Empty;
                }
                else
                    amtReceived += entity.AmountReceived;
            }

            if (Count == 0)
            {
                return amtReceived.ToString("0.00");
            }

            return this[0].AmountReceivedAttribute.ToFormattedString(amtReceived);
        }

        /// <summary>
        /// Returns true when at least one <see cref="OtherSalesTaken"/> has a difference (i.e. its <see cref="OtherSalesTaken.Difference"/> is not zero).
        /// </summary>
        /// <returns></returns>
        public bool HasDifferences()
        {
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                if (otherSalesTaken.Difference != 0)
                {
                    return true;
                }
            }

            return false;
        }

        #region Changes Flags

        /// <summary>
        /// tests for valid constraints
        /// </summary>
        public bool Valid()
        {
            ValidationErrors.Clear();

            string errorPrefix;
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                // Only changed lines are validated, so unchanged lines loaded from the database
                // never block a save.
                if (otherSalesTaken.Changed() && !otherSalesTaken.Valid())
                {
                    // Each message is prefixed with its sales type so the user can tell which line
                    // failed.
                    errorPrefix = "Validation error for " + otherSalesTaken.OtherSalesTypeAttribute.ToString() + ": ";
                    foreach (ValidationError validationError in otherSalesTaken.ValidationErrors)
                    {
                        this.ValidationErrors.Add(new ValidationError(errorPrefix + validationError.Message));
                    }
                }
            }

            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// tests if values has changed
        /// </summary>
        public bool Changed()
        {
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                if (otherSalesTaken.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// clears change flags of values
        /// </summary>
        public void ClearChangeFlags()
        {
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                otherSalesTaken.ClearChangeFlags();
            }
        }

        /// <summary>
        /// undo changes of values
        /// </summary>
        public void UndoChanges()
        {
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                otherSalesTaken.UndoChanges();
            }
        }

        #endregion

        /// <summary>
        /// Gets the content of an xml for saving.
        /// </summary>
        /// <returns></returns>
        public string GetOtherSalesSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (OtherSalesTaken otherSalesTaken in this)
            {
                otherSalesTaken.BuildXMLForSaving(xmlParameter);
            }

            // Only changed lines are written, under the shared column names.
            return xmlParameter.XMLContent(OtherSalesTaken.GetSaveXMLColumnNames());
        }
    }
}
