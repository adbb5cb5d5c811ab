/*
 * Collection of import lines that are loaded from a table, matched to students and charge codes,
 * then validated, with failing lines removed. Validate relies on AssignChargeableStudents and
 * AssignChargeCodes having run first, because a line with no student or charge code fails.
 * validateLine also writes the CSV description and amount onto each line's charge code.
 * GetPupilRefXml and GetAdmissionNoXml gather the distinct references used to look students up.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeImportLines : ListAttribute
	{
		/// <summary>
		/// Calculation method codes used by validateLine's switch, which compares them exactly and
		/// case-sensitively.
		/// </summary>
		const string C_FIXED_AMOUNT = "FA";
		const string C_VARIABLE_AMOUNT = "VA";
		const string C_FIXED_PERCENTAGE = "FP";
		const string C_VARIABLE_PERCENTAGE = "VP";

		public FeesChargeImportLines() : base( InformationDomainEnum.Undefined ) {}


		public FeesChargeImportLines( DataTable dataTable ) : base( InformationDomainEnum.Undefined )
		{
			Populate( dataTable );
		}


		public void Populate( DataTable dataTable )
		{
			// Clears first, so repopulating replaces rather than appends.
			Value.Clear();

			foreach ( DataRow row in dataTable.Rows )
				Value.Add( new FeesChargeImportLine( row ) );
		}

		/// <summary>
		/// For each line, takes the first student in list order whose pupil ref matches or, failing
		/// that, whose admission number matches, ignoring case and empty values. Both tests run per
		/// student, so an earlier student matching on admission number wins over a later one
		/// matching on pupil ref. Unmatched lines keep their current student.
		/// </summary>
		public void AssignChargeableStudents( FeesChargeableStudents students )
		{
			foreach ( FeesChargeImportLine importLine in Value )
			{
				foreach ( FeesChargeableStudent student in students.Value )
				{
					if ( String.Compare( student.PupilRef, importLine.PupilRef, StringComparison.OrdinalIgnoreCase ) == 0 &&
						student.PupilRef != "" && importLine.PupilRef != "" )
					{
						importLine.ChargeableStudent = student;
						break;
					}
					else if ( String.Compare( student.AdmissionNumber, importLine.AdmissionNumber, StringComparison.OrdinalIgnoreCase ) == 0 &&
						student.AdmissionNumber != "" && importLine.AdmissionNumber != "" )
					{
						importLine.ChargeableStudent = student;
						break;
					}
				}
			}
		}


		/// <summary>
		/// Gives each line a new ChargeCode filled by Assign from the first code equal to the
		/// line's CSV code, ignoring case; validateLine later writes onto that per-line instance.
		/// </summary>
		public void AssignChargeCodes( ChargeCodes codes )
		{
			foreach ( FeesChargeImportLine importLine in Value )
			{
				foreach ( ChargeCode code in codes )
				{
					if ( String.Compare( code.CodeAttribute.Value, importLine.CsvChargeCode, true ) == 0 )
					{
						importLine.ChargeCode = new ChargeCode();
						importLine.ChargeCode.Assign( code );
						break;
					}
				}
			}
		}


		/// <summary>
		/// Removes each failing line and restarts the scan at the removed index. With lines A, B
		/// and C where B fails, B is removed, validLines becomes 1 and the scan resumes at C, so
		/// each line is checked once. Returns every message gathered.
		/// </summary>
		public ArrayList Validate()
		{
			ArrayList errorList = new ArrayList();

			bool validationPassed = false;
			int validLines = 0;

			do
			{
				validationPassed = true;

				for ( int i = validLines; i < Value.Count; i++ )
				{
					FeesChargeImportLine importLine = (FeesChargeImportLine)Value[i];

					bool validated = validateLine( importLine, ref errorList );
					if ( !validated )
					{
						validLines = i;
						validationPassed = false;
						Value.Remove( importLine );
						break;
					}
				}
			} while ( !validationPassed );

			return errorList;
		}


		/// <summary>
		/// Runs every check instead of stopping at the first failure, so one line can add several
		/// messages after its header entry; returns false if any check fails or an exception is
		/// caught.
		/// </summary>
		private bool validateLine( FeesChargeImportLine line, ref ArrayList errorList )
		{
			bool valid = true;
			errorList.Add( "Import Line --> " + line.GetCsvParameters() );

			try
			{
				if ( line.ChargeableStudent == null )
				{
					valid = false;
					errorList.Add( "No chargeable student reference found for this import line." );
				}
				else
				{
					// Both refs must be non-empty for a mismatch to count, so a line matched by
					// admission number with no pupil ref is not rejected here.
					if ( line.PupilRef != "" && line.ChargeableStudent.PupilRef != "" &&
						String.Compare( line.PupilRef, line.ChargeableStudent.PupilRef, true ) != 0 )
					{
						valid = false;
						errorList.Add( "Chargeable student for this import line is not same as 'Chargeable Student Object'." );
					}

					if ( line.AdmissionNumber != "" && line.ChargeableStudent.AdmissionNumber != "" &&
						String.Compare( line.AdmissionNumber, line.ChargeableStudent.AdmissionNumber, true ) != 0 )
					{
						valid = false;
						errorList.Add( "Chargeable student for this import line is not same as 'Chargeable Student Object'." );
					}

					if ( line.ChargeableStudent.Payers == null )
					{
						valid = false;
						errorList.Add( "Setup error: no 'Pupil Payers' objects has been loaded or found for this import line." );
					}
					else if ( line.ChargeableStudent.Payers.Count == 0 )
					{
						valid = false;
						errorList.Add( "Setup error: no 'Pupil Payer' exists for this import line." );
					}

					if ( line.PayerRef.Length > 0 && line.GetSinglePayerRelationship() == null )
					{
						valid = false;
						errorList.Add( "Specified 'Pupil Payer' relationship does not exist." );
					}

					// Asks the student's payers whether their percentage allocation suits this
					// charge code type, reporting the current total on failure.
					if ( line.ChargeCode != null && line.ChargeableStudent.Payers != null && line.ChargeCode.TypeAttribute != null )
					{
						if ( !line.ChargeableStudent.Payers.PercentageAllocationValid( line.ChargeCode.TypeAttribute.Value.Code ) )
						{
							valid = false;
							string percentage = line.ChargeableStudent.Payers.PercentageAllocation( line.ChargeCode.TypeAttribute.Value.Code ).ToString();
							errorList.Add( "Percentage allocation invalid. Total is " + percentage + "." );
						}
					}
				}

				if ( line.ChargeCode == null )
				{
					valid = false;
					errorList.Add( "No charge code in import line." );
				}
				else
				{
					if ( line.ChargeCode.DescriptionAttribute == null )
					{
						valid = false;
						errorList.Add( "Setup error: charge code has no description attribute." );
					}
					else if ( line.ChargeDescription.Length > 0 )
					{
						line.ChargeCode.DescriptionAttribute.Value = line.ChargeDescription;
					}

					if ( line.ChargeCode.CodeAttribute == null )
					{
						valid = false;
						errorList.Add( "Setup error: charge code has no code attribute." );
					}
					else if ( String.Compare( line.CsvChargeCode, line.ChargeCode.CodeAttribute.Value, true ) != 0 )
					{
						valid = false;
						errorList.Add( "No import line charge code for this line." );
					}

					if ( line.ChargeCode.Type == null )
					{
						valid = false;
						errorList.Add( "Setup error: internal charge code has no associated type." );
					}

					if ( line.ChargeCode.Type != null )
					{
						if ( String.Compare( line.ChargeCode.Type.CodeAttribute.Value, "FEE", true ) == 0 && line.Amount < 0.0 )
						{
							valid = false;
							errorList.Add( "Charge code type of 'FEE' and negative amount is invalid." );
						}
						if ( String.Compare( line.ChargeCode.Type.CodeAttribute.Value, "ME", true ) == 0 )
						{
							valid = false;
							errorList.Add( "Charge code type of 'Multiple entry' is invalid." );
						}
						// Applies to every charge type, so a negative FEE amount gets this message
						// as well as the one above.
						if ( line.Amount < 0.0 )
						{
							valid = false;
							errorList.Add( "Negative amount is invalid." );
						}
						if ( line.ChargeCode.Type.ActiveAttribute == null )
						{
							valid = false;
							errorList.Add( "Setup error: internal charge code type has no associated active attribute." );
						}
						else if ( !line.ChargeCode.Type.ActiveAttribute.Value )
						{
							valid = false;
							errorList.Add( "This Charge code is not active." );
						}

						if ( line.ChargeCode.OnHold )
						{
							valid = false;
							errorList.Add( "This Charge code is on hold." );
						}
					}

					// A null CalculationMethodAttribute throws NullReferenceException, reported
					// below as a mandatory error; codes other than the four constants skip the
					// switch.
					string csvCalculationMethod = line.ChargeCode.CalculationMethodAttribute.Value.Code;
					switch ( csvCalculationMethod )
					{
						case C_FIXED_AMOUNT:
							// A mismatch adds messages but leaves valid unchanged, so for a
							// passing line the final RemoveAt drops the trailing blank instead of
							// the header, leaving the header and the mismatch message in the list.
							if ( line.ChargeCode.StandardAmount != line.Amount )
							{
								errorList.Add( "Charge code method is 'Fixed Amount', but the amount in import line is different than the Fixed Amount of " + line.ChargeCode.StandardAmount + "." );
								errorList.Add( "" );
							}
							break;
						case C_VARIABLE_AMOUNT:
							// A positive amount becomes the standard amount; zero keeps the
							// existing standard amount unless that is also zero, which fails. For
							// example, amount 0 with standard 15 passes with StandardAmount 15.
							if ( line.Amount > 0.0 )
							{
								line.ChargeCode.StandardAmount = line.Amount;
							}
							else if ( line.Amount == 0.0 && line.ChargeCode.StandardAmount == 0.0 )
							{
								valid = false;
								errorList.Add( "Charge code method is 'Variable Amount', but it has no standard amount, and no amount specified in import line." );
							}
							break;
						case C_VARIABLE_PERCENTAGE:
							// Amounts from 0 to 100 inclusive are accepted and stored as the
							// standard amount.
							if ( line.Amount < 0.0 || line.Amount > 100.0 )
							{
								valid = false;
								errorList.Add( "Error: Calculation method is 'Variable Percentage', and thus amount can't be more than 100%, nor less than 0." );
							}
							else
							{
								line.ChargeCode.StandardAmount = line.Amount;
							}
							break;
						// Fixed percentage errors add messages and set valid to false.
						case C_FIXED_PERCENTAGE:
							bool errorsFound = false;

							if ( line.Amount < 0.0 || line.Amount > 100.0 )
							{
								errorList.Add( "Error: Calculation method is 'Fixed Percentage', and thus amount can't be more than 100%, nor less than 0." );
								errorsFound = true;
							}

							// Counts associations whose Percentage exactly equals the amount; with
							// associations 25 and 75, amount 25 gives found 1 and passes, while
							// amount 30 gives 0 and fails.
							int found = 0;
							foreach ( ChargeCodeAssociation association in line.ChargeCode.Associations )
							{
								if ( association.Percentage == line.Amount )
								{
									found++;
								}
							}
							if ( found == 0 )
							{
								errorList.Add( "This charge code is 'Fixed Percentage', but the amount in the import line is not the same as this charge percentage" );
								errorsFound = true;
							}

							if ( errorsFound )
							{
								valid = false;
								errorList.Add( "" );
							}

							break;
					}
				}
			}
			catch ( System.NullReferenceException nullException )
			{
				valid = false;
				errorList.Add( "Mandatory error on import line. Message: " + nullException.Message );
			}
			catch ( Exception exc )
			{
				valid = false;
				errorList.Add( "Unexpected error on import line. Message: " + exc.Message );
			}

			// Drops the last entry, which in the usual passing case is the header, so lines that
			// pass leave nothing behind.
			if ( valid )
				errorList.RemoveAt( errorList.Count - 1 );

			return valid;
		}


		/// <summary>
		/// Builds one XML row per distinct non-empty pupil ref; the Hashtable uses case-sensitive
		/// string keys, so 'AB1' and 'ab1' both appear.
		/// </summary>
		public string GetPupilRefXml()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			Hashtable htPupilRef = new Hashtable();

			foreach ( FeesChargeImportLine importLine in Value )
			{
				if ( importLine.PupilRef.Length > 0 && !htPupilRef.Contains( importLine.PupilRef ) )
				{
					importLine.GeneratePupilReferenceFindXml( xmlParameter );
					htPupilRef.Add( importLine.PupilRef, importLine.PupilRef );
				}
			}

			return xmlParameter.XMLContent( FeesChargeImportLine.GetXmlColumnNamesForFindingPupilReference() );
		}


		/// <summary>
		/// Same as GetPupilRefXml but for admission numbers, taken only from lines without a pupil
		/// ref, since those can match a student only by admission number.
		/// </summary>
		public string GetAdmissionNoXml()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			Hashtable htAdmissionNo = new Hashtable();

			foreach ( FeesChargeImportLine importLine in Value )
			{
				if ( importLine.AdmissionNumber.Length > 0 && !htAdmissionNo.Contains( importLine.AdmissionNumber ) && importLine.PupilRef.Length == 0 )
				{
					importLine.GenerateAdmissionNumberFindXml( xmlParameter );
					htAdmissionNo.Add( importLine.AdmissionNumber, importLine.AdmissionNumber );
				}
			}

			return xmlParameter.XMLContent( FeesChargeImportLine.GetXmlColumnNamesForFindingAdmissionNumber() );
		}


		protected override IList createEmptyList()
		{
			return( new ArrayList() );
		}
	}
}
