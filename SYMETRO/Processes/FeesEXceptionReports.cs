using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    /// <summary>
    /// Process for Fees Exception Reports class is used to handle exception reports
    /// </summary>

    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLIC)]
    public sealed class FeesExceptionReports : ProcessBase
    {
        public FeesExceptionReport exceptionReport;
        private DataSet clearException = new DataSet();

        // **MEMBERS**
        private FeesChargeCodeSummarys duplicateCharges = new FeesChargeCodeSummarys();
        private FeesChargeCodeSummarys withoutCharges = new FeesChargeCodeSummarys();
        private FeesChargeCodeSummarys concessionChargeCodes = new FeesChargeCodeSummarys();
        private List<ConcessionSummary> concessionSummarys = new List<SYMETRO.Entities.ConcessionSummary>();

        //DataColumns
        private const string PAYER_REF = "payer_ref";
        private const string PUPIL_REF = "pupil_ref";
        private const string PUPIL_NAME = "pupil_name";
        private const string YEAR = "year";
        private const string HOUSE = "house";
        private const string FORM = "form";
        private const string BOARDER = "boarder";
        private const string TIER = "tier";
        private const string ACTIVITY = "activity";
        private const string BILL_TOTAL = "bill_total";
        private const string CONCESSION_CODE = "concession_code";
        private const string CHARGE_CODE = "charge_code";
        private const string PER_ALLOCATION = "per_allocation";
        private const string EXCEPTION_TYPE = "exception_type";

        //DataColumns Captions
        private const string PAYER_REF_COL_CAPTION = "Payer Ref";
        private const string PUPIL_REF_COL_CAPTION = "Pupil Ref";
        private const string PUPIL_NAME_COL_CAPTION = "Pupil Name";
        private const string YEAR_COL_CAPTION = "Year Group";
        private const string HOUSE_COL_CAPTION = "House";
        private const string FORM_COL_CAPTION = "Reg Group";
        private const string BOARDER_COL_CAPTION = "Boarder";
        private const string TIER_COL_CAPTION = "Tier";
        private const string ACTIVITY_COL_CAPTION = "Activity";
        private const string BILL_TOTAL_COL_CAPTION = "Bill Total";
        private const string CONCESSION_CODE_COL_CAPTION = "Concession Code";
        private const string CHARGE_CODE_COL_CAPTION = "Charge Code";
        private const string PER_ALLOCATION_COL_CAPTION = "Percentage Allocation";
        private const string EXCEPTION_TYPE_COL_CAPTION = "Exception Details";


        /// <summary>
        /// Constructor to initialise values for the Exception Report class.
        /// </summary>
        public FeesExceptionReports() : base()
        {
            // Must run before any entity is built, since access control needs the class codes the
            // cache loads.
            FeesCache.Populate();   //This call is necessary because the Access control expects Class codes etc
                                    //  that get loaded in the Cache.Populate method and so can only not properly
                                    //  work if the cache is empty.  This is done here since the Database configuration
                                    //  will not load the necessary Cache.Populate method if it is not touched and objects
                                    //  start to create themselves.
            exceptionReport = new SYMETRO.Entities.FeesExceptionReport();
       }

        // **PROPERTIES **

        /// <summary>
        /// Property to get or set the Exception Report object
        /// </summary>
        public FeesExceptionReport ExceptionReport
        {
            get { return exceptionReport; }
            set { exceptionReport = value; }
        }

        /// <summary>
        /// Property to get the data table for Clear Exceptions
        /// </summary>
        public DataSet ClearException
        {
            get { return clearException; }
        }

        /// <summary>
        /// Property to get or set the list of charges which have duplicate exceptions
        /// </summary>
        public FeesChargeCodeSummarys DuplicateCharges
        {
            get { return duplicateCharges; }
            set { duplicateCharges = value; }
        }

        /// <summary>
        /// Property to get or set the list of charges which are flagged as without charges 
        /// </summary>
        public FeesChargeCodeSummarys WithoutCharges
        {
            get { return withoutCharges; }
            set { withoutCharges = value; }
        }

        /// <summary>
        /// Property to get or set the list of concession charges
        /// </summary>
        public FeesChargeCodeSummarys ConcessionChargeCodes
        {
            get { return concessionChargeCodes; }
            set { concessionChargeCodes = value; }
        }

        /// <summary>
        /// Property to get or set the list of concessions
        /// </summary>
        public List<ConcessionSummary> ConcessionSummarys
        {
            get { return concessionSummarys; }
            set { concessionSummarys = value; }
        }

        // **METHODS**

        /// <summary>
        /// Method to identify all students who would not get any bills.
        /// </summary>
        /// <returns>
        /// A dataset with payer reference, pupil reference, pupil names, year, house, boarder, tier, activity,
        /// bill total, concession codes, charge codes, exceptions and percentages of allocation.
        /// </returns>
        [DatabaseCommand("symetro.Fees_pix_FeesExceptionReports_Generate")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataSet Generate()
        {
            // The procedure name comes from this method's DatabaseCommand attribute; NoInlining
            // keeps this method the caller that the attribute is read from.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@duplicateChargeXML", GetSaveXMLContentForDuplicateCharge());
            DatabaseCommandCreator.addCommandParameter(cmd, "@withoutChargeXML", GetSaveXMLContentForWithoutCharge());
            DatabaseCommandCreator.addCommandParameter(cmd, "@exceptionReportXML", exceptionReport.BuildSaveXML());

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            // Students are sent as a list of IDs only.
            ExceptionReport.Students.GenerateXML(xmlParam);
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_xml",
                xmlParam.XMLContent(new string[] { "ID" }));
            // Concessions use the same single ID column name as the charge code lists.
            DatabaseCommandCreator.addCommandParameter(cmd, "@concessionsXML", GetSaveXMLContentForConcessions());
            DatabaseCommandCreator.addCommandParameter(cmd, "@concessionsChargeCodeXML", GetSaveXMLContentForConcessionsChargeCodes());

            
            Database db = Cache.CurrentDatabase;
            // The result is also kept in ClearException for later export.
            clearException = db.RetrieveDataSet(cmd);
            
            return clearException;
        }

        /// <summary>
        /// Method to undo changes to the report
        /// </summary>
        public void Undo()
        {
            exceptionReport.UndoChanges();
        }

        /// <summary>
        /// Method to determine if the report is valid
        /// </summary>
        /// <returns>
        /// True if the report is valid. Otherwise false.
        /// </returns>
        public bool Valid()
        {
            return exceptionReport.Valid();
        }

        /// <summary>
        /// Method to clear the change flags of the report
        /// </summary>
        public void ClearChangeFlags()
        {
            exceptionReport.ClearChangeFlags();
        }

        /// <summary>
        /// Method to determine if the report has been changed.
        /// </summary>
        /// <returns>
        /// True if the report has been changed. Otherwise false.
        /// </returns>
        public bool Changed()
        {
            return exceptionReport.Changed();
        }

        /// <summary>
        /// Method to get XML for duplicate charge
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContentForDuplicateCharge()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            GenerateXMLForChargeCodes(xmlParam, duplicateCharges);
            return xmlParam.XMLContent(getXmlColumnNameForChargeCodeID());
        }

        /// <summary>
        /// Method to get XML for with out charge
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContentForWithoutCharge()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            GenerateXMLForChargeCodes(xmlParam, withoutCharges);
            return xmlParam.XMLContent(getXmlColumnNameForChargeCodeID());
        }

        /// <summary>
        /// Method to get XML for concession Charge Code ID
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContentForConcessionsChargeCodes()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            GenerateXMLForChargeCodes(xmlParam, concessionChargeCodes);
            return xmlParam.XMLContent(getXmlColumnNameForChargeCodeID());
        }

        public void GenerateXMLForConcessions(DatabaseXMLParameter xmlParam)
        {
            foreach (IIDCodeDescriptionEntity IDCodeDesctiptionItem in concessionSummarys)
            {
                xmlParam.AppendData(IDCodeDesctiptionItem.ID);
            }
        }

        public string GetSaveXMLContentForConcessions()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            GenerateXMLForConcessions(xmlParam);
            return xmlParam.XMLContent(getXmlColumnNameForChargeCodeID());
        }


        /// <summary>
        /// Method to Get charge code ID for exception report XML
        /// </summary>
        /// <returns></returns>
        public static string[] getXmlColumnNameForChargeCodeID()
        {
            return new string[] { "ID" };
        }

        /// <summary>
        /// Method to generate XML for exception report charge codes
        /// </summary>
        /// <param name="xmlParam"></param>
        public void GenerateXMLForChargeCodes(DatabaseXMLParameter xmlParam, FeesChargeCodeSummarys chargeCode)
        {
            // Only IDs are sent. An empty list still yields an XML parameter with no rows.
            foreach (IIDCodeDescriptionEntity IDCodeDesctiptionItem in chargeCode.Value)
            {
                xmlParam.AppendData(IDCodeDesctiptionItem.ID);
            }
        }

        private void setColumnCaptions(DataTable dt)
        {
            foreach (DataColumn dc in dt.Columns)
            {
                // Column names are matched in lower case against the lower-case constants, so any
                // name casing from the procedure gets a caption. Unknown columns keep their
                // existing caption.
                switch (dc.ColumnName.ToLower())
                {
                    case PAYER_REF:
                        dc.Caption = PAYER_REF_COL_CAPTION;
                        break;

                    case PUPIL_REF:
                        dc.Caption = PUPIL_REF_COL_CAPTION;
                        break;

                    case PUPIL_NAME:
                        dc.Caption = PUPIL_NAME_COL_CAPTION;
                        break;

                    case YEAR:
                        dc.Caption = YEAR_COL_CAPTION;
                        break;

                    case HOUSE:
                        dc.Caption = HOUSE_COL_CAPTION;
                        break;

                    case FORM:
                        dc.Caption = FORM_COL_CAPTION;
                        break;

                    case BOARDER:
                        dc.Caption = BOARDER_COL_CAPTION;
                        break;

                    case TIER:
                        dc.Caption = TIER_COL_CAPTION;
                        break;

                    case ACTIVITY:
                        dc.Caption = ACTIVITY_COL_CAPTION;
                        break;

                    case BILL_TOTAL:
                        dc.Caption = BILL_TOTAL_COL_CAPTION;
                        break;

                    case CONCESSION_CODE:
                        dc.Caption = CONCESSION_CODE_COL_CAPTION;
                        break;

                    case CHARGE_CODE:
                        dc.Caption = CHARGE_CODE_COL_CAPTION;
                        break;

                    case PER_ALLOCATION:
                        dc.Caption = PER_ALLOCATION_COL_CAPTION;
                        break;

                    case EXCEPTION_TYPE:
                        dc.Caption = EXCEPTION_TYPE_COL_CAPTION;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes comma-separated text using column captions as headers. Captions are set here
        /// first, so the header always uses the friendly names.
        /// </summary>
        public void TableToXSVStream(DataTable dt, StreamWriter sr)
        {
            setColumnCaptions(dt);

            const string ColumnSeparator = ",";
            const string Quote = "\"";
            const string Space = " ";
            const string LineSeparator = "\r\n";

            int StartIndex = 0;

            foreach (DataColumn dc in dt.Columns)
            {
                // Each header cell is followed by a space and comma, so the header ends with a
                // trailing separator while data rows do not. The header therefore has one more
                // field than each row.
                sr.Write(dc.Caption + Space + ColumnSeparator);
            }
            sr.Write(LineSeparator);

            foreach (DataRow dr in dt.Rows)
            {
                for (int j = StartIndex; j < dr.ItemArray.Length; j++)
                {
                    if (j > StartIndex)
                    {
                        // put a comma between the columns
                        sr.Write(ColumnSeparator);
                    }

                    object cellValue = dr.ItemArray[j];
                    string contentToWrite = "";
                    // Nulls and empty strings become a single space so every field is non-empty.
                    if (cellValue is System.DBNull)
                    {
                        // value is NULL
                        contentToWrite = Space;
                    }
                    else if (cellValue is System.String)
                    {
                        // value is string
                        string strToWrite = cellValue.ToString();
                        if (strToWrite.Length == 0)
                        {
                            strToWrite = Space;
                        }
                        // Embedded quotes are doubled, so a value containing quotes or commas
                        // stays in one field.
                        contentToWrite = Quote + strToWrite.Replace(Quote, Quote + Quote) + Quote;
                    }
                    else if (cellValue is System.DateTime)
                    {
                        // value is date
                        DateTime datetime = (System.DateTime)cellValue;
                        // Dates are quoted because the long month format contains spaces, e.g. "05
                        // March 2012".
                        contentToWrite = Quote + datetime.ToString("dd MMMM yyyy") + Quote;
                    }
                    else
                    {
                        // Numbers use the current culture. A decimal comma would split one value
                        // into two fields.
                        contentToWrite = cellValue.ToString();
                    }
                    sr.Write(contentToWrite);
                }
                sr.Write(LineSeparator);
            }
        }
    }
}
