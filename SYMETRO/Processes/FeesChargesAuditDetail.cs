using System;
using System.Data;
using System.IO;
using System.Collections;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Business Process for Fees ChargesAudit
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class FeesChargesAuditDetail : ProcessBase, IValidateable
	{
		#region Public properties

		public bool GroupOnChargeCode
		{
			get { return groupOnChargeCode.Value; }
		}

		public bool PageBreak
		{
			get { return pageBreak.Value; }
		}

		public bool Summary
		{
			get { return summary.Value; }            
		}

		public FeesBillingTerm Term
		{
			get { return term.Value as FeesBillingTerm; }
		}

		public FeesSortOrderType SortOrder
		{
			get { return sortOrder.Value as FeesSortOrderType; }
		}

		public FeesSortOrderType ThenBy
		{
			get { return thenBy.Value as FeesSortOrderType; }
		}

        public bool SortOrderDirection
		{
            get { return sortOrderDirection.Value; }            
		}

        public bool ThenByDirection
		{
            get { return thenByDirection.Value; }            
		}

        public bool InterimOnly
        {
            get { return interimOnly.Value; }
        }

        public bool IncludeZeroValueCharges
        {
            get { return includeZeroValueCharges.Value; }
        }        

        public FeesChargeCodeSummarys FeesBillAuditCharges
		{
			get { return feesCharges; }
			set { feesCharges = value; }
		}

		public BoolAttribute GroupOnChargeCodeAttribute
		{
			get { return groupOnChargeCode; }
		}

		public BoolAttribute PageBreakAttribute
		{
			get { return pageBreak; }
		}

		public BoolAttribute SummaryAttribute
		{
			get { return summary; }
		}

		public EntityAttribute TermAttribute
		{
			get { return term; }
		}

		public EntityAttribute SortOrderAttribute
		{
			get { return sortOrder; }
		}

		public EntityAttribute ThenByAttribute
		{
			get { return thenBy; }
		}

		public BoolAttribute SortOrderDirectionAttribute
		{
			get { return sortOrderDirection; }
		}

		public BoolAttribute ThenByDirectionAttribute
		{
			get { return thenByDirection; }
		}

        public BoolAttribute InterimOnlyAttribute
        {
            get { return interimOnly; }
        }

        public BoolAttribute IncludeZeroValueChargesAttribute
        {
            get { return includeZeroValueCharges; }
        }
        
		#endregion Public properties
        
		#region Private Members

		private BoolAttribute groupOnChargeCode = new BoolAttribute(InformationDomainEnum.Boolean, false);
		private BoolAttribute pageBreak = new BoolAttribute(InformationDomainEnum.Boolean, false);
		private BoolAttribute summary = new BoolAttribute(InformationDomainEnum.Boolean, false);
		private EntityAttribute term = new EntityAttribute(InformationDomainEnum.EntityID, new AbstractCollectionReference(FeesMiscChargeSheetDetail.GetFeesTerms));
		
		public ValidationErrors Errors = new ValidationErrors();
		public FeesStudentSummarys Students = new FeesStudentSummarys();
		public DataSet DataSetBills = new DataSet();

		private EntityAttribute sortOrder = new EntityAttribute(InformationDomainEnum.Description, 
			new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderBillAudit));
		private EntityAttribute thenBy = new EntityAttribute(InformationDomainEnum.Description, 
			new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderBillAudit));
		private BoolAttribute sortOrderDirection = new BoolAttribute(InformationDomainEnum.Boolean);
		private BoolAttribute thenByDirection = new BoolAttribute(InformationDomainEnum.Boolean);

        private BoolAttribute interimOnly = new BoolAttribute(InformationDomainEnum.Boolean);
        private BoolAttribute includeZeroValueCharges = new BoolAttribute(InformationDomainEnum.Boolean);

		//dataset for the ChargeCodes browse Detail to use
		private FeesChargeCodeSummarys feesCharges = new FeesChargeCodeSummarys();
		#endregion Private Members

		#region Constructors
        /// <summary>
        /// Default Constructor is only available
        /// </summary>
        public FeesChargesAuditDetail()
        {
            GroupCache.Populate();
            LookupCache.Populate();
            FeesCache.Populate();

            // these fields are required
            sortOrder.Required = true;
        }		
		#endregion Constructors

		#region Get Methods
		
        /// <summary>
        /// This method retrieves the fees billing details for the charge line without any bills entities 
        /// </summary>
        [DatabaseCommand("symetro.fees_pix_FeesChargeWithoutBillAudit_GetDetails")]
        public void GetChargeWithoutBillDetails()
        {
            IDbCommand command = base.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            //add all parameters to the command object
            addCommandParameter(command, "@sort_order", SortOrderAttribute);
            addCommandParameter(command, "@then_by", ThenByAttribute);
            // The grouping flag is sent as 1 or 0, while the other flags are passed as bools.
            addCommandParameter(command, "@groupOnChargeCode", (GroupOnChargeCodeAttribute.Value ? 1 : 0));
            addCommandParameter(command, "@sort_order_direction", SortOrderDirection);
            addCommandParameter(command, "@then_by_direction", ThenByDirection);            

            // The student list is sent as XML of IDs only, then reset on the last line. Each call
            // consumes the students added since the previous one.
            addCommandParameter(command, "@student_xml", Students.GetSaveStudentIdOnlyXMLContent());

            addCommandParameter(command, "@interim", InterimOnly);
            addCommandParameter(command, "@includeZeroValueCharges", IncludeZeroValueCharges);            
            
            //get all the selected charge codes as XML
            addCommandParameter(command, "@billAuditSelectedChargeCodeXML", this.GetSaveXMLContentForCharges());

            DataSetBills = Cache.CurrentDatabase.RetrieveDataSet(command);

            Students = new FeesStudentSummarys();           
        }

		/// <summary>
        /// This method retrieves all the charge code available in the database
		/// </summary>
		[DatabaseCommand("symetro.Fees_pix_FeesChargeCodeBrowse_Populate")]
		public void PopulateAllChargeCodes()
		{
			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			// Empty strings and -1 are sent as "match any" values so that every charge code is
			// returned. @onHold is the only filter given a concrete value.
			addCommandParameter (command, "@code", "");
			addCommandParameter (command, "@description", "");
			addCommandParameter (command, "@type", -1);
			addCommandParameter (command, "@calculationMethod", -1);
            addCommandParameter(command, "@onHold", false);
			addCommandParameter (command, "@interim", -1);

            Database db = Cache.CurrentDatabase;
            DataSet ds = db.RetrieveDataSet(command);

            feesCharges = new FeesChargeCodeSummarys();
            // This replaces any charge selection previously assigned through FeesBillAuditCharges.
            feesCharges.Populate(ds.Tables[0]);          
		}
		#endregion Get Methods

		#region Helper functions
        /// <summary>
        /// This method writes the dataset to a the stream writer in CSV format
        /// </summary>
        /// <param name="dt">The DataSet containing the Fees Bill information</param>
        /// <param name="sr">StreamWriter to dump the data in</param>
		public void TableToXSVStream(DataTable dt, StreamWriter sr)
		{
			//set the column captions now
			SetColumnCaptions(dt);

			string delim = ",";
			string apo = "\"";
			string space = " ";

			string ls_chr = "\r\n";
			// Counts the columns ending in "_id" that the header loop skips. The data loop then
			// skips that many leading columns.
			int i = 0;

			// Remove throws if a column is missing, so the procedure's result must contain every
			// column named here. The table is changed in place for the caller.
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
			dt.Columns.Remove("bill_number");

			foreach (DataColumn column in dt.Columns)
			{
                // Only valid if every remaining "_id" column comes first in the table. An "_id"
                // column placed later would leave headers and data out of step.
                if (column.ColumnName.ToLower().EndsWith("_id"))
					{
						i++;
					}
					else
					{
						sr.Write(column.Caption + space + delim);
					}				
			}
			sr.Write(ls_chr);
			string ls_result = "";
			foreach (DataRow dr in dt.Rows)
			{
				for (int li_index = i; li_index < dr.ItemArray.Length; li_index++)
				{
					if (li_index > i)
					{
						sr.Write(delim);
					}
				
					object lo_obj = dr.ItemArray[li_index];

					ls_result = "";
					if (lo_obj is System.DBNull)
					{
						ls_result = space;
					}
					else if (lo_obj is string)
					{
						string ls_temp = (string) lo_obj;

						if (ls_temp.Length == 0)
						{
							ls_temp = space;
						}
						else if (ls_temp.IndexOf("\r\n") >= 0)
						{
							// The line break is reduced to a plain newline, and double quotes
							// become two single quotes. The text is quoted once, below.
							ls_temp = ls_temp.Replace("\r\n", "\n");
							ls_temp = ls_temp.Replace("\"", "''");
						}

                        ls_result = apo + ls_temp + apo;
					}
					else if (lo_obj is System.DateTime)
					{
						DateTime ldt_temp = (DateTime) lo_obj;
						// Only the date part is kept, for example "05 March 2024".
						ls_result = apo + ldt_temp.ToString("dd MMMM yyyy") + apo;
					}
					else
					{
						ls_result =lo_obj.ToString();
					}

					sr.Write(ls_result);
				}
				sr.Write(ls_chr);
			}
		}

        /// <summary>
        /// This method strips off the IDs from the DataSet and return only readable columns
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <returns>DataSet containing only readable content</returns>
		public DataSet TableToXSVStream(DataSet ds)
		{
			DataTable dt = new DataTable();
			ArrayList toremove = new ArrayList();
			// This overwrites the new DataTable made above. The first table of ds is changed in
			// place and ds itself is returned.
			dt = ds.Tables[0];
			//set the column captions now
			SetColumnCaptions(dt);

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
			dt.Columns.Remove("bill_number");

			foreach (DataColumn column in dt.Columns)
			{
				if (column.ColumnName.ToLower().EndsWith("_id"))
				{
					toremove.Add (column.ColumnName);
				}
			}

			foreach (string columnname in toremove)
			{
				dt.Columns.Remove(columnname);
			}

			return ds;
		}

        /// <summary>
        /// Exports a DataSet contents into a CSV file
        /// </summary>
        /// <param name="sr">StreamWriter to dump the data in</param>
        /// <param name="data">DataSet containing all the information</param>
        public void ExportToCSV(StreamWriter sr, DataSet data)
        {            
            // Unlike TableToXSVStream, no columns are removed here, so ID columns are exported
            // too.
            DataTable dt = data.Tables[0];

            //set up the captions
            SetColumnCaptions(dt);

            string delim = ",";
            string apo = "\"";
            string space = " ";
            string ls_chr = "\r\n";
            int i = 0;
            
            //first write the captions
            foreach (DataColumn col in dt.Columns)
            {
                // Each header gets a trailing space and comma, the last one included.
                sr.Write(col.Caption + space + delim);
            }            
            sr.Write(ls_chr);                        
              
            string ls_result = "";
            //now write the data
            foreach (DataRow dr in dt.Rows)
            {
                for (int li_index = i; li_index < dr.ItemArray.Length; li_index++)
                {
                    if (li_index > i)
                    {
                        sr.Write(delim);
                    }

                    object lo_obj = dr.ItemArray[li_index];

                    ls_result = "";
                    //based on the different possible data types do some specific processing
                    if (lo_obj is System.DBNull)
                    {
                        ls_result = space;
                    }
                    else if (lo_obj is string)
                    {
                        string ls_temp = (string)lo_obj;
                        if (ls_temp.Length == 0)
                        {
                            ls_temp = space;
                        }
                        
                        ls_result = apo + ls_temp.Replace(apo, apo + apo) + apo;
                    }
                    else if (lo_obj is System.DateTime)
                    {
                        DateTime ldt_temp = (DateTime)lo_obj;
                        ls_result = apo + ldt_temp.ToString("dd MMMM yyyy") + apo;
                    }
                    else
                    {
                        ls_result = lo_obj.ToString();
                    }
                    //write the resultant string
                    sr.Write(ls_result);
                }
                //finally write a newline char
                sr.Write(ls_chr);                
            }           
        }
        #endregion Helper functions

		#region Column captions
		private void SetColumnCaptions(DataTable dt)
		{
			foreach (DataColumn column in dt.Columns)
			{
				// bill_number is given a caption here, but TableToXSVStream removes that column.
				switch (column.ColumnName.ToLower())
				{
					case "payer_ref":
						column.Caption = "Payer Ref";
						break;
					case "pupil_ref":
						column.Caption = "Pupil Ref.";
						break;
					case "pupil_name":
						column.Caption = "Pupil Name";
						break;
					case "amount":
						column.Caption = "Amount";
						break;
					case "charge_code":
						column.Caption = "Charge Code";
						break;
					case "charge_description":
						column.Caption = "Charge Description";
						break;
					case "bill_number":
						column.Caption = "Bill Number";
						break;
					case "sequence_number":
						column.Caption = "Seq No";
						break;
					case "bill_date":
						column.Caption = "Charge Date";
						break;
					case "gl_code":
						column.Caption = "GL Account";
						break;
					case "gl_description":
						column.Caption = "GL Account Description";
						break;
					case "charge_reference":
						column.Caption = "Charge Ref.";
						break;
					case "vat_amount":
						column.Caption = "Vat Amount";
						break;
					case "interim":
						column.Caption = "Interim";
						break;
					case "batch_number":
						column.Caption = "Batch Number";
						break;
					case "billing_name":
						column.Caption = "Billing Name";
						break;
				}
			}
		}
		#endregion

		#region Charge code XML

		/// <summary>
		/// Method to retrieve array of column names used when building the charge code XML.
		/// </summary>
		/// <returns></returns>
		public static string[] getXmlColumnNameForChargeCodeID()
		{	
			return new string[] {"ID"};
		}

		/// <summary>
		/// Gets the XML values to insert into the database.
		/// </summary>
		/// <returns>XML string.</returns>
		public string GetSaveXMLContentForCharges()
		{
			// object for getting entries for the xml
			DatabaseXMLParameter saveXML = new DatabaseXMLParameter();

			// generate them then
			this.generateXMLForChargeCodes(saveXML, feesCharges);

			// Column names come from FeesBillAuditDetail rather than this class's own matching
			// method. Both must give one name per value appended in generateXMLForChargeCodes.
			return saveXML.XMLContent(FeesBillAuditDetail.getXmlColumnNameForChargeCodeID());
		}

		/// <summary>
		/// Build the XML of charge code IDs ready for passing to the database.
		/// </summary>
		/// <param name="xmlParam">XML parameter object to write to.</param>
		/// <param name="chargeCode">Charge codes to retrieve values from.</param>
		private void generateXMLForChargeCodes(DatabaseXMLParameter xmlParam, FeesChargeCodeSummarys chargeCode)
		{
            //generate XML for the Charges Code Table
			foreach (IIDCodeDescriptionEntity entity in chargeCode.Value)
			{
				// insert each charge code ID
                object[] param = new object[] { entity.ID };
				// Each charge code adds one row holding only its ID. An empty collection yields
				// XML with no rows.
				xmlParam.AppendData(param);
			}

		}
		#endregion

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        #region IValidateable members
		/// <summary>
		/// Checks the entity is valid
		/// </summary>
		/// <returns>True if it is valid else returns false.</returns>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// Checks if any attribute has changed.
		/// </summary>
		/// <returns>True if any attribute has changed else returns false.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		#endregion
	}
}
