/*
 * Holds the options for a sundry debtor exception report: nine yes/no filters, a bill amount
 * threshold and a list of selected students. Each option sits in an attribute object and is
 * exposed both as a plain property and as the attribute. GenerateXML turns the options into one
 * ten-value row, writing flags as 1 or 0 and passing the threshold attribute itself.
 * GetXMLColumnNames names those values by position, and BuildSaveXML renders them into a fresh XML
 * parameter. GetXMLContentStudents returns the selected students' ids separated by commas.
 * Validation, change detection and undo are passed to the AbstractAttribute helpers with this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information regarding the Sundry Debtor Exception Report
    /// </summary>
    public class FeesExceptionReport : IValidateable
    {
        /// <summary>
        /// NegativeBills
        /// </summary>
        public bool NegativeBills
        {
            get { return negativeBills.Value; }
            set { negativeBills.Value = value; }
        }

        /// <summary>
        /// PupilsNotCharged
        /// </summary>
        public bool PupilsNotCharged
        {
            get { return pupilsNotCharged.Value; }
            set { pupilsNotCharged.Value = value; }
        }

        /// <summary>
        /// ZeroCharges
        /// </summary>
        public bool ZeroCharges
        {
            get { return zeroCharges.Value; }
            set { zeroCharges.Value = value; }
        }

        /// <summary>
        /// BillUpto
        /// </summary>
        public Double BillUpto
        {
            // Saved under the column name billExceeding.
            get { return billUpto.Value; }
            set { billUpto.Value = value; }
        }

        /// <summary>
        /// PupilWithoutPayers
        /// </summary>
        public Boolean PupilWithoutPayers
        {
            // Backed by pupilsWithoutPayers and saved under the column name pupilWithoutPayer.
            get { return pupilsWithoutPayers.Value; }
            set { pupilsWithoutPayers.Value = value; }
        }

        /// <summary>
        /// IncorrectSplitPercentage
        /// </summary>
        public Boolean IncorrectSplitPercentage
        {
            // Backed by incorrectSplitpercentage, whose spelling differs in case from this
            // property's name.
            get { return incorrectSplitpercentage.Value; }
            set { incorrectSplitpercentage.Value = value; }
        }

        /// <summary>
        /// PayerWithoutBillingAddress
        /// </summary>
        public bool PayerWithoutBillingAddress
        {
            get { return payerWithoutBillingAddress.Value; }
            set { payerWithoutBillingAddress.Value = value; }
        }

        /// <summary>
        /// PupilWithoutPupilRef
        /// </summary>
        public bool PupilWithoutPupilRef
        {
            get { return pupilWithoutPupilRef.Value; }
            set { pupilWithoutPupilRef.Value = value; }
        }

        /// <summary>
        /// Interim
        /// </summary>
        public bool Interim
        {
            get { return interim.Value; }
            set { interim.Value = value; }
        }


        /// <summary>
        /// PupilWithoutBills
        /// </summary>
        public bool PupilWithoutBills
        {
            // Backed by pupilsWithoutBills and saved under the column name pupilsNotBilled.
            get { return pupilsWithoutBills.Value; }
            set { pupilsWithoutBills.Value = value; }
        }

        /// <summary>
        /// Students
        /// </summary>
        public FeesStudentSummarys Students =new FeesStudentSummarys();

        /// <summary>
        /// NegativeBillsAttribute
        /// </summary>
        public BoolAttribute NegativeBillsAttribute
        {
            get { return negativeBills; }
        }

        /// <summary>
        /// PupilsNotChargedAttribute
        /// </summary>
        public BoolAttribute PupilsNotChargedAttribute
        {
            get { return pupilsNotCharged; }
        }

        /// <summary>
        /// ZeroChargesAttribute
        /// </summary>
        public BoolAttribute ZeroChargesAttribute
        {
            get { return zeroCharges; }
        }

        /// <summary>
        /// BillUptoAttribute
        /// </summary>
        public DoubleAttribute BillUptoAttribute
        {
            get { return billUpto; }
        }


        /// <summary>
        /// PupilWithoutPayersAttribute
        /// </summary>
        public BoolAttribute PupilWithoutPayersAttribute
        {
            get { return pupilsWithoutPayers; }
        }

        /// <summary>
        /// IncorrectSplitPercentageAttribute
        /// </summary>
        public BoolAttribute IncorrectSplitPercentageAttribute
        {
            get { return incorrectSplitpercentage; }
        }


        /// <summary>
        /// PayerWithoutBillingAddressAttribute
        /// </summary>
        public BoolAttribute PayerWithoutBillingAddressAttribute
        {
            get { return payerWithoutBillingAddress; }
        }

        /// <summary>
        /// PupilWithoutPupilRefAttribute
        /// </summary>
        public BoolAttribute PupilWithoutPupilRefAttribute
        {
            get { return pupilWithoutPupilRef; }
        }

        /// <summary>
        /// InterimAttribute
        /// </summary>
        public BoolAttribute InterimAttribute
        {
            get { return interim; }
        }

        /// <summary>
        ///  PupilWithoutBillsAttribute
        /// </summary>
        public BoolAttribute PupilWithoutBillsAttribute
        {
            get { return pupilsWithoutBills; }
        }

        #region Attributes

        private BoolAttribute negativeBills = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute pupilsNotCharged = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute zeroCharges = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        /// <summary>
        /// Accepts 0 to 9999999 with two decimals.
        /// </summary>
        private DoubleAttribute billUpto = new DoubleAttribute(0.00, 9999999.00, 2, InformationDomainEnum.IDM_ANY);
        private BoolAttribute pupilsWithoutPayers = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute incorrectSplitpercentage = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute payerWithoutBillingAddress = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute pupilWithoutPupilRef = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute interim = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        private BoolAttribute pupilsWithoutBills = new BoolAttribute(InformationDomainEnum.IDM_ANY);
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public FeesExceptionReport()
        {
            // Every new report starts with an empty student list and cleared change flags.
            initialiseAttributes();
        }

        /// <summary>
        /// InitialiseAttributes
        /// </summary>
        public void initialiseAttributes()
        {
            // Replaces the list made by the field initialiser, so calling this method later also
            // drops any students already selected.
            Students = new FeesStudentSummarys();
            // Default values become the baseline, so Changed() is false until an option is edited.
            ClearChangeFlags();
        }

        #region IValidateable Members
        /// <summary>
        /// ClearChangeFlags
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Valid
        /// </summary>
        /// <returns>Status</returns>
        public bool Valid()
        {
            bool status = true;
          
            // The helper's result replaces the initial true value.
            status = AbstractAttribute.Valid(this);
            return status;
        }

        /// <summary>
        /// Changed
        /// </summary>
        /// <returns>Status</returns>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// UndoChanges
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
        #endregion


        /// <summary>
        /// GetXMLContentStudents
        /// </summary>
        /// <returns></returns>
        public string GetXMLContentStudents()
        {
            StringBuilder innerdataXML = new StringBuilder();
            foreach (FeesStudentSummary summary in Students.Value)
            {
                // Each id is followed by a comma: ids 4, 7 and 9 give "4,7,9," before the trim
                // below.
                innerdataXML.Append(summary.ID.ToString() + ",");
            }
            // The trailing comma is removed only when something was written; an empty list returns
            // an empty string, and the guard keeps Remove from being called with a start of -1,
            // which would throw.
            if (innerdataXML.Length > 0)
            {
                innerdataXML.Remove(innerdataXML.Length - 1, 1);
            }
            return innerdataXML.ToString();
        }


        /// <summary>
        /// GenerateXML
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // Ten slots, one for each name returned by GetXMLColumnNames, filled by index.
            object[] values = new object[10];

            // Flags are written as the integers 1 or 0, not as booleans.
            if (NegativeBillsAttribute.Value == true)
            {
                values[0] = 1;
            }
            else
            {
                values[0] = 0;
            }

            if (PupilsNotChargedAttribute.Value == true)
            {
                values[1] = 1;
            }
            else
            {
                values[1] = 0;
            }

            if (ZeroChargesAttribute.Value == true)
            {
                values[2] = 1;
            }
            else
            {
                values[2] = 0;
            }

            // The DoubleAttribute object itself is stored here, not its Value, unlike the flags
            // around it.
            values[3] = BillUptoAttribute;

            // From here on the private fields are read directly; they are the same objects the
            // Attribute properties return.
            if (pupilsWithoutPayers.Value == true)
            {
                values[4] = 1;
            }
            else
            {
                values[4] = 0;
            }

            if (incorrectSplitpercentage.Value == true)
            {
                values[5] = 1;
            }
            else
            {
                values[5] = 0;
            }

            if (payerWithoutBillingAddress.Value == true)
            {
                values[6] = 1;
            }
            else
            {
                values[6] = 0;
            }

            if (pupilWithoutPupilRef.Value == true)
            {
                values[7] = 1;
            }
            else
            {
                values[7] = 0;
            }

            if (interim.Value == true)
            {
                values[8] = 1;
            }
            else
            {
                values[8] = 0;
            }

            if (pupilsWithoutBills.Value == true)
            {
                values[9] = 1;
            }
            else
            {
                values[9] = 0;
            }

            // All ten values go in as a single row.
            xmlParameter.AppendData(values);
        }

        /// <summary>
        /// GetXMLColumnNames
        /// </summary>
        /// <returns>string Array</returns>
        public static string[] GetXMLColumnNames()
        {
            // Position i names values[i]: index 3 billExceeding carries BillUpto, and index 9
            // pupilsNotBilled carries the pupils-without-bills flag.
            return new string[] { "negativeBills", "pupilsNotCharged", "zeroCharges", "billExceeding", "pupilWithoutPayer", "incorrectSplitPercentage", "payerWithoutBillingAddress", "pupilWithoutPupilRef", "interim", "pupilsNotBilled" };
        }

        /// <summary>
        /// BuildSaveXML
        /// </summary>
        /// <returns></returns>
        public string BuildSaveXML()
        {
            // A new parameter is used, so the result holds only this report's row.
            DatabaseXMLParameter innerdataparam = new DatabaseXMLParameter();
            GenerateXML(innerdataparam);
            return innerdataparam.XMLContent(GetXMLColumnNames());
        }
    }
}
