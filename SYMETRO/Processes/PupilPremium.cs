using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class PupilPremium : ProcessBase
	{
		private const string PROC_SAVE_PUPIL_PREMIUM_DATA = "symetro.sta_pix_PupilPremium_Save";
		private const string PROC_POPULATE_PUPIL_PREMIUM_TYPE_LOOKUP = "symetro.sta_pix_PopulatePupilPremiumTypeLookup";

        public string PremiumType = string.Empty;
        public PupilPremiumDetails PupilPremiums;
        public string HeadCount = "0";

        public string[,] ChosenPremiumType;
        public ArrayList ChosenPupilPremiumIndicator;
        public EntityCollectionAttribute PremiumTypesAttribute = new EntityCollectionAttribute(new AbstractCollectionReference(premiumTypes.PremiumTypesCollection));
        public EntityCollectionAttribute PremiumTypesForPPIAttribute = new EntityCollectionAttribute(new AbstractCollectionReference(premiumTypes.PremiumTypesForPPICollection));

		public PupilPremium()
		{
			this.PupilPremiums = new PupilPremiumDetails();
		}
		#region Populate PupilDetails from CSV file
		public void PopulateDataFromCSV(string fileName)
		{
            //call the function "ReadFromCsv" with the specified file
            ReadFromCsv(fileName, ',');
		}
        
        public DataTable ReadFromCsv(string fileName, char separator)
        {
            DataTable dataSource = null;

            // The file is read only when the name is not null or empty and the file exists;
            // otherwise nothing is parsed and no message is shown.
            if (fileName != null && !fileName.Equals(string.Empty) && File.Exists(fileName))
            {
                try
                {
                    FileInfo file = new FileInfo(fileName);
                    string fileNamePart = file.Name;
                    List<string> fileData = new List<string>();
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            //Add to the file data collection
                            fileData.Add(line);
                            line = reader.ReadLine();
                        }
                    }
                    List<string[]> parsedDataRows = new List<string[]>();

                    int maxColumns = 0;
                    foreach (string dataRow in fileData)
                    {
                        string inputStr = dataRow;
                        // Quote handling runs only when the raw line has a double quote; the
                        // quotes are removed after the inner commas have been swapped, so they
                        // never reach the split.
                        if (dataRow.Contains("\""))
                        {
                        	// preparse the line to replace the commas that are within a quote character
                            inputStr = preParseLine(dataRow);
                            // remove the double quote characters as well
                            inputStr = inputStr.Replace("\"", string.Empty);
                        }
                        string[] items = inputStr.Split(separator);
                        // Any "$" on the line, including one produced by preParseLine, is turned
                        // back into a comma followed by a space in the split items.
                        if (inputStr.Contains("$"))
                        {
                            for (int i = 0; i < items.Length-1; i++)
                            {
                                //replace back the comma characters that were within a quote in the original file data
                                items[i] = items[i].Replace("$", ", ");
                            }
                        }
                        if (items.Length > maxColumns)
                        {
                            maxColumns = items.Length;
                        }
                        parsedDataRows.Add(items);
                    }
                    // The table is named after the file name without its folder, which also
                    // appears in the missing-data message.
                    dataSource = new DataTable(fileNamePart);

                    //Add to the datatable as many columns are required
                    for (int j = 0; j < maxColumns; j++)
                    {
                        // These columns start with generated default names and are renamed from
                        // the header row below; a shorter row leaves its trailing cells empty.
                        dataSource.Columns.Add(new DataColumn());
                    }

                    // Create the additional fields - PremiumType and PremiumTypeDes that are not in the file
                    dataSource.Columns.Add(new DataColumn("PremiumType",typeof(string)));
                    dataSource.Columns.Add(new DataColumn("PremiumTypeDes", typeof(string)));

                    //Add all the rows from the string array to the datatable
                    foreach (string[] row in parsedDataRows)
                    {
                        // Each string array fills the columns from the left, so the two added
                        // premium columns stay unset until copydata fills them.
                        dataSource.Rows.Add(row);
                        // Set default value for the the added columns
                        dataSource.Columns["PremiumType"].DefaultValue = PremiumType;
                    }

                    // Use the values of the header row as the column names
                    foreach (DataColumn column in dataSource.Columns)
                    {
                        // The first row is still the header here. A header value becomes a column
                        // name only if it is not empty and not already used, so a blank or
                        // repeated header keeps the generated name.
                        string columnName = dataSource.Rows[0][column.ColumnName].ToString();
                        if (!dataSource.Columns.Contains(columnName) && columnName != "")
                        {
                            column.ColumnName = columnName;
                        }
                    }

                    if (dataSource.Rows.Count > 0)
                    {
                        // Delete the header row - it has been copied to column headers already
                        dataSource.Rows[0].Delete();
                        dataSource.AcceptChanges();

                        //Split the data into Pupil Premium Types
                        //Values chosen on the CSV are hardcoded because they cannot be changed as per the CSV file from the DfE
                        const string DEPRIVATION_DESCRIPTION = "Deprivation Pupil Premium";
                        const string SERVICE_DESCRIPTION = "Service Child Premium";
                        const string ADOPTED_DESCRIPTION = "Adopted from Care Premium";
                        const string LOOKED_AFTER_DESCRIPTION = "Looked After Premium";
                        // Copy keeps the pupil rows to read from, and Clone gives an empty table
                        // with the same columns to write the split rows into.
                        DataTable fileRows = dataSource.Copy();
                        DataTable premiumRows = dataSource.Clone();

                        string dataMissing = "' data is missing in " + fileNamePart + " file";

                        // The deprivation, service and looked-after columns are required; a
                        // missing one stops the import with a message and a null return, and
                        // PupilPremiums keeps its previous value.
                        if (!IsColumnNameValid(fileRows, DEPRIVATION_DESCRIPTION))
                        {
                            Cache.StatusMessage("'" + DEPRIVATION_DESCRIPTION + dataMissing, UserMessageEventEnum.Error);
                            return null;
                        }
                        else if (!IsColumnNameValid(fileRows, SERVICE_DESCRIPTION))
                        {
                            Cache.StatusMessage("'" + SERVICE_DESCRIPTION + dataMissing, UserMessageEventEnum.Error);
                            return null;
                        }
                        else if (!IsColumnNameValid(fileRows, LOOKED_AFTER_DESCRIPTION))
                        {
                            Cache.StatusMessage("'" + LOOKED_AFTER_DESCRIPTION + dataMissing, UserMessageEventEnum.Error);
                            return null;
                        }
                        else
                        {
                            // A pupil gets one output row per category whose cell is exactly "1",
                            // so a pupil flagged for two categories appears twice; any other
                            // value, including "Y" or "1.0", is ignored.
                            foreach (DataRow pupilRow in fileRows.Rows)
                            {
                                string code = string.Empty;
                                if (pupilRow[DEPRIVATION_DESCRIPTION].ToString() == "1")
                                {
                                    // An empty code means the category is not among the chosen
                                    // premium types, and that category is then skipped for the
                                    // pupil.
                                    code = getpremiumtypecode(DEPRIVATION_DESCRIPTION);
                                    if (code != string.Empty)
                                        copydata(pupilRow, premiumRows, code, DEPRIVATION_DESCRIPTION);
                                }

                                if (pupilRow[SERVICE_DESCRIPTION].ToString() == "1")
                                {
                                    code = getpremiumtypecode(SERVICE_DESCRIPTION);
                                    if (code != string.Empty)
                                        copydata(pupilRow, premiumRows, code, SERVICE_DESCRIPTION);
                                }

                                // Older CSV files do not contain the adopted from care column
                                if (dataSource.Columns.Contains(ADOPTED_DESCRIPTION) && pupilRow[ADOPTED_DESCRIPTION].ToString() == "1")
                                {
                                    code = getpremiumtypecode(ADOPTED_DESCRIPTION);
                                    if (code != string.Empty)
                                        copydata(pupilRow, premiumRows, code, ADOPTED_DESCRIPTION);
                                }

                                if (pupilRow[LOOKED_AFTER_DESCRIPTION].ToString() == "1")
                                {
                                    code = getpremiumtypecode(LOOKED_AFTER_DESCRIPTION);
                                    if (code != string.Empty)
                                        copydata(pupilRow, premiumRows, code, LOOKED_AFTER_DESCRIPTION);
                                }
                            }

                            // Check if the CSV has 
                            // 16 columns = 15 originally specified + adopted from care (2 most recent csv)
                            // or 16 columns = current (17) - lastFSM (as per the more older one)
                            // or 15 columns = 17 (current) - lastfsm - adopted from care (as per the more oldest one)
                            // plus all the other required columns
                            if ((!(dataSource.Columns.Count == 17 && dataSource.Columns.Contains("LastFSM") && dataSource.Columns.Contains(ADOPTED_DESCRIPTION))
                                && !(dataSource.Columns.Count == 16 && (dataSource.Columns.Contains(ADOPTED_DESCRIPTION) || dataSource.Columns.Contains("LastFSM")))
                                && !(dataSource.Columns.Count == 15))
                                || !(dataSource.Columns.Contains("UPN") && dataSource.Columns.Contains("Surname")
                                    && dataSource.Columns.Contains("Forename") && dataSource.Columns.Contains("Gender")
                                    && dataSource.Columns.Contains("DOB") && dataSource.Columns.Contains("NCYear")
                                    && dataSource.Columns.Contains(DEPRIVATION_DESCRIPTION) && dataSource.Columns.Contains(SERVICE_DESCRIPTION)
                                    && dataSource.Columns.Contains(LOOKED_AFTER_DESCRIPTION) && dataSource.Columns.Contains("PupilPremiumFTE")
                                    && dataSource.Columns.Contains("PupilPremiumCashAmount") && dataSource.Columns.Contains("PupilPremiumFYStartDate")
                                    && dataSource.Columns.Contains("PupilPremiumFYEndDate")))
                            {
                                // On failure the split rows are discarded and PupilPremiums keeps
                                // its previous value, but the parsed table is still returned.
                                Cache.StatusMessage("File does not have required columns.", UserMessageEventEnum.Error);
                            }
                            else
                            {
                                // PupilPremiums is built from the split table, not from the raw
                                // file rows.
                                PupilPremiums = new SYMETRO.Entities.PupilPremiumDetails(premiumRows);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a null ChosenPremiumType or an unreadable file,
                    // becomes a status message and the method returns whatever table was built so
                    // far.
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                }
            }
            // Null is returned for a null, empty or missing file name, as well as for a missing
            // category column.
            return dataSource;
        }
        private bool IsColumnNameValid(DataTable table, string column)
        {
            bool statutoryCheck = false;
            foreach (DataColumn dc in table.Columns)
            {
                if (dc.ColumnName == column)
                {
                    statutoryCheck = true;
                    break;
                }
            }
            return statutoryCheck;
        }

        private string getpremiumtypecode(string description)
        {
            string code = string.Empty;
            // ChosenPremiumType is read as n rows of two: column 0 holds the code and column 1 the
            // description, so Length / 2 is the row count. For example a 3 by 2 array has Length 6
            // and gives 3 rows. The first matching description wins.
            for (int i = 0; i < this.ChosenPremiumType.Length / 2; i++)
            {
                if (this.ChosenPremiumType[i, 1] == description)
                {
                    code = this.ChosenPremiumType[i, 0];
                    break;
                }
            }
            return code;
        }

        private void copydata(DataRow source, DataTable destination, string code, string description)
        {
            DataRow dr;

            dr = destination.NewRow();
            // Copying the whole ItemArray first and then overwriting the two premium columns keeps
            // every file value and tags the copy with one category.
            dr.ItemArray = source.ItemArray;
            dr["PremiumType"] = code;
            dr["PremiumTypeDes"] = description;
            destination.Rows.Add(dr);
        }

        // the function modifies the incoming line so that
        // if an element (i.e. data part of the csv line) is contained within a quote, then 
        // replace the commas within that element from "," to "$"
        // this enables the split on the commas to avoid splitting elements containing commas
        private string preParseLine(string line)
        {
            // Only the first two quoted elements on a line are protected; for each one the commas
            // between the quotes, quotes included, become "$". For example a,"b,c",d becomes
            // a,"b$c",d and later splits into a, b, c and d with "b, c" restored.
            int quoteStart = -1;
            int quoteEnd = -1;

            // look for a quote character in the line
            quoteStart = line.IndexOf("\"");
            if (quoteStart == -1)
                return line;

            // look for end quote character after the quoteStart 
            quoteEnd = line.IndexOf("\"", quoteStart + 1);
            if (quoteEnd == -1)
                return line;

            // copy the data between the double quote chars
            string elementString = line.Substring(quoteStart, quoteEnd - quoteStart + 1);

            // replace the commas in this element with a '$' character
            elementString = elementString.Replace(",", "$");

            // build the final string so that
            // begin with the original string from the beginning
            // attach the modified characters back so that we have the same string but with '$' replacing the "," between the Double Quote characters
            StringBuilder newString = new StringBuilder();
            // The rebuilt line is the same length as the input, because "," and "$" are each one
            // character, so quoteEnd still points past the first quoted element when searching for
            // the second.
            newString.Append(line.Substring(0, quoteStart));
            newString.Append(elementString);
            newString.Append(line.Substring(quoteEnd + 1));

            line = newString.ToString();

            // repeat the look process for the remaining string
            quoteStart = line.IndexOf("\"", quoteEnd + 1);
            // With no second quote pair, the line with only the first element changed is returned.
            if (quoteStart == -1)
                return newString.ToString();

            quoteEnd = line.IndexOf("\"", quoteStart + 1);
            if (quoteEnd == -1)
                return line;

            elementString = line.Substring(quoteStart, quoteEnd - quoteStart + 1);
            elementString = elementString.Replace(",", "$");
            newString = new StringBuilder();
            newString.Append(line.Substring(0, quoteStart));
            newString.Append(elementString);
            newString.Append(line.Substring(quoteEnd + 1));

            return newString.ToString();
        }
        #endregion

        [DatabaseCommand(PROC_SAVE_PUPIL_PREMIUM_DATA)]
		public bool Save()
		{
			bool succeeded = false;

			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				try
				{
					IDbCommand command = createDatabaseCommandFromAttribute();
					command.CommandType = System.Data.CommandType.StoredProcedure;
					command.CommandTimeout = 600; // 10 minutes 
					// Both XML parameters are built before the call, so
					// ChosenPupilPremiumIndicator and PupilPremiums must be set first.
					addCommandParameter(command, "@premium_data", PupilPremiums.GetSaveXML());
                    addCommandParameter(command, "@premium_indicator_data", GetPupilPremiumIndicatorXML());

					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

					// The transaction is committed before the returned tables are read, so a
					// failure while reading them still reaches the rollback path after the commit.
					transaction.Commit();
					if (ds.Tables.Count > 0)
					{
						PupilPremiums.Populate(ds.Tables[0]);
                        
                        // this returns the cumulative headcount of the pupils to be informed to the DfE for the year being processed
                        HeadCount = ds.Tables[1].Rows[0]["head_count"].ToString();
					}
					// Success is reported even when the procedure returns no tables; HeadCount
					// then keeps its previous value.
					succeeded = true;
				}
				catch (SystemException ex)
				{
					transaction.RollBack();
					Cache.StatusMessage(ex.Message.ToString(), UserMessageEventEnum.Error);
				}
			}

			return succeeded;
		}
        private string GetPupilPremiumIndicatorXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            // Each indicator string becomes one entry in the XML, using the column names for the
            // pupil premium indicator.
            foreach (string indicator in ChosenPupilPremiumIndicator)
            {
                xmlParameter.AppendData(indicator);
            }

            return xmlParameter.XMLContent(PupilPremiumDetail.XMLColumnNamesPPI());
        }
		[DatabaseCommand(PROC_POPULATE_PUPIL_PREMIUM_TYPE_LOOKUP)]
		public void LoadPremiumTypes()
		{
			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				try
				{
					IDbCommand command = createDatabaseCommandFromAttribute();
					command.CommandType = System.Data.CommandType.StoredProcedure;
					command.CommandTimeout = 600; // 10 minutes 

					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

					if (ds.Tables.Count > 0)
					{
						// The first result table loads the general premium type list and the
						// second the list used for the pupil premium indicator, so the procedure
						// must return them in that order.
						premiumTypes.PT.Load(ds.Tables[0]);
                        premiumTypes.PTForPPI.Load(ds.Tables[1]);
					}

					transaction.Commit();
				}
				catch (SystemException ex)
				{
					transaction.RollBack();
					Cache.StatusMessage(ex.Message.ToString(), UserMessageEventEnum.Error);
				}
			}
		}
	}

	#region Student Browse
	/// <summary>
	/// Process class that can perform student search
	/// features to obtain information from the database
	/// </summary>
	public sealed class StudentBrowseProcess : AbstractProcess
	{
		//Cache Lookup constants used in populating labels.
		private const string anyLabel = "Any";
		private const string noneLabel = "None";
		private const string onRollLabel = "On Roll";

		public string AnyLabel { get { return "<" + Cache.UserInterfaceLabel(anyLabel) + ">"; } }
		public string NoneLabel { get { return "<" + Cache.UserInterfaceLabel(noneLabel) + ">"; } }
		public string OnRollLabel { get { return Cache.UserInterfaceLabel(onRollLabel); } }

		/// <summary>Houses</summary>
		public Houses Houses;
		/// <summary>HouseAny</summary>
		public House HouseAny;
		/// <summary>HouseNone</summary>
		public House HouseNone;

		/// <summary>RegistrationGroups</summary>
		public RegistrationGroups RegistrationGroups;
		/// <summary>RegistrationGroupAny</summary>
		public RegistrationGroup RegistrationGroupAny;
		/// <summary>RegistrationGroupNone</summary>
		public RegistrationGroup RegistrationGroupNone;

		/// <summary>YearGroups</summary>
		public YearGroups YearGroups;
		/// <summary>YearGroupAny</summary>
		public YearGroup YearGroupAny;
		/// <summary>YearGroupNone</summary>
		public YearGroup YearGroupNone;

		/// <summary>Tiers</summary>
		public Tiers Tiers;
		/// <summary>Tier Any</summary>
		public Tier TierAny;
		/// <summary>Tier None</summary>
		public Tier TierNone;

		/// <summary>BrowseFilters</summary>
		public BrowseFilters BrowseFilters;

        private DateAttribute effectiveDateforDOB = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        public DateAttribute EffectiveDateforDOB
        {
            get { return this.effectiveDateforDOB; }
        }
        private bool searchBasedOnDOB;
        public bool SearchBasedOnDOB
        {
            get { return this.searchBasedOnDOB; }
            set { searchBasedOnDOB = value; }
        }
		[DatabaseCommand("symetro.sta_pix_StudentBrowse_FillLookups_705")]
		private void fillLookups()
		{
			//cache tiers
			this.YearGroups = SYMETRO.Entities.GroupCache.GetYearGroups() as YearGroups;

			//fill registration groups
			this.RegistrationGroups = SYMETRO.Entities.GroupCache.GetRegistrationGroups() as RegistrationGroups;

			//fill houses
			this.Houses = SYMETRO.Entities.GroupCache.GetHouses() as Houses;

			this.Tiers = SYMETRO.Entities.GroupCache.GetTiers() as Tiers;

			this.TierAny = new SYMETRO.Entities.Tier();
			// The Any and None entries take the two highest int values, so the two can always be
			// told apart by ID.
			this.TierAny.ID = int.MaxValue - 1;
			this.TierAny.Description = AnyLabel.ToString();
			this.TierAny.Code = Cache.WildcardAny;

			this.TierNone = new SYMETRO.Entities.Tier();
			this.TierNone.ID = int.MaxValue;
			this.TierNone.Description = NoneLabel.ToString();
			this.TierNone.Code = Cache.WildcardNone;

			this.YearGroupAny = new YearGroup();
			this.YearGroupAny.ID = int.MaxValue - 1;
			this.YearGroupAny.Description = AnyLabel.ToString();
			this.YearGroupAny.Code = Cache.WildcardAny;

			this.YearGroupNone = new YearGroup();
			this.YearGroupNone.ID = int.MaxValue;
			this.YearGroupNone.Description = NoneLabel.ToString();
			this.YearGroupNone.Code = Cache.WildcardNone;

			this.RegistrationGroupAny = new RegistrationGroup();
			this.RegistrationGroupAny.ID = int.MaxValue - 1;
			this.RegistrationGroupAny.Description = AnyLabel.ToString();
			this.RegistrationGroupAny.Code = Cache.WildcardAny;

			this.RegistrationGroupNone = new RegistrationGroup();
			this.RegistrationGroupNone.ID = int.MaxValue;
			this.RegistrationGroupNone.Description = NoneLabel.ToString();
			this.RegistrationGroupNone.Code = Cache.WildcardNone;

			this.HouseAny = new House();
			this.HouseAny.ID = int.MaxValue - 1;
			this.HouseAny.Description = AnyLabel.ToString();
			this.HouseAny.Code = Cache.WildcardAny;

			this.HouseNone = new House();
			this.HouseNone.ID = int.MaxValue;
			this.HouseNone.Description = NoneLabel.ToString();
			this.HouseNone.Code = Cache.WildcardNone;

			//now handle the list of BrowseFilters used on the pupil browse screens

			this.BrowseFilters = new BrowseFilters();

			// Several filters call the same Current procedure and differ only by their last
			// argument, which tells the procedure which roll state to return.
			BrowseFilter anyFilter = new BrowseFilter(StudentFilter.Any, AnyLabel, "symetro.sta_pix_StudentBrowse_Browse_Any", anyLabel);
			this.BrowseFilters.Add(anyFilter);

			BrowseFilter currentFilter = new BrowseFilter(StudentFilter.Current, "Current", "symetro.sta_pix_StudentBrowse_Browse_Current", "Current");
			this.BrowseFilters.Add(currentFilter);

			BrowseFilter everOnrollFilter = new BrowseFilter(StudentFilter.EverOnRoll, "Ever On Roll", "symetro.sta_pix_StudentBrowse_Browse_Current", "Ever On Roll");
			this.BrowseFilters.Add(everOnrollFilter);

			BrowseFilter guestFilter = new BrowseFilter(StudentFilter.Guest, "Guest", "symetro.sta_pix_StudentBrowse_Browse_Current", "Guest");
			this.BrowseFilters.Add(guestFilter);

			BrowseFilter leaverFilter = new BrowseFilter(StudentFilter.Leaver, "Leavers", "symetro.sta_pix_StudentBrowse_Browse_Current", "Leaver");
			this.BrowseFilters.Add(leaverFilter);

			BrowseFilter onrollFilter = new BrowseFilter(StudentFilter.OnRoll, OnRollLabel, "symetro.sta_pix_StudentBrowse_Browse_OnRoll", onRollLabel);
			this.BrowseFilters.Add(onrollFilter);

			BrowseFilter futureFilter = new BrowseFilter(StudentFilter.Future, "Future", "symetro.sta_pix_StudentBrowse_Browse_Current", "Future");
			this.BrowseFilters.Add(futureFilter);
		}


		#region Constructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public StudentBrowseProcess()
		{
			//Populate Cache objects used in this class
			GroupCache.Populate();
			// The group and lookup caches are populated first because fillLookups reads its groups
			// from GroupCache.
			LookupCache.Populate();

			fillLookups();
            
            //Start with today's date - this is to say that we will bring in the data as of Today, the default
            this.effectiveDateforDOB.Value = DateTime.Today;
		}
		#endregion

		#region Student Query Methods

		/// <summary>
		/// Retrieve all Students associated with a given
		/// timetable slot from the database.
		/// </summary>
		/// <returns>Table containing the information required to create
		/// StudentSummary objects.
		/// </returns>
		[DatabaseCommand("symetro.slg_pix_Search_for_selected_lesson")]
		public StudentSummarys GetStudents_ForClass(int baseGroupID, int EventInstanceID)
		{
			StudentSummarys summarys = null;
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = System.Data.CommandType.StoredProcedure;

			addCommandParameter(command, "@EventInstanceID", EventInstanceID);
			addCommandParameter(command, "@BaseGroupID", baseGroupID);
			addCommandParameter(command, "@TeacherID", Cache.CurrentUser.PersonID);

			DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(command,false);

            // Student summarys will return without corresponding photo. (Photo is not used in this class).
            summarys = CreateStudents(ref dt, false);

			dt.Dispose();

			return summarys;
		}

		/// <summary>
		/// No students were found
		/// </summary>
		/// <returns></returns>
		private static StudentSummarys NoStudents()
		{
			return new StudentSummarys();
		}

        /// <summary>
        /// Create a collection of Studnet summaries out of the given DataTable.
        /// </summary>
        /// <param name="dt">DataTable containing student information</param>
        /// <param name="PhotosRequired">Flag indicating if photos are to be retrieved and also ordering is required for this</param>
        /// <returns>Collection of Student summaries</returns>
        private StudentSummarys CreateStudents(ref DataTable dt, bool PhotosRequired)
        {
            StudentSummarys summarys = new StudentSummarys();
            foreach (DataRow row in dt.Rows)
            {
                StudentSummary summary = new StudentSummary(row);
                summarys.Add(summary);
            }
            return summarys;
        }

		/// <summary>
		/// Formulate the stored procedure name with required suffixes to be called
		/// </summary>
		/// <param name="PhotosRequired">Flag indicating if photos are required</param>
		/// <param name="ExactMatch">Flag indicating if an exact match is required</param>
		/// <returns>Stored procedure name</returns>
		private string GetStoredProcName(bool PhotosRequired, bool ExactMatch)
		{
			{
				string procName = "";
				// Only the exact-match procedure name takes the "_705" suffix; the close-match
				// name is used as it is, with or without "_WithPhoto".
				if (ExactMatch)
				{
					procName = "symetro.sta_pix_StudentBrowse_Browse";
					if (PhotosRequired && procName.Length > 0) procName += "_WithPhoto";
					return procName + "_705";
				}
				else
				{
					procName = "symetro.sta_pix_StudentBrowse_Browse_DoubleMetaphone";
					if (PhotosRequired && procName.Length > 0) procName += "_WithPhoto";
					return procName;
				}
			}
		}

		/// <summary>
		/// Verify students information
		/// </summary>
		/// <returns>table containing validation results</returns>
		[DatabaseCommand("symetro.SM_pix_Validate_Student")]
		public DataTable VerifyStudentData(string student_Xml)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = System.Data.CommandType.StoredProcedure;
			addCommandParameter(command, "@student_xml", student_Xml);
			return Cache.CurrentDatabase.RetrieveDataTable(command, false);
		}

		#endregion

		#region Student Query Method Overloads

		[DatabaseCommand("symetro.sta_pix_StudentBrowse_GetStudents")]
		public StudentSummarys GetStudents(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired)
		{
            // Leaving the admission number out matches any admission number.
            return GetStudents(view, surname, forename, reg, year, house, tier, currentDate, PhotosRequired, Cache.WildcardAny);
		}

        [DatabaseCommand("symetro.sta_pix_StudentBrowse_GetStudents")]
        public StudentSummarys GetStudents(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired, string admissionNumber)
		{
			StudentSummarys summarys = null;
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = System.Data.CommandType.StoredProcedure;
			
			//Set parameters from method parameters
			addCommandParameter(command, "@surname", ReplaceWildcards(surname));
			addCommandParameter(command, "@forename", ReplaceWildcards(forename));
			// A null group filter is passed as null and not converted to a wildcard, so the
			// procedure receives no value for that group.
			addCommandParameter(command, "@year", year == null ? null : ReplaceWildcards(year));
			addCommandParameter(command, "@reg", reg == null ? null : ReplaceWildcards(reg));
			addCommandParameter(command, "@house", house == null ? null : ReplaceWildcards(house));
			addCommandParameter(command, "@tier", tier == null ? null : ReplaceWildcards(tier));
			addCommandParameter(command, "@effective_date", currentDate);
			addCommandParameter(command, "@roll_mode", view);
			addCommandParameter(command, "@show_photo", PhotosRequired ? "T" : "F");
			// "F" selects the exact name match; GetStudents_CloseMatchOnName sends "T" to the same
			// procedure for a close match on name.
			addCommandParameter(command, "@use_dm", "F");
            addCommandParameter(command, "@admission_no", ReplaceWildcards(admissionNumber));
            // The @dob parameter is left out entirely when the date filter is off, rather than
            // being sent as a null.
            if (this.searchBasedOnDOB)
            {
                addCommandParameter(command, "@dob", this.effectiveDateforDOB.Value);
            }
			DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(command,false);
			summarys = CreateStudents(ref dt, PhotosRequired);
			dt.Dispose();
			return summarys;
		}

		[DatabaseCommand("symetro.sta_pix_StudentBrowse_GetStudents")]
		public StudentSummarys GetStudents_CloseMatchOnName(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired)
		{
			return GetStudents_CloseMatchOnName(view, surname, forename, reg, year, house, tier, currentDate, PhotosRequired, Cache.WildcardAny);
		}

		[DatabaseCommand("symetro.sta_pix_StudentBrowse_GetStudents")]
		public StudentSummarys GetStudents_CloseMatchOnName(string view, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, bool PhotosRequired, string admissionNumber)
		{
			StudentSummarys summarys = null;
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = System.Data.CommandType.StoredProcedure;

			//This call will be performing 'fuzzy' search, hence UseDM flag is set to true.
			//Set parameters from method parameters
			addCommandParameter(command, "@surname", ReplaceWildcards(surname));
			addCommandParameter(command, "@forename", ReplaceWildcards(forename));
			addCommandParameter(command, "@year", year == null ? null : ReplaceWildcards(year));
			addCommandParameter(command, "@reg", reg == null ? null : ReplaceWildcards(reg));
			addCommandParameter(command, "@house", house == null ? null : ReplaceWildcards(house));
			addCommandParameter(command, "@tier", tier == null ? null : ReplaceWildcards(tier));
			addCommandParameter(command, "@effective_date", currentDate);
			addCommandParameter(command, "@roll_mode", view);
			addCommandParameter(command, "@show_photo", PhotosRequired ? "T" : "F");
			addCommandParameter(command, "@use_dm", "T");
            if (this.searchBasedOnDOB)
            {
                addCommandParameter(command, "@dob", this.effectiveDateforDOB.Value);
            }
            addCommandParameter(command, "@admission_no", ReplaceWildcards(admissionNumber));

			DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(command,false);

			summarys = CreateStudents(ref dt, PhotosRequired);
            dt.Dispose();

			return summarys;
		}

		#endregion
    }
    #endregion

    #region Student Cache
    /// <summary>
    /// The PIX StudentCache class contains all the logic used to populate
    /// the AppCache with the given student query groups
    /// <seealso cref="SYMETRO.Entities.AppCache"/>
    /// </summary>
    public sealed class StudentCache : ProcessBase
    {
        /// <summary>
        /// Required to ensure thread safety in this class during the repopulation of the query.
        /// Mapping is not included since the scope is simply within this entity, not a mapped database reference.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Force a repopulation of the student group cache.
        /// </summary>
        public static void Repopulate()
        {
            //Synchronised with thread lock to prevent multiple repopulations
            lock (lockObject)
                populate();
        }

        /// <summary>
        /// Populate the cache if not populated or fill from database.
        /// </summary>
        public static void Populate()
        {
            //Synchronised with thread lock and check for populated status to prevent multiple repopulations
            if (!SYMETRO.Entities.StudentCache.Initialised)
            {
                // Initialised is checked again inside the lock, because another thread may have
                // finished populating while this one waited; the outer check skips taking the lock
                // once the cache is ready.
                lock (lockObject)
                    if (!SYMETRO.Entities.StudentCache.Initialised)
                    populate();
            }
        }

        /// <summary>
        /// Refresh the students cache
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_initialise_student_cache")]
        private static void populate()
        {
            //Build the command to retrieve/populate the data
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(StudentCache));
            //Set the CommandType
            command.CommandType = System.Data.CommandType.StoredProcedure;
            //Get a dataset containing the particular pupils from the database
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);
            //Populate the group cache of pupils with query dataset
            SYMETRO.Entities.StudentCache.Populate(dataSet);
        }

        /// <summary>
        /// Determine whether there are any very young pupils
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_StudentCache_AnyVeryYoungPupils")]
        public static bool AnyVeryYoungPupils()
        {
            //Build the command to retrieve/populate the data
            IDbCommand command = DatabaseCommandCreator.createDatabaseCommandFromAttribute(typeof(StudentCache));
            //Set the CommandType
            command.CommandType = System.Data.CommandType.StoredProcedure;
            //Get a table containing the result from the database
            DataTable dataSet = Cache.CurrentDatabase.RetrieveDataTable(command);
            //Check the flag returned
            return dataSet.Rows[0][0].ToString() == "1";
        }
    }
	#endregion
}
