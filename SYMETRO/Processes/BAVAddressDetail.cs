#region Using
using System;
using System.Xml.Xsl;
using System.IO;
using System.Data;
using System.Xml;
using System.Reflection;

using SYMETRO.Entities;
using SYMETRO.XMLServices;

#endregion
namespace SYMETRO.Processes
{
	/// <summary>
    /// Retrieve / maintain a BAV Batch record.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class BAVAddressDetail : ProcessBase, IXmlReport
	{
        /// <summary>
        /// Stored Procs
        /// </summary>
        private const string PROC_LOAD_BAV_DATA = "symetro.bav_pix_Detail_PopulateAddresses";
        private const string PROC_SAVE_BAV_DATA = "symetro.bav_pix_Detail_SaveAddresses";
        private const string PROC_DELETE_BATCH  = "symetro.bav_pix_Detail_Delete";

        /// <summary>
        /// Params
        /// </summary>
        private static readonly string PARAM_BATCHID = "@batch_id";
        private static readonly string PARAM_BAV_SINGLE_ADDRESS = "@single_addresses_xml";
        private static readonly string PARAM_BAV_MULTIPLE_ADDRESS = "@multiple_addresses_xml";

        /// <summary>
        /// Message
        /// </summary>
        private static readonly string MSG_SAVE_FAILED = "Address details not saved.";

        /// <summary>
        /// Constants for data sets returned from BAV load stored procedure.
        /// </summary>
        private const int TABLE_SINGLE_ADDRESSES	 = 0;
        /// <summary>
        /// These indexes must match the order in which the load procedure returns its result sets;
        /// reordering the procedure without changing these mixes up the collections.
        /// </summary>
        private const int TABLE_MULTIPLE_ADDRESSES   = 1;
        private const int TABLE_ADDRESSES_NOT_VALIDATED = 2;

        /// <summary>
        /// Single Addresses
        /// </summary>
        private BAVValidationAddresses singleAddresses;
        public BAVValidationAddresses SingleAddresses
        {
          get{return singleAddresses;}
          set{singleAddresses = value;}
        }

        /// <summary>
        /// Multiple Addresses
        /// </summary>
        private BAVValidationAddresses multipleAddresses;
        public BAVValidationAddresses MultipleAddresses
        {
            get { return multipleAddresses; }
            set { multipleAddresses = value; }
        }
        
        /// <summary>
        /// Addresses Not Validated
        /// </summary>
        private BAVNotValidatedAddresses bAVNotValidatedAddresses;
        public BAVNotValidatedAddresses AddressesNotValidated
        {
            get { return bAVNotValidatedAddresses; }
            set { bAVNotValidatedAddresses = value; }
        }
        
        /// <summary>
        /// Validation Errors
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();

		#region Methods
        /// <summary>
        /// Call the stored procedure to get the BAV data for a batch
        /// </summary>
        [DatabaseCommand(PROC_LOAD_BAV_DATA)]
        public void LoadBAVData(int batchID)
        {
            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;
            cmdDb.CommandTimeout = 600;

            // Set parameter values
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAM_BATCHID, batchID);

            // Call database update method
            System.Data.DataSet dataSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmdDb);

            // Populate Entities
            populateEntities(dataSet);
        }

        /// <summary>
        /// Call stored procedure to save the data backup to the database
        /// </summary>
        /// <returns>True if the save succeeded</returns>
        [DatabaseCommand(PROC_SAVE_BAV_DATA)]
        public bool SaveData(int batchID)
        {
            bool result = false;
            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;
            cmdDb.CommandTimeout = 600;
            // Set parameters
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAM_BATCHID, batchID);
            // Both collections must be loaded first; calling SaveData before LoadBAVData fails
            // here on a null collection. Unvalidated addresses are never sent, so changes to them
            // are not saved.
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAM_BAV_SINGLE_ADDRESS, singleAddresses.GetSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAM_BAV_MULTIPLE_ADDRESS, multipleAddresses.GetSaveXML());
            
            try
            {
                // A thrown error is reported to the user and turned into a false result, so
                // callers see failure through the return value rather than an exception.
                result = Cache.CurrentDatabase.ExecuteNoResult(cmdDb);
            }
            catch (Exception ex)
            {
                // The error text is appended directly after the message's full stop with no
                // separating space.
                SYMETRO.Entities.Cache.StatusMessage(MSG_SAVE_FAILED + ex.Message, UserMessageEventEnum.Error);
            }

            return result;
        }
        
        /// <summary>
        /// Populate the entities with data
        /// </summary>
        /// <param name="dataSet">The returned dataset is populated to maintenance controls</param>
        private void populateEntities(DataSet dataSet)	
        {
            // Determine the main table for parsing
            singleAddresses = new BAVValidationAddresses(dataSet.Tables[TABLE_SINGLE_ADDRESSES]);
            multipleAddresses = new BAVValidationAddresses(dataSet.Tables[TABLE_MULTIPLE_ADDRESSES]);
            bAVNotValidatedAddresses = new BAVNotValidatedAddresses(dataSet.Tables[TABLE_ADDRESSES_NOT_VALIDATED]);

            // clear update flags
            singleAddresses.ClearChangeFlags();
            multipleAddresses.ClearChangeFlags();
            bAVNotValidatedAddresses.ClearChangeFlags();
        }

        /// <summary>
        /// Clears action flags for each control
        /// </summary>
        public void Undo()
        {
            // Null checks let Undo run before any batch is loaded; Changed and Valid have no such
            // checks and need LoadBAVData called first.
            if (singleAddresses != null)            
                singleAddresses.UndoChanges();

            if (multipleAddresses != null)            
                multipleAddresses.UndoChanges();

            if (bAVNotValidatedAddresses != null)
                bAVNotValidatedAddresses.UndoChanges();
        }

        /// <summary>
        /// Indicates whether any changes have been made to entities
        /// </summary>
        public bool Changed()
        {
            bool returnValue = false;

            // Short-circuits on the first changed collection, so later collections are not asked.
            returnValue = (
            singleAddresses.Changed() ||
            multipleAddresses.Changed() ||
            bAVNotValidatedAddresses.Changed()
            );

            return returnValue;
        }

        /// <summary>
        /// Confirms that each control passes its validation criteria
        /// </summary>
        /// <returns>Boolean indicating success</returns>
        public bool Valid()
        {
            // Clear out any errors 
            ValidationErrors.Clear();
            
            // Call valid method on each attribute and log result
            bool validCheck = true;
                        
            // Because && short-circuits, a collection after the first invalid one is not
            // validated, and its ValidationErrors may hold stale or no entries when added below.
            validCheck = (
                singleAddresses.Valid() &&
                multipleAddresses.Valid() &&
                bAVNotValidatedAddresses.Valid()
            );            

            // Errors from all three collections are gathered even when the check stopped early.
            ValidationErrors.Add(singleAddresses.ValidationErrors);
            ValidationErrors.Add(multipleAddresses.ValidationErrors);
            ValidationErrors.Add(bAVNotValidatedAddresses.ValidationErrors);
            
            return (validCheck);
        }
        #endregion
		#region Other methods
        /// <summary>
        /// Tick the validated checkboxes for all existing addresses only
        /// </summary>
        public void SelectAllExisting()
        {
            foreach (BAVValidationAddress existingAddress in SingleAddresses.Value)
            {
                // Every address is set one way or the other, so this replaces all ticks in the
                // single list rather than adding to them. The "Existing" type is looked up by
                // description on every iteration.
                if (existingAddress.AddressType == Entities.BAVCache.BAVAddressTypes.ItemByDescription("Existing").Description)
                {
                    existingAddress.Validated = true;
                }
                else
                {
                    existingAddress.Validated = false;
                }
            }
        }

        /// <summary>
        /// Tick the validated checkboxes for all validated addresses only
        /// </summary>
        public void SelectAllValidated()
        {
            foreach (BAVValidationAddress existingAddress in SingleAddresses.Value)
            {
                // The exact inverse of SelectAllExisting: existing addresses are unticked, all
                // others ticked.
                if (existingAddress.AddressType == Entities.BAVCache.BAVAddressTypes.ItemByDescription("Existing").Description)
                {
                    existingAddress.Validated = false;
                }
                else
                {
                    existingAddress.Validated = true;
                }
            }
        }

        /// <summary>
        /// Check whether any existing Addresses have been validated
        /// </summary>
        public bool AnyExistingSelected()
        {
            // Returns on the first ticked existing address; an empty list gives false.
            foreach (BAVValidationAddress existingAddress in SingleAddresses.Value)
            {
                if (existingAddress.AddressType == Entities.BAVCache.BAVAddressTypes.ItemByDescription("Existing").Description)
                {
                    if (existingAddress.Validated) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether any existing addresses have not been validated
        /// </summary>
        public bool AnyValidatedSelected()
        {
            // Despite the name, this looks only at existing addresses and is true if any of them
            // is unticked.
            foreach (BAVValidationAddress existingAddress in SingleAddresses.Value)
            {
                if (existingAddress.AddressType == Entities.BAVCache.BAVAddressTypes.ItemByDescription("Existing").Description)
                {
                    if (!existingAddress.Validated) { return true; }
                }
            }
            return false;
        }
		#endregion
		#region Xml Generation

		#region Reporting
        /// <summary>
        /// The type of report being asked for
        /// </summary>
        public string reportType;

        /// <summary>
        /// Returns the names of the default reports that this process knows about
        /// </summary>
        public String[] PredefinedReports()
        {
            // Report names and XSL resource names are paired by index; both arrays must stay the
            // same length and order.
            return m_ReportNames;
        }

        /// <summary>
        /// Retrieves a predefined report by its index in the list
        /// </summary>
        /// <param name="iIndex">The index of the report</param>
        /// <returns>An XSL transform</returns>
        public System.Xml.Xsl.XslTransform PredefinedReport(int iIndex)
        {
            // use reflection to find our assembly / invoking assembly
            Assembly assembly = this.GetType().Assembly;

            // get stream to report data
            System.IO.Stream stream = assembly.GetManifestResourceStream("SYMETRO.Processes."+this.m_Reports[iIndex]);

            // Load stream to transform
            XslTransform transform = new XslTransform();
            transform.Load(new XmlTextReader(stream), null, this.GetType().Assembly.Evidence);
            return transform;
        }
        #endregion

        /// <summary>
        /// Generates the standard XML for the Bulk Address Validation report.
        /// </summary>
        public void GenerateXml(XmlTextWriter xmlWriter)
        {
            // reportType must be set before the report is generated; any value other than
            // "Single", "Multiple" or "Unvalidated", including null, writes nothing.
            this.generateXml(xmlWriter, this.reportType);
        }

        private void generateXml(System.Xml.XmlTextWriter xmlWriter, string reportType)
        {
            if (reportType == "Single")
            {
                this.SingleAddresses.GenerateXml(xmlWriter);
            }
            else if (reportType == "Multiple")
            {
                this.MultipleAddresses.GenerateXml(xmlWriter);
            }
            else if (reportType == "Unvalidated")
            {
                this.AddressesNotValidated.GenerateXml(xmlWriter);
            }
        }

        /// <summary>
        /// The reports that this process can generate.
        /// </summary>
        private readonly String[] m_ReportNames = {"Default report"
                                                  };

        /// <summary>
        /// The XSL with which to transform the XML
        /// </summary>
        private readonly String[] m_Reports = { "Bulk Address Validation.xsl"
                                              };

		#endregion

        /// <summary>
        /// Delete a BAV batch
        /// </summary>
        [DatabaseCommand(PROC_DELETE_BATCH)]
        public void Delete(int batchId)
        {
            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            // No timeout is set here, unlike load and save, so the provider default applies.
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;

            // Parameters
            DatabaseCommandCreator.addCommandParameter(cmdDb, PARAM_BATCHID, batchId);

            // Call database update method
            Cache.CurrentDatabase.ExecuteNoResult(cmdDb);
        }
	}
}
