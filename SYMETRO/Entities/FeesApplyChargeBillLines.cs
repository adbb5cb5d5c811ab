using System;
using System.Data;
using System.Collections;
using System.Xml;


namespace SYMETRO.Entities
{
    /// <summary>
    /// Class that holds a group of FeesApplyChargeBillLine
    /// </summary>
    public class FeesApplyChargeBillLines : ListAttribute
    {
        #region "Private variables"

        /// <summary>
        /// Filled either by Populate from the same data table as the lines or by the caller's
        /// collection in the UI overloads; the UI overloads replace this reference rather than
        /// copying it.
        /// </summary>
        private FeesChargeableStudents chargeableStudents = new FeesChargeableStudents();

        #endregion

        #region "Creating and populating the classes"

        // Override the virtual method from the base class.
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        public FeesApplyChargeBillLines() {}

        public FeesApplyChargeBillLines(InformationDomainEnum domain) : base(domain) {}

        public FeesApplyChargeBillLines(InformationDomainEnum domain, DataTable dataTable) : base(domain)
        {
            Populate(dataTable);
        }

        /// <summary>
        /// Each row becomes one bill line; the row's student_id must parse as an integer or
        /// int.Parse throws. A row whose student matches no chargeable student keeps its line's own
        /// ChargeableStudent unchanged.
        /// </summary>
        public void PopulateForFeesStudentDetailUI(DataTable dataTable, FeesChargeableStudents feesChargeableStudents)
        {
            // clear any existing data
            Value.Clear();
            // The caller's collection is held by reference, so later changes to it are seen here.
            chargeableStudents = feesChargeableStudents;
            foreach (DataRow dr in dataTable.Rows)
            {
                FeesApplyChargeBillLine feesApplyCharge = new FeesApplyChargeBillLine();
				feesApplyCharge.PopulateForFeesStudentDetailUI(dr);
                // Every matching student is assigned in turn, so with duplicate IDs the last match
                // wins.
                foreach(FeesChargeableStudent chr in chargeableStudents.Value )
                {
                    if(int.Parse(dr["student_id"].ToString()) == chr.ID)
                    {
                        feesApplyCharge.ChargeableStudent.Assign(chr);
                    }
                }
                Value.Add(feesApplyCharge);
            }

            // as we are populating from the database clear the changed flag
            ClearChangeFlag();
        }

        /// <summary>
        /// Chargeable students are rebuilt from the same table before the lines, so every row's
        /// student can be found when the lines are linked.
        /// </summary>
        public void Populate(DataTable dataTable)
        {
            // clear any existing data
            Value.Clear();
            chargeableStudents.Populate(dataTable);
            foreach (DataRow dr in dataTable.Rows)
            {
                FeesApplyChargeBillLine feesApplyCharge = new FeesApplyChargeBillLine();
                
                feesApplyCharge.Populate(dr);
                foreach(FeesChargeableStudent chr in chargeableStudents.Value )
                {
                    if(int.Parse(dr["student_id"].ToString()) == chr.ID)
                    {
                        feesApplyCharge.ChargeableStudent.Assign(chr);
                    }
                }
                Value.Add(feesApplyCharge);
            }

            // as we are populating from the database clear the changed flag
            ClearChangeFlag();
        }

        /// <summary>
        /// Only rows for one payer/payfor link are loaded; the filter compares the column with the
        /// id as a quoted string.
        /// </summary>
        public void PopulateForFeesStudentDetailUI(DataTable dataTable, int payerPayforLinkId, FeesChargeableStudents feesChargeableStudents)
        {
            // clear any existing data
            Value.Clear();
            chargeableStudents = feesChargeableStudents;

            // DataTable.Select returns an empty array when no row matches, leaving the collection
            // empty.
            DataRow[] linkRows = dataTable.Select("payer_payfor_link_id = '" + payerPayforLinkId + "'");
            foreach (DataRow dr in linkRows)
            {
                FeesApplyChargeBillLine chargeBillLine = new FeesApplyChargeBillLine();
				chargeBillLine.PopulateForFeesStudentDetailUI(dr);
                foreach(FeesChargeableStudent chr in chargeableStudents.Value )
                {
                    if(int.Parse(dr["student_id"].ToString()) == chr.ID)
                    {
                        chargeBillLine.ChargeableStudent.Assign(chr);
                    }
                }			
                Value.Add(chargeBillLine);
            }

            // as we are populating from the database clear the changed flag
            ClearChangeFlag();
        }

        /// <summary>
        /// Same as the unfiltered Populate, but only rows of the given payer/payfor link become
        /// lines, while chargeable students are still built from the whole table.
        /// </summary>
        public void Populate(DataTable dataTable, int payerPayforLinkId)
        {
            // clear any existing data
            Value.Clear();
            chargeableStudents.Populate(dataTable);

            DataRow[] linkRows = dataTable.Select("payer_payfor_link_id = '" + payerPayforLinkId + "'");
            foreach (DataRow dr in linkRows)
            {
                FeesApplyChargeBillLine chargeBillLine = new FeesApplyChargeBillLine();
				                
                chargeBillLine.Populate(dr);
                foreach(FeesChargeableStudent chr in chargeableStudents.Value )
                {
                    if(int.Parse(dr["student_id"].ToString()) == chr.ID)
                    {
                        chargeBillLine.ChargeableStudent.Assign(chr);
                    }
                }
                Value.Add(chargeBillLine);
            }

            // as we are populating from the database clear the changed flag
            ClearChangeFlag();
        }

        /// <summary>
        /// Populates a bill line from a data row
        /// </summary>
        /// <param name="dataRow"></param>
        new public void Populate(DataRow dataRow)
        {
            // The line built here is not added to the collection.
            FeesApplyChargeBillLine chargeBillLine = new FeesApplyChargeBillLine();
            chargeBillLine.Populate(dataRow);
        }

        /// <summary>
        /// Populates the collection from a data table, passing on whether the data comes from transfer bills
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="fromTransferBills"></param>
        public void Populate(DataTable dataTable, bool fromTransferBills)
        {
            // clear any existing data
            Value.Clear();

            foreach (DataRow dr in dataTable.Rows)
            {
                FeesApplyChargeBillLine chargeBillLine = new FeesApplyChargeBillLine();
                chargeBillLine.Populate(dr, fromTransferBills);
                Value.Add(chargeBillLine);
            }
            // as we are populating from the database clear the changed flag
            ClearChangeFlag();
        }
        #endregion

        #region "Collection methods"
        /// <summary>
        /// Add the FeesApplyChargeBillLine to the collection
        /// </summary>
        /// <param name="billLine"></param>
        public void Add(FeesApplyChargeBillLine billLine)
        {
            Value.Add(billLine);
        }
		
        /// <summary>
        /// Insert feesApplyChargeBillLine to list at position specified by index.
        /// </summary>
        /// <param name="index">The zero-indexed of the position to remove the billLine.</param>
        /// <param name="billLine">The feesApplyChargeBillLine to insert.</param>
        public void Insert(int index, FeesApplyChargeBillLine billLine)
        {
            // ArrayList.Insert throws when index is below zero or above Count.
            Value.Insert(index, billLine);
        }

        /// <summary>
        /// Remove FeesApplyChargeBillLine at position specified by index.
        /// </summary>
        /// <param name="index">The zero-indexed of the position to remove the billLine.</param>
        public void Remove(int index)
        {
            // An out-of-range index is ignored instead of throwing.
            if (index>=0 && index < Value.Count) 
            {
                Value.RemoveAt(index);
            }
        }

        /// <summary>
        /// Remove billLine from list
        /// </summary>
        /// <param name="billLine">The billLine to remove.</param>
        public void Remove(FeesApplyChargeBillLine billLine)
        {
            Value.Remove(billLine);
        }

        /// <summary>
        /// Returns a billLine from the collection
        /// </summary>
        /// <param name="itemIndex">The index of the item within that collection</param>
        /// <returns>The feesApplyChargeBillLine instance held at that index.</returns>
        public FeesApplyChargeBillLine Item(int itemIndex)
        {
            // Returns null if the item is not a FeesApplyChargeBillLine; an out-of-range index
            // throws.
            return Value[itemIndex] as FeesApplyChargeBillLine;
        }

        /// <summary>
        /// Replaces the contents of this collection with copies of the bill lines in another collection
        /// </summary>
        /// <param name="billLines">The collection to copy from.</param>
        public void Assign(FeesApplyChargeBillLines billLines)
        {
            // Each line is copied through its copy constructor, so later edits to the source lines
            // do not reach this collection.
            Value.Clear();
            foreach (FeesApplyChargeBillLine billLine in billLines.Value)
            {
                Value.Add(new FeesApplyChargeBillLine(billLine));
            }
        }
        #endregion

        #region "Business Methods"
        /// <summary>
        /// Method to get the count of percentage apply codes where the value was the bill line was not adjusted
        /// because of rounding etc
        /// </summary>
        /// <returns></returns>
        public int CountOfPercCodes()
        {
            int numberOfPercCodes = 0;
			foreach(FeesApplyChargeBillLine chargeBillLine in Value)
			{
                // Only the FP, VP and SD calculation methods are counted, and only for lines not
                // yet recalculated.
                if(chargeBillLine.ChargeCode.CalculationMethodAttribute.Value.Code == "FP" ||
                   chargeBillLine.ChargeCode.CalculationMethodAttribute.Value.Code == "VP" ||
                    chargeBillLine.ChargeCode.CalculationMethodAttribute.Value.Code == "SD")
                {
                    if (!chargeBillLine.Recalculated)
                    {
                        ++numberOfPercCodes;
                    }
                }
			}
            return numberOfPercCodes;
        }

        public bool ContainsBillCharge(int id)
        {
            // Linear search; returns false for an empty collection.
            foreach (FeesApplyChargeBillLine apply in Value)
            {
                if (apply.ChargeBillLineId == id)
                {
                    return true;
                }
            }
            return false;
        }        
        #endregion

        #region "Entity support methods"

        /// <summary>
        /// Returns a flag that details if the object has changed
        /// </summary>
        /// <returns>true if the object has changed otherwise false</returns>
        protected override bool isChanged()
        {
            bool changed = base.isChanged();

            if (changed == false)
            {
                // loop through the collected objects checking their status
                foreach (FeesApplyChargeBillLine chargeBillLine in Value)
                {
                    // Any line whose Status is not 3 makes the collection count as changed.
                    if (chargeBillLine.Status != (int)FeesEntityStatusEnum.Unchanged)
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Method that clears all the attribute change flags in the bill lines and itself.
        /// </summary>
        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();

            foreach (FeesApplyChargeBillLine chargeBillLine in Value)
            {
                // Lines are cleared after the list's own flag, so a freshly populated collection
                // reports unchanged only when its lines' status also allows it.
                chargeBillLine.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Method to return a flag to detail if this class contains valid FeesApplyChargeBillLine data
        /// </summary>
        /// <param name="validationErrors"></param>
        /// <returns></returns>
        public bool Valid(ValidationErrors validationErrors)
        {
            // Stops at the first invalid line, so errors for later lines are not added.
            bool valid = base.Valid();

            foreach(FeesApplyChargeBillLine feesApplyChargeBillLine in Value)
            {
                valid = valid && feesApplyChargeBillLine.Valid(validationErrors);
                if(!valid) 
                {
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Only the lines are undone; the list's own state is left as it is.
        /// </summary>
        public override void UndoChanges()
        {
            foreach (FeesApplyChargeBillLine chargeBillLine in Value)
            {
                chargeBillLine.UndoChanges();
            }
        }

        #endregion
        #region "Save Xml method"
        /// <summary>
        /// Method to return the collection as XML for use when saving.
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            // consider only those attributes that have been modified since they were loaded or created.
            foreach (FeesApplyChargeBillLine chargeBillLine in Value)
            {
                if (chargeBillLine.Changed())
                {
                    // FA or VA lines with a zero amount and status 0 are left out of the save XML
                    // even when changed.
                    if (!((chargeBillLine.ChargeCode.CalculationMethodAttribute.Value.Code == "FA" ||
                           chargeBillLine.ChargeCode.CalculationMethodAttribute.Value.Code == "VA") && 
                           chargeBillLine.AmountAttribute.Value == 0.0 && chargeBillLine.Status == (int)FeesEntityStatusEnum.New))
                    {
                        chargeBillLine.BuildSaveXML(xmlParam);
                    }
                }
            }	
			// Column names come from the line class so the XML columns match what BuildSaveXML
			// appends.
			return xmlParam.XMLContent(FeesApplyChargeBillLine.GetSaveXMLColumnNames());
        }

        #endregion
        #region "Adding Data to XML Document"

        /// <summary>
        /// Method to use or to set up a new XML document with this classes data included in it.
        /// </summary>
        /// <returns></returns>
        public XmlDocument ToXml(XmlDocument document, bool forTransfer, DataRow postingInfo, string transactionRef)
        {
            XmlElement root = document.CreateElement("Transactions");
            root.SetAttribute("schemaversion","1.0");
            // The creation date uses the current culture's short date format.
            root.SetAttribute("creationdate", DateTime.Today.ToShortDateString());
            root.SetAttribute("user", Cache.CurrentUser.ShortName);
            foreach (FeesApplyChargeBillLine applyChargeBillLine in Value)
            {
                // The forTransfer argument is passed on to each line.
                root.AppendChild(applyChargeBillLine.ToXml(document,forTransfer,postingInfo, transactionRef));
            }
            // The root is appended to the document passed in, so a document that already has a
            // root element will make AppendChild throw.
            document.AppendChild(root);
            return document;
        }
        #endregion
    }
}
