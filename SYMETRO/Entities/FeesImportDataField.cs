/*
 * Holds one imported fee row: pupil and payer references, an amount, an optional charge code, an
 * admission number and an optional external Guid. Every value except the Guid sits in a bounded
 * attribute. BuildSaveXML appends six of them to a shared DatabaseXMLParameter in the order named
 * by GetSaveXMLColumnNames. The IIDCodeDescriptionEntity members map Code to the pupil reference
 * and Description to the payer reference.
 */
using System;
using SYMETRO.Entities;
using AttributeDomains = SYMETRO.Entities.InformationDomainEnum;

namespace SYMETRO.Entities
{
    public class FeesImportDataField : IIDCodeDescriptionEntity
    {
        private IntegerAttribute fieldId = new IntegerAttribute(0, 999999, AttributeDomains.ReferenceData);
        private StringAttribute  pupilRef = new StringAttribute(0, 20, AttributeDomains.Description);
        private StringAttribute  payerRef = new StringAttribute(0, 10, AttributeDomains.Description);
        /// <summary>
        /// Constructed with 0, 9999999.99 and 2 under the Money domain.
        /// </summary>
        private DoubleAttribute  amount = new DoubleAttribute(0, 9999999.99, 2, AttributeDomains.Money);
        private StringAttribute  chargeCode = new StringAttribute(0, 100, AttributeDomains.Description);
        private StringAttribute admissionNumber = new StringAttribute(0,6, AttributeDomains.Description);

        /// <summary>
        /// A plain nullable field, not an attribute. It stays null unless set through ExternalId.
        /// </summary>
        private Guid? externalId = null;
        #region Accessors

        public int ID
        {
            get { return fieldId.Value; }
            set { fieldId.Value = value; }
        }

        public string PupilRef
        {
            get { return pupilRef.Value; }
            set { pupilRef.Value = value; }
        }

        public string PayerRef
        {
            get { return payerRef.Value; }
            set { payerRef.Value = value; }
        }

        public double Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        public string ChargeCode
        {
            get { return chargeCode.Value; }
            set { chargeCode.Value = value; }
        }

        public string AdmissionNumber
        {
            get { return admissionNumber.Value; }
            set { admissionNumber.Value = value; }
        }

        public Guid? ExternalId
        {
            get { return externalId; }
            set { externalId = value; }
        }

        #endregion

        #region Attributes Accessors

        public StringAttribute PupilRefAttribute
        {
            get { return pupilRef; }
        }

        public StringAttribute PayerRefAttribute
        {
            get { return payerRef; }
        }

        public DoubleAttribute AmountAttribute
        {
            get { return amount; }
        }

        public StringAttribute ChargeCodeAttribute
        {
            get { return chargeCode; }
        }

        /// <summary>
        /// Unlike the other accessors, this returns the string value rather than the
        /// StringAttribute.
        /// </summary>
        public string AdmissionNumberAttribute
        {
            get { return admissionNumber.Value; }
        }

        #endregion

        public FeesImportDataField()
        {
        }

        /// <summary>
        /// This overload leaves chargeCode unset. The parameter admissionNumber shares the field's
        /// name, so this. is needed to reach the field.
        /// </summary>
        public FeesImportDataField(int idValue, string pupilValue, string payerValue, double amountValue, string admissionNumber)
            : this()
        {
            this.fieldId.Value = idValue;
            this.pupilRef.Value = pupilValue;
            this.payerRef.Value = payerValue;
            this.amount.Value = amountValue;
            this.admissionNumber.Value = admissionNumber;
        }

        public FeesImportDataField(int idValue, string pupilValue, string payerValue, string chargeCodeValue, double amountValue, string admissionNumber)
            : this()
        {
            this.fieldId.Value = idValue;
            this.pupilRef.Value = pupilValue;
            this.payerRef.Value = payerValue;
            this.amount.Value = amountValue;
            this.chargeCode.Value = chargeCodeValue;
            this.admissionNumber.Value = admissionNumber;
        }

        #region IIDCodeDescriptionEntity Members

        /// <summary>
        /// Description and Code write through to payerRef and pupilRef, so setting Code changes
        /// PupilRef and setting Description changes PayerRef.
        /// </summary>
        public string Description
        {
            get { return payerRef.Value; }
            set { payerRef.Value = value; }
        }

        public string Code
        {
            get { return pupilRef.Value; }
            set { pupilRef.Value = value; }
        }

        #endregion
        

        #region XML methods

        /// <summary>
        /// Appends six values in the order of GetSaveXMLColumnNames, and chargeCode is not among
        /// them. externalId goes in as a nullable Guid, which is null when never set.
        /// </summary>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { fieldId, pupilRef, payerRef, amount,admissionNumber,externalId});
        }

        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] { "fieldId", "pupilRef", "payerRef", "amount","admission_number","external_id" };
        }

        #endregion

    }
}
