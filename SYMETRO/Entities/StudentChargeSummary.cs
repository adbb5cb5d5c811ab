/*
 * Groups the per-payer shares of one charge on a student and keeps their combined amount, debit or
 * credit figure and VAT on this summary, which is itself a ChargeSummary. Shares arrive in one of
 * three ways: from a row, from a larger collection filtered by sequence number, or from a single
 * cloned charge. Each way rebuilds the Charges list, runs updateTotals and clears change flags. A
 * validation delegate on the amount re-totals the shares. For fixed-amount charge codes, it
 * rejects totals that differ from the code's standard amount. Recalculate and CalculateBalance
 * adjust shares toward the charge code's figures.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class StudentChargeSummary : ChargeSummary
    {
        /// <summary>
        /// Starts empty. Every Populate overload and the cloning constructor replace it with a
        /// fresh list rather than clearing it, so a list obtained earlier from Charges keeps its
        /// old contents.
        /// </summary>
        private ChargeSummarys charges = new ChargeSummarys();

        public StudentChargeSummary()
        {
            AbstractAttribute studentAmount = AmountAttribute;
            // Every other constructor chains here, so each instance validates its amount through
            // totalValid.
            studentAmount.ValidationDelegate += new Valid(this.totalValid);
        }

        public StudentChargeSummary(int masterSquence) : this()
        {
            // Sets only the master sequence number; Charges stays empty until a Populate call
            // fills it.
            this.MasterSequenceNoAttribute.Value = masterSquence;
        }

        public StudentChargeSummary(DataRow dataRow)
            : this()
        {
            Populate(dataRow);
        }

        /// <summary>
        /// Marks every share that is not New as Deleted and leaves it in the list. New shares are
        /// left as they are, and nothing is removed.
        /// </summary>
        public void Remove()
        {
            foreach (ChargeSummary charge in Charges)
            {
                if (charge.Status != (int)FeesEntityStatusEnum.New)
                {
                    charge.Status = (int)FeesEntityStatusEnum.Deleted;
                }
            }
        }

        public StudentChargeSummary(ChargeSummary charge)
            : this()
        {
            // CloneTo copies the charge's fields into this summary, and that same charge object
            // becomes the only share, so later edits to the share also change the passed-in
            // charge. ChargeCode is then assigned again explicitly.
            charge.CloneTo(this);
            charges = new ChargeSummarys();
            this.ChargeCode = charge.ChargeCode;
            charges.Add(charge);
            updateTotals();
            ClearChangeFlags();
        }

        private bool totalValid()
        {            
            // Re-totals first, so the check sees the current share amounts rather than a stale
            // Amount.
            this.updateTotals();
            // Only fixed-amount codes, whose calculation method is FA, are checked. Any other
            // method, or no charge code, passes.
            if (this.ChargeCode != null && this.ChargeCode.CalculationMethodAttribute.Value.Code == "FA")
            {
                double fixedAmount = this.ChargeCode.StandardAmount;
                // CREDIT and CEXTRA standard amounts are compared as negatives, so a credit code
                // with standard amount 50 passes only when the shares sum to -50.00.
                if (this.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ||
                    this.ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
                {
                    fixedAmount = -fixedAmount;
                }
                // A summary marked Deleted skips the sum check.
                if (Status != (int)FeesEntityStatusEnum.Deleted)
                {
                    // Compared to two decimals, so shares like 333.33 + 333.33 + 333.34 sum
                    // to the fixed amount.
                    if (Math.Round(this.Amount, 2) != Math.Round(fixedAmount, 2))
                    {                        
                        AmountAttribute.ValidationFailureDescription = "Individual contributions must add up to the Charge amount"; 
                        return false;
                    }
                }
            }
            return true;
        }
        #region Properties

        #region Attribute Properties

        public ChargeSummarys Charges
        {
            get
            {
                return charges;
            }
        }

        #endregion //AttributeProperties

        #endregion //Properties

        #region Methods
        public void Populate(ChargeSummarys allChargeSummarys)
        {
            // Keeps only shares whose MaterSequenceNo equals this summary's, in their original
            // order. The shares are the same objects as in the source collection, not copies.
            charges = new ChargeSummarys();
            foreach (ChargeSummary charge in allChargeSummarys)
            {
                if (charge.MaterSequenceNo == this.MaterSequenceNo)
                {
                    charges.Add(charge);
                }
            }
            updateTotals();
            ClearChangeFlags();
        }


        /// <summary>
        /// Declared with new rather than override, so a call through a ChargeSummary reference runs
        /// only the base version and leaves Charges untouched. The row supplies both this summary's
        /// fields and its only share, built as a separate ChargeSummary.
        /// </summary>
        public new void Populate(DataRow dataRow)
        {
            base.Populate(dataRow);
            charges = new ChargeSummarys();
            charges.Add(new ChargeSummary(dataRow));
            updateTotals();
            ClearChangeFlags();
        }        
        /// <summary>
        /// This function calculates the total for all the charges, including any VAT and or discount.
        /// </summary>
        public void updateTotals()
        {
            // Deleted shares are left out of both totals.
            double chargeTotal = 0;
            double vatTotal = 0;
            foreach (ChargeSummary charge in Charges)
            {
                if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                {
                    #region Zero negative FEE and EXTRA shares
                    // For FEE and EXTRA codes, a negative share has its amount and VAT zeroed
                    // before it is added. Shares 120, -20 and 30 therefore total 150, and the -20
                    // share is left at 0.
                    if (this.ChargeCode != null && (this.ChargeCode.Type.Code == "FEE" || this.ChargeCode.Type.Code == "EXTRA"))
                    {
                        if (charge.Amount < 0)
                        {
                            charge.Amount = 0;
                            charge.VatAmount = 0;
                        }
                    }
                    #endregion
                    chargeTotal += charge.Amount;
                    vatTotal += charge.VatAmount;
                }
            }            
            // Amount is set for every code type. The debit or credit figure and VAT are set only
            // for the four type codes below, and with no charge code neither is touched.
            Amount = chargeTotal;
            if (this.ChargeCode != null)
            {
                // For CREDIT and CEXTRA, the credit figure is the magnitude of the total, so -75
                // gives 75. VAT is forced to zero or below: a VAT total of 15 becomes -15, and -15
                // stays -15.
                if (this.ChargeCode.Type.Code == "CREDIT" || this.ChargeCode.Type.Code == "CEXTRA")
                {
                    if (this.Amount < 0)
                    {
                        CreditAmount = -Amount;
                    }
                    else
                    {
                        CreditAmount = Amount;
                    }
                    if (vatTotal <= 0)
                    {
                        VatAmount = vatTotal;
                    }
                    else
                    {
                        VatAmount = -vatTotal;
                    }
                }
                else if (this.ChargeCode.Type.Code == "FEE" || this.ChargeCode.Type.Code == "EXTRA")
                {
                    // FEE and EXTRA totals go to the debit figure unchanged. Other type codes
                    // leave debit, credit and VAT as they were.
                    DebitAmount = Amount;
                    VatAmount = vatTotal;
                }
            }
        }

        /// <summary>
        /// True only if the share percentages add to 100 at two decimals, deleted shares included.
        /// </summary>
        public bool AddPercentage()
        {
            // The only tolerance is the rounding, so 33.33 + 33.33 + 33.33 rounds to 99.99 and
            // gives false.
            double total=0.0;
            foreach (ChargeSummary charge in Charges)
            {
                total = total + charge.Percentage;
            }
            if (Math.Round(total, 2) == 100)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public void Recalculate() {
            // With no changed charge, an FA code changes nothing, while VA and other codes only
            // re-total.
            Recalculate(null, false);
        }

        public void Recalculate(ChargeSummary newCharge, bool amountChanged)
        {
            // ChargeCode is read without a null check, so a summary needs a charge code before
            // Recalculate is called.
            if (this.ChargeCode.CalculationMethodAttribute.Value.Code == "FA")
            {
                //work out the new amount
                double chargeAmount = this.ChargeCode.StandardAmount;
                if (this.ChargeCode.TypeAttribute.Value.Code == "CREDIT" ||
                    this.ChargeCode.TypeAttribute.Value.Code == "CEXTRA")
                {
                    // Credit codes work with the negated standard amount, as totalValid does.
                    chargeAmount = -chargeAmount;                    
                }
                double baseAmount = chargeAmount;
                if (newCharge != null)
                {
                    baseAmount -= newCharge.Amount;
                    //baseAmount takes into account the change to the amount                    
                }
                foreach (ChargeSummary charge in charges)
                {
                    // Shares are matched by ID, so newCharge may be a different object from the
                    // share it names. Only that share is adjusted, using the whole fixed amount.
                    // Amount and the other shares are not re-totalled in this branch.
                    if (newCharge != null && charge.ID == newCharge.ID)
                    {
                        if (amountChanged)
                        {
                            //we want to set the percentage of a charge given the fixed amount
                            charge.SetPercentage(chargeAmount);
                        }
                        else
                        {
                            //we want to set the amount of a charge, given the fixed amount
                            charge.SetAmount(chargeAmount);                    
                        }
                    }
                }
            }
            else if (this.ChargeCode.CalculationMethodAttribute.Value.Code == "VA")
            {
                // Totals are refreshed first, so each share's percentage is set against the
                // current Amount.
                updateTotals();
                //sent them all back to 100% because we need a disounted amount excluding the funding
                foreach (ChargeSummary charge in charges)
                {
                    // When a changed charge is given, every share has its percentage set against
                    // Amount, not only the changed one. With none given, the loop changes nothing.
                    if (newCharge != null)
                    {
                        charge.SetPercentage(Amount);
                    }
                }
            }
            else
            {
                // Codes that are neither FA nor VA are only re-totalled.
                updateTotals();
            }
        }
    #endregion Methods


        /// <summary>
        /// Moves the shares' summed amount and summed VAT to the given targets by placing the whole
        /// difference on one share, then re-totals. The sums include deleted shares, and each
        /// share's Payer is read whenever a difference exists. Example: a target of 100 with shares
        /// 30, 40 and 20, none with FinancialRelationId 1, sums to 90, so the largest share, 40,
        /// becomes 50. If a share's payer had FinancialRelationId 1, the first such share would
        /// take the 10 instead.
        /// </summary>
        public void CalculateBalance(double chargeCodeAmt, double chvatAmount)
        {
        double _tmpChargeAmount = 0.0;
        double _tmpChargeVatAmount = 0.0;
        bool _isNonFundPayerSelected = false;
        double _tmpNonFundFirstPayerVatAmt = double.MinValue;

            // Calculating total amount
            foreach (ChargeSummary item in this.Charges)
            {
                _tmpChargeAmount += item.Amount;
                _tmpChargeVatAmount += item.VatAmount;
            }

            // At most one of the two amount blocks runs, since both compare the sum taken before
            // any change; with equal sums neither runs.
            if (_tmpChargeAmount < chargeCodeAmt)
            {
                double _tmpAmtTemp = double.MinValue;
                foreach (ChargeSummary item in this.Charges)
                {
                    if (item.Payer.FinancialRelationId == 1) // 1=Funding
                    {
                        _isNonFundPayerSelected = true;
                        item.Amount = item.Amount + (chargeCodeAmt - _tmpChargeAmount); // Add 
                        break;
                    }
                    else
                    {
                        // Until a share with FinancialRelationId 1 is met, the largest amount seen
                        // is tracked; that value is needed only if no such share turns up.
                        if (item.Amount > _tmpAmtTemp)
                        {
                            // Get the first busiest payer
                            _tmpAmtTemp = item.Amount;
                        }
                    }/* else if */
                }/* Foreach */
                // Fallback: the first share whose amount equals the largest gets the whole
                // difference. With an empty list nothing changes.
                if (!_isNonFundPayerSelected)                
                    foreach (ChargeSummary item in this.Charges)
                        if (item.Amount == _tmpAmtTemp)
                        { 
                            // Adjust the amount to the first busiest payer
                            item.Amount = item.Amount + (chargeCodeAmt - _tmpChargeAmount); // Add
                            break;
                        }/* if item.Amount == _tmpAmtTemp */
            }/* if */
            // The VAT blocks apply the same rule to VatAmount. The flag is not reset between
            // blocks, so once a relation-1 share has taken the amount difference, the VAT fallback
            // is skipped. The VAT loop still finds that same share, as the list and the test are
            // unchanged.
            if (_tmpChargeVatAmount < chvatAmount)
            {
                foreach (ChargeSummary item in this.Charges)
                {
                    if (item.Payer.FinancialRelationId == 1) // 1=Funding
                    {
                        _isNonFundPayerSelected = true;
                        item.VatAmount = item.VatAmount + (chvatAmount - _tmpChargeVatAmount); // Add 
                        break;
                    }
                    else
                    {
                        if (item.VatAmount > _tmpNonFundFirstPayerVatAmt)
                        {
                            // Get the first busiest payer vat amount
                            _tmpNonFundFirstPayerVatAmt = item.VatAmount;
                        }
                    }/* else if */
                }/* Foreach */
                if (!_isNonFundPayerSelected)                
                    foreach (ChargeSummary item in this.Charges)
                        if (item.VatAmount == _tmpNonFundFirstPayerVatAmt)
                        {
                            // Adjust the vat amount to the first busiest payer                            
                            item.VatAmount = item.VatAmount + (chvatAmount - _tmpChargeVatAmount); // Add
                            break;
                        }/* if item.VatAmount == _tmpNonFundFirstPayerVatAmt */
            }/* if */
            // Mirror of the shortfall case: the excess over the target is subtracted from one
            // share. Shares 60 and 50 against a target of 100 leave the first share at 50.
            if (_tmpChargeAmount > chargeCodeAmt)
            {
                double _tmpAmtTemp = double.MinValue;
                foreach (ChargeSummary item in this.Charges)
                {
                    if (item.Payer.FinancialRelationId == 1) // 1=Funding
                    {
                        _isNonFundPayerSelected = true;
                        item.Amount = item.Amount - (_tmpChargeAmount  - chargeCodeAmt); // Subtract 
                        break;
                    }
                    else
                    {
                        if (item.Amount > _tmpAmtTemp)
                        {
                            // Get the first busiest payer
                            _tmpAmtTemp = item.Amount;
                        }
                    }/* else if */
                }/* Foreach */
                if (!_isNonFundPayerSelected)                
                    foreach (ChargeSummary item in this.Charges)
                        if (item.Amount == _tmpAmtTemp)
                        {
                            // Adjust the amount to the first busiest payer
                            item.Amount = item.Amount - (_tmpChargeAmount - chargeCodeAmt); // Subtract
                            break;
                        }/* if item.Amount == _tmpAmtTemp */
            }/* if */
            if (_tmpChargeVatAmount > chvatAmount)
            {
                foreach (ChargeSummary item in this.Charges)
                {
                    if (item.Payer.FinancialRelationId == 1) // 1=Funding
                    {
                        _isNonFundPayerSelected = true;
                        item.VatAmount = item.VatAmount - (_tmpChargeVatAmount - chvatAmount); // Subtract 
                        break;
                    }
                    else
                    {
                        if (item.VatAmount > _tmpNonFundFirstPayerVatAmt)
                        {
                            // Get the first busiest payer
                            _tmpNonFundFirstPayerVatAmt = item.VatAmount;
                        }
                    }/* else */
                }/* Foreach */
                if (!_isNonFundPayerSelected)                
                    foreach (ChargeSummary item in this.Charges)
                        if (item.VatAmount == _tmpNonFundFirstPayerVatAmt)
                        {
                            // Adjust the vat amount to the first busiest payer
                            item.VatAmount = item.VatAmount - (_tmpChargeVatAmount - chvatAmount); // Subtract
                            break;
                        }/* if item.VatAmount == _tmpNonFundFirstPayerVatAmt */
            }/* if */
            // Re-totals so this summary's Amount, VAT and debit or credit figure reflect the
            // adjusted shares. For FEE and EXTRA codes, updateTotals also zeroes any share left
            // negative.
            this.updateTotals();
        }
    }
}
