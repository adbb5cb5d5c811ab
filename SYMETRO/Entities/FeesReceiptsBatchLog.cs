/*
 * Holds one fees receipts batch record, loaded from a single DataRow. Each value sits in a
 * bounded, typed attribute field. Each plain property reads or writes that attribute's Value, and
 * each matching ...Attribute property hands out the attribute object itself so that SqlBinding can
 * fill it. The DataRow constructor calls Populate, which binds fourteen columns onto those
 * attributes. The IIDEntity members ID and Description read the same batchId and description
 * attributes as BatchId and BatchDescription. FeesReceiptsBatchLogs builds one of these for each
 * row of a DataTable.
 */
using System;
using System.Data;


namespace SYMETRO.Entities
{
    /// <summary>
    /// This class defines the attributes and captures the detals of the batch logs.
    /// </summary>
    public class FeesReceiptsBatchLog : IIDEntity
    {
        /// <summary>
        /// BatchNo value;
        /// </summary>
        public int BatchNo
        {
            // Reads and writes batchNo, which Populate fills from the batch_number column; the
            // attribute is declared with a range of 0 to 99.
            get
            {
                return batchNo.Value;
            }
            set
            {
                batchNo.Value = value;
            }
        }

        /// <summary>
        /// Batch uniqUE id value
        /// </summary>
        public int BatchId
        {
            // Backed by the same batchId attribute as ID, so setting either one changes both;
            // Populate fills it from payer_transaction_batch_id.
            get
            {
                return batchId.Value;
            }
            set
            {
                batchId.Value = value;
            }
        }

        /// <summary>
        /// Batch Description value
        /// </summary>
        public string BatchDescription
        {
            // Shares the description attribute with the read-only IIDEntity Description, declared
            // here for 0 to 30 characters.
            get
            {
                return description.Value;
            }
            set
            {
                description.Value = value;
            }
        }

        /// <summary>
        /// TotalEntries value
        /// </summary>
        public int TotalEntries
        {
            // Filled from total_entries; the attribute is declared with a range of 0 to 999999.
            get
            {
                return totalEntries.Value;
            }
            set
            {
                totalEntries.Value = value;
            }
        }

        /// <summary>
        /// TotalAmount value
        /// </summary>
        public double TotalAmount
        {
            // Filled from the total_amount column; the amount is kept as a double, not a decimal.
            get
            {
                return totalAmount.Value;
            }
            set
            {
                totalAmount.Value = value;
            }
        }

        /// <summary>
        /// Batch creation date
        /// </summary>
        public DateTime CreatedDate
        {
            // Filled from created_date; like every date here, it is bounded by Cache.DBMinDate and
            // Cache.DBMaxDate.
            get
            {
                return createdDate.Value;
            }
            set
            {
                createdDate.Value = value;
            }
        }

        /// <summary>
        /// ammenment date
        /// </summary>
        public DateTime AmmendedDate
        {
            // Populate fills this from the last_update column.
            get
            {
                return ammendedDate.Value;
            }
            set
            {
                ammendedDate.Value = value;
            }
        }

        /// <summary>
        /// print date
        /// </summary>
        public DateTime PrintDate
        {
            // Filled from print_date.
            get
            {
                return printDate.Value;
            }
            set
            {
                printDate.Value = value;
            }
        }

        /// <summary>
        /// last update
        /// </summary>
        public DateTime LastUpdate
        {
            // Populate fills this from the post_date column, while the last_update column goes
            // into AmmendedDate.
            get
            {
                return lastUpdate.Value;
            }
            set
            {
                lastUpdate.Value = value;
            }
        }

        /// <summary>
        /// amended by
        /// </summary>
        public string AmmendedBy
        {
            // Filled from last_updated_by.
            get
            {
                return ammendedBy.Value;
            }
            set
            {
                ammendedBy.Value = value;
            }
        }

        /// <summary>
        /// printed by
        /// </summary>
        public string PrintedBy
        {
            // Filled from last_printed_by.
            get
            {
                return printedBy.Value;
            }
            set
            {
                printedBy.Value = value;
            }
        }

        /// <summary>
        /// posted by
        /// </summary>
        public string UpdatedBy
        {
            // Filled from posted_by, matching the pairing of post_date with LastUpdate.
            get
            {
                return updatedBy.Value;
            }
            set
            {
                updatedBy.Value = value;
            }
        }

        /// <summary>
        /// current status
        /// </summary>
        public string Status
        {
            // Filled from status; the attribute holds up to 60 characters, and no fixed set of
            // values is checked in this class.
            get
            {
                return status.Value;
            }
            set
            {
                status.Value = value;
            }
        }

        /// <summary>
        /// created by
        /// </summary>
        public string CreatedBy
        {
            // Filled from created_by.
            get
            {
                return createdBy.Value;
            }
            set
            {
                createdBy.Value = value;
            }
        }

        /// <summary>
        /// BatchNo Attribute
        /// </summary>
        public IntegerAttribute BatchNoAttribute
        {
            // Each ...Attribute accessor returns the field's object reference, so a caller that
            // sets a value on it, as Populate does through SqlBinding, changes this entity
            // directly.
            get
            {
                return batchNo;
            }
        }

        /// <summary>
        /// BatchDescription Attribute
        /// </summary>
        public StringAttribute BatchDescriptionAttribute
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// TotalEntries Attribute
        /// </summary>
        public IntegerAttribute TotalEntriesAttribute
        {
            get
            {
                return totalEntries;
            }
        }

        /// <summary>
        /// TotalAmount Attribute
        /// </summary>
        public DoubleAttribute TotalAmountAttribute
        {
            get
            {
                return totalAmount;
            }
        }

        /// <summary>
        /// CreatedDate Attribute
        /// </summary>
        public DateTimeAttribute CreatedDateAttribute
        {
            get
            {
                return createdDate;
            }
        }

        /// <summary>
        /// AmmendedDate Attribute
        /// </summary>
        public DateTimeAttribute AmmendedDateAttribute
        {
            get
            {
                return ammendedDate;
            }
        }

        /// <summary>
        /// PrintDate Attribute
        /// </summary>
        public DateTimeAttribute PrintDateAttribute
        {
            get
            {
                return printDate;
            }
        }

        /// <summary>
        /// LastUpdate Attribute
        /// </summary>
        public DateTimeAttribute LastUpdateAttribute
        {
            get
            {
                return lastUpdate;
            }
        }

        /// <summary>
        /// AmmendedBy Attribute
        /// </summary>
        public StringAttribute AmmendedByAttribute
        {
            get
            {
                return ammendedBy;
            }
        }

        /// <summary>
        /// PrintedBy Attribute
        /// </summary>
        public StringAttribute PrintedByAttribute
        {
            get
            {
                return printedBy;
            }
        }

        /// <summary>
        /// UpdatedBy Attribute
        /// </summary>
        public StringAttribute UpdatedByAttribute
        {
            get
            {
                return updatedBy;
            }
        }

        /// <summary>
        /// Status Attribute
        /// </summary>
        public StringAttribute StatusAttribute
        {
            get
            {
                return status;
            }
        }

        /// <summary>
        /// CreatedBy Attribute
        /// </summary>
        public StringAttribute CreatedByAttribute
        {
            get
            {
                return createdBy;
            }
        }

        /// <summary>
        /// BatchIdAttribute
        /// </summary>
        public IntegerAttribute BatchIdAttribute
        {
            get
            {
                return batchId;
            }
        }

        /// <summary>
        /// Every field is tagged InformationDomainEnum.Staff. batchId allows 0 to 9999 and backs
        /// both BatchId and ID.
        /// </summary>
        private IntegerAttribute batchId = new IntegerAttribute(0, 9999, InformationDomainEnum.Staff);
        private IntegerAttribute batchNo = new IntegerAttribute(0, 99, InformationDomainEnum.Staff);
        private StringAttribute description = new StringAttribute(0, 30, InformationDomainEnum.Staff);
        private IntegerAttribute totalEntries = new IntegerAttribute(0, 999999, InformationDomainEnum.Staff);
        /// <summary>
        /// Total amount has a lower bound of 0 and no practical upper bound, as the detail line's
        /// amount.
        /// </summary>
        private DoubleAttribute totalAmount = new DoubleAttribute(0, double.MaxValue, InformationDomainEnum.Staff);
        /// <summary>
        /// The four date fields share the Cache.DBMinDate to Cache.DBMaxDate range, so each one is
        /// bounded by the database's date limits rather than by DateTime's.
        /// </summary>
        private DateTimeAttribute createdDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Staff);
        private DateTimeAttribute ammendedDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Staff);
        private DateTimeAttribute printDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Staff);
        private DateTimeAttribute lastUpdate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Staff);
        /// <summary>
        /// The user-name fields and status each allow up to 60 characters.
        /// </summary>
        private StringAttribute ammendedBy = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute printedBy = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute updatedBy = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute status = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        private StringAttribute createdBy = new StringAttribute(0, 60, InformationDomainEnum.Staff);
        
        /// <summary>
        /// Constructor
        /// </summary>

        public FeesReceiptsBatchLog(DataRow datarow)
        {
            // The constructor sets nothing itself, so every value comes from the row through
            // Populate.
            Populate(datarow);
        }

        /// <summary>
        /// Populate
        /// </summary>
        /// <param name="dataRow"></param>

        public void Populate(DataRow dataRow)
        {
            // Each call names a column and the attribute that receives it. AmmendedDate takes
            // last_update and LastUpdate takes post_date, so a column is renamed here by changing
            // its string, not its target.
            SqlBinding.BindAttribute(dataRow, "payer_transaction_batch_id", BatchIdAttribute);
            SqlBinding.BindAttribute(dataRow, "batch_number", BatchNoAttribute);
            SqlBinding.BindAttribute(dataRow, "description", BatchDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "total_entries", TotalEntriesAttribute);
            SqlBinding.BindAttribute(dataRow, "total_amount", TotalAmountAttribute);
            SqlBinding.BindAttribute(dataRow, "created_date", CreatedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "last_update", AmmendedDateAttribute);
            SqlBinding.BindAttribute(dataRow, "print_date", PrintDateAttribute);
            SqlBinding.BindAttribute(dataRow, "post_date", LastUpdateAttribute);
            SqlBinding.BindAttribute(dataRow, "status", StatusAttribute);
            SqlBinding.BindAttribute(dataRow, "created_by", CreatedByAttribute);
            SqlBinding.BindAttribute(dataRow, "last_updated_by", AmmendedByAttribute);
            SqlBinding.BindAttribute(dataRow, "last_printed_by", PrintedByAttribute);
            SqlBinding.BindAttribute(dataRow, "posted_by", UpdatedByAttribute);
        }

	    /// <summary>
	    /// IIDEntity.Description
	    /// </summary>
	    public String Description
	    {
		    get{ return description.Value; }
	    }

	    /// <summary>
	    /// IIDEntity.ID
	    /// </summary>
	    public int ID
	    {
		    // ID maps straight onto batchId, the same attribute that payer_transaction_batch_id
		    // fills.
		    get{ return batchId.Value; }
		    set{ batchId.Value = value; }
	    }
    }
}
