/*
 * Represents one charge code entry of the fees cross-reference grid, read from a DataRow. Each
 * entry carries a code, year group, standard and charged amounts, charge code ID and student
 * count. Populate binds all six attributes and then clears change flags. The IIDEntity members map
 * ID onto the charge code ID and Description onto the charge code text.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One of these is a column in the grid showing how many students have applied a certain
	/// fee code to each of the year groups.
	/// </summary>
	public class FeesCrossReferenceColumn : IIDEntity
	{
		#region properties
		private IntegerAttribute codeId = new IntegerAttribute(0, 9999, InformationDomainEnum.ReadWrite);
		private StringAttribute chargeCode = new StringAttribute(0, 6, InformationDomainEnum.ReadWrite);
		/// <summary>
		/// The upper bound for both amounts is the value parsed from a fifteen-digit string of
		/// nines.
		/// </summary>
		private DoubleAttribute totalAmount = new DoubleAttribute(0.0, Double.Parse("999999999999999"), InformationDomainEnum.ReadWrite);
		private DoubleAttribute chargesAmount = new DoubleAttribute(0.0, Double.Parse("999999999999999"), InformationDomainEnum.ReadWrite);
		private StringAttribute yearGroup = new StringAttribute(0, 32, InformationDomainEnum.ReadWrite);
		/// <summary>
		/// The student count may go up to Int32.MaxValue, unlike the 9999 limit on codeId.
		/// </summary>
		private IntegerAttribute studentCount = new IntegerAttribute(0, Int32.MaxValue, InformationDomainEnum.ReadWrite);


		public int CodeId { get { return codeId.Value; } }
		public string ChargeCode { get { return chargeCode.Value; } }
		public double TotalAmount { get { return totalAmount.Value; } }
		public double ChargesAmount { get { return chargesAmount.Value; } }
		public string YearGroup { get { return yearGroup.Value; } }

		public int StudentCount { get { return studentCount.Value; } }
		
		public IntegerAttribute CodeIdAttribute { get { return codeId; } }
		public DoubleAttribute TotalAmountAttribute { get { return totalAmount; } }
		public DoubleAttribute ChargesAmountAttribute { get { return chargesAmount; } }
		/// <summary>
		/// Exposes yearGroup under the name YearAttribute.
		/// </summary>
		public StringAttribute YearAttribute { get { return yearGroup; } }
		public StringAttribute ChargeCodeAttribute { get { return chargeCode; } }
		public IntegerAttribute StudentCountAttribute { get { return studentCount; } }
		#endregion

		public FeesCrossReferenceColumn()
		{
		}

		/// <summary>
		/// This constructor allows population by dataRow
		/// </summary>
		/// <param name="dataRow">
		/// DataRow containing -  code, year
		/// </param>
		public FeesCrossReferenceColumn(DataRow dataRow)
		{
			this.Populate(dataRow);
		}

		/// <summary>
		/// Populates instance attributes from a DataRow
		/// </summary>
		/// <param name="dataRow">
		/// DataRow containing -  code, year        
		/// </param>
		public void Populate(DataRow dataRow)
		{
			// standard_amount feeds TotalAmount and amount feeds ChargesAmount; charge_code_id
			// becomes both CodeId and ID.
			SqlBinding.BindAttribute(dataRow, "code", chargeCode);		
			SqlBinding.BindAttribute(dataRow, "year", yearGroup);		
			SqlBinding.BindAttribute(dataRow, "standard_amount", totalAmount);
			SqlBinding.BindAttribute(dataRow, "amount", chargesAmount);
			SqlBinding.BindAttribute(dataRow, "charge_code_id", codeId);
			SqlBinding.BindAttribute(dataRow, "no_of_students", studentCount);
		 
         
         
			// Flags are cleared last, so Changed and UndoChanges start from the loaded values.
			this.ClearChangeFlags();
		}


		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		#region IDDescribableEntity Members

		/// <summary>
		/// Returns the charge code, so it always equals ChargeCode.
		/// </summary>
		public string Description
		{
			get 
			{
				return chargeCode.Value;
			}
		}

		#endregion

		#region IIDEntity Members

		/// <summary>
		/// Reads and writes codeId, the same attribute exposed as CodeId and CodeIdAttribute.
		/// </summary>
		public int ID
		{
			get { return codeId.Value; }
			set { codeId.Value = value; }
		}

		#endregion
	}
}
