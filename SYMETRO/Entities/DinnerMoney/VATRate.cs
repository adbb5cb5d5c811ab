using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// A collection of VAT rates.
    /// </summary>
    public class VATRates : AbstractUsableDateRanges
    {
        /// <summary>
        /// Constructor for the given information domain.
        /// </summary>
        public VATRates(InformationDomainEnum domain)
            : base(domain)
        {
        }

        /// <summary>
        /// Populate the collection of VAT rates from a table.  On construction, the collection is empty.  
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown if the DataTable is null.</exception>
        public void Populate(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // Rows are appended in table order; nothing here clears the collection first, so
            // calling this twice adds the rows twice.
            foreach (DataRow dataRow in dataTable.Rows)
                Add(new VATRate(dataRow));
        }

        /// <summary>
        /// Create a string containing XML content for these VAT rates and their row status.
        /// </summary>
        public string GetVATRatesSaveXMLContent()
        {
            var xmlParameter = new DatabaseXMLParameter();

            // Every rate is visited, but unchanged ones add no row, so saving with no edits gives
            // XML with no data rows.
            foreach (VATRate vatRate in Value)
                vatRate.BuildVATRateSaveXML(xmlParameter);

            return xmlParameter.XMLContent(VATRate.GetVATRateXMLColumnNames());
        }
    }

     /// <summary>
     /// VAT Rate belonging to a VATCode.
     /// </summary>
    [System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, LastUsedDate={lastUsedDate}, Rate={rate}")]
    public class VATRate : AbstractUsableDateRange
    {
        /// <summary>
        /// The displayed name of the entity
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts(("VAT Rate"));

        /// <summary>
        /// The rate runs from 0 to 99.99 with 2 decimals, so 17.5 is stored as is and 100 falls
        /// outside the range.
        /// </summary>
        protected readonly DoubleAttribute rate = new DoubleAttribute(0, 99.99, 2, InformationDomainEnum.Default);

        /// <summary>
        /// VAT Rate
        /// </summary>
        public VATRate()
            : base(InformationDomainEnum.VATCode)
        {
	    	rate.Required = true;
        }

        /// <summary>
        /// VAT Rate load data from datarow
        /// </summary>
        public VATRate(DataRow dataRow)
            : this()
        {
            populate(dataRow);
        }

        /// <summary>
        /// Copy Constructor, clones the given object
        /// </summary>
        public VATRate(VATRate vatRate)
            : this()
        {
            // Copies the common date-range fields first, then the rate, and reapplies the
            // read-only rule.
            Assign(vatRate);
            // A copy starts with no change flags, so saving it alone sends nothing for it until it
            // is edited.
            ClearChangeFlags();				// Because this is a copy, we don't want it to be recognised as a change of data
        }	

        public IntegerAttribute VATRateIDAttribute
        {
            get { return dateRangeID; }
        }

        public DoubleAttribute RateAttribute
        {
            get	{ return rate; }
        }  

        public int VATRateID
        {
            get	{ return dateRangeID.Value; }
        }

        public double Rate
        {
            get	{ return rate.Value; }
            set { rate.Value = value; }
        }

        protected override void setInformationDomain(InformationDomainEnum domain)
        {
            base.setInformationDomain(domain);
            rate.InformationDomain = domain;		
        }

        /// <summary>
        /// Set the properties of this object from a DataRow.
        /// </summary>
        /// <param name="dataRow"></param>
        protected override void populate(DataRow dataRow)
        {
            base.populate(dataRow);
        
            SqlBinding.BindAttribute(dataRow, "rate", rate);

            applyBusinessRules();
        }

        /// <summary>
        /// Create a new, empty instance of this type.
        /// </summary>
        internal override AbstractUsableDateRange NewInstance()
        {
            return new VATRate();
        }

        internal override string DateRangeIDColumnName
        {
            get { return "vat_rate_id"; }
        }

        /// <summary>
        /// Does a deep copy of the object (sets the values of this instance to the values of the
        /// given object (the caller cannot tell between the source and target objects)
        /// </summary>
        /// <param name="usableDateRange">the object to be copied (Source)</param>
        public override void AssignTypeSpecific(AbstractUsableDateRange usableDateRange)
        {
            if (usableDateRange == null)
                throw new ArgumentNullException("usableDateRange");

            // Only a VATRate carries a rate to copy; any other date range is rejected rather than
            // copied in part.
            if (!(usableDateRange is VATRate))
                throw new ArgumentException("Argument must be of type VATRate.", "usableDateRange");

            VATRate vatRate = (VATRate)usableDateRange;

            // Both value and null flag are copied, so a null rate stays null and does not become
            // 0.
            rate.Value = vatRate.rate.Value;
            rate.IsNull = vatRate.rate.IsNull;

            applyBusinessRules();
        }


        /// <summary>
        /// Clone the value of the given object
        /// </summary>
        public void Assign(VATRate that)
        {
            if (that == null)
                throw new ArgumentNullException("that");

            // The base fields are copied before the rate so that applyBusinessRules in
            // AssignTypeSpecific sees the copied last used date.
            Assign((AbstractUsableDateRange)that);
            AssignTypeSpecific(that);
        }	

        /// <summary>
        /// Center for all the business rule driven logic
        /// </summary>
        private void applyBusinessRules()
        {
            // Once a rate has a last used date its value is locked, and the OR keeps it read-only
            // if another rule already set it.
            rate.ReadOnly |= !(lastUsedDate.IsNull);
        }

        /// <summary>
        /// Append the save data of this VAT rate.
        /// </summary>
        /// <param name="xmlParameter">The parameter the row data is appended to</param>
        public void BuildVATRateSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Unchanged rates add nothing, so the XML holds only the rows the database must
            // insert, update or delete.
            if (Status == StatusEnum.Unchanged)
                return;

            // Assigning EndDate to itself re-runs its setter so the value written reflects
            // LastUsedDate before the row goes into the XML.
            EndDate = EndDate;		// Refresh end date based on LastUsedDate.

            // Field order must match GetVATRateXMLColumnNames; a deleted row sends only its ID and
            // status, with null for the dates and rate.
            xmlParameter.AppendData(dateRangeID,
                                    (Status == StatusEnum.Deleted) ? null : startDate,
                                    (Status == StatusEnum.Deleted) ? null : endDate,
                                    (Status == StatusEnum.Deleted) ? null : rate,
                                    (byte) Status);
        }

        /// <summary>
        /// Get a string array containing the VAT Rate XML Column names.
        /// </summary>
        /// <returns>VAT Rate XML Column names.</returns>
        public static string[] GetVATRateXMLColumnNames()
        {
	    	// These names set the XML column order that BuildVATRateSaveXML appends to.
	    	return new string [] {"vat_rate_id", "start_date", "end_date", "rate", "status"};
        }
    }
}
