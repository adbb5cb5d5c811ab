/*
 * One line of a charge import table, whose fields are read from whichever of two accepted header
 * spellings the table has. Populate resolves each column, defaults an empty date to now and clears
 * change flags. The owning collection then sets ChargeableStudent and ChargeCode, after which
 * GetSinglePayerRelationship matches the payer reference against that student's payers.
 * GetCsvParameters renders the raw fields for error messages, and the Find XML methods with their
 * static column-name lists build lookups by pupil reference or admission number.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeImportLine : ExtendedAbstractEntity
	{
		/// <summary>
		/// Each array holds the accepted column names for one field, tried in order; the first one
		/// present in the table is used.
		/// </summary>
		readonly string[] C_CSV_PAYER_REF =   { "payer", "PayerReference"       };
		readonly string[] C_CSV_PUPIL_REF =   { "pupil", "PupilReference"       };
		readonly string[] C_CSV_CHARGE_CODE = { "chgcode", "ChargeCode"         };
		readonly string[] C_CSV_DESCRIPTION = { "descrptn", "Description"       };
		readonly string[] C_CSV_DATE =        { "date", "Date"                  };
		readonly string[] C_CSV_AMT =         { "amt", "Amount"                 };
		readonly string[] C_CSV_ADNO =        { "admission Number", "AdmissionNumber" };

		DateAttribute chargeDate           = new DateAttribute( InformationDomainEnum.Undefined );
		StringAttribute chargeDescription  = new StringAttribute( 0, 30, InformationDomainEnum.Undefined );
		StringAttribute payerRef           = new StringAttribute( 0, 20, InformationDomainEnum.Undefined ); 
		StringAttribute pupilRef	       = new StringAttribute( 0, 20, InformationDomainEnum.Undefined ); 
		IntegerAttribute personId          = new IntegerAttribute( InformationDomainEnum.Undefined );
		StringAttribute csvChargeCode      = new StringAttribute( 1, 6, InformationDomainEnum.Undefined );
		DoubleAttribute amount             = new DoubleAttribute( InformationDomainEnum.Undefined );
		StringAttribute admissionNumber    = new StringAttribute( 0, 6, InformationDomainEnum.Undefined );

		/// <summary>
		/// Set by FeesChargeImportLines.AssignChargeableStudents and AssignChargeCodes; both stay
		/// null when no match is found, and validation checks for that.
		/// </summary>
		FeesChargeableStudent chargeableStudent;
		ChargeCode chargeCode;


		public FeesChargeableStudent ChargeableStudent
		{
			get
			{
				return( this.chargeableStudent );
			}
            set
            {
                this.chargeableStudent = value;
            }
		}


		public ChargeCode ChargeCode
		{
			get
			{
				return( this.chargeCode );
			}
            set
            {
                this.chargeCode = value;
            }
		}
 
		
		public string PupilRef
		{
			get
			{
				return( this.pupilRef.Value );
			}
		}


		public DateTime ChargeDate
		{
			get
			{
				return( this.chargeDate.Value );
			}
		}


		public string ChargeDescription
		{
			get
			{
				return( this.chargeDescription.Value );
			}
		}


		public string PayerRef
		{
			get
			{
				return( this.payerRef.Value );
			}
		}


		public int PersonId
		{
			get
			{
				return( this.personId.Value );
			}
		}


		public double Amount
		{
			get
			{
				return( this.amount.Value );
			}
            set
            {
                this.amount.Value = value;
            }
		}


		public string CsvChargeCode
		{
			get
			{
				return( this.csvChargeCode.Value );
			}
		}


		public string AdmissionNumber
		{
			get
			{
				return( this.admissionNumber.Value );
			}
		}


		public StringAttribute PupilRefAttribute
		{
			get
			{
				return( this.pupilRef );
			}
		}


		public DoubleAttribute AmountAttribute
		{
			get
			{
				return( this.amount );
			}
		}


		public StringAttribute CsvChargeCodeAttribute
		{
			get
			{
				return( this.csvChargeCode );
			}
		}

        
		/// <summary>
		/// Does not call InitialiseAttributes, so the read-only flags stay as the attributes were
		/// created unless a caller sets them.
		/// </summary>
		public FeesChargeImportLine( DataRow dataRow )
		{
			this.Populate( dataRow );
		}


		public void InitialiseAttributes()
		{
			this.pupilRef.ReadOnly       = true;
			this.personId.ReadOnly       = true;
			this.csvChargeCode.ReadOnly  = true;
			this.payerRef.ReadOnly			 = true;
			this.chargeDescription.ReadOnly = true;
			this.chargeDate.ReadOnly			= true;
		}


        override public void Populate( DataRow dataRow )
        {
			// Each findColumnName returns an empty string when neither spelling exists in the
			// table.
			SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_PUPIL_REF ), pupilRef );
			SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_PAYER_REF ), payerRef );
			SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_CHARGE_CODE ), csvChargeCode );

			// amt might not be there
			if ( this.findColumnName( dataRow, C_CSV_AMT ).Length > 0 && dataRow[this.findColumnName( dataRow, C_CSV_AMT ) ].ToString().Length > 0 )
			{
				SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_AMT ), amount );
			}
			
			// if date not there then put in todays date
			string dateColumnName = this.findColumnName( dataRow, C_CSV_DATE );
			if( dateColumnName != string.Empty )
			{
				// Writes the current time back into the source DataRow, so the caller's table also
				// changes before chargeDate is bound.
				if( dataRow[ dateColumnName ] == null || dataRow[ dateColumnName ].ToString().Trim().Length <= 0 )
				{
					dataRow[ dateColumnName ] = DateTime.Now;
				}
			}
			SqlBinding.BindAttribute( dataRow, dateColumnName, chargeDate );
            
			SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_DESCRIPTION ), chargeDescription );
			SqlBinding.BindAttribute( dataRow, this.findColumnName( dataRow, C_CSV_ADNO ), admissionNumber );
			
			AbstractAttribute.ClearChangeFlags( this ); // don't want internal attributes flagged changed.
        }


		/// <summary>
		/// Returns the first name in columnNames that exists as a column of the row's table, or an
		/// empty string if none does; for a table with both 'amt' and 'Amount' it returns 'amt'.
		/// </summary>
		private string findColumnName( DataRow row, string[] columnNames )
		{
			string columnName = string.Empty;

			foreach ( string csvChargeCode in columnNames )
			{
				if ( row.Table.Columns[csvChargeCode] != null )
				{
					columnName = csvChargeCode;
					break;
				}
			}

			return columnName;
		}


		/// <summary>
		/// Joins payer ref, pupil ref, charge code, description, date, amount and admission number
		/// with commas, relying on each attribute's ToString; validation uses the result as the
		/// header entry for a line's messages.
		/// </summary>
		public string GetCsvParameters()
		{
			System.Text.StringBuilder sbCsvParams = new System.Text.StringBuilder();

			sbCsvParams.Append( payerRef );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( pupilRef );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( csvChargeCode );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( chargeDescription );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( chargeDate.ToString() );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( amount.ToString() );
			sbCsvParams.Append( ", " );
			sbCsvParams.Append( admissionNumber );

			return sbCsvParams.ToString();
		}


		/// <summary>
		/// Returns the first payer of the assigned student whose PayerRef equals this line's,
		/// ignoring case, or null when the line has no payer ref, no student, no payer list or no
		/// match.
		/// </summary>
		public FinancialRelationshipSummary GetSinglePayerRelationship()
		{
			FinancialRelationshipSummary existingRelationship = null;

			if ( this.PayerRef.Length > 0 && this.ChargeableStudent != null && this.ChargeableStudent.Payers != null )
			{
				foreach ( FinancialRelationshipSummary frs in this.ChargeableStudent.Payers )
				{
					if ( String.Compare( PayerRef, frs.PayerRef, true ) == 0 )
					{
						existingRelationship = frs;
						break;
					}
				}
			}

			return existingRelationship;
		}


		/// <summary>
		/// Appends one data row holding the pupil reference, matching the single column from
		/// GetXmlColumnNamesForFindingPupilReference.
		/// </summary>
		public void GeneratePupilReferenceFindXml( DatabaseXMLParameter xmlParameter )
		{
			xmlParameter.AppendData( new object[] { pupilRef } );
		}


		/// <summary>
		/// Same pattern for the admission number, paired with
		/// GetXmlColumnNamesForFindingAdmissionNumber.
		/// </summary>
		public void GenerateAdmissionNumberFindXml( DatabaseXMLParameter xmlParameter )
		{
			xmlParameter.AppendData( new object[] { admissionNumber } );
		}


		public static string[] GetXmlColumnNamesForFindingPupilReference()
		{
			return new string[] {"pupilRef"};
		}


		public static string[] GetXmlColumnNamesForFindingAdmissionNumber()
		{
			return new string[] {"admissionNumber"};
		}
	}
}
