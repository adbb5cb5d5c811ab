/*
 * Represents one fee charge batch header read from a DataRow, with each column held in a bound
 * attribute that is exposed both as a value property and as the attribute object. Populate maps
 * the charge_bill_batch_id, batch_no, description, total_entries, total_amount, dates, user names
 * and status columns onto those attributes. The status value decides where the last_update column
 * goes: a closed batch stores it in LastUpdate, any other status in AmmendedDate, so only one of
 * the two is filled per row. ID mirrors BatchId and Description mirrors BatchDescription for use
 * through IIDEntity.
 */
using SYMETRO.Entities;
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchLog.
	/// </summary>
	public class FeesChargeBatchLog : IIDEntity
	{
		#region Fields
		private IntegerAttribute batchid = new IntegerAttribute(0, 9999, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute batchNo = new StringAttribute(0, 9999, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute description = new StringAttribute(0, 30, InformationDomainEnum.DatabaseAndUser);
		private IntegerAttribute totalEntries = new IntegerAttribute(0, 999999, InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// The total amount must not be negative.
		/// </summary>
		private DoubleAttribute totalAmount = new DoubleAttribute(0,double.MaxValue, InformationDomainEnum.DatabaseAndUser);
		private DateAttribute createdDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// Filled from last_update only when the batch status is not closed; see Populate.
		/// </summary>
		private DateAttribute ammendedDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DatabaseAndUser);
		private DateAttribute printDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// Filled from last_update only when the batch status is closed.
		/// </summary>
		private DateAttribute lastUpdate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute ammendedBy = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute printedBy = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// Not bound by Populate; the last_updated_by column goes into ammendedBy instead, so this
		/// keeps its constructed value unless set directly.
		/// </summary>
		private StringAttribute updatedBy = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute status = new StringAttribute(0, 32, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute createdBy = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
		#endregion
		#region Properties

		public int BatchId
		{
			get { return batchid.Value; }
			set { batchid.Value = value; }
		}

		public string BatchNo
		{
			get { return batchNo.Value; }
			set { batchNo.Value = value; }
		}

		public string BatchDescription
		{
			get { return description.Value; }
			set { description.Value = value; }
		}

		public int TotalEntries
		{
			get { return totalEntries.Value; }
			set { totalEntries.Value = value; }
		}

		public double TotalAmount
		{
			get { return totalAmount.Value; }
			set { totalAmount.Value = value; }
		}

		public DateTime CreatedDate
		{
			get { return createdDate.Value; }
			set { createdDate.Value = value; }
		}

		public DateTime AmmendedDate
		{
			get { return ammendedDate.Value; }
			set { ammendedDate.Value = value; }
		}

		public DateTime PrintDate
		{
			get { return printDate.Value; }
			set { printDate.Value = value; }
		}

		public DateTime LastUpdate
		{
			get { return lastUpdate.Value; }
			set { lastUpdate.Value = value; }
		}

		public string AmmendedBy
		{
			get { return ammendedBy.Value; }
			set { ammendedBy.Value = value; }
		}

		public string PrintedBy
		{
			get { return printedBy.Value; }
			set { printedBy.Value = value; }
		}

		public string UpdatedBy
		{
			get { return updatedBy.Value; }
			set { updatedBy.Value = value; }
		}

		public string Status
		{
			get { return status.Value; }
			set { status.Value = value; }
		}

		public string CreatedBy
		{
			get { return createdBy.Value; }
			set { createdBy.Value = value; }
		}

		public IntegerAttribute BatchIdAttribute
		{
			get { return batchid; }
		}

		public StringAttribute BatchNoAttribute
		{
			get { return batchNo; }
		}

		public StringAttribute BatchDescriptionAttribute
		{
			get { return description; }
		}

		public IntegerAttribute TotalEntriesAttribute
		{
			get { return totalEntries; }
		}

		public DoubleAttribute TotalAmountAttribute
		{
			get { return totalAmount; }
		}

		public DateAttribute CreatedDateAttribute
		{
			get { return createdDate; }
		}

		public DateAttribute AmmendedDateAttribute
		{
			get { return ammendedDate; }
		}

		public DateAttribute PrintDateAttribute
		{
			get { return printDate; }
		}

		public DateAttribute LastUpdateAttribute
		{
			get { return lastUpdate; }
		}

		public StringAttribute AmmendedByAttribute
		{
			get { return ammendedBy; }
		}

		public StringAttribute PrintedByAttribute
		{
			get { return printedBy; }
		}

		public StringAttribute UpdatedByAttribute
		{
			get { return updatedBy; }
		}

		public StringAttribute StatusAttribute
		{
			get { return status; }
		}

		public StringAttribute CreatedByAttribute
		{
			get { return createdBy; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Leaves every attribute as constructed; fill it through the setters or by calling
		/// Populate.
		/// </summary>
		public FeesChargeBatchLog()
		{
			

		}

		public FeesChargeBatchLog(DataRow dataRow)
		{
			this.Populate(dataRow);
		}

		/// <summary>
		/// Column names must match the query's result set; each column is bound into the attribute
		/// named beside it.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "charge_bill_batch_id", BatchIdAttribute);
			SqlBinding.BindAttribute(dataRow, "batch_no", BatchNoAttribute);
			SqlBinding.BindAttribute(dataRow, "description", BatchDescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "total_entries", TotalEntriesAttribute);
			SqlBinding.BindAttribute(dataRow, "total_amount", TotalAmountAttribute);
			SqlBinding.BindAttribute(dataRow, "created_date", CreatedDateAttribute);
			SqlBinding.BindAttribute(dataRow, "print_date", PrintDateAttribute);
			// The last_updated_by column is stored as the amended-by user, not in updatedBy.
			SqlBinding.BindAttribute(dataRow, "last_updated_by", AmmendedByAttribute);
			SqlBinding.BindAttribute(dataRow, "last_printed_by", PrintedByAttribute);
			// Status has to be bound before the check below, because the check reads it.
			SqlBinding.BindAttribute(dataRow, "status", StatusAttribute);
			// ToUpper makes the comparison case-insensitive: a status of "Closed" becomes "CLOSED"
			// and routes last_update into LastUpdate, while "Open" routes it into AmmendedDate.
			if(this.StatusAttribute.Value.ToUpper() == "CLOSED")
			{
				SqlBinding.BindAttribute(dataRow, "last_update", LastUpdateAttribute);
			}
			else
			{
				SqlBinding.BindAttribute(dataRow, "last_update", AmmendedDateAttribute);
			}
			SqlBinding.BindAttribute(dataRow, "created_by", CreatedByAttribute);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns the batch description, the same value as BatchDescription, as this entity's
		/// description.
		/// </summary>
		public string Description
		{
			get
			{
				return description.Value;
			}
		}

		/// <summary>
		/// Reads and writes the batch id attribute, the same one as BatchId.
		/// </summary>
		public int ID
		{
			get
			{
				return batchid.Value;
			}
			set
			{
				batchid.Value = value;
			}
		}
		#endregion
	}}
