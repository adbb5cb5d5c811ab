using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A collection domain entity class to handle a required collection of Student Charge Summary
    /// domain entities.
    /// The one class associates ChargeSummary domain entities where student is the payee.
    /// </summary>
    public class StudentChargeSummarys : AbstractCollectionBase
	{
        /// <summary>
        /// Constructor for the collection domain entity class StudentChargeSummarys
        /// </summary>
        public StudentChargeSummarys()
        {
        }
        /// <summary>
        /// Construct the collection domain entity class StudentChargeSummarys from a filled DataTable
        /// </summary>
        public StudentChargeSummarys(DataTable dataTable)
        {
            // The charge rows are expected grouped by MaterSequenceNo; see populate for how each
            // group becomes one StudentChargeSummary.
            Populate(dataTable);
        }
        /// <summary>
        /// Indicates the information domain this collection domain entity domain using.
        /// </summary>
        public override InformationDomainEnum InformationDomain
        {
            get { return InformationDomainEnum.Basic; }
        }
        /// <summary>
        /// Overridable inner class that points to the class that this entity is built
        /// on top of to provide members That relationship is held in the form of a member object
        /// in this class.
        /// </summary>
        protected override Type MemberEntityType
        {
            get { return typeof(StudentChargeSummary); }
        }
        /// <summary>
        /// Creates a StudentChargeSummarys collection by first getting a charges collection
        /// from the passed data table, and then calls populate(ChargeSummarys).
        /// Note this method is not loading the realtionships.(i.e. the 'payers')
        /// This is left to be done later on by the called.
        /// The reason for this is to keep this class simple as possible and to save a database round trip.
        /// </summary>
        /// <param name="dataTable"></param>
        public override void Populate(DataTable dataTable)
        {
            // Charges are built first and then grouped, so a student summary exists only for a
            // sequence number that has at least one charge row.
            ChargeSummarys allCharges = new ChargeSummarys(dataTable);
            populate(allCharges);
        }

        /// <summary>
        /// Populates all the StudentChargeSummary items
        /// </summary>
        /// <param name="allCharges"></param>
        private void populate(ChargeSummarys allCharges)
        {
            // Starts at -1 so the first charge always opens a new group; this relies on
            // MaterSequenceNo never being -1.
            int tempStudentSequenceNo = -1;
            IntegerAttribute sequenceNumber = new IntegerAttribute(InformationDomainEnum.Basic);
            // for each charge, classify it under a student.
            foreach (ChargeSummary charge in allCharges)
            {
                // if this is a new student, then create a new StudentChargeSummary object
                // and associate the charge with this.
                if (tempStudentSequenceNo != charge.MaterSequenceNo)
                {
                    // Only a change of sequence number triggers a lookup, so runs of rows for the
                    // same student cost one comparison each.
                    tempStudentSequenceNo = charge.MaterSequenceNo;
                    // The lookup keeps one summary per sequence number even when rows for a
                    // student are not contiguous, e.g. sequences 5, 7, 5 give two summaries, not
                    // three.
                    if (studentChargeSummaryBySequence(tempStudentSequenceNo) == null)
                    {
                        // The summary is seeded from the first charge seen for the student; later
                        // charges are attached by associateCharges.
                        Add(new StudentChargeSummary(charge));
                    }
                }
            } //foreach

            // associate the charges with the payers
            associateCharges(allCharges);

            // Loading from the database must not leave the collection marked as changed, so flags
            // are cleared after grouping and association.
            ClearChangeFlags();
        }

        /// <summary>
        /// Create a populated StudentChargeSummarys collection from data prepared in SQL, plus an additional set of
        /// external summary data in the form of a FinancialRelationshipSummarys object
        /// Optimised version for use with the InvoiceByPeriod report
        /// </summary>
        /// <param name="chargeData">Charge data supplied externally, possibly using criteria not otherwise
        /// available within the domain object</param>
        /// <param name="realtionData">If supplied, the payer information associated with each charge - otherwise
        /// naught is done</param>
        public void Populate(DataTable chargeData, DataTable realtionData)
        {
            // assign the payers, and get an ordinary ChargeSummarys back...
            FinancialRelationshipSummarys payers = new FinancialRelationshipSummarys(realtionData);
            ChargeSummarys allCharges = new ChargeSummarys(chargeData);
            // Payers are attached to the charges before grouping, so each StudentChargeSummary
            // sees charges that already carry their payer.
            allCharges.AssociateRelationships(payers);

            // ...and pass this into the StudentChargeSummarys populator
            populate(allCharges);
        }

        /// <summary>
        /// Create a populated StudentChargeSummarys collection from data prepared in SQL, plus an additional set of
        /// external summary data in the form of a FinancialRelationshipSummaries object
        /// Used in conjunction with external calculations for bill item calculations
        /// </summary>
        /// <param name="chargeData">Charge data supplied externally, possibly using criteria not otherwise
        /// available within the domain object</param>
        /// <param name="realtionData">If supplied, the payer information associated with each charge - otherwise
        /// naught is done</param>
        public void Populate(DataTable chargeData, DataTable realtionData, 
            DataTable chargesData, DataTable studentsData, DataTable siblingData)
        {
            // assign the payers, and get an ordinary ChargeSummarys back...
            FinancialRelationshipSummarys payers = new FinancialRelationshipSummarys(realtionData);
            ChargeSummarys allCharges = new ChargeSummarys(chargeData);
            allCharges.AssociateRelationships(payers);

            // ..and now bring in the calculational material required for external calculation
            ChargeSummarys summaryCharges = new ChargeSummarys();
            summaryCharges.Populate(chargesData);
            // The second charge set is handed to the payers only as calculation input; it is never
            // grouped into this collection.
            payers.AssignCharges(summaryCharges);

            // finally, the personnel domain entities
            FeesChargeableStudents chargeableStudents = new FeesChargeableStudents();
            chargeableStudents.Populate(studentsData);
            // Siblings must be assigned before the loop below reads SiblingDiscountPosition from
            // each student.
            chargeableStudents.AssignSiblings(siblingData);

            // at last, pass this into the StudentChargeSummarys populator
            populate(allCharges);

            // Copies each student's sibling position onto every charge whose payer is that
            // student; a charge with no matching student keeps its existing position.
            foreach (StudentChargeSummary summary in this)
            {
                foreach (ChargeSummary charge in summary.Charges)
                {
                    foreach (FeesChargeableStudent student in chargeableStudents.Value)
                    {
                        // This compares the payer's ChargeablePersonId with the student ID, so a
                        // charge whose Payer is null would throw here.
                        if (charge.Payer.ChargeablePersonId == student.ID)
                        {
                            charge.SiblingDiscountPosition = student.SiblingDiscountPosition;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Associates the collection of charge summaries with the student charge summaries
        /// </summary>
        /// <param name="allCharges">Collection of all charge summaries</param>
        private void associateCharges(ChargeSummarys allCharges)
        {
            foreach (StudentChargeSummary studentChargeSummary in this.List)
            {
                // Each summary picks its own charges out of the full set, so the full set is
                // scanned once per student.
                studentChargeSummary.Populate(allCharges);
            } //foreach
        }

        /// <summary>
        /// Finds out the student by sequence number 
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        private StudentChargeSummary studentChargeSummaryBySequence(int sequence)
        {
            // This is a linear search, so grouping n charges across m students costs O(n*m) in the
            // worst case.
            foreach (StudentChargeSummary studentChargeSummary in this.List)
            {
                if (studentChargeSummary.MaterSequenceNo == sequence)
                {
                    return studentChargeSummary;
                }
            }			
            return null;
        }

        /// <summary>
        /// Add a student Charge Summary to this collection of student Charge Summary
        /// collection.
        /// </summary>
        /// <param name="studentStudentChargeSummary"></param>
        /// <returns></returns>
        public int Add(StudentChargeSummary studentStudentChargeSummary)
        {
            return (List.Add(studentStudentChargeSummary));
        }

        /// <summary>
        /// Remove a student Charge Summary to this collection of Student Charge Summary collection.
        /// </summary>
        /// <param name="studentStudentChargeSummary"></param>
        public void Remove(StudentChargeSummary studentStudentChargeSummary)
        {
        	// The summary is marked removed first; only whether it is physically dropped depends
        	// on its first charge.
        	studentStudentChargeSummary.Remove();
            // A summary whose first charge was added and never saved is dropped from the list
            // outright, while a saved one stays in the list as deleted so the save can remove it.
            // A summary with no charges is always kept as deleted.
            if ((studentStudentChargeSummary.Charges.Count > 0) && (studentStudentChargeSummary.Charges[0].Status == (int)FeesEntityStatusEnum.New))
            {
                List.Remove(studentStudentChargeSummary);
            }
            else
            {
                studentStudentChargeSummary.Status = (int)FeesEntityStatusEnum.Deleted;
            }
        }

        /// <summary>
        /// add a whole list of StudentChargeSummary objects to the student Charge Summary collection
        /// </summary>
        /// <param name="StudentChargeSummarys"></param>
        public void Add(StudentChargeSummarys StudentChargeSummarys)
        {
            foreach (StudentChargeSummary studentChargeSummary in StudentChargeSummarys.List)
            {
                // Reference equality via IndexOf skips objects already present, so adding the same
                // collection twice adds nothing new.
                if (List.IndexOf(studentChargeSummary) < 0)//if not found
                {
                    List.Add(studentChargeSummary);
                }
            } //foreach
        }

        /// <summary>
        /// Return the Array List.
        /// </summary>
        /// <returns></returns>
        public CollectionBase GetList()
        {
            // This cast yields null unless List's runtime type is itself a CollectionBase.
            return List as CollectionBase;
        }
        /// <summary>
        /// Loop through the whole collection and check whether the student's charge exists or not.
        /// </summary>
        /// <param name="pupilRef"></param>
        /// <param name="chargeCodeId"></param>
        /// <param name="interim"></param>
        /// <returns></returns>
        public bool ExistsStudentCharge(
            string pupilRef
            , int chargeCodeId
            , bool interim
            )
        {
            foreach (StudentChargeSummary summary in this.List)
            {
                // Deleted summaries are ignored, so a charge can be re-entered for a student after
                // the earlier one is removed.
                if (summary.Payer.PupilRef == pupilRef
                    && summary.ChargeCode.ID == chargeCodeId
                    && summary.Interim == interim
                    && summary.Status != (int)FeesEntityStatusEnum.Deleted
                    )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Loop through the whole collection and check whether the student's charge exists or not.
        /// </summary>
        /// <param name="pupilRef"></param>
        /// <param name="chargeCodeId"></param>
        /// <param name="interim"></param>
        /// <param name="payerRef"></param>
        /// <returns></returns>
        public bool ExistsStudentCharge(
            string pupilRef
            , int chargeCodeId
            , bool interim
            , string payerRef
            )
        {
            foreach (StudentChargeSummary summary in this.List)
            {
                // With more than one charge the summary-level Payer cannot represent every line,
                // so each charge is checked on its own; with one charge the summary fields are
                // used.
                if (summary.Charges.Count>1)
                {
                    foreach (ChargeSummary charge in summary.Charges)
                    {
                        if (charge.Payer.PupilRef == pupilRef
                        && charge.ChargeCode.ID == chargeCodeId
                        && charge.Interim == interim
                        && charge.Payer.PayerRef == payerRef
                        && charge.Status != (int)FeesEntityStatusEnum.Deleted
                        )
                        {
                            return true;
                        }
                    }
                }
                else if (summary.Payer.PupilRef == pupilRef
                    && summary.ChargeCode.ID == chargeCodeId
                    && summary.Interim == interim
                    && summary.Payer.PayerRef == payerRef
                    && summary.Status != (int)FeesEntityStatusEnum.Deleted
                    )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the charge summaries linked to a bill payer, leaving out saved charges of the given batch
        /// </summary>
        /// <param name="financialRelationId">The BillpayerID whose charges are needed</param>
        /// <param name="batchNo">The batch whose saved charges are left out</param>
        /// <returns></returns>
        public ChargeSummarys GetLinkedChargeSummarys(int financialRelationId, int batchNo)
        {
            ChargeSummarys returnSummaries = new ChargeSummarys();

            foreach (StudentChargeSummary studentChargeSummary in this.List)
            {
                foreach (ChargeSummary chargeSummary in studentChargeSummary.Charges)
                {
                    // Deleted charges never count toward a payer's linked charges.
                    if (chargeSummary.Status != (int)FeesEntityStatusEnum.Deleted
                        && chargeSummary.Payer.PayerPayForLinkIDAttribute.Value == financialRelationId)
                    {
                        // Charges already saved in the given batch are left out, while new unsaved
                        // charges are always included whatever their batch id.
                        if (chargeSummary.Status != (int)FeesEntityStatusEnum.New)
                        {
                            if(chargeSummary.ChargeBillBatchId != batchNo)
                            {
                                returnSummaries.Add(chargeSummary);
                            }
                        }
                        else
                        {
                            returnSummaries.Add(chargeSummary);
                        }
                    }
                }
            }
            return returnSummaries;
        }

        public ChargeSummarys GetLinkedChargeSummarys(int financialRelationId, ChargeSummarys chargeSummarysColl)
        {
            ChargeSummarys returnSummaries = new ChargeSummarys();

            foreach (StudentChargeSummary studentChargeSummary in this.List)
            {
                foreach (ChargeSummary chargeSummary in studentChargeSummary.Charges)
                {
                    // Anything already present in chargeSummarysColl is excluded, so calling this
                    // with an earlier result returns only the charges not yet collected.
                    if (chargeSummary.Status != (int)FeesEntityStatusEnum.Deleted
                        && chargeSummary.Payer.PayerPayForLinkIDAttribute.Value == financialRelationId
                        && !chargeSummarysColl.Exists(chargeSummary))
                    {
                          returnSummaries.Add(chargeSummary);   
                    }
                }
            }
            return returnSummaries;
        }

        #region Getters

        /// <summary>
        /// Sums the batch total over non-deleted summaries, with credit codes counted as negative.
        /// </summary>
        public double GetBatchValue()
        {
            double value = 0;
            foreach (StudentChargeSummary summary in this.List)
            {
                // Only include summaries which haven't been deleted
                if (summary.Status != (int)FeesEntityStatusEnum.Deleted)
                {
                    // CREDIT and CEXTRA always subtract their magnitude whatever sign is stored:
                    // Amount 50 or -50 both reduce the total by 50.
                    if ((summary.ChargeCode != null) &&
                        ((summary.ChargeCode.Type.Code == "CREDIT") ||
                        (summary.ChargeCode.Type.Code == "CEXTRA")))
                    {
                        if (summary.Amount > 0)
                        {
                            value = value - summary.Amount;
                        }
                        else
                        {
                            value = value + summary.Amount;
                        }
                    }
                    else
                    {
                        value = value + summary.Amount;
                    }
                    // VAT is added only when the VAT parameter is set and true; it is added as
                    // stored, without the credit sign handling used for Amount.
                    if ((!FeesCache.ParameterSetting.VatAppliedAttribute.IsNull) && FeesCache.ParameterSetting.VatApplied) value = value + summary.VatAmount;
                }
            }
            return value;
        }

        /// <summary>
        /// Counts every charge line, deleted ones included; the Amount read inside the loop is
        /// never used.
        /// </summary>
        public int GetTotalEntriesValue()
        {
            int value = 0;
            foreach (StudentChargeSummary studentCharge in this.List)
            {
                foreach(ChargeSummary charge in studentCharge.Charges)
                {
                     {
                        double amount = charge.Amount;
                        value = value + 1;							
                     }
                }
                
            }
            return value;
        }

        /// <summary>
        /// Numbers charge lines 1, 2, 3 ... across all non-deleted summaries in list order, so
        /// numbering continues from one student to the next.
        /// </summary>
        public void SetSequenceNo()
        {
            int sequence = 0;
            foreach (StudentChargeSummary studentChargeSummary in this.List)
            {
                if (studentChargeSummary.Status != (int)FeesEntityStatusEnum.Deleted)
                {
                    foreach (ChargeSummary chargeSummary in studentChargeSummary.Charges)
                    {
                        chargeSummary.SequenceNo = ++sequence;
                        // Renumbering changes saved rows, so they are marked updated; added and
                        // deleted states are left as they are so the save still inserts or deletes
                        // them.
                        if ((chargeSummary.Status != (int)FeesEntityStatusEnum.New) && (chargeSummary.Status != (int)FeesEntityStatusEnum.Deleted))
                        {
                            chargeSummary.Status = (int)FeesEntityStatusEnum.Updated;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts deleted summaries, not deleted charge lines.
        /// </summary>
        public int ToDeleteCount
        {
            get
            {
                int toDelete = 0;
                foreach (StudentChargeSummary studentGeneratedCharge in List)
                {
                    if (studentGeneratedCharge.Status == (int)FeesEntityStatusEnum.Deleted)
                    {
                        toDelete++;
                    }
                }
                return toDelete;
            }
        }



        #endregion

        public int IndexOf(object obj)
        {
            return List.IndexOf(obj);
        }
		
        public string GetLinesSaveXMLContent()
		{
			return getLinesSaveXMLContent();
		}

		public string GetLinesSaveXMLContent(bool removeZeroAmounts)
		{
			if (removeZeroAmounts)
			{
				return getLinesSaveXMLContentZeroAmountsRemoved();
			}
			else
			{
				return getLinesSaveXMLContent();
			}
		}

		private string getLinesSaveXMLContentZeroAmountsRemoved()
		{
			DatabaseXMLParameter saveXML = new DatabaseXMLParameter();
			foreach (StudentChargeSummary studentChargeSummary in List)
			{
				foreach (ChargeSummary summary in studentChargeSummary.Charges)
				{
					// A new line with a zero amount is skipped entirely because there is nothing
					// to save or delete.
					if ((summary.Status != (int)FeesEntityStatusEnum.New) ||
						(summary.Amount != 0.0))
					{						
						// A saved line that is now zero is turned into a delete. This mutates the
						// charge's Status as a side effect of building the XML.
						if (summary.Amount == 0.0)
						{
							summary.Status = (int)FeesEntityStatusEnum.Deleted;
						}
						summary.BuildSaveXML(saveXML);
					}
				}
			}
			return (saveXML.XMLContent(ChargeSummary.GetSaveXMLColumnNames()));
		}

		private string getLinesSaveXMLContent()
		{
			DatabaseXMLParameter saveXML = new DatabaseXMLParameter();
			foreach (StudentChargeSummary studentChargeSummary in List)
			{
				foreach (ChargeSummary summary in studentChargeSummary.Charges)
				{
					// Only lines with a positive BillPayerId are written; lines without a payer
					// are left out of the save.
					if (summary.Payer.BillPayerId > 0)
					{
                        summary.BuildSaveXML(saveXML);
					}
				}
			}
			return (saveXML.XMLContent(ChargeSummary.GetSaveXMLColumnNames()));
		}

        /// <summary>
        /// Wrapper property
        /// </summary>
        public StudentChargeSummary this[int index]
        {
            get { return List[index] as StudentChargeSummary; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Like GetTotalEntriesValue, but deleted charge lines are not counted.
        /// </summary>
        public int GetTotalEntriesValueForGridEntry()
        {
            int value = 0;
            foreach (StudentChargeSummary studentCharge in this.List)
            {
                foreach (ChargeSummary charge in studentCharge.Charges)
                {
                    if (charge.Status != (int)FeesEntityStatusEnum.Deleted)
                    {
                        {
                            double amount = charge.Amount;
                            value = value + 1;
                        }
                    }
                }

            }
            return value;
        }   
    }


}
