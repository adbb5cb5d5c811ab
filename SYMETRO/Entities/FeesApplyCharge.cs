/*
 * Holds a fees charge batch: the batch fields from the base summary, plus entry headers and a
 * collection of per-student charge summaries. It loads from either a DataSet or a batch row with a
 * bill-line table, and it validates the batch before saving. It builds the save XML for the batch
 * and for the lines separately. Each Populate ends by clearing change flags, so freshly loaded
 * data reads as unchanged. Changed, UndoChanges and ClearChangeFlags all cascade from the base
 * fields through the headers to the summaries.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>Summary description for FeesApplyCharge.</summary>
	public class FeesApplyCharge : FeesBatchSummary
	{
		//  Pseudo constants
		private const int BATCHDATA = 0;
		/// <summary>
		/// Table positions read by Populate(DataSet). SIBLINGS is the highest index, so the charge
		/// lines need at least six tables.
		/// </summary>
		private const int CHARGEDATA = 1;
		private const int RELATIONDATA = 2;
		private const int LINKEDCHARGES = 3;
		private const int STUDENTS = 4;
		private const int SIBLINGS = 5;

		#region Local Variable Declarations
		private	FeesApplyChargeEntryHeaders chargeEntryHeaders = new FeesApplyChargeEntryHeaders( InformationDomainEnum.ReadWrite );
		public ValidationErrors validationErrors = new ValidationErrors();
		private StudentChargeSummarys studentChargeSummarys = new StudentChargeSummarys();
		private BoolAttribute allowDuplicates = new BoolAttribute(InformationDomainEnum.ReadWrite);
		/// <summary>
		/// When true, Valid skips the zero-total rule. It starts false in initialiseAttributes.
		/// </summary>
		private BoolAttribute fromApplyCharges = new BoolAttribute(InformationDomainEnum.ReadWrite);
		#endregion 


		#region Public Properties
		public FeesApplyChargeEntryHeaders ChargeEntryHeaders
		{
			get { return chargeEntryHeaders; }
		}

		public StudentChargeSummarys StudentChargeSummarys
		{
			get { return studentChargeSummarys; }
		}

		public bool AllowDuplicates
		{
			get { return allowDuplicates.Value; }
			set	{ allowDuplicates.Value = value; }
		}

		public BoolAttribute AllowDuplicateAttribute
		{
			get { return allowDuplicates; }
		}

		public BoolAttribute FromApplyChargesAttribute
		{
			get { return fromApplyCharges; }
		}		
		#endregion

		#region Constructors

		/// <summary> Fees Batch Constructor </summary>
		public FeesApplyCharge()
		{		
			initialiseAttributes();
		}

		/// <summary>
		/// Resets to a new batch: id and number 0, number and totals read-only, status CREATED.
		/// Flags are cleared last so these defaults don't count as edits.
		/// </summary>
		public override void initialiseAttributes()
		{
			BatchIdAttribute.Value = 0;
			TotalEntriesAttribute.ReadOnly = true;
			TotalAmountAttribute.ReadOnly = true;
			BatchNoAttribute.ReadOnly = true;
			BatchNoAttribute.Value = 0;
			this.BatchStatusAttribute.Value = FeesCache.BatchStatuss.ItemByCode("CREATED");
			fromApplyCharges.Value = false;
			ClearChangeFlags();
		}

		/// <summary>Batch Constructor </summary>
		public FeesApplyCharge( DataRow dataRowBatchSummary, DataTable dataTableBillLine): this()
		{
			Populate(dataRowBatchSummary, dataTableBillLine);
		}



		public void Populate(DataRow dataRowBatchSummary, DataTable dataTableBillLine)
		{		
			Populate(dataRowBatchSummary);
		
			studentChargeSummarys.Populate(dataTableBillLine, dataTableBillLine);

			ClearChangeFlags();
		}

		///<summary> Populates <see cref="DataSet"/> </summary>
		public void Populate( DataSet data )
		{                                     
			// Only the batch row is required; the charge lines load only when all six
			// tables are present, so a batch-only result still clears the entries and leaves an
			// empty charge list.
			if ( data.Tables.Count > 0 && data.Tables[BATCHDATA].Rows.Count > 0)
			{
				Populate(data.Tables[BATCHDATA].Rows[0]);
				// A fresh collection replaces any earlier summaries whenever a batch row exists,
				// even if the line tables are absent.
				studentChargeSummarys = new StudentChargeSummarys ();

				if ( data.Tables.Count > SIBLINGS )
				{
					studentChargeSummarys.Populate( data.Tables[CHARGEDATA], data.Tables[RELATIONDATA],
						data.Tables[LINKEDCHARGES], data.Tables[STUDENTS], data.Tables[SIBLINGS]);
				}

			}

			// Runs even when the DataSet has no tables or no batch row, so any pending edits are
			// then marked unchanged.
			ClearChangeFlags();
		}

		/// <summary>
		/// Returns false only when the charge code, its type and the type's code are all present
		/// and that code, trimmed and upper-cased, is "CREDIT". For example, " credit " gives
		/// false, and a null charge code gives true.
		/// </summary>
		private bool getChargeCodeType(FeesApplyChargeBillLine line)
		{
			bool doCheck = true; 
			if (line.ChargeCode != null)
			{
				if (!line.ChargeCode.TypeAttribute.IsNull)
				{
					if (!line.ChargeCode.Type.CodeAttribute.IsNull)
					{
						if (line.ChargeCode.Type.CodeAttribute.Value.Trim().ToUpper() == "CREDIT")
						{
							doCheck = false;
						}
					}
				}
			}
			return doCheck;

		}

		#endregion

		/// <summary>
		/// Clears the base fields, the headers and every charge of every student, then the
		/// collection's own flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			chargeEntryHeaders.ClearChangeFlag();
 
			foreach(StudentChargeSummary studentChargeSummary in studentChargeSummarys)
			{
				foreach(ChargeSummary chargeSummary in studentChargeSummary.Charges)
				{
					chargeSummary.ClearChangeFlags();
				}
			}
			studentChargeSummarys.ClearChangeFlags();
		
		}


		/// <summary>
		/// The blank description, empty-list, all-deleted and zero-total checks each add one error
		/// and return false at once. Per-student errors and the totals defaulting are then skipped.
		/// A failed base check only marks the result false and lets the checks go on.
		/// </summary>
		public override bool Valid()
		{
			bool isValid = true;
			
			validationErrors.Clear(); 

			if (! base.Valid())
			{
				isValid = false;
			}

			if( DescriptionAttribute.IsNull )
			{
				string Message = "BatchNo Description is required";		
				validationErrors.Add( new ValidationError( Message, "", null ));
				return false;
			}
			else if (Description.Trim().Length == 0)
			{

				string Message = "BatchNo Description is required";		
				validationErrors.Add( new ValidationError( Message, "", null ));
				return false;
				
			}

			if ( studentChargeSummarys.Count == 0 )
			{
				string Message = "Charge Batch should have at least one charge entry.";
				validationErrors.Add( new ValidationError( Message, "", null ));
				return false;
			}
		
			// For example, with 3 entries all marked for deletion, ToDeleteCount 3 equals Count 3,
			// so the batch is rejected.
			if( studentChargeSummarys.ToDeleteCount == studentChargeSummarys.Count )
			{
				string Message = "The Charge Batch no longer contains entries. Either add a Charge Entry or delete the Batch.";	
				validationErrors.Add( new ValidationError( Message, "", null ));
				return false;
			}

			if (! fromApplyCharges.Value)
			{
				if(studentChargeSummarys.GetBatchValue() == 0)
				{
					string Message = "You cannot save a batch that has a total of {0}.";
					// "{0:c}" renders zero in the current culture's currency format.
					Message = string.Format(Message, String.Format("{0:c}", 0));
					validationErrors.Add( new ValidationError( Message, "", null ));
					return false;
				}
			}

			foreach(StudentChargeSummary studentChargeSummary in studentChargeSummarys)
			{   
				if (studentChargeSummary.Status != (int)FeesEntityStatusEnum.Deleted)
				{				
					// Each non-deleted student appends its own errors to the shared list, so the
					// count check below catches them.
					studentChargeSummary.ValidationErrors(validationErrors);
				}
			}

			if (validationErrors.Count > 0)
			{
				isValid = false;
			}
				
			// Null totals are set to 0 only on paths that reach this point.
			if( TotalEntriesAttribute.IsNull )
			{		
				TotalEntriesAttribute.Value = 0;				
			}			
			
			if( TotalAmountAttribute.IsNull )
			{						
				TotalAmountAttribute.Value = 0.0;
			}
			
			return isValid;			
		}



		/// <summary>
		/// True if the base fields, the headers or the summaries report a change, checked in that
		/// order.
		/// </summary>
		public override bool Changed()
		{
			bool Changed = false;

			if(base.Changed()==false)
			{
				if(chargeEntryHeaders.Changed()==false)
				{
					if(studentChargeSummarys.Changed() == true)
						Changed = true;
				}
				else
				{
					Changed = true;
				}
			}
			else
			{
				Changed = true;
			}
			return Changed;
		}

		/// <summary>
		/// Reverts the base fields, then the headers, then the summary collection.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			chargeEntryHeaders.UndoChanges();
			studentChargeSummarys.UndoChanges();
		}

		public string BuildBillLineSaveXML()
		{	
			return (studentChargeSummarys.GetLinesSaveXMLContent() );
		}

		/// <summary>
		/// Serialises only the batch fields, limited to the base class's save columns. The lines
		/// come from BuildBillLineSaveXML.
		/// </summary>
		public string BuildApplyChargeSaveXML()
		{
			DatabaseXMLParameter xmlDoc = new DatabaseXMLParameter();	
			BuildSaveXML( xmlDoc );
			return xmlDoc.XMLContent( GetApplyChargeSaveXMLColumnNames() );
		}

		public static string[] GetApplyChargeSaveXMLColumnNames()
		{                                                                
			return FeesBatchSummary.GetSaveXMLColumnNames();
		}
	}
}
