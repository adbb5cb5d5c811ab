/*
 * Holds one student's bill while it is being amended: a collection of charge bill lines plus a
 * bill total and an entry count. Load fills the lines, the totals and the student's sibling
 * discount position from a stored procedure, and Save sends the lines as XML inside a transaction,
 * then rebuilds lines and totals from what the procedure returns. Between those calls,
 * UpdateChargeBillLine and DeleteChargeBillLine adjust BillValue step by step; CREDIT and CEXTRA
 * lines count negatively, and VAT counts only when the fees cache parameter setting says VAT
 * applies. Recalculate, RecalculateDiscount and CalculateRounding work in place on the same line
 * collection that Save serialises.
 */
using System;
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for FeesAmendBillDetail.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.NonEntities)]
    public sealed class FeesAmendBillDetail : ProcessBase
    {
        #region Private attributes

        /// <summary>
        /// Stored by Load so that UndoChanges can reload the same student; it stays 0 until Load
        /// runs.
        /// </summary>
        private int studentId;
        /// <summary>
        /// Load and Save replace this with a new instance, so a reference taken earlier through
        /// ChargeBillLines stops tracking the bill after either call.
        /// </summary>
        private FeesApplyChargeBillLines chargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Data);

        // Database columns.
        private IntegerAttribute totalEntries = new IntegerAttribute(0, InformationDomainEnum.Data);
        /// <summary>
        /// Allows two decimals within plus or minus 9999999999.99. Load and Save bind it from
        /// total_amount, CalculateTotalAmount recomputes it, and the two line methods adjust it in
        /// place.
        /// </summary>
        private DoubleAttribute billValue = new DoubleAttribute(-9999999999.99, 9999999999.99, 2,
            InformationDomainEnum.Data);

        #endregion Private attributes

        #region Public properties

        /// <summary>
        /// Only Load and Save set this from total_entries, and DeleteChargeBillLine lowers it by
        /// one; none of the shown methods raise it.
        /// </summary>
        public int TotalEntries
        {
            get
            {
                return totalEntries.Value;
            }
            set
            {
                totalEntries.Value = value;
            }
        }

        public double BillValue
        {
            get
            {
                return billValue.Value;
            }
            set
            {
                billValue.Value = value;
            }
        }

        /// <summary>
        /// The setter swaps the collection without clearing change flags, so Changed then reports
        /// on the new collection's own state.
        /// </summary>
        public FeesApplyChargeBillLines ChargeBillLines
        {
            get
            {
                return chargeBillLines;
            }
            set
            {
                chargeBillLines = value;
            }
        }

        /// <summary>
        /// Exposes the attribute wrapper itself rather than its value, which SqlBinding needs to
        /// bind a column and which the constructor uses to set ReadOnly.
        /// </summary>
        public IntegerAttribute TotalEntriesAttribute
        {
            get
            {
                return this.totalEntries;
            }
        }

        public DoubleAttribute BillValueAttribute
        {
            get
            {
                return this.billValue;
            }
        }

        #endregion Public properties

        #region Other attributes

        /// <summary>
        /// Valid clears and refills this on each call, so it only ever holds errors from the latest
        /// validation.
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();

        /// <summary>
        /// Empty until Save succeeds, after which it holds every table the save procedure returned.
        /// </summary>
        public DataSet AmendBillChanges = new DataSet();

        /// <summary>
        /// Load replaces this with the caller's instance, and RecalculateDiscount reads its sibling
        /// discount position, which Load sets from the third result table.
        /// </summary>
        private FeesStudentSummary student = new FeesStudentSummary();

        /// <summary>
        /// One instance is shared by Recalculate and RecalculateDiscount, and both pass it one
        /// payer's lines at a time.
        /// </summary>
        private PercentageCalculation percCalc = new PercentageCalculation();

        #endregion Other attributes

        /// <summary>
        /// Both caches are filled before anything else, because the VAT checks below read
        /// FeesCache.ParameterSetting.
        /// </summary>
        public FeesAmendBillDetail()
        {
            // Caching.
            FeesCache.Populate();
            PersonCache.Populate();

            initialiseAttributes();
        }

        private void initialiseAttributes()
        {
            // Both totals are flagged read-only on their wrappers; the class still assigns them
            // itself in Load, Save and the line methods.
            this.BillValueAttribute.ReadOnly = true;
            this.TotalEntriesAttribute.ReadOnly = true;
        }

        #region Static field indexes for tables in AmendBillDetail_Save DataSet

        /// <summary>
        /// Result table order for the save procedure: table 0 holds the lines and table 1 holds the
        /// totals. Load uses the same two positions as literals and adds table 2.
        /// </summary>
        private static int TABLE_BATCHLINES = 0;
        private static int TABLE_TOTALS = 1;

        #endregion Static field indexes for tables in AmendBillDetail_Save DataSet

        #region DB methods

        /// <summary>
        /// This method saves the amended bill in the database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesAmendBillDetail_SaveNew")]
        public bool Save(DataSet dsForReport)
        {
            // Set only after every step has run; if the database call throws, the exception leaves
            // the method before Commit and before this changes.
            bool saveSucess = false;

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // All lines go to the procedure as one XML document, together with the current user's
            // id from the cache.
            DatabaseCommandCreator.addCommandParameter(cmd, "@chargeBillLine_XML", this.chargeBillLines.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

            using (DatabaseTransaction tran = new DatabaseTransaction())
            {
                Database database = Cache.CurrentDatabase;
                
                // The procedure runs inside the transaction, and Commit follows only once its
                // result set has been read.
                DataSet dataReturned = database.RetrieveDataSet(cmd);

                tran.Commit();

                // Starting from a new collection means the returned rows replace the earlier lines
                // rather than being merged with them; if table 0 is empty, the bill ends up with
                // no lines.
                this.ChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Data);
                if(dataReturned.Tables[FeesAmendBillDetail.TABLE_BATCHLINES].Rows.Count > 0)
                {
                    chargeBillLines.Populate(dataReturned.Tables[FeesAmendBillDetail.TABLE_BATCHLINES]);
                }

                // If no totals row comes back, TotalEntries and BillValue keep their earlier
                // values.
                if(dataReturned.Tables[FeesAmendBillDetail.TABLE_TOTALS].Rows.Count > 0)
                {
                    DataRow row = dataReturned.Tables[FeesAmendBillDetail.TABLE_TOTALS].Rows[0];
                    SqlBinding.BindAttribute(row, "total_amount", BillValueAttribute);
                    SqlBinding.BindAttribute(row, "total_entries", TotalEntriesAttribute);
                }

                // This overwrites the BillValue just bound from total_amount with the sum of the
                // returned lines, whereas TotalEntries keeps the value from the database.
                this.CalculateTotalAmount();

                this.AmendBillChanges = dataReturned;
                // Clearing flags after the reload makes Changed report false until the next edit.
                this.ClearChangeFlags();
                saveSucess = true;
            }
            return saveSucess;


        }

        /// <summary>
        /// The procedure must return at least three tables: lines, one totals row and the sibling
        /// discount data. Fewer tables makes the indexing below throw. The arguments are stored
        /// first so that UndoChanges can repeat this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesAmendBillDetail_Populate")]
        public void Load(int studentId, FeesStudentSummary student)
        {
            this.studentId = studentId;
            this.student = student;

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@StudentID", studentId);

            Database database = Cache.CurrentDatabase;
            DataSet dataReturned = database.RetrieveDataSet(cmd);

            // As in Save, the lines are replaced and not merged, and an empty table 0 leaves the
            // bill with no lines.
            this.ChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.Data);
            if (dataReturned.Tables[0].Rows.Count > 0)
            {
                chargeBillLines.Populate(dataReturned.Tables[0]);
            }

            // Unlike Save, the bound total_amount is kept as it is and not recomputed from the
            // lines.
            if (dataReturned.Tables[1].Rows.Count > 0)
            {
                DataRow row = dataReturned.Tables[1].Rows[0];
                SqlBinding.BindAttribute(row, "total_amount", BillValueAttribute);
                SqlBinding.BindAttribute(row, "total_entries", TotalEntriesAttribute);
            }

            // Updates the caller's student object, which RecalculateDiscount later reads.
            if (dataReturned.Tables[2].Rows.Count > 0)
            {
                this.student.SetSiblingDiscountPosition(dataReturned.Tables[2]);
            }

            // A freshly loaded bill counts as unchanged.
            ClearChangeFlags();
        }

        #endregion DB Methods

        #region Charging of Bill Detail

        /// <summary>
        /// This method updates credit and debit amounts for the Amend Bill Detail
        /// </summary>
        public void CalculateTotalAmount()
        {
            // Example: a DEBIT line of 100 with VAT 20 and a CREDIT line of 30 with VAT 6 give 100
            // + 20 - 30 - 6 = 84 when VAT applies, and 100 - 30 = 70 when it does not. With no
            // lines the result is 0.
            double creditAmountCount = 0;

           
            bool isVatCharged = false;

            // If the cache has no parameter setting, VAT is treated as not applied.
            if (SYMETRO.Entities.FeesCache.ParameterSetting != null)
            {
                if (SYMETRO.Entities.FeesCache.ParameterSetting.VatApplied)
                {
                    isVatCharged = true;
                }
            }

            // Skips deleted lines and lines with no charge code. CREDIT and CEXTRA amounts are
            // subtracted, using the same sign rule as UpdateChargeBillLine and DeleteChargeBillLine.
            foreach (FeesApplyChargeBillLine chargeBill in this.chargeBillLines.Value)
            {
                if (chargeBill.ChargeCode != null && chargeBill.Status != (int)FeesApplyChargeBillStatus.Deleted)
                {
                    double sign = 1;
                    // The type code is trimmed and then compared exactly, so case differences are
                    // not matched and such a line counts as a debit.
                    if (chargeBill.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || chargeBill.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
                    {
                        sign = -1;
                    }
                    creditAmountCount = creditAmountCount + sign * chargeBill.Amount;

                    if (isVatCharged)
                    {
                        creditAmountCount = creditAmountCount + sign * chargeBill.VatAmount;
                    }
                }
            }

            this.billValue.Value = creditAmountCount;
        }
             
        /// <summary>
        /// This method copies the contents of the new line to the existing chargebill line
        /// </summary>
       
        public void UpdateChargeBillLine(FeesApplyChargeBillLine existingChargeBillLine, FeesApplyChargeBillLine newChargeBillLine)
        {
            // Same VAT rule as CalculateTotalAmount: VAT is only considered when the cached
            // parameter setting exists and says VAT applies.
            bool isVatCharged = false;
            if (SYMETRO.Entities.FeesCache.ParameterSetting != null)
            {
                if (SYMETRO.Entities.FeesCache.ParameterSetting.VatApplied)
                {
                    isVatCharged = true;
                }
            }

            // The existing line is marked Amended even if it was Unchanged; TotalEntries is not
            // touched, because one line replaces another.
            existingChargeBillLine.Status = (int)FeesApplyChargeBillStatus.Amended;

            //Credit amount deduce from column header credit amount and the debit amount deduce from column header credit amount
            //but subtract this addition when we remove/deleted a credit amount
            if (existingChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || existingChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
            {
                this.BillValue += existingChargeBillLine.Amount;

            }
            else
            {
                this.BillValue += -1*existingChargeBillLine.Amount;
            }

            if (isVatCharged == true)
            {
                // A null VAT amount is left out both when removing the old line and when adding
                // the new one.
                if (!existingChargeBillLine.VatAmountAttribute.IsNull)
                {
                    if (existingChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || existingChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
                    {
                        this.BillValue += existingChargeBillLine.VatAmount;

                    }
                    else
                    {
                        this.BillValue += -1 * existingChargeBillLine.VatAmount;
                    }

                }
            }
            // The new line is judged by its own charge code, so a change of type between old and
            // new is handled. Both lines need a non-null ChargeCode. Example: replacing a debit of
            // 100 with a debit of 120 leaves BillValue 20 higher.
            if (newChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || newChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
            {
                this.BillValue += -1 * newChargeBillLine.Amount;
            }
            else
            {
                this.BillValue += newChargeBillLine.Amount;
            }

            if (isVatCharged == true)
            {
                if (!newChargeBillLine.VatAmountAttribute.IsNull)
                {
                    if (newChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || newChargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
                    {
                        this.BillValue += -1 * newChargeBillLine.VatAmount;

                    }
                    else
                    {
                        this.BillValue += newChargeBillLine.VatAmount;
                    }
                }
            }

            // Copy the values from the new charge bill
            existingChargeBillLine.Assign(newChargeBillLine);
        }

        /// <summary>
        /// This method deletes a charge Bill Line
        /// </summary>
        public void DeleteChargeBillLine(FeesApplyChargeBillLine chargeBillLine)
        {

            // Same VAT rule as the other bill calculations.
            bool isVatCharged = false;
            if (SYMETRO.Entities.FeesCache.ParameterSetting != null)
            {
                if (SYMETRO.Entities.FeesCache.ParameterSetting.VatApplied)
                {
                    isVatCharged = true;
                }
            }

            // Lowered once for each call, whatever the line's status.
            this.TotalEntries -= 1;

            if (chargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || chargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
            {
                // Subtracting a negative amount adds it back. A CREDIT line of 30 raises BillValue
                // by 30, and a debit of 100 lowers it by 100.
                this.BillValue -= -1*chargeBillLine.Amount;

            }
            else
            {
                this.BillValue -= chargeBillLine.Amount;
            }
            if (isVatCharged == true)
            {
                if (!chargeBillLine.VatAmountAttribute.IsNull)
                {
                    if (chargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CREDIT" || chargeBillLine.ChargeCode.TypeAttribute.Value.Code.Trim() == "CEXTRA")
                    {
                        this.BillValue -= -1 * chargeBillLine.VatAmount;

                    }
                    else
                    {
                        this.BillValue -= chargeBillLine.VatAmount;
                    }

                }
            }
            // A line still Unchanged is dropped from the collection. Any other line stays in place
            // with Deleted status, which CalculateTotalAmount skips.
            if (chargeBillLine.Status == (int)FeesApplyChargeBillStatus.Unchanged)
            {
                this.ChargeBillLines.Value.Remove(chargeBillLine);
            }
            else
            {
                chargeBillLine.Status = (int)FeesApplyChargeBillStatus.Deleted;
            }
        }

        #endregion Charging of Bill Detail

        /// <summary>
        /// This method re-calculates only percentage based charges for the charge code name
        /// in the evnet of discount changes
        /// </summary>
        public void RecalculateDiscount(int chargeCodeId, int payerId)
        {
            // Collects every line whose payer id matches, whatever its status. Every line needs a
            // non-null Payer.
            List<FeesCharge> chargeBills = new List<FeesCharge>();
            foreach (FeesApplyChargeBillLine charge in this.chargeBillLines.Value)
            {
                if (charge.Payer.ID == payerId)
                {
                    chargeBills.Add(charge);
                }
            }
            // Uses the sibling discount position taken from the student object; before Load, that
            // is a fresh FeesStudentSummary.
            percCalc.RecalculateDiscount(chargeCodeId, this.student.SiblingDiscountPosition, chargeBills);

        }

        /// <summary>
        /// This method re-calculates existing charges based on the chargecode
        /// </summary>
        public void Recalculate(int chargeCodeId, int payerId)
        {
            // Same payer filter as RecalculateDiscount, with no status check.
            List<FeesCharge> chargeBills = new List<FeesCharge>();
            foreach (FeesApplyChargeBillLine charge in this.chargeBillLines.Value)
            {
                if (charge.Payer.ID == payerId)
                {
                    chargeBills.Add(charge);
                }
            }
            // No sibling discount position is passed here, unlike RecalculateDiscount.
            percCalc.Recalculate(chargeCodeId, chargeBills);

        }

        /// <summary>
        /// This method calcuates round being applied and subsequently redistributes the 
        /// charges to the Guarantors
        /// </summary>
        public void CalculateRounding(double chargeCodeAmt, double chvatAmount)
        {
            // Sums amount and VAT over all lines, for every payer and status, and puts any gap to
            // the targets onto a single line. That is the first line whose payer has
            // FinancialRelationId 1, or failing that the first line holding the largest value.
            // Example: a target of 100.00 against three lines of 33.33 leaves 0.01, so one line
            // becomes 33.34.
            double maximumCharge = 0;
            double maximumVat = 0;
            bool fundingLineAdjusted = false;

            double totalAmount = 0.0;
            double vatAmount = 0.0;

            foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
            {
                totalAmount = totalAmount + chargebill.Amount;
                vatAmount = vatAmount + chargebill.VatAmount;
            }

            // The short and over cases for the amount cannot both run, and the same holds for VAT.
            // An exact match leaves every line unchanged.
            if (totalAmount < chargeCodeAmt)
            {
                foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                {
                    // The running maximum covers only the lines before the first
                    // FinancialRelationId 1 line, but it is needed only when no such line exists,
                    // in which case the loop has seen every line.
                    if (chargebill.Payer.FinancialRelationId.Value == 1)
                    {
                        fundingLineAdjusted = true;
                        chargebill.Amount = chargebill.Amount + (chargeCodeAmt - totalAmount);
                        break;
                    }

                    if (chargebill.Amount > maximumCharge)
                    {
                        maximumCharge = chargebill.Amount;
                    }


                }

                // fundingLineAdjusted is not reset between the four blocks. Once an earlier block has set it, a
                // later block that finds no FinancialRelationId 1 payer skips its fallback and
                // leaves its difference unapplied.
                if (fundingLineAdjusted == false)
                {
                    // Picks the first line equal to the largest amount. If no amount is above 0,
                    // the maximum stays 0 and only a line of exactly 0 can receive the difference.
                    foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                    {
                        if (chargebill.Amount == maximumCharge)
                        {
                            chargebill.Amount = chargebill.Amount + (chargeCodeAmt - totalAmount);
                            break;
                        }
                    }
                }

            }

            // The VAT target is reconciled separately from the amount, against its own running
            // maximum.
            if (vatAmount < chvatAmount)
            {
                foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                {
                    if (chargebill.Payer.FinancialRelationId.Value == 1)
                    {
                        fundingLineAdjusted = true;
                        chargebill.VatAmount = chargebill.VatAmount + (chvatAmount - vatAmount);
                        break;
                    }

                    if (chargebill.VatAmount > maximumVat)
                    {
                        maximumVat = chargebill.VatAmount;
                    }


                }
                if (fundingLineAdjusted == false)
                {
                    foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                    {
                        if (chargebill.VatAmount == maximumVat)
                        {
                            chargebill.VatAmount = chargebill.VatAmount + (chvatAmount - vatAmount);
                            break;
                        }
                    }
                }
            }

            // The excess is taken off one line, so that single line may go below zero if it is
            // smaller than the excess.
            if (totalAmount > chargeCodeAmt)
            {
                foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                {
                    if (chargebill.Payer.FinancialRelationId.Value == 1)
                    {
                        fundingLineAdjusted = true;
                        chargebill.Amount = chargebill.Amount - (totalAmount - chargeCodeAmt);
                        break;
                    }

                    if (chargebill.Amount > maximumCharge)
                    {
                        maximumCharge = chargebill.Amount;
                    }


                }

                if (fundingLineAdjusted == false)
                {
                    foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                    {
                        if (chargebill.Amount == maximumCharge)
                        {
                            chargebill.Amount = chargebill.Amount - (totalAmount - chargeCodeAmt);
                            break;
                        }
                    }
                }

            }

            // The VAT excess is removed following the same rule as the amount excess.
            if (vatAmount > chvatAmount)
            {
                foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                {
                    if (chargebill.Payer.FinancialRelationId.Value == 1)
                    {
                        fundingLineAdjusted = true;
                        chargebill.VatAmount = chargebill.VatAmount - (vatAmount - chvatAmount);
                        break;
                    }

                    if (chargebill.VatAmount > maximumVat)
                    {
                        maximumVat = chargebill.VatAmount;
                    }


                }
                if (fundingLineAdjusted == false)
                {
                    foreach (FeesApplyChargeBillLine chargebill in this.ChargeBillLines.Value)
                    {
                        if (chargebill.VatAmount == maximumVat)
                        {
                            chargebill.VatAmount = chargebill.VatAmount - (vatAmount - chvatAmount);
                            break;
                        }
                    }
                }
            }




        }

        #region Validation


        /// <summary>
        /// This method validates the data.
        /// </summary>
        /// <returns>Returns true if validaton could proceed.</returns>
        public bool Valid()
        {
            // Only the line collection is validated; the two totals are not checked here.
            bool validationOK = false;

            this.Errors.Clear();
            validationOK = this.chargeBillLines.Valid(this.Errors);
            return validationOK;
        }

        #endregion Validation

        #region Change tracking

        /// <summary>
        /// Resets the flags on the lines and on both total attributes, so the next Changed call
        /// starts from the current state.
        /// </summary>
        public void ClearChangeFlags()
        {
            this.chargeBillLines.ClearChangeFlag();
            this.TotalEntriesAttribute.ClearChangeFlag();
            this.BillValueAttribute.ClearChangeFlag();
        }

        /// <summary>
        /// Only the line collection is consulted, so a change to the totals alone does not count as
        /// a change.
        /// </summary>
        public bool Changed()
        {
            return this.chargeBillLines.Changed();
        }

        /// <summary>
        /// Discards local edits by reloading from the database with the stored student id and
        /// student object; before any Load, that means id 0.
        /// </summary>
        public void UndoChanges()
        {
            this.Load(this.studentId, this.student);
        }

        #endregion Change tracking
    }
}
