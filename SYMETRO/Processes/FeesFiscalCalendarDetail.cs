/*
 * Loads, saves and validates a fees fiscal calendar and its periods through stored procedures, and
 * imports calendars from XML supplied by a plugin. Populate, Save and UpdatePeriodStatus each
 * rebuild the shared FiscalCalendar and FiscalCalendarPeriods fields from the returned tables.
 * Save also refreshes the FiscalCalendars list that ValidatePeriodsStatus uses to find
 * neighbouring years. Import finds the plugin, checks its XML against the XSD, parses each year
 * into FiscalCalendarsForImportValidation, checks how the years fit together, then validates and
 * saves each year in turn. Failures are reported through Cache.StatusMessage and a false return,
 * and duplicate-check failures are also added to Errors.
 */
using System;
using SYMETRO.Entities;
using System.Data;
using System.Xml;
using SYMETRO.Plugins;
using System.IO;
using System.Xml.Schema;
using System.Reflection;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PackageWithPrice)]
	public sealed class FeesFiscalCalendarDetail : ProcessBase, SYMETRO.Entities.IValidateable
	{
    /// <summary>
    /// Collects errors from duplicate-check failures in Save and UpdatePeriodStatus. Nothing in
    /// this class removes entries, and validateAndImport stops at its first entry.
    /// </summary>
    private SYMETRO.Entities.ValidationErrors errors = new SYMETRO.Entities.ValidationErrors();
    public SYMETRO.Entities.ValidationErrors Errors { get { return errors; } }

    /// <summary>
    /// The calendar being edited. Populate, Save, UpdatePeriodStatus and loadFiscalCalendar replace
    /// it with a new object, so outside references to an older instance go stale.
    /// </summary>
    public FeesFiscalCalendar FiscalCalendar;
    /// <summary>
    /// Periods from the last load. They are assigned to FiscalCalendar.Periods only when the result
    /// held period rows.
    /// </summary>
    public FeesFiscalCalendarPeriods FiscalCalendarPeriods;

    /// <summary>
    /// Filled from the database by PopulatePlugInDetails and passed to pluginManager by Import.
    /// </summary>
    public SYMETRO.Plugins.PluginInfo plugInInfo = new PluginInfo();
    /// <summary>
    /// Plugin folder Plugins\Fees under the application startup path, shared by every instance.
    /// </summary>
    private static string plugInPath = Path.Combine(Cache.ApplicationStartupPath, "Plugins\\Fees");

    /// <summary>
    /// All fiscal years with their periods, rebuilt after a successful Save. ValidatePeriodsStatus
    /// uses it to find the years before and after a calendar, and it holds no years until Save
    /// fills it.
    /// </summary>
    public FeesFiscalCalendarSummarys FiscalCalendars = new FeesFiscalCalendarSummarys();
    /// <summary>
    /// Years parsed from an import document by loadFiscalCalendar, kept in document order and read
    /// by the import checks and validateAndImport.
    /// </summary>
    private FeesFiscalCalendarSummarys FiscalCalendarsForImportValidation = new FeesFiscalCalendarSummarys(); 

    public SymetroPluginManager pluginManager = new SymetroPluginManager(plugInPath);

    /// <summary>
    /// Registers the two fees-specific exception types with DatabaseException once per process.
    /// Save and UpdatePeriodStatus catch exactly these types.
    /// </summary>
    static FeesFiscalCalendarDetail()
    {
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionFiscalPeriodsCheck));
    }

    /// <summary>
    /// Loads one calendar by id. The procedure returns the header row in table 0 and the periods in
    /// table 1.
    /// </summary>
    [DatabaseCommand("symetro.Fees_pix_FeesFiscalCalendarDetail_Populate")]
    public  void Populate( int fiscalCalendarId)
    {
      IDbCommand command = createDatabaseCommandFromAttribute();

      command.CommandType = CommandType.StoredProcedure;

      addCommandParameter(command, "@fiscalCalendarId", fiscalCalendarId);

      Database database = Cache.CurrentDatabase;
      DataSet dataSet = database.RetrieveDataSet(command);
      
      // Both fields are replaced before the row checks, so an id with no rows leaves an empty
      // FiscalCalendar rather than the previous one.
      FiscalCalendar = new FeesFiscalCalendar();
      FiscalCalendarPeriods = new FeesFiscalCalendarPeriods();

      if (dataSet.Tables[0].Rows.Count > 0)
        FiscalCalendar.Populate(dataSet.Tables[0].Rows[0]);

      if (dataSet.Tables[1].Rows.Count > 0)
      {
        FiscalCalendarPeriods.Populate(dataSet.Tables[1]);
        // Periods is linked only when period rows exist. Otherwise FiscalCalendar keeps its own
        // Periods value.
        FiscalCalendar.Periods = FiscalCalendarPeriods;
      }
    }

    /// <summary>
    /// Looks up the plugin registered for the IFiscalCalendar interface name and copies its class,
    /// assembly and interface names into plugInInfo.
    /// </summary>
    [DatabaseCommand("symetro.symetro_pix_Plugin_Details_Load")]
    public void PopulatePlugInDetails()
    {
      IDbCommand command = createDatabaseCommandFromAttribute();

      command.CommandType = CommandType.StoredProcedure;

      addCommandParameter(command, "@interface", "SYMETRO.Plugins.IFiscalCalendar");

      Database database = Cache.CurrentDatabase;
      DataSet dataSet = database.RetrieveDataSet(command);

      // When no row comes back, plugInInfo keeps its earlier values. Import then tests
      // ContainingAssembly for null.
      if (dataSet.Tables[0].Rows.Count > 0)
      {
        // Should there be more than one plug in with the IFiscalCalendar interface
        // we use the details for the first one retrieved.

        plugInInfo.PluginType = dataSet.Tables[0].Rows[0]["class_full_name"].ToString();
        plugInInfo.ContainingAssembly = dataSet.Tables[0].Rows[0]["assembly_full_name"].ToString();
        plugInInfo.PluginiType = dataSet.Tables[0].Rows[0]["interface"].ToString();
      }
    }

    /// <summary>
    /// Saves one calendar with its periods sent as XML; fromImport tells the procedure whether
    /// Import made the call. Returns true only after the commit, returns false on the two fees
    /// exceptions, and lets any other exception propagate.
    /// </summary>
    [DatabaseCommand("symetro.Fees_pix_FeesFiscalCalendarDetail_Save")]
    public bool Save( FeesFiscalCalendar calendar, bool fromImport )
    {
      bool ret = false;
      IDbCommand command = createDatabaseCommandFromAttribute();

      command.CommandType = CommandType.StoredProcedure;

      addCommandParameter(command, "@fiscalCalendarId", calendar.FiscalIdAttribute);
      addCommandParameter(command, "@year", calendar.FiscalYearAttribute);
      addCommandParameter(command, "@description", calendar.FiscalDescriptionAttribute);
      addCommandParameter(command, "@period", calendar.NoOfPeriodsAttribute);
      addCommandParameter(command, "@xmlFiscalYearSchedule", calendar.Periods.GetSaveXMLContent());
      // The current flag is computed here from today's date, not read from the calendar. See
      // isCurrentFiscalYear.
      addCommandParameter(command, "@isCurrent", isCurrentFiscalYear(calendar));

      // DateTime(1,1,1) equals DateTime.MinValue, the default for an unset date, and is sent as
      // NULL. The end date below follows the same rule.
      if (calendar.StartDate == new DateTime(1,1,1))
      {
        addCommandParameter( command, "@start_date", DBNull.Value );
      }
      else
      {
        addCommandParameter( command, "@start_date", calendar.StartDate );
      }
      addCommandParameter(command, "@import", fromImport);


      if (calendar.EndDate == new DateTime(1, 1, 1))
      {
        addCommandParameter(command, "@end_date", DBNull.Value);
      }
      else
      {
        addCommandParameter(command, "@end_date", calendar.EndDate);
      }

      addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);

      try
      {
        // The read, the rebuild of the fields and the cache refresh all run before Commit. An
        // exception at any point leaves the transaction uncommitted and the method never reaches
        // ret = true.
        using (DatabaseTransaction trans = new DatabaseTransaction())
        {
          Database database = Cache.CurrentDatabase;
          DataSet dataSet = database.RetrieveDataSet(command);

          FiscalCalendar = new FeesFiscalCalendar();
          FiscalCalendarPeriods = new FeesFiscalCalendarPeriods();

          // Expected tables: 0 is the saved header, 1 its periods, 2 the list of fiscal years, and
          // 3 the periods of those years.
          if (dataSet.Tables.Count > 0)
          {
            if (dataSet.Tables[0].Rows.Count > 0)
            {
              FiscalCalendar.Populate(dataSet.Tables[0].Rows[0]);
            }
            if (dataSet.Tables[1].Rows.Count > 0)
            {
              FiscalCalendarPeriods.Populate(dataSet.Tables[1]);
              FiscalCalendar.Periods = FiscalCalendarPeriods;
            }
            if (dataSet.Tables[2].Rows.Count > 0)
            {
              // FiscalCalendars is rebuilt only when table 2 has rows. Otherwise the old list
              // remains.
              FiscalCalendars = new FeesFiscalCalendarSummarys();
              foreach (DataRow row in dataSet.Tables[2].Rows)
              {
                FeesFiscalCalendar fiscalCalendar = new FeesFiscalCalendar();
                fiscalCalendar.Populate(row);
                // Table 3 holds periods for several years, and passing this calendar's ID selects
                // its rows.
                fiscalCalendar.Periods.Populate(dataSet.Tables[3], fiscalCalendar.ID);
                FiscalCalendars.Value.Add(fiscalCalendar);
              }

            }
            // Refreshes the fees cache inside the transaction, before Commit.
            FeesCache.Repopulate();
          }
          
          trans.Commit();
          ret = true;
        }
      }
      catch (FeesDatabaseExceptionDuplicateCheck ex)
      {
        ValidationError validationError = new ValidationError();

        validationError.Message = ex.Message;
        errors.Add(validationError);
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        ret = false;
      }
      catch (FeesDatabaseExceptionFiscalPeriodsCheck ex)
      {
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        ret = false;
        FiscalCalendar.UndoChanges();
      }

      return ret;
    }

    /// <summary>
    /// Saves only the period statuses of the loaded FiscalCalendar, sent as XML from
    /// PeriodsForUpdate, then reloads the header and periods from tables 0 and 1. FiscalCalendar
    /// must be set, and unlike Save this method does not rebuild FiscalCalendars.
    /// </summary>
    [DatabaseCommand("symetro.Fees_pix_FeesFiscalYearDetail_Update")]
    public bool UpdatePeriodStatus()
    {
      bool ret = false;
      IDbCommand command = createDatabaseCommandFromAttribute();

      command.CommandType = CommandType.StoredProcedure;

      addCommandParameter(command, "@fiscalCalendarId", FiscalCalendar.FiscalIdAttribute);
      addCommandParameter(command, "@xmlFiscalYearSchedule", FiscalCalendar.PeriodsForUpdate.GetSaveXMLContent());

      try
      {
        using (DatabaseTransaction trans = new DatabaseTransaction())
        {
          Database database = Cache.CurrentDatabase;
          DataSet dataSet = database.RetrieveDataSet(command);

          FiscalCalendar = new FeesFiscalCalendar();
          FiscalCalendarPeriods = new FeesFiscalCalendarPeriods();

          if (dataSet.Tables[0].Rows.Count > 0)
          {
            FiscalCalendar.Populate(dataSet.Tables[0].Rows[0]);
          }
          if (dataSet.Tables[1].Rows.Count > 0)
          {
            FiscalCalendarPeriods.Populate(dataSet.Tables[1]);
            FiscalCalendar.Periods = FiscalCalendarPeriods;
          }

          FeesCache.Repopulate();
          
          trans.Commit();
          ret = true;
        }
      }
      catch (FeesDatabaseExceptionDuplicateCheck ex)
      {
        ValidationError validationError = new ValidationError();

        validationError.Message = ex.Message;
        errors.Add(validationError);
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        ret = false;
      }
      catch (FeesDatabaseExceptionFiscalPeriodsCheck ex)
      {
        ValidationError validationError = new ValidationError();

        validationError.Message = ex.Message;
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        ret = false;
        FiscalCalendar.UndoChanges();
      }

      return ret;
    }

    /// <summary>
    /// Discards in-memory edits by reloading the current calendar from the database by its id.
    /// FiscalCalendar must not be null.
    /// </summary>
    public void Undo()
    {
      this.Populate( FiscalCalendar.FiscalId );
    }

    /// <summary>
    /// True only when the calendar's own checks pass and then the period open/close rules pass. The
    /// second check is skipped once the first fails.
    /// </summary>
    public bool Valid()
    {
      bool valid = false;

      valid = FiscalCalendar.Valid();
      valid = valid && ValidatePeriodsStatus(FiscalCalendar);

      return valid;

    }

		public void ClearChangeFlags()
		{
      FiscalCalendar.ClearChangeFlags();
		}

		/// <summary>
		/// Null-safe: before any load there is nothing to report as changed.
		/// </summary>
		public bool Changed()
    {
      if (FiscalCalendar == null)
        return false;
      return FiscalCalendar.Changed();
    }

    /// <summary>
    /// Order matters here. The plugin must exist and return non-empty XML, the XML must pass the
    /// XSD before loadFiscalCalendar parses it, and the cross-year checks run on the parsed list
    /// before any year is saved. Each Save commits its own transaction, so years saved before a
    /// later failure stay saved.
    /// </summary>
    public bool Import()
    {
      // Find the import Plugin and find out which method to call
      PopulatePlugInDetails();

      // A null assembly name means no plugin details have been loaded.
      if (plugInInfo.ContainingAssembly == null)
      {
        Cache.StatusMessage("In order to import the Fiscal Calendar the import method must first be specified through Tools | Fees Billing | Parameters – Panel 2: Fiscal Calendar Import Facility", UserMessageEventEnum.Error);
        return false;
      }

      // The as cast yields null when the created object does not implement IFiscalCalendar, and
      // that case gets the same message.
      IFiscalCalendar plugin = pluginManager.createInstanceOf(plugInInfo) as IFiscalCalendar;

      if (plugin == null)
      {
        Cache.StatusMessage("In order to import the Fiscal Calendar the import method must first be specified through Tools | Fees Billing | Parameters – Panel 2: Fiscal Calendar Import Facility", UserMessageEventEnum.Error);
        return false;
      }

      // Get the Import XML from the import method...
      XmlDocument importDoc = plugin.GetFiscalCalendar();

      // Validate the data against the XSD for the import facility
      if (importDoc == null || importDoc.InnerXml == "") 
      {
        Cache.StatusMessage("No data found for import.", UserMessageEventEnum.Error);
        return false;
      }

      if (!validateAgaintXSD(importDoc))
        return false;

      loadFiscalCalendar(importDoc);

      if (!validateNextYearStartDate())
        return false; 

      if (!validateIfFirstYearIsCurrent())
        return false;  

      return validateAndImport();
    }

    /// <summary>
    /// Parses each year element into a new FeesFiscalCalendar and appends it to
    /// FiscalCalendarsForImportValidation. The FiscalCalendar field is the working object, so
    /// afterwards it holds the last year parsed. A missing attribute or a non-numeric year or
    /// period number throws here, which is why this runs only after the XSD check.
    /// </summary>
    private void loadFiscalCalendar(XmlDocument importDoc)
    {
      FiscalCalendarsForImportValidation = new FeesFiscalCalendarSummarys();

      XmlNamespaceManager namespaceManager = new XmlNamespaceManager(importDoc.NameTable);
      // The elements live in the schema's namespace, so every XPath step needs this prefix. The
      // name default is only a local alias.
      namespaceManager.AddNamespace("default", "http://britevik.co.uk/symetro/fees/fiscalyeardef");

      XmlNodeList fiscalYears = importDoc.SelectNodes( "default:fiscalcalendar/default:years/default:year", namespaceManager);
      foreach (XmlNode year in fiscalYears)
      {
        FiscalCalendar = new FeesFiscalCalendar();

        DateTime date = new DateTime();

        XmlAttribute yearAttribute;
        yearAttribute = year.Attributes["startdate"];

        // A date that fails to parse keeps the value the new object started with; it does not stop
        // the load.
        if (DateTime.TryParse(yearAttribute.Value, out date))
        {
          FiscalCalendar.StartDate = Convert.ToDateTime(yearAttribute.Value);
        }
        yearAttribute = year.Attributes["year"];
        FiscalCalendar.FiscalYearAttribute.Value = Convert.ToInt32(yearAttribute.Value);
        yearAttribute = year.Attributes["enddate"];
        if (DateTime.TryParse(yearAttribute.Value, out date))
        {
          FiscalCalendar.EndDate = Convert.ToDateTime(yearAttribute.Value);
        }
        yearAttribute = year.Attributes["description"];
        FiscalCalendar.FiscalDescriptionAttribute.Value = yearAttribute.Value;

        XmlNodeList periods;
        periods = year.SelectNodes("default:periods/default:period", namespaceManager);

        foreach (XmlNode period in periods)
        {
          FeesFiscalCalendarPeriod feesFiscalCalendarPeriod = new FeesFiscalCalendarPeriod(true);

          XmlAttribute periodAttribute;
          periodAttribute = period.Attributes["number"];
          feesFiscalCalendarPeriod.PeriodAttribute.Value = Convert.ToInt32(periodAttribute.Value);

          periodAttribute = period.Attributes["startdate"];
          if (DateTime.TryParse(periodAttribute.Value, out date))
          {
            feesFiscalCalendarPeriod.StartDateAttribute.Value = Convert.ToDateTime(periodAttribute.Value);
          }

          periodAttribute = period.Attributes["enddate"];
          if (DateTime.TryParse(periodAttribute.Value, out date))
          {
            feesFiscalCalendarPeriod.EndDateAttribute.Value = Convert.ToDateTime(periodAttribute.Value);
          }

          periodAttribute = period.Attributes["status"];

          // Status C in either case sets Active to true, and any other value sets it to false.
          // ValidatePeriodsStatus treats a true ActiveAttribute as closed.
          if (periodAttribute.Value.ToUpper() == "C")
          {
            feesFiscalCalendarPeriod.Active = true;
          }
          else
          {
            feesFiscalCalendarPeriod.Active = false;
          }

          FiscalCalendar.Periods.Value.Add(feesFiscalCalendarPeriod);
        }

        FiscalCalendarsForImportValidation.Value.Add(FiscalCalendar);
      }
    }

    /// <summary>
    /// Validates and saves each parsed year in order and stops at the first failure, after the
    /// earlier years have been committed. Each year goes through the date rules, then the
    /// open/close rules, then Save with fromImport true.
    /// </summary>
    private bool validateAndImport()
    {
      foreach (FeesFiscalCalendar calendar in FiscalCalendarsForImportValidation.Value)
      {
        if (!validateXML(calendar))
          return false; 

        if (!ValidatePeriodsStatus(calendar))
          return false;

        if (!Save(calendar, true))
          return false;

        // After a successful Save, Errors can only hold entries added before it, since nothing
        // here clears the list. Any entry stops the import and shows the first message.
        if (this.Errors.Count > 0)
        {
          Cache.StatusMessage(this.Errors.Item(0).Message, UserMessageEventEnum.Error);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Applies only when the file has more than one year, in which case the first year must contain
    /// today according to isCurrentFiscalYear. A single-year file passes whatever its dates.
    /// </summary>
    private bool validateIfFirstYearIsCurrent()
    {
      if (this.FiscalCalendarsForImportValidation.Value.Count > 1)
      {
        FeesFiscalCalendar calendar = this.FiscalCalendarsForImportValidation.Value[0] as FeesFiscalCalendar;

        if (!isCurrentFiscalYear(calendar))
        {
          Cache.StatusMessage("Import has been halted as the import file does not contain the correct data for the current Fiscal Year", UserMessageEventEnum.Error);
          return false;
        }
        else
          return true;
      }
      else
        return true;
    }

    /// <summary>
    /// Compares only the last two years: the last year's first period must start the day after the
    /// previous year's last period ends. For example, a last period ending 31 March requires the
    /// next year to start 1 April. Earlier pairs in a longer file are not compared here.
    /// </summary>
    private bool validateNextYearStartDate()
    {
      // If there are more than one fiscal year returned make sure they are sequential
      if (this.FiscalCalendarsForImportValidation.Value.Count > 1)
  
      {
        if (((FeesFiscalCalendarPeriod)((FeesFiscalCalendar)this.FiscalCalendarsForImportValidation.Value[this.FiscalCalendarsForImportValidation.Value.Count - 1]).Periods.Value[0]).StartDate !=
          ((FeesFiscalCalendarPeriod)((FeesFiscalCalendar)this.FiscalCalendarsForImportValidation.Value[this.FiscalCalendarsForImportValidation.Value.Count - 2]).Periods.Value[((FeesFiscalCalendar)this.FiscalCalendarsForImportValidation.Value[this.FiscalCalendarsForImportValidation.Value.Count - 2]).Periods.Value.Count - 1]).EndDate.AddDays(1))
        {
          Cache.StatusMessage("The Current Year and the Next Year are not sequential.", UserMessageEventEnum.Error);
          return false;
        }
        else
          return true;
      }
      else
        return true;
    }

    /// <summary>
    /// Both bounds are exclusive, so on the start or end date itself the calendar is not current.
    /// Dates are compared with their time parts against midnight today.
    /// </summary>
    public bool isCurrentFiscalYear(FeesFiscalCalendar calendar)
    {
      // This is a query to determine whether the calendar we are using is synonymous with today's date
      if (DateTime.Today < calendar.EndDate && DateTime.Today > calendar.StartDate)
        return true;

      return false;
    }

    /// <summary>
    /// Runs the period-sequence, year-end and year-start checks in that order and stops at the
    /// first failure, so only one message is shown.
    /// </summary>
    private bool validateXML(FeesFiscalCalendar calendar)
    {
      bool valid = true;

      valid = validateEndDatesForPeriods(calendar);
      valid = valid && validateYearEndDate(calendar);
      valid = valid && validateYearStartDate(calendar);

      return valid;
    }

    /// <summary>
    /// For example, if period 1 ends 31 January, period 2 must start 1 February. The comparison is
    /// exact, so a time of day on either date breaks it, and fewer than two periods always pass.
    /// </summary>
    private bool validateEndDatesForPeriods(FeesFiscalCalendar calendar)
    {
      // Validate that current period's start date = previous period's end date + 1 days. 

      for (int i = 1; i < calendar.Periods.Value.Count; i++)
      {
        if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).StartDate != ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i - 1]).EndDate.AddDays(1))
        {
          Cache.StatusMessage("The dates are not sequential.", UserMessageEventEnum.Error);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Indexes the first period, so the calendar needs at least one period.
    /// </summary>
    private bool validateYearStartDate(FeesFiscalCalendar calendar)
    {
      // Validation Year StartDate should equal first period's StartDate

      if (calendar.StartDate != ((FeesFiscalCalendarPeriod)calendar.Periods.Value[0]).StartDate)
      {
        Cache.StatusMessage("The start date for the year does not match the start date of the first period", UserMessageEventEnum.Error);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Uses the last period, found at Count - 1, so at least one period is needed.
    /// </summary>
    private bool validateYearEndDate(FeesFiscalCalendar calendar)
    {
      // Validation Year Enddate should equal last period's EndDate
      if (calendar.EndDate != ((FeesFiscalCalendarPeriod)calendar.Periods.Value[calendar.Periods.Value.Count - 1]).EndDate)
      {
        Cache.StatusMessage("The end date for the year does not match the end date of the last period", UserMessageEventEnum.Error);
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Serialises the document and reads it through a validating reader that uses
    /// FeesFiscalCalendarImport.xsd from beside the entry assembly. With no validation handler set,
    /// the first schema error throws during Read and is reported below.
    /// </summary>
    private bool validateAgaintXSD(XmlDocument doc)
    {
      // Check if the document validates against our XML schema
      string startupPath = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

      try
      {
        XmlSchemaSet sc = new XmlSchemaSet();
        sc.Add("http://britevik.co.uk/symetro/fees/fiscalyeardef", Path.Combine(startupPath, "FeesFiscalCalendarImport.xsd"));

        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ValidationType = ValidationType.Schema;
        settings.Schemas.Add(sc);

        // Reading to the end is what performs the validation; the nodes themselves are discarded.
        XmlReader reader = XmlReader.Create(new MemoryStream(System.Text.ASCIIEncoding.ASCII.GetBytes(doc.OuterXml)), settings);
        while (reader.Read()) ;

        return true;
      }
      catch (XmlException ex)
      {
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        return false;
      }
      catch (XmlSchemaException ex)
      {
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        return false;
      }
      catch (Exception ex)
      {
        Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
        return false;
      }
    }

    /// <summary>
    /// Checks only periods whose ActiveAttribute changed, with Value true meaning closed. A period
    /// may close only after the one before it, across years for the first period, and not while
    /// today lies inside it. It may reopen only while the one after it is open. For example, with
    /// twelve periods, closing period 3 fails if period 2 is open or if today lies between the
    /// starts of periods 3 and 4. An empty period list passes.
    /// </summary>
    public bool ValidatePeriodsStatus(FeesFiscalCalendar calendar)
    {
      // Validation of Opening\Closing Periods 

      for (int i = 0; i < calendar.Periods.Value.Count; i++)
      {
        // For the first period, the predecessor is the last period of the previous year in
        // FiscalCalendars.
        if (i == 0 && ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Changed())
        {
          FeesFiscalCalendar previousCalendar = FiscalCalendars.GetPreviousFiscalYear(calendar);
          // With no earlier year, closing the first period is not checked. Reopening it and the
          // later periods still are.
          if (previousCalendar != null && ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            // Today counts as inside the period when it is after the period's start and before the
            // next period's start. A one-period calendar skips this test here and is checked in
            // the last-period branch.
            if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).StartDate < DateTime.Now && calendar.Periods.Value.Count > i + 1 && DateTime.Now < ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i + 1]).StartDate)
            {
              Cache.StatusMessage("It is not possible to close current or future fiscal period", UserMessageEventEnum.Error);
              return false;
            }

            if ((((FeesFiscalCalendarPeriod)previousCalendar.Periods.Value[previousCalendar.Periods.Value.Count - 1]).ActiveAttribute.Value == false))
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }

          }
          // Reopening the first period requires the second period to be open as well.
          if (!((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            if (calendar.Periods.Value.Count > i + 1 && ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i + 1]).ActiveAttribute.Value)
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }
          }

        }

        // For the last period, the successor is the first period of the next year, which must
        // exist before closing.
        if (i == calendar.Periods.Value.Count - 1 && ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Changed())
        {
          FeesFiscalCalendar nextCalendar = FiscalCalendars.GetNextFiscalYear(calendar);

          if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            if (nextCalendar == null)
            {
              Cache.StatusMessage("Next Fiscal year\\period must be defined before final fiscal period can be closed", UserMessageEventEnum.Error);
              return false;
            }
            if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).StartDate < DateTime.Now && DateTime.Now < ((FeesFiscalCalendarPeriod)nextCalendar.Periods.Value[0]).StartDate)
            {
              Cache.StatusMessage("It is not possible to close current or future fiscal period", UserMessageEventEnum.Error);
              return false;
            }

            if ((i - 1 >= 0) && (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i - 1]).ActiveAttribute.Value == false))
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }
          }

          if (!((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            // Reopening with no next year passes at once. Because this is the final index, no
            // later period is skipped.
            if (nextCalendar == null)
              return true;

            if (((FeesFiscalCalendarPeriod)nextCalendar.Periods.Value[0]).ActiveAttribute.Value)
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }
          }
        }

        // Middle periods are compared with their direct neighbours, which always exist here
        // because i is neither 0 nor the last index.
        if (i != calendar.Periods.Value.Count - 1 && i != 0 && ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Changed())
        {
          if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).StartDate < DateTime.Now && DateTime.Now < ((FeesFiscalCalendarPeriod)calendar.Periods.Value[i + 1]).StartDate)
            {
              Cache.StatusMessage("It is not possible to close current or future fiscal period", UserMessageEventEnum.Error);
              return false;
            }
            if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i - 1]).ActiveAttribute.Value == false)
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }
          }

          if (!((FeesFiscalCalendarPeriod)calendar.Periods.Value[i]).ActiveAttribute.Value)
          {
            if (((FeesFiscalCalendarPeriod)calendar.Periods.Value[i + 1]).ActiveAttribute.Value)
            {
              Cache.StatusMessage("The periods are not closed in sequence", UserMessageEventEnum.Error);
              return false;
            }
          }
        }
      }

      return true;
    }
  }
}
