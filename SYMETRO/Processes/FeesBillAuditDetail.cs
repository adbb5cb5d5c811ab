/*
 * Collects the options for a fees bill audit report: term, two sort keys with directions,
 * grouping, interim and zero-value flags, selected charge codes and students. It runs a stored
 * procedure with them and can turn the result into comma-separated text. A caller sets options
 * through the ...Attribute properties and may load every charge code with PopulateAllChargeCodes.
 * It then calls GetBillDetails, which stores the result in DataSetBills and empties Students.
 * TableToXSVStream and ExportToCSV relabel columns through setColumnCaptions; the first overload
 * strips columns, the second strips them and writes rows, and ExportToCSV writes every column.
 * Valid and Changed pass this object to AbstractAttribute.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary> 
	/// Process for the Fees Bill Audit screen.                                     
	/// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.PDF)]
	public sealed class FeesBillAuditDetail : ProcessBase, IValidateable
	{
		#region Declarations
		/// <summary>
		/// Display names for audit-log columns, paired by name with the database column constants
		/// below.
		/// </summary>
		private const string SCREEN_NAME_COL = "Screen Name";
		private const string DESCRIPTION_COL = "Description";
		private const string FIELD_NAME_COL = "Field Name";
		private const string OLD_VALUE_COL = "Old Value";
		private const string NEW_VALUE_COL = "New Value";
		private const string CHANGED_BY_COL = "Changed By";
		private const string CHANGED_DATE_COL = "Changed Date";
		private const string ACTION_COL = "Action";

		/// <summary>
		/// Database column names; each matches the caption constant of the same stem, for example
		/// field_old_value with "Old Value".
		/// </summary>
		private const string SCREEN_NAME = "description";
		private const string DESCRIPTION = "fielddescription";
		private const string FIELD_NAME = "field_name";
		private const string OLD_VALUE = "field_old_value";
		private const string NEW_VALUE = "field_new_value";
		private const string CHANGED_BY = "user_name";
		private const string CHANGED_DATE = "log_date";
		private const string ACTION = "action";

		/// <summary>
		/// This is 'chargeCodeOnChargeCode'.
		/// </summary>
		private BoolAttribute groupOnChargeCode = new BoolAttribute(InformationDomainEnum.DataLoad, false);

		/// <summary>
		/// This is 'newPageBreakOnChargeCode'.
		/// </summary>
		private BoolAttribute pageBreak = new BoolAttribute(InformationDomainEnum.DataLoad, false);

		/// <summary>
		/// This is 'displaySummaryInformation'.
		/// </summary>
		private BoolAttribute summary = new BoolAttribute(InformationDomainEnum.DataLoad, false);


		/// <summary>
		/// This is fee's 'term'.
		/// </summary>
		private EntityAttribute term = new EntityAttribute(InformationDomainEnum.DataLoad, new AbstractCollectionReference(FeesMiscChargeSheetDetail.GetFeesTerms));

		

		/// <summary>
		/// Public fields: callers read and replace these directly rather than through attributes.
		/// </summary>
		public ValidationErrors Errors = new ValidationErrors();

		public FeesStudentSummarys Students = new FeesStudentSummarys();

		/// <summary>
		/// Replaced by each GetBillDetails call with the procedure's full result set.
		/// </summary>
		public DataSet DataSetBills = new DataSet();

		/// <summary>
		/// Both sort keys take their choices from the same GetSortOrderBillAudit list; only
		/// sortOrder is marked Required in the constructor.
		/// </summary>
		private EntityAttribute sortOrder = new EntityAttribute(InformationDomainEnum.DataLoad, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderBillAudit));
		private EntityAttribute thenBy = new EntityAttribute(InformationDomainEnum.DataLoad, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderBillAudit));

		private BoolAttribute sortOrderDirection = new BoolAttribute(InformationDomainEnum.DataLoad);
		private BoolAttribute thenByDirection = new BoolAttribute(InformationDomainEnum.DataLoad);
        /// <summary>
        /// Holds whether interim bill has been checked
        /// </summary>
        private BoolAttribute interimOnly = new BoolAttribute(InformationDomainEnum.DataLoad);
        /// <summary>
        /// Holds if zero value bills should be included in the report.
        /// </summary>
        private BoolAttribute includeZeroValueCharges = new BoolAttribute(InformationDomainEnum.DataLoad);

		private FeesChargeCodeSummarys feesCharges = new FeesChargeCodeSummarys();

		#endregion

		#region Public Properties

		public bool GroupOnChargeCode
		{
			get
			{
				return groupOnChargeCode.Value;
			}			
		}

		/// <summary>
		/// PageBreak and Summary are exposed here but are not sent to the procedure by
		/// GetBillDetails.
		/// </summary>
		public bool PageBreak
		{
			get
			{
				return pageBreak.Value;
			}			
		}

		public bool Summary
		{
			get
			{
				return summary.Value;
			}			
		}

		public FeesBillingTerm Term
		{
			get
			{
				// The "as" cast yields null when no term is chosen or the value is another type.
				return term.Value as FeesBillingTerm;
			}			
		}
		public FeesSortOrderType SortOrder
		{
			get
			{
				return sortOrder.Value as FeesSortOrderType;
			}			
		}

		public FeesSortOrderType ThenBy
		{
			get
			{
				return thenBy.Value as  FeesSortOrderType;
			}			
		}

		public bool SortOrderDirection
		{
			get
			{
				return sortOrderDirection.Value;
			}			
		}

		public bool ThenByDirection
		{
			get
			{
				return thenByDirection.Value;
			}			
		}
        /// <summary>
        /// Holds whether interim bill has been checked
        /// </summary>
        public bool InterimOnly
        {
            get
            {
                return interimOnly.Value;
            }
        }
        
        public bool IncludeZeroValueCharges
        {
            get
            {
                return includeZeroValueCharges.Value;
            }
        }
        
        /// <summary>
		/// Gets and sets the charge codes used by the bill audit.
		/// </summary>
		public FeesChargeCodeSummarys FeesBillAuditCharges
		{
			get
			{
				return feesCharges;
			}
			set
			{
				feesCharges = value;
			}
		}			
		#endregion			

		#region Public attribute properties.
		public BoolAttribute GroupOnChargeCodeAttribute
		{
			get
			{
				return groupOnChargeCode;
			}			
		}

		public BoolAttribute PageBreakAttribute
		{
			get
			{
				return pageBreak;
			}			
		}

		public BoolAttribute SummaryAttribute
		{
			get
			{
				return summary;
			}			
		}

		public EntityAttribute TermAttribute
		{
			get
			{
				return term;
			}			
		}
		public EntityAttribute SortOrderAttribute
		{
			get
			{
				return sortOrder;
			}			
		}

		public EntityAttribute ThenByAttribute
		{
			get
			{
				return thenBy;
			}			
		}

		public BoolAttribute SortOrderDirectionAttribute
		{
			get
			{
				return sortOrderDirection;
			}			
		}

		public BoolAttribute ThenByDirectionAttribute
		{
			get  
			{
				return thenByDirection;
			}			
		}


        public BoolAttribute InterimOnlyAttribute
        {
            get
            {
                return interimOnly;
            }
        }

        public BoolAttribute IncludeZeroValueChargesAttribute
        {
            get
            {
                return includeZeroValueCharges;
            }
        }
        #endregion
		#region Constructors
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesBillAuditDetail()
		{
			// The caches are filled before any attribute lookup runs, and term and sortOrder are
			// flagged Required while every other option stays optional.
			GroupCache.Populate();
			LookupCache.Populate();
            FeesCache.Populate();
			term.Required = true;
			sortOrder.Required = true;

        }
		#endregion
		#region Database Methods

		[DatabaseCommandAttribute("symetro.fees_pix_FeesBillAuditDetail_GetBillDetails")]
        public void GetBillDetails()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@termID", TermAttribute);
			DatabaseCommandCreator.addCommandParameter(cmd, "@sort_order", this.SortOrderAttribute);
			DatabaseCommandCreator.addCommandParameter(cmd, "@then_by", this.ThenByAttribute);
			// The grouping flag is sent as the integer 1 or 0, while the other flags below go in
			// as bools.
			DatabaseCommandCreator.addCommandParameter(cmd, "@groupOnChargeCode", this.GroupOnChargeCodeAttribute.Value?1:0);
			DatabaseCommandCreator.addCommandParameter(cmd, "@sort_order_direction", SortOrderDirection);
			DatabaseCommandCreator.addCommandParameter(cmd, "@then_by_direction", ThenByDirection);
			// Only student IDs are serialized here, not the full student save content.
			DatabaseCommandCreator.addCommandParameter(cmd, "@student_xml", Students.GetSaveStudentIdOnlyXMLContent());
            DatabaseCommandCreator.addCommandParameter(cmd, "@interim", InterimOnly);
            DatabaseCommandCreator.addCommandParameter(cmd, "@includeZeroValueCharges", IncludeZeroValueCharges);
            // The charge-code XML is built from feesCharges at call time, so changes to
            // FeesBillAuditCharges before this call are included.
            DatabaseCommandCreator.addCommandParameter(cmd, "@billAuditSelectedChargeCodeXML", GetSaveXMLContentForCharges());
            
			Database database = Cache.CurrentDatabase;

			DataSetBills = database.RetrieveDataSet(cmd);

			// Students is emptied after the query, so a second call sends an empty student list
			// unless Students is assigned again.
			this.Students = new FeesStudentSummarys();
			
        }

         /// <summary>
		/// gets all the charge codes from the Database.
		/// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesChargeCodeBrowse_Populate")] 
		public void PopulateAllChargeCodes()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;
			// The filter values are fixed here, so every call asks for the same list.
			DatabaseCommandCreator.addCommandParameter(cmd, "@code", "");
			DatabaseCommandCreator.addCommandParameter(cmd, "@description", "");
			DatabaseCommandCreator.addCommandParameter(cmd, "@type", -1);
			DatabaseCommandCreator.addCommandParameter(cmd, "@calculationMethod", -1);
			DatabaseCommandCreator.addCommandParameter(cmd, "@onHold", false);
			DatabaseCommandCreator.addCommandParameter(cmd, "@interim", -1);

			Database database = Cache.CurrentDatabase;

			DataSet data = database.RetrieveDataSet(cmd);

			// The collection is replaced rather than appended to, so any earlier charge-code
			// selection is dropped.
			this.feesCharges = new FeesChargeCodeSummarys();
			this.feesCharges.Populate(data.Tables[0]);
		}


		/// <summary>
		/// Works on the first table in place and returns the same DataSet; captions are set before
		/// the named columns are removed, and Columns.Remove throws ArgumentException if any named
		/// column is absent.
		/// </summary>
		public DataSet TableToXSVStream(DataSet ds)
		{
			DataTable dt = ds.Tables[0];
			// Names are gathered first and removed in a second loop, because removing a column
			// while enumerating dt.Columns would throw InvalidOperationException.
			ArrayList deleteColumns = new ArrayList();
			this.setColumnCaptions(dt);
//Have identified columns to remove.
			dt.Columns.Remove("payer_id");
			dt.Columns.Remove("billable_person_id");
			dt.Columns.Remove("payer_payfor_link_id");
			dt.Columns.Remove("surname");
			dt.Columns.Remove("forename");
			dt.Columns.Remove("reggroup");
			dt.Columns.Remove("yeargroup");
			dt.Columns.Remove("house");
			dt.Columns.Remove("boarder");
			dt.Columns.Remove("tier");
			dt.Columns.Remove("paymentType");
			dt.Columns.Remove("payer_name");
			dt.Columns.Remove("charge_bill_line_id");
			dt.Columns.Remove("charge_code_id");
			dt.Columns.Remove("charge_code_type");
			dt.Columns.Remove("contact_status");
			dt.Columns.Remove("total_wording");
			dt.Columns.Remove("order_by_seq_no");

//Remove integral key fields, with name "*_id"
			foreach(DataColumn column in dt.Columns)
			{
				// ToLower makes the match case-insensitive, so both "batch_id" and "Batch_ID" are
				// removed.
				if (column.ColumnName.ToLower().EndsWith("_id")) deleteColumns.Add(column.ColumnName);
			}
			foreach(string column in deleteColumns)
			{
				dt.Columns.Remove(column);
			}

			return ds;
		}

		/// <summary>
		/// Also removes the listed columns from the caller's table before writing, so dt is changed
		/// by this call.
		/// </summary>
		public void TableToXSVStream(DataTable dt, StreamWriter sr)
		{
			this.setColumnCaptions(dt);

			string columnDelimit = ",";
			string quote = "\"";
			string space = " ";
			string rowDelimit = "\r\n";
			// columnStart counts the columns ending in _id; each row then skips that many leading
			// cells, so with columns [a_id, b_id, x, y] it is 2 and rows write only x and y.
			int columnStart = 0;

//Have identified columns to remove.
			dt.Columns.Remove("payer_id");
			dt.Columns.Remove("billable_person_id");
			dt.Columns.Remove("payer_payfor_link_id");
			dt.Columns.Remove("surname");
			dt.Columns.Remove("forename");
			dt.Columns.Remove("reggroup");
			dt.Columns.Remove("yeargroup");
			dt.Columns.Remove("house");
			dt.Columns.Remove("boarder");
			dt.Columns.Remove("tier");
			dt.Columns.Remove("paymentType");
			dt.Columns.Remove("payer_name");
			dt.Columns.Remove("charge_bill_line_id");
			dt.Columns.Remove("charge_code_id");
			dt.Columns.Remove("charge_code_type");
			dt.Columns.Remove("contact_status");
			dt.Columns.Remove("total_wording");
			dt.Columns.Remove("order_by_seq_no");

//Skip integral key fields, with name "*_id"
			foreach(DataColumn column in dt.Columns)
			{
				if (column.ColumnName.ToLower().EndsWith("_id"))
                {
                    columnStart +=1;
                    continue;
				}
				// Each header caption gets a space and a comma after it, so the header line ends
				// in a comma while data rows do not.
				sr.Write(column.Caption + space + columnDelimit);
			}
			sr.Write(rowDelimit);

			foreach(DataRow row in dt.Rows)
			{
				for(int i=columnStart; i<row.ItemArray.Length; i++)
				{
					// A comma goes before every cell except the first written one.
					if (i>columnStart) sr.Write(columnDelimit);
					object cell = row.ItemArray[i];
					string write="";
					// Nulls become a single unquoted space, while empty strings become a quoted
					// space.
					if (cell is System.DBNull)
						write=space;
					else if (cell is string)
					{
						string text=cell.ToString();
						if (text.Length==0)
							text=space;
						else if (text.IndexOf("\r\n")>=0)
						{
							// After this step the only \r\n sequences in the output are the row
							// delimiters; strings without \r\n keep their text, quotes included,
							// unchanged.
							text=text.Replace("\r\n", "\n");
							// Embedded double quotes become two single quotes, and the text is
							// then wrapped in quotes once by the outer quoting.
							text=text.Replace("\"", "''");
						}
						write=quote+text+quote;
					}
					else if (cell is DateTime)
					{
						DateTime dateTime=(DateTime)cell;
						// Dates are quoted as day, full month name and four-digit year, with the
						// month name from the current culture.
						write=quote+dateTime.ToString("dd MMMM yyyy")+quote;
					}
					else
						write=cell.ToString();
					// Numbers and other values fell through to ToString, written unquoted and
					// formatted by the current culture.
					sr.Write(write);
				}
				sr.Write(rowDelimit);
			}
		}

		/// <summary>
		/// Unlike the overload above, no columns are removed: every column appears in the header
		/// and every cell is written.
		/// </summary>
		public void ExportToCSV(StreamWriter sr, DataSet data)
		{
			DataTable dt = data.Tables[0];
			this.setColumnCaptions(dt);

			string columnDelimit = ",";
			string quote = "\"";
			string space = " ";
			string rowDelimit = "\r\n";
			// columnStart stays 0 here, so the row loop covers all cells.
			int columnStart = 0;

			foreach(DataColumn column in dt.Columns)
			{
					// As in the other writer, each caption is followed by a space and a comma,
					// leaving a trailing comma on the header.
					sr.Write(column.Caption + space + columnDelimit);
			}
			sr.Write(rowDelimit);

			foreach(DataRow row in dt.Rows)
			{
				for(int i=columnStart; i<row.ItemArray.Length; i++)
				{
					if (i>columnStart) sr.Write(columnDelimit);

					object cell = row.ItemArray[i];
					string write="";
					if (cell is System.DBNull)
						write=space;
					else if (cell is string)
					{
						string text=cell.ToString();
						if (text.Length==0)
							text=space;
						// Strings are quoted as-is; embedded line breaks and quotes are not
						// rewritten here.
						write=quote+text+quote;
					}
					else if (cell is DateTime)
					{
						DateTime dateTime=(DateTime)cell;
						write=quote+dateTime.ToString("dd MMMM yyyy")+quote;
					}
					else
						write=cell.ToString();
					sr.Write(write);
				}		
 				sr.Write(rowDelimit);
			}
		}

		/// <summary>
		/// Matches lower-cased column names to display captions; columns not listed keep
		/// DataColumn's default caption, which is the column name.
		/// </summary>
		private void setColumnCaptions(DataTable dt)
		{
			foreach(DataColumn column in dt.Columns)
			{
				switch (column.ColumnName.ToLower())
				{
					case "payer_ref":
						column.Caption="Payer Ref.";
						break;
					case "pupil_ref":
						column.Caption="Pupil Ref.";
						break;
					case "pupil_name":
						column.Caption="Pupil Name";
						break;
					case "amount":
						column.Caption="Amount";
						break;
					case "charge_code":
						column.Caption="Charge Code";
						break;
					case "charge_description":
						column.Caption="Charge Description";
						break;
					case "bill_number":
						column.Caption="Bill Number";
						break;
					case "sequence_number":
						column.Caption="Seq No";
						break;
					case "bill_date":
						column.Caption="Bill Date";
						break;
					case "gl_code":
						column.Caption="GL Account";
						break;
					case "gl_description":
						column.Caption="GL Account Description";
						break;
					case "charge_reference": 
						column.Caption="Charge Ref.";
						break;
					case "vat_amount":
						column.Caption="Vat Amount";
						break;
					case "interim":
						column.Caption="Interim";
						break;
					case "batch_number":
						column.Caption="Batch Number";
						break;
					case "billing_name":
						column.Caption="Billing Name";
						break;
				}	
			}
		}
		#endregion
		#region Persisting Methods

		/// <summary>
		/// The XML built for charge codes has this single "ID" column.
		/// </summary>
		public static string[] getXmlColumnNameForChargeCodeID()
		{
            return new string[] {"ID"};
		}

		/// <summary>
		/// One row per charge code, each holding only its ID, in the order of feesCharges.
		/// </summary>
		public string GetSaveXMLContentForCharges()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			generateXMLForChargeCodes(xmlParam, this.feesCharges);

			return xmlParam.XMLContent(FeesBillAuditDetail.getXmlColumnNameForChargeCodeID());
		}

		private void generateXMLForChargeCodes(DatabaseXMLParameter xmlParam, FeesChargeCodeSummarys chargeCode)
		{
			// Each element of chargeCode.Value is cast to IIDCodeDescriptionEntity by the foreach,
			// so any other element type throws InvalidCastException.
			foreach (IIDCodeDescriptionEntity summary in chargeCode.Value)
			{
                xmlParam.AppendData(new object[] { summary.ID });
			}
		}

		#endregion Persisting methods

        #region IDataPersistent members
		/// <summary>
		/// Clear all attributes changed flags.
		/// </summary>
        public void ClearChangeFlags()
        {
			// Clears the ten attribute flags only; Students, DataSetBills and feesCharges are not
			// attributes and are left as they are.
			groupOnChargeCode.ClearChangeFlag();
			pageBreak.ClearChangeFlag();
			summary.ClearChangeFlag();
			term.ClearChangeFlag();
			sortOrder.ClearChangeFlag();
			thenBy.ClearChangeFlag();
			sortOrderDirection.ClearChangeFlag();
			thenByDirection.ClearChangeFlag();
			interimOnly.ClearChangeFlag();
			includeZeroValueCharges.ClearChangeFlag();
        }
        #endregion IDataPersistent members
        #region IValidateable Members
		/// <summary>
		/// Checks that all the attributes are valid.
		/// </summary>
		public bool Valid()
		{
			// Validity is decided by AbstractAttribute.Valid over this object, so the Required
			// flags set in the constructor are part of the attribute state it sees.
			return SYMETRO.Entities.AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// Returns true if any single attribute has changed.
		/// </summary>
		/// <returns></returns>
		public bool Changed() 
		{ 
			return SYMETRO.Entities.AbstractAttribute.Changed(this);
        }
		#endregion IValidateable Members
    }
}
