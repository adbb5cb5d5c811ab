/*
 * Holds the options for a fees clearance run as typed attributes and turns them into one XML row
 * for saving. Each option lives in a Bool, Date or Integer attribute. The plain properties read
 * and write the attribute's Value, while the ...Attribute properties expose the attribute object
 * itself. Validation, change tracking and undo are handed to AbstractAttribute static helpers,
 * passing this instance. BuildSaveXML calls GenerateXML to fill one 18-cell row, then names the
 * cells with GetXMLColumnNames, so both must list the options in the same order.
 */
using System;

namespace SYMETRO.Entities
{
	public class FeesClearanceParameter : IValidateable
	{
		/// <summary>
		/// Boolean options; GenerateXML writes each one as 1 for true or 0 for false.
		/// </summary>
		BoolAttribute databaseChangesLog = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute generatedBills = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute notesAddedToBills = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute transaction = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute previousBills = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute receiptBatches = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute chargeBatches = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute directDebit = new BoolAttribute(InformationDomainEnum.ReadWrite);
		BoolAttribute clearCharges = new BoolAttribute(InformationDomainEnum.ReadWrite);
		/// <summary>
		/// Date options bounded by Cache.DBMinDate and Cache.DBMaxDate; the constructor marks all
		/// five read-only.
		/// </summary>
		DateAttribute changesLogFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ReadWrite);
		DateAttribute changesLogTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ReadWrite);
		DateAttribute transactionUpto = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ReadWrite);
		DateAttribute previousBillsFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ReadWrite);
		DateAttribute previousBillsTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.ReadWrite);
		BoolAttribute clearLocks = new BoolAttribute(InformationDomainEnum.ReadWrite);
		/// <summary>
		/// Bill number range, passed to the XML as raw integer values; the constructor marks both
		/// read-only.
		/// </summary>
		IntegerAttribute billNoFrom = new IntegerAttribute(InformationDomainEnum.ReadWrite);
		IntegerAttribute billNoTo = new IntegerAttribute(InformationDomainEnum.ReadWrite);   
		BoolAttribute showDetails = new BoolAttribute(InformationDomainEnum.ReadWrite);

		/// <summary>
		/// Each property below only reads or writes its attribute's Value, so any range checks rest
		/// with the attribute classes.
		/// </summary>
		public bool DatabaseChangesLog 
		{
			set { databaseChangesLog.Value = value; }
			get { return databaseChangesLog.Value; }
		}
		public bool GeneratedBills 
		{
			set { generatedBills.Value = value; }
			get { return generatedBills.Value; }
		}
		public bool NotesAddedToBills 
		{
			set { notesAddedToBills.Value = value; }
			get { return notesAddedToBills.Value; }
		}
		public bool Transaction 
		{
			set { transaction.Value = value; }
			get { return transaction.Value; }
		}
		public bool PreviousBills 
		{
			set { previousBills.Value = value; }
			get { return previousBills.Value; }
		}
		public bool ReceiptBatches 
		{
			set { receiptBatches.Value = value; }
			get { return receiptBatches.Value; }
		}
		public bool ChargeBatches 
		{
			set { chargeBatches.Value = value; }
			get { return chargeBatches.Value; }
		}
		public bool DirectDebit 
		{
			set { directDebit.Value = value; }
			get { return directDebit.Value; }
		}
		public bool ClearCharges 
		{
			set { clearCharges.Value = value; }
			get { return clearCharges.Value; }
		}
		public DateTime ChangesLogFrom 
		{
			set { changesLogFrom.Value = value; }
			get { return changesLogFrom.Value; }
		}
		public DateTime ChangesLogTo 
		{
			set { changesLogTo.Value = value; }
			get { return changesLogTo.Value; }
		}
		public DateTime TransactionUpto 
		{
			set { transactionUpto.Value = value; }
			get { return transactionUpto.Value; }
		}
		public DateTime PreviousBillsFrom 
		{
			set { previousBillsFrom.Value = value; }
			get { return previousBillsFrom.Value; }
		}
		public DateTime PreviousBillsTo 
		{
			set { previousBillsTo.Value = value; }
			get { return previousBillsTo.Value; }
		}
		public bool ClearLocks 
		{
			set { clearLocks.Value = value; }
			get { return clearLocks.Value; }
		}
		public int BillNoFrom 
		{
			set { billNoFrom.Value = value; }
			get { return billNoFrom.Value; }
		}
		public int BillNoTo 
		{
			set { billNoTo.Value = value; }
			get { return billNoTo.Value; }
		} 
		public bool ShowDetails
		{
			set { showDetails.Value = value; }
			get { return showDetails.Value; }
		}
		/// <summary>
		/// These return the attribute fields themselves, so changes made through them are seen by
		/// the plain properties above.
		/// </summary>
		public BoolAttribute DatabaseChangesLogAttribute { get { return databaseChangesLog; } }
		public BoolAttribute GeneratedBillsAttribute { get { return generatedBills; } }
		public BoolAttribute NotesAddedToBillsAttribute { get { return notesAddedToBills; } }
		public BoolAttribute TransactionAttribute { get { return transaction; } }
		public BoolAttribute PreviousBillsAttribute { get { return previousBills; } }      
		public BoolAttribute ReceiptBatchesAttribute { get { return receiptBatches; } }
		public BoolAttribute ChargeBatchesAttribute { get { return chargeBatches; } }
		public BoolAttribute DirectDebitAttribute { get { return directDebit; } }
		public BoolAttribute ClearChargesAttribute { get { return clearCharges; } }
		public DateAttribute ChangesLogFromAttribute { get { return changesLogFrom; } }
		public DateAttribute ChangesLogToAttribute { get { return changesLogTo; } }
		public DateAttribute TransactionUptoAttribute { get { return transactionUpto; } }
		public DateAttribute PreviousBillsFromAttribute { get { return previousBillsFrom; } }
		public DateAttribute PreviousBillsToAttribute { get { return previousBillsTo; } }
		public BoolAttribute ClearLocksAttribute { get { return clearLocks; } }
		public IntegerAttribute BillNoFromAttribute { get { return billNoFrom; } }
		public IntegerAttribute BillNoToAttribute { get { return billNoTo; } }
		public BoolAttribute ShowDetailsAttribute { get { return showDetails; } }

		/// <summary>
		/// Marks the five date attributes, both bill number attributes and ShowDetails read-only;
		/// the other ten boolean options stay writable.
		/// </summary>
		public FeesClearanceParameter()
		{
			ChangesLogFromAttribute.ReadOnly = true;
			ChangesLogToAttribute.ReadOnly = true;
			PreviousBillsFromAttribute.ReadOnly = true;
			PreviousBillsToAttribute.ReadOnly = true;
			TransactionUptoAttribute.ReadOnly = true;
			ShowDetailsAttribute.ReadOnly = true;
			BillNoFromAttribute.ReadOnly = true;
			BillNoToAttribute.ReadOnly = true;
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// The initial true is always replaced by the AbstractAttribute.Valid result, so the
		/// outcome depends on that helper alone.
		/// </summary>
		public bool Valid()
		{
			bool result = true;

			result = AbstractAttribute.Valid(this);

			return result;
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
  
		#region Implementation of the IAttributeXML interface
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// Eighteen cells, one per name in GetXMLColumnNames, and cell i is written under name
			// i. Adding an option therefore means growing this array, filling the new slot and
			// adding its name at the same position.
			object [] rowData = new object[18];
      
			// Booleans become 1 or 0; for example, ClearLocks set to true puts 1 in cell 14, which
			// is saved under clearLocks.
			rowData[0] = (DatabaseChangesLogAttribute.Value)?1:0;
			rowData[1] = (GeneratedBillsAttribute.Value)?1:0;
			rowData[2] = (NotesAddedToBillsAttribute.Value)?1:0;
			rowData[3] = (TransactionAttribute.Value)?1:0;
			rowData[4] = (PreviousBillsAttribute.Value)?1:0;
			rowData[5] = (ReceiptBatchesAttribute.Value)?1:0;
			rowData[6] = (ChargeBatchesAttribute.Value)?1:0;
			rowData[7] = (DirectDebitAttribute.Value)?1:0;
			rowData[8] = (ClearChargesAttribute.Value)?1:0;
			// Cells 9 to 13 receive the date attribute objects themselves rather than their Value,
			// unlike every other cell.
			rowData[9] = ChangesLogFromAttribute;
			rowData[10] = ChangesLogToAttribute;
			rowData[11] = TransactionUptoAttribute;
			rowData[12] = PreviousBillsFromAttribute;
			rowData[13] = PreviousBillsToAttribute;
			rowData[14] = (ClearLocksAttribute.Value)?1:0;
			// Bill numbers go in as plain ints under FromBillNo and ToBillNo.
			rowData[15] = BillNoFromAttribute.Value;
			rowData[16] = BillNoToAttribute.Value;   
			rowData[17] = (ShowDetailsAttribute.Value)?1:0;
      
			// Appends this single row to the parameter passed in; the caller decides when to
			// produce the XML text.
			xmlParameter.AppendData(rowData);
		}

		public static string[] GetXMLColumnNames()
		{
			// The order must match the cells in GenerateXML, with changesLog as cell 0 and
			// ShowDetails as cell 17. The names are used exactly as written, including
			// transactionb for the Transaction option.
			string[] xmlColumns = {"changesLog", "generatedBills", "notesAddedToBill", "transactionb", "previousBill", "receiptBatches", "chargeBatches", "directDebit", "clearCharges", "changesLogFrom", "changesLogTo", "transactionUpto", "previousBillFrom", "previousBillTo", "clearLocks", "FromBillNo", "ToBillNo", "ShowDetails"};
			return xmlColumns;
		}
 
		/// <summary>
		/// A fresh DatabaseXMLParameter is built on each call, so the returned XML holds exactly
		/// one row with the current option values.
		/// </summary>
		public string BuildSaveXML()
		{
			DatabaseXMLParameter xmlDo = new DatabaseXMLParameter();

			GenerateXML(xmlDo);

			return xmlDo.XMLContent(GetXMLColumnNames());
		}  
		#endregion
	}
}
