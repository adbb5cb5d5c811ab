/*
 * Represents one student's charge behind a cross-reference grid cell, read from a DataRow. Each
 * charge carries a charge code, amount, year, student name and payer name. The constructor binds
 * the row first and only then marks the charge code read-only. ID, CodeId and CodeIdAttribute all
 * share one codeId attribute, which the row binding does not touch.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One of these is what gets returned if you enter the cross reference screen and double click
	/// on the cells
	/// </summary>
	public class FeesCrossReferenceDetail : IIDEntity
	{
		#region properties
		private IntegerAttribute codeId = new IntegerAttribute(0, 99999, InformationDomainEnum.ReadWrite);
		private StringAttribute chargeCode = new StringAttribute(0, 99, InformationDomainEnum.ReadWrite);
		private DoubleAttribute amount = new DoubleAttribute(0, Double.Parse("999999999999999"), InformationDomainEnum.ReadWrite);
		private StringAttribute student = new StringAttribute(0,60,InformationDomainEnum.ReadWrite);
		private StringAttribute payer = new StringAttribute(0,60,InformationDomainEnum.ReadWrite);
		private StringAttribute year = new StringAttribute(0, 99, InformationDomainEnum.ReadWrite);

		public int CodeId
		{ 
			get 
			{ 
				return codeId.Value; 
			} 
			set
			{
				codeId.Value = value; 
			}
		}
	
		public string ChargeCode 
		{ 
			get 
			{ 
				return chargeCode.Value;
			} 
			
			set
			{
				chargeCode.Value = value; 
			}
		}

		public double Amount 
		{ 
			get 
			{ 
				return amount.Value; 
			} 
			set
			{
				amount.Value = value; 
			}
		}

		public string Student 
		{ 
			get 
			{ 
				return student.Value; 
			} 
			set
			{
				student.Value = value; 
			}
		}

		public string Payer 
		{ 
			get 
			{ 
				return payer.Value; 
			} 
			set
			{
				payer.Value = value; 
			}
		}

		public string Year 
		{ 
			get 
			{ 
				return year.Value; 
			} 
			set
			{
				year.Value = value; 
			}
		}

		public IntegerAttribute CodeIdAttribute { get { return codeId; } }
		public StringAttribute ChargeCodeAttribute { get { return chargeCode; } }
		public DoubleAttribute AmountAttribute { get { return amount; } }
		public StringAttribute PayerAttribute { get { return payer; } }
		public StringAttribute StudentAttribute { get { return student; } }
		public StringAttribute YearAttribute { get { return year; } }
		#endregion

		public FeesCrossReferenceDetail(DataRow dataRow)
		{
			// Binding happens before initialiseAttributes, so chargeCode is set from the row first
			// and only afterwards marked read-only.
			Populate(dataRow);
			initialiseAttributes();
		}

		private void initialiseAttributes()
		{
			chargeCode.ReadOnly = true;
		}


		/// <summary>
		/// Binds through the ...Attribute properties, which return the same fields. The year comes
		/// from current_year, and the names come from studentName and payerName. Unlike
		/// FeesCrossReferenceColumn, change flags are not cleared here.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
							
			SqlBinding.BindAttribute(dataRow, "code", ChargeCodeAttribute);
			SqlBinding.BindAttribute(dataRow, "amount", AmountAttribute);
			SqlBinding.BindAttribute(dataRow, "current_year", YearAttribute);

			SqlBinding.BindAttribute(dataRow, "studentName", StudentAttribute);
			SqlBinding.BindAttribute(dataRow, "payerName", PayerAttribute);
		}



		#region IDDescribableEntity Members

		/// <summary>
		/// Returns the charge code text.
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
		/// Shares codeId with CodeId, so setting either one changes both.
		/// </summary>
		public int ID
		{
			get { return codeId.Value; }
			set { codeId.Value = value; }
		}

		#endregion
	}
}
