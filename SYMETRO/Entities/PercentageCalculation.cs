/*
 * Recomputes percentage-based fee charges (calculation methods FP, VP and SD) from the amounts of
 * the charges they are associated with, working in place on a shared list of FeesCharge objects.
 * Recalculate handles the charges that directly depend on one given charge code and values their
 * children through the recursive getSumForValues. It then copies the results onto the list entries
 * with the same ID. RecalculateDiscount repeatedly sweeps the list and computes each FP, VP or SD
 * charge once none of its FP or VP children is still pending, taking child totals from
 * NewSumOfChargeCode. The Recalculated and TempRecalculated flags on each charge carry progress
 * between the two methods and between sweeps, and RecalculateDiscount skips charges carrying
 * either flag. Charges of credit-type codes (CREDIT, CEXTRA) are forced to non-positive amounts,
 * and touched charges become Updated unless they are New or Deleted.
 */
using System;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Holds no fields; all working state lives on the FeesCharge objects passed in, chiefly
    /// Amount, VatAmount, Status and the Recalculated and TempRecalculated flags.
    /// </summary>
    public class PercentageCalculation
    {
        #region Constructor

        public PercentageCalculation()
        {
        }

        #endregion

        /// <summary>
        /// Returns the value of one charge for the percentage calculation. A charge with
        /// associations yields, summed over its associations, a percentage of the total of its
        /// matching children, and each child is valued by a recursive call. A charge without
        /// associations is a leaf and yields its own Amount, or 0 when it is deleted or, with
        /// authorised true, not authorised. tempsum and chargeCodeSum are passed by value, so
        /// changes to them reach the caller only through the return value.
        /// </summary>
        private double getSumForValues(FeesCharge charge, double tempsum, double chargeCodeSum, bool authorised, List<FeesCharge> chargeSummarys)    
        {
            if (charge.ChargeCode.Associations.Count > 0)
            {
                bool found;
                foreach (ChargeCodeAssociation association in charge.ChargeCode.Associations)
                {
                    // found is reset per association, so a percentage is added only when at least
                    // one charge in the list carries that child code; an association without a
                    // matching charge adds nothing.
                    found = false;
                    foreach (FeesCharge summary in chargeSummarys)
                    {
                        if (summary.ChargeCode.ChargeCodeID == association.ChildChargeCode.ChargeCodeID)
                        {
                            // Child values accumulate in tempsum across every matching entry: two
                            // non-deleted leaf charges of the child code with amounts 100 and 50
                            // give 0+100 = 100, then 100+50 = 150, because a leaf call returns its
                            // own amount rather than adding the tempsum passed to it.
                            tempsum = tempsum + getSumForValues(summary, tempsum, chargeCodeSum, authorised, chargeSummarys);
                            found = true;
                        }
                    }
                    if (found)
                    {
                        // A percentage set on the charge itself overrides the per-association
                        // percentage; with 10 percent and a tempsum of 150, this adds 15 to
                        // chargeCodeSum.
                        if (!charge.ChargePercentageAttribute.IsNull)
                        {
                            chargeCodeSum = chargeCodeSum + ((charge.ChargePercentage / 100) * tempsum);
                        }
                        else
                        {
                            chargeCodeSum = chargeCodeSum + ((association.Percentage / 100) * tempsum);
                        }
                        // Resetting tempsum keeps one association's child total from being counted
                        // again under the next association.
                        tempsum = 0;
                    }
                }
                // Credit-type codes report a non-positive total: a positive sum is negated, while
                // zero or an already negative sum is left as is.
                if ((charge.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                        (charge.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                {
                    if (chargeCodeSum > 0)
                    {
                        chargeCodeSum = -chargeCodeSum;                        
                    }
                }
                return chargeCodeSum;
            }
            else
            {
                // Leaf case: a deleted charge contributes 0.
                if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                {
                    // When authorised is true, only authorised charges count and the rest give 0;
                    // when it is false, every non-deleted charge counts, whatever its own
                    // Authorised flag.
                    if (authorised)
                    {
                        if (charge.Authorised == authorised)
                        {
                            // Credit-type leaves are returned as non-positive amounts, so 40
                            // becomes -40 and -40 stays -40.
                            if ((charge.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                        (charge.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                            {
                                if (charge.Amount > 0)
                                {
                                    tempsum = -charge.Amount;
                                }
                                else
                                {
                                    tempsum = charge.Amount;
                                }
                            }
                            else
                            {
                                tempsum = charge.Amount;
                            }                                                        
                        }
                        else
                        {
                            tempsum = 0;
                        }
                    }
                    else
                    {
                        if ((charge.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                        (charge.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                        {
                            if (charge.Amount > 0)
                            {
                                tempsum = -charge.Amount;
                            }
                            else
                            {
                                tempsum = charge.Amount;
                            }
                        }
                        else
                        {
                            tempsum = charge.Amount;
                        }                        
                    }
                }
                else
                {
                    tempsum = 0;
                }

                return tempsum;
            }
        }

        /// <summary>
        /// Recomputes the FP and VP charges that have the given charge code as a direct child, but
        /// only those whose children are not FP, VP or SD charges themselves; the others are left
        /// for RecalculateDiscount. Results are written onto the charges in chargeSummarys and
        /// flagged, so RecalculateDiscount skips them.
        /// </summary>
        public void Recalculate(int chargeCodeId, List<FeesCharge> chargeSummarys)
        {
            // Clears the per-run marker on every charge; it is set again below only on charges
            // updated in this call, and RecalculateDiscount treats a set marker as already done.
            foreach (FeesCharge summary in chargeSummarys)
            {
                summary.TempRecalculated = false;
            }

            // Holds references to entries of chargeSummarys itself; a charge with several
            // associations to chargeCodeId is added once for each of them.
            List<object> toBeCalculated = new List<object>();
            foreach (FeesCharge summary in chargeSummarys)
            {
                if ((summary.ChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                    (summary.ChargeCode.CalculationMethodAttribute.Value.Code == "VP"))
                {
                    foreach (ChargeCodeAssociation ChildSummary in summary.ChargeCode.Associations)
                    {// go through all child charges
                        if (ChildSummary.ChildChargeCode.ChargeCodeID == chargeCodeId)
                        {
                            toBeCalculated.Add(summary);
                        }
                    }
                }
            }

            bool hasAssociation;
            
            // hasAssociation is reset per charge and becomes true if any associated child code
            // uses FP, VP or SD, judged by the child code's calculation method alone, whether or
            // not a charge with that code is in the list.
            foreach (FeesCharge summary in toBeCalculated)
            {
                hasAssociation = false;
                foreach (ChargeCodeAssociation association in summary.ChargeCode.Associations)
                {
                    if ((association.ChildChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                        (association.ChildChargeCode.CalculationMethodAttribute.Value.Code == "VP") ||
                        (association.ChildChargeCode.CalculationMethodAttribute.Value.Code == "SD"))
                    {
                        hasAssociation = true;
                    }
                }

                if (!hasAssociation)
                {
                    // Starts both running totals at 0 and uses the charge's own Authorised flag,
                    // so an authorised percentage charge sums only authorised children.
                    summary.Amount = getSumForValues(summary, 0,0,summary.Authorised, chargeSummarys);
                    summary.Recalculated = true;
                    // VatAmount is not recomputed here; only its sign is forced for credit types.
                    if ((summary.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                        (summary.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                    {
                        if (summary.Amount > 0)
                        {
                            summary.Amount = -summary.Amount;
                        }
                        if (summary.VatAmount > 0)
                        {
                            summary.VatAmount = -summary.VatAmount;
                        }
                    }
                    // New charges stay New and Deleted charges stay Deleted; any other status
                    // becomes Updated.
                    if (summary.Status != (int)FeesEntityStatusEnum.Deleted)
                    {
                        if (summary.Status != (int)FeesEntityStatusEnum.New)
                        {
                            summary.Status = (int)FeesEntityStatusEnum.Updated;
                        }
                    }
                }
            }           

            // Copies results onto every list entry whose ID matches a collected charge with
            // Recalculated set, including the collected object itself, and marks it
            // TempRecalculated. Amount also goes to CreditAmount for CREDIT or CEXTRA codes, or to
            // DebitAmount for FEE or EXTRA codes; other types update neither.
            foreach (FeesCharge s in chargeSummarys)
            {
                foreach (FeesCharge summary in toBeCalculated)
                {
                    if (s.ID == summary.ID && summary.Recalculated)
                    {
                        s.Amount = summary.Amount;
                        s.VatAmount = summary.VatAmount;
                        s.Recalculated = summary.Recalculated;
                        s.TempRecalculated = true;
                        if ((s.ChargeCode.Type.Code == "CREDIT") ||
                            (s.ChargeCode.Type.Code == "CEXTRA"))
                        {
                            s.CreditAmount = s.Amount;
                        }
                        else
                        {
                            if ((s.ChargeCode.Type.Code == "FEE") ||
                                (s.ChargeCode.Type.Code == "EXTRA"))
                            {
                                s.DebitAmount = s.Amount;
                            }
                        }
                        if (s.Status != (int)FeesEntityStatusEnum.Deleted)
                        {
                            if (s.Status != (int)FeesEntityStatusEnum.New)
                            {
                                s.Status = (int)FeesEntityStatusEnum.Updated;
                            }
                        }
                    }
                }
            }            
        }

        #region Recalculates all summarys where the Calculation Method is FP,VP,SD

        /// <summary>
        /// Recalculates all summarys where the Calculation Method is FP, VP or SD.
        /// This Method makes no difference between a VP or a FP; SD charges use the
        /// sibling discount for the given sibling position.
        /// Works for any charges lists and number of child lists.
        /// </summary>
        /// <param name="chargeCodeId">We start with this chargecode to get the 
        /// Charges which are VP or FP with this chargecode as a child.</param>
        /// <param name="siblingDiscountPosition">The sibling position used to pick the SD discount.</param>
        /// <param name="chargeSummarys">Contains the list of charges which runs through
        /// this algorithm to calculate the FP/VP/SD charges.</param>

        public void RecalculateDiscount(int chargeCodeId, int siblingDiscountPosition, List<FeesCharge> chargeSummarys)
        {
            // calCounter counts the charges finished in this call. count is the number of FP, VP
            // or SD charges not yet Recalculated when the call starts, and the sweep repeats until
            // the two match.
            int calCounter = 0;
            int count = 0;
            double value;
            bool hasAssociation;
            foreach (FeesCharge charge in chargeSummarys)
            {
                if ((charge.ChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                        (charge.ChargeCode.CalculationMethodAttribute.Value.Code == "VP") ||
                        (charge.ChargeCode.CalculationMethodAttribute.Value.Code == "SD"))
                {
                    if (!charge.Recalculated)
                    {
                        count++;
                    }
                }
            }
            // Each pass walks the whole list, so a charge whose FP or VP children are still
            // pending is picked up on a later pass after those children are done. The loop ends
            // only once enough charges have been marked and counted in some pass, either by being
            // computed or by carrying the starting charge code.
            while (calCounter < count)
            {
                foreach (FeesCharge charge in chargeSummarys)
                {
                    // hasAssociation is reset for every charge, so neither the FP/VP branch nor
                    // the SD branch inherits a pending child from the previous charge.
                    hasAssociation = false;
                    if ((charge.ChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                        (charge.ChargeCode.CalculationMethodAttribute.Value.Code == "VP"))
                    {                        
                        // Skips charges already finished by this call or by Recalculate, and the
                        // charge whose code started the recalculation, which keeps its current
                        // amount.
                        if ((!charge.Recalculated) && (!charge.TempRecalculated) && (charge.ChargeCode.ID != chargeCodeId))
                        {
                            foreach (ChargeCodeAssociation association in charge.ChargeCode.Associations)
                            {
                                foreach (FeesCharge childCharge in chargeSummarys)
                                {
                                    if (childCharge.ChargeCode.ChargeCodeID == association.ChildChargeCode.ChargeCodeID)
                                    {
                                        // A child blocks this charge only if it is an FP or VP
                                        // charge that is still pending: not deleted, not
                                        // TempRecalculated and not Recalculated. Children of other
                                        // methods, SD included, never block.
                                        if ((childCharge.ChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                        (childCharge.ChargeCode.CalculationMethodAttribute.Value.Code == "VP"))
                                        {
                                            if ((!childCharge.TempRecalculated) && (childCharge.Status != (int)FeesEntityStatusEnum.Deleted) &&
                                                (!childCharge.Recalculated))
                                            {
                                                hasAssociation = true;
                                            }
                                        }
                                    }
                                }
                            }
                            if (!hasAssociation)
                            {
                                // Amount and VatAmount are rebuilt from zero, and VatAmount stays
                                // 0 apart from the sign check below.
                                charge.Amount = 0;
                                charge.VatAmount = 0;
                                foreach (ChargeCodeAssociation association in charge.ChargeCode.Associations)
                                {
                                    double sum = 0;
                                    double value1 = 0;
                                    double value2 = 0;
                                    // Child totals come from NewSumOfChargeCode over the current
                                    // list, so children finished earlier in this sweep contribute
                                    // their new amounts.
                                    sum = NewSumOfChargeCode(association.ChildChargeCode.ChargeCodeID, charge.Authorised, chargeSummarys);
                                    // A credit-type child total is forced non-positive before the
                                    // percentage is applied, so a credit child total of 50 at 10
                                    // percent adds -5.
                                    if ((association.ChildChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                                    (association.ChildChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                                    {
                                        if (sum > 0)
                                        {
                                            sum = -sum;
                                        }
                                    }
                                    // Each association's share is rounded to two decimals before
                                    // it is added, using Math.Round's default banker's rounding:
                                    // 12.5 percent of 33.33 gives 4.16625, which adds 4.17. The
                                    // charge's own percentage, when set, overrides the
                                    // association's.
                                    if (!charge.ChargePercentageAttribute.IsNull)
                                    {
                                        value1 = ((charge.ChargePercentage / 100) * sum);
                                        charge.Amount = charge.Amount + Math.Round(value1, 2);
                                    }
                                    else
                                    {
                                        value2 = ((association.Percentage / 100) * sum);
                                        charge.Amount = charge.Amount + Math.Round(value2, 2);
                                    }
                                }
                                if ((charge.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                                (charge.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                                {
                                    if (charge.Amount > 0)
                                    {
                                        charge.Amount = -charge.Amount;
                                    }
                                    if (charge.VatAmount > 0)
                                    {
                                        charge.VatAmount = -charge.VatAmount;
                                    }
                                }

                                if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                                {
                                    if (charge.Status != (int)FeesEntityStatusEnum.New)
                                    {
                                        charge.Status = (int)FeesEntityStatusEnum.Updated;
                                    }
                                }

                                // Counts this charge as finished and marks it, so later passes,
                                // and charges that depend on it, treat it as no longer pending.
                                calCounter++;
                                charge.TempRecalculated = true;
                            }
                        }
                        // The charge carrying the starting code is never recomputed; it is marked
                        // and counted once here so the sweep can reach its total.
                        if (charge.ChargeCode.ID == chargeCodeId)
                        {
                            if (!charge.TempRecalculated)
                            {
                                charge.TempRecalculated = true;
                                calCounter++;
                            }
                        }
                    }
                    else if (charge.ChargeCode.CalculationMethodAttribute.Value.Code == "SD")
                    {
                        // Picks the discount percentage from the code's sibling discount settings
                        // by sibling position: positions 1 to 4 use their own entries, any
                        // position above 4 uses the fifth, and 0 or a negative position leaves the
                        // value at 0.
                        value = 0;
                        if (siblingDiscountPosition == 1)
                        {
                            value = charge.ChargeCode.SiblingDiscount.FirstSiblingDiscount;
                        }
                        else if (siblingDiscountPosition == 2)
                        {
                            value = charge.ChargeCode.SiblingDiscount.SecondSiblingDiscount;
                        }
                        else if (siblingDiscountPosition == 3)
                        {
                            value = charge.ChargeCode.SiblingDiscount.ThirdSiblingDiscount;
                        }
                        else if (siblingDiscountPosition == 4)
                        {
                            value = charge.ChargeCode.SiblingDiscount.FourthSiblingDiscount;
                        }
                        else if (siblingDiscountPosition > 4)
                        {
                            value = charge.ChargeCode.SiblingDiscount.FifthSiblingDiscount;
                        }

                        // Applies the same pending-child rule as the FP and VP branch, so only
                        // unfinished FP or VP children delay an SD charge.
                        if ((!charge.Recalculated) && (charge.ChargeCode.ID != chargeCodeId) && (!charge.TempRecalculated))
                        {
                            foreach (ChargeCodeAssociation association in charge.ChargeCode.Associations)
                            {
                                foreach (FeesCharge childCharge in chargeSummarys)
                                {
                                    if (childCharge.ChargeCode.ChargeCodeID == association.ChildChargeCode.ChargeCodeID)
                                    {
                                        if ((childCharge.ChargeCode.CalculationMethodAttribute.Value.Code == "FP") ||
                        (childCharge.ChargeCode.CalculationMethodAttribute.Value.Code == "VP"))
                                        {
                                            if ((!childCharge.TempRecalculated) && (childCharge.Status != (int)FeesEntityStatusEnum.Deleted) &&
                                                (!childCharge.Recalculated))
                                            {
                                                hasAssociation = true;
                                            }
                                        }
                                    }
                                }
                            }
                            if (!hasAssociation)
                            {
                                charge.Amount = 0;
                                charge.VatAmount = 0;
                                foreach (ChargeCodeAssociation association in charge.ChargeCode.Associations)
                                {
                                    double sum = 0;
                                    double value1 = 0;
                                    sum = NewSumOfChargeCode(association.ChildChargeCode.ChargeCodeID, charge.Authorised, chargeSummarys);
                                    if ((association.ChildChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                        (association.ChildChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                                    {
                                        if (sum > 0)
                                        {
                                            sum = -sum;
                                        }
                                    }

                                    // Applies the sibling discount percentage to each child total,
                                    // rounded to two decimals: position 2 with a second sibling
                                    // discount of 10 and a child total of 300 adds 30, which
                                    // becomes -30 below when the SD code is a credit type.
                                    value1 = ((value / 100) * sum);
                                    charge.Amount = charge.Amount + Math.Round(value1, 2);
                                }
                                if ((charge.ChargeCode.TypeAttribute.Value.Code == "CREDIT") ||
                                (charge.ChargeCode.TypeAttribute.Value.Code == "CEXTRA"))
                                {
                                    if (charge.Amount > 0)
                                    {
                                        charge.Amount = -charge.Amount;
                                    }
                                    if (charge.VatAmount > 0)
                                    {
                                        charge.VatAmount = -charge.VatAmount;
                                    }
                                }
                                if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                                {
                                    if (charge.Status != (int)FeesEntityStatusEnum.New)
                                    {
                                        charge.Status = (int)FeesEntityStatusEnum.Updated;
                                    }
                                }                                
                                charge.TempRecalculated = true;
                                calCounter++;
                            }
                        }
                        if (charge.ChargeCode.ID == chargeCodeId)
                        {
                            if (!charge.TempRecalculated)
                            {
                                charge.TempRecalculated = true;
                                calCounter++;
                            }
                        }
                    }                    
                }
            }            
        }

        #endregion

        /// <summary>
        /// Adds up Amount over the non-deleted charges carrying the given charge code, with no sign
        /// handling, and returns 0 when none match. When authorised is true, only authorised
        /// charges count: for charges of 100 (authorised) and 40 (not authorised), true gives 100
        /// and false gives 140.
        /// </summary>
        private double NewSumOfChargeCode(int chargeCodeId, bool authorised, List<FeesCharge> chargeSummarys)
        {
            double returnValue = 0;
            foreach (FeesCharge charge in chargeSummarys)
            {
                if (charge.ChargeCode.ChargeCodeID == chargeCodeId)
                {
                    if (authorised)
                    {
                        if ((charge.Authorised == authorised)
                            && (charge.Status != (int)FeesEntityStatusEnum.Deleted))
                        {
                            returnValue = returnValue + charge.Amount;
                        }
                    }
                    else
                    {
                        if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                        {
                            returnValue = returnValue + charge.Amount;
                        }
                    }
                }
            }
            return returnValue;
        }        
    }
}
