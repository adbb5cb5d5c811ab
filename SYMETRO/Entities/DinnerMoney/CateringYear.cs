/*
 * Models catering years and the CateringYears list attribute that holds them. Each year is a named
 * start date with a frequency that decides whether a repeat-on-date or a repeat-on-day choice
 * applies. A year carries a status alongside its attribute change flags, and the list uses that
 * status to skip deleted entries when counting, validating and checking for clashes, while still
 * sending them to the save XML. The list's change tracking, validation, clearing and undo run the
 * base ListAttribute logic and then cascade to each year. Saving walks every year into one
 * DatabaseXMLParameter whose columns come from GetSaveXMLColumnNames.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
  [DebuggerDisplay ( "CateringYearID={cateringYearID}, Name={name}, CateringDate={cateringDate}, CateringFrequency={cateringFrequency}, RepeatOnDate={repeatOnDate}, RepeatOnDay={repeatOnDay}, LastUsedDate={lastUsedDate}" )]
  public class CateringYear : IValidateable, IComparable<CateringYear>
  {
    /// <summary>
    /// Shared by all instances; nextNewID decrements it before returning, so successive new objects
    /// get -1, -2, -3 and so on.
    /// </summary>
    private static int lastNewID = 0;
    private static int nextNewID { get { return --lastNewID; } }

    /// <summary>
    /// Uses the DinnerMoneySetup domain for every attribute.
    /// </summary>
    public CateringYear ()
      : this ( InformationDomainEnum.DinnerMoneySetup )
    {}

    public ValidationErrors ValidationErrors = new ValidationErrors();
  

    protected readonly IntegerAttribute cateringYearID        = new IntegerAttribute  ( InformationDomainEnum.None );
    protected readonly StringAttribute  name                  = new StringAttribute   ( 1, 30, InformationDomainEnum.None );
    protected readonly DateAttribute    cateringDate          = new DateAttribute     ( InformationDomainEnum.None );
    protected readonly EntityAttribute  cateringFrequency     = new EntityAttribute   ( InformationDomainEnum.None, new AbstractCollectionReference ( Cache.GetCateringFrequencys ) );
    protected readonly EntityAttribute  repeatOnDate          = new EntityAttribute   ( InformationDomainEnum.None, new AbstractCollectionReference ( Cache.GetCateringYearRepeatOnDates ) );
    protected readonly EntityAttribute  repeatOnDay           = new EntityAttribute   ( InformationDomainEnum.None, new AbstractCollectionReference ( Cache.GetCateringYearRepeatOnDays ) );
    protected readonly DateAttribute    lastUsedDate          = new DateAttribute     ( InformationDomainEnum.None );
    protected          StatusEnum       status                = StatusEnum.Unchanged;


    /// <summary>
    /// Replaces the None domain from the field initialisers on every attribute; status is a plain
    /// field and takes no domain.
    /// </summary>
    public CateringYear ( InformationDomainEnum domain )
    {
      cateringYearID          .InformationDomain  = domain;
      name                    .InformationDomain  = domain;
      cateringDate            .InformationDomain  = domain;
      cateringFrequency       .InformationDomain  = domain;
      repeatOnDate            .InformationDomain  = domain;
      repeatOnDay             .InformationDomain  = domain;
      lastUsedDate            .InformationDomain  = domain;

      cateringDate            .ValidationDelegate = new Valid ( cateringDate_ValidationDelegate );
      name                    .Required           =
      cateringDate            .Required           =
      cateringFrequency       .Required           = true;

      // A fresh object gets a temporary negative id, and clearing the flag afterwards keeps this
      // assignment from counting as a change. The DataRow constructor and Assign overwrite it.
      cateringYearID.Value = nextNewID;
      cateringYearID.ClearChangeFlag ();

      // Captures the repeat fields' ReadOnly as it stands at construction, before the frequency
      // handler alters it, so the handler can restore it for whichever field becomes active.
      repeatOnDateReadOnly = repeatOnDate.ReadOnly;
      repeatOnDayReadOnly = repeatOnDay.ReadOnly;
      // Subscribed in the constructor that every other constructor chains to, so it is in place
      // before any later frequency assignment.
      cateringFrequency.AttributeValueChanged += new AttributeValueChangedHandler ( cateringFrequency_AttributeValueChanged );
    }

    /// <summary>
    /// Called by Server.
    /// </summary>
    public CateringYear ( InformationDomainEnum domain, DataRow dataRow ) : this ( domain )
    {
      if (dataRow == null) throw new ArgumentNullException ( "dataRow" );

      SqlBinding.BindAttribute ( dataRow, "catering_year_id", cateringYearID );
      SqlBinding.BindAttribute ( dataRow, "name", name );
      SqlBinding.BindAttribute ( dataRow, "catering_date", cateringDate );
      SqlBinding.BindAttribute ( dataRow, "catering_frequency_id", cateringFrequency );
      SqlBinding.BindAttribute ( dataRow, "repeat_on_date_id", repeatOnDate );
      SqlBinding.BindAttribute ( dataRow, "repeat_on_day_id", repeatOnDay );
      SqlBinding.BindAttribute ( dataRow, "last_used_date", lastUsedDate );

      // A year whose last-used date is set is locked, with all five editable attributes made
      // read-only. The flags captured earlier in the constructor keep their construction-time
      // values.
      if( IsUsed )
      {
        name.ReadOnly = cateringDate.ReadOnly = cateringFrequency.ReadOnly = repeatOnDate.ReadOnly = repeatOnDay.ReadOnly = true;
      }

      // Makes a loaded year start as Unchanged, so it counts as changed only after edits or a
      // status change.
      status = StatusEnum.Unchanged;
    }

    /// <summary>
    /// Keeps the source's information domain, read from its id attribute.
    /// </summary>
    public CateringYear ( CateringYear that ) : this ( that.cateringYearID.InformationDomain, that ) { }

    public CateringYear ( InformationDomainEnum domain, CateringYear that ) : this ( domain )
    {
      // Assign copies the source's status too; the flags are then cleared so the copied attribute
      // values become this object's starting point.
      Assign ( that );
      ClearChangeFlags();
    }

    private bool cateringDate_ValidationDelegate ()
    {
      return Validation.DateInAnyAcademicYear ( cateringDate );
    }

    private bool repeatOnDateReadOnly;
    private bool repeatOnDayReadOnly;
    /// <summary>
    /// With no frequency, nothing is switched. For monthly (code M), repeat-on-date becomes
    /// required and gets its captured ReadOnly back, while repeat-on-day becomes optional and
    /// read-only. Any other frequency does the reverse. An editable, empty active field is set to
    /// the first cached entry.
    /// </summary>
    private void cateringFrequency_AttributeValueChanged ( object sender, AttributeValueChangedEventArgs args )
    {
      if (cateringFrequency.IsNull) return;

      if (IsMonthly)
      {
        repeatOnDate.Required = true;
        repeatOnDate.ReadOnly = repeatOnDateReadOnly;
        repeatOnDay.Required = false;
        repeatOnDay.ReadOnly = true;
        if (!repeatOnDate.ReadOnly && repeatOnDate.IsNull) repeatOnDate.Value = Cache.CateringYearRepeatOnDates.Item(0);
      }
      else
      {
        repeatOnDate.Required = false;
        repeatOnDate.ReadOnly = true;
        repeatOnDay.Required = true;
        repeatOnDay.ReadOnly = repeatOnDayReadOnly;
        if (!repeatOnDay.ReadOnly && repeatOnDay.IsNull) repeatOnDay.Value = Cache.CateringYearRepeatOnDays.Item(0);
      }
    }

    #region Attributes

    public IntegerAttribute CateringYearIDAttribute { get { return cateringYearID; } }
    public StringAttribute NameAttribute { get { return name; } }
    public DateAttribute CateringDateAttribute { get { return cateringDate; } }
    public EntityAttribute CateringFrequencyAttribute { get { return cateringFrequency; } }
    public EntityAttribute RepeatOnDateAttribute { get { return repeatOnDate; } }
    public EntityAttribute RepeatOnDayAttribute { get { return repeatOnDay; } }
    public DateAttribute LastUsedDateAttribute { get { return lastUsedDate; } }

    #endregion Attributes

    #region Properties

    public int CateringYearID { get { return cateringYearID.Value; } }
    public string Name { get { return name.Value; } set { name.Value = value; } }
    public DateTime CateringDate { get { return cateringDate.Value; } set { cateringDate.Value = value; } }
    public CateringFrequency CateringFrequency { get { return (CateringFrequency)cateringFrequency.Value; } set { cateringFrequency.Value = value; } }
    public CateringYearRepeatOnDate RepeatOnDate { get { return (CateringYearRepeatOnDate)repeatOnDate.Value; } set { repeatOnDate.Value = value; } }
    public CateringYearRepeatOnDay RepeatOnDay { get { return (CateringYearRepeatOnDay)repeatOnDay.Value; } set { repeatOnDay.Value = value; } }
    public DateTime LastUsedDate { get { return lastUsedDate.Value; } }
    /// <summary>
    /// A year counts as used as soon as any last-used date is present.
    /// </summary>
    public bool IsUsed { get { return !lastUsedDate.IsNull; } }
    /// <summary>
    /// False when no frequency is set.
    /// </summary>
    public bool IsMonthly { get { return cateringFrequency.Value != null && cateringFrequency.Value.Code == "M"; } }
    public StatusEnum Status { get { return status; } set { status = value; } }

    #endregion Properties

    #region Constants

    public static readonly string ENTITY_NAME = Text.ReplaceTexts("Catering Year");

    #endregion Constants

    /// <summary>
    /// Copies values, null flags, ReadOnly and Required settings, the date bounds and the status,
    /// so the copy has the same editability as the source. The repeat fields' ReadOnly and Required
    /// are copied after the frequency, so if setting the frequency triggers the change handler, the
    /// source's settings still win.
    /// </summary>
    public void Assign ( CateringYear that )
    {
      if (that == null) throw new ArgumentNullException("that");

      cateringYearID.Value            = that.cateringYearID.Value;
      cateringYearID.IsNull           = that.cateringYearID.IsNull;
      name.Value                      = that.name.Value;
      name.IsNull                     = that.name.IsNull;
      name.ReadOnly                   = that.name.ReadOnly;
      cateringDate.Value              = that.cateringDate.Value;
      cateringDate.IsNull             = that.cateringDate.IsNull;
      cateringDate.ReadOnly           = that.cateringDate.ReadOnly;
      cateringDate.MinValue           = that.cateringDate.MinValue;
      cateringDate.MaxValue           = that.cateringDate.MaxValue;
      cateringFrequency.Value         = that.cateringFrequency.Value;
      cateringFrequency.IsNull        = that.cateringFrequency.IsNull;
      cateringFrequency.ReadOnly      = that.cateringFrequency.ReadOnly;
      repeatOnDate.Value              = that.repeatOnDate.Value;
      repeatOnDate.IsNull             = that.repeatOnDate.IsNull;
      repeatOnDate.ReadOnly           = that.repeatOnDate.ReadOnly;
      repeatOnDate.Required           = that.repeatOnDate.Required;
      repeatOnDay.Value               = that.repeatOnDay.Value;
      repeatOnDay.IsNull              = that.repeatOnDay.IsNull;
      repeatOnDay.ReadOnly            = that.repeatOnDay.ReadOnly;
      repeatOnDay.Required            = that.repeatOnDay.Required;
      lastUsedDate.Value              = that.lastUsedDate.Value;
      lastUsedDate.IsNull             = that.lastUsedDate.IsNull;
      status                          = that.status;
    }

    #region IValidateable Members

    public bool Valid ()
    {
      ValidationErrors.Clear ();
      AbstractAttribute.Valid ( this, ValidationErrors );
      return ValidationErrors.Count == 0;
    }

    #endregion IValidateable Members

    #region IChangeable Members

    public bool Changed ()
    {
      // Also true when only the status differs from Unchanged, such as a year marked Deleted
      // without any attribute edits.
      return AbstractAttribute.Changed ( this ) || status != StatusEnum.Unchanged;
    }

    public void ClearChangeFlags ()
    {
      AbstractAttribute.ClearChangeFlags ( this );
    }

    public void UndoChanges ()
    {
      AbstractAttribute.UndoChanges ( this );
    }

    #endregion IChangeable Members

    #region IComparable<CateringYear> Members

    int IComparable<CateringYear>.CompareTo ( CateringYear that )
    {
      // A null year sorts before any year; otherwise years are ordered by catering date.
      if (that == null) return 1;
      return cateringDate.CompareTo ( that.cateringDate );
    }

    #endregion


    public void BuildXMLForSaving ( DatabaseXMLParameter xmlParameter )
    {
      // if nothing changed, add nothing.
      if (status == StatusEnum.Unchanged) return;

      // if there is no catering frequency, then not all mandatory fields have been completely filled in.
      if (cateringFrequency.IsNull) return;

      // A deleted year sends only its id and status, with the five other columns null. Otherwise
      // exactly one of repeatOnDate and repeatOnDay is sent, chosen by IsMonthly. The seven values
      // must stay in the same order as GetSaveXMLColumnNames.
      xmlParameter.AppendData (
                  cateringYearID,
                  status != StatusEnum.Deleted ? name : null,
                  status != StatusEnum.Deleted ? cateringDate : null,
                  status != StatusEnum.Deleted ? cateringFrequency : null,
                  status != StatusEnum.Deleted ? ( IsMonthly ? repeatOnDate : null ) : null,
                  status != StatusEnum.Deleted ? ( IsMonthly ? null : repeatOnDay ) : null,
                  (byte)status
                );
    }

    /// <summary>
    /// Seven names matching, position for position, the values BuildXMLForSaving appends, ending
    /// with the status byte.
    /// </summary>
    public static string[] GetSaveXMLColumnNames ()
    {
      return new string[] { "catering_year_id", "name", "catering_date", "catering_frequency_id", "repeat_on_date_id", "repeat_on_day_id", "status" };
    }
  }


  [DebuggerDisplay ( "{ToString()}" )]
  public class CateringYears : ListAttribute
  {
    /// <summary>
    /// Each format takes the entity name first; the d pattern prints the candidate's catering date
    /// and the greatest last-used date as short dates.
    /// </summary>
    private const string MSG_ERROR_FORMAT_CATERING_DATE_BEFORE_LAST_USED_DATE = "{0} with Catering Date '{1:d}' must start after any others were last used by the system ({2:d}).";
    private const string MSG_ERROR_FORMAT_NAME_ALREADY_EXISTS = "{0} Name {1} already exists.";
    private const string MSG_ERROR_FORMAT_DATE_ALREADY_EXISTS = "{0}'s Catering Date '{1}' already exists.";

    public ValidationErrors ValidationErrors = new ValidationErrors();

    /// <summary>
    /// Years created by Populate and Assign take this list's information domain.
    /// </summary>
    public CateringYears ( InformationDomainEnum domain )
      : base(domain)
    {}

    /// <summary>
    /// Called by Server.
    /// </summary>
    public void Populate(DataTable dataTable)
    {
      if (dataTable == null) throw new ArgumentNullException("dataTable");

      foreach (DataRow dataRow in dataTable.Rows) Add(new CateringYear(InformationDomain, dataRow));
    }

    public void Assign(CateringYears those)
    {
      if (those == null) throw new ArgumentNullException("those");

      // Clears before copying, so the result matches those exactly; each entry is a new
      // CateringYear object rather than the same instance.
      Value.Clear();
      foreach (CateringYear that in those.Value) Add(new CateringYear(InformationDomain, that));
    }

    public int Add(CateringYear cateringYear)
    {
      if (cateringYear == null) throw new ArgumentNullException("cateringYear");

      // Returns the position IList.Add reports for the new item.
      return Value.Add(cateringYear);
    }

    public void Remove(CateringYear cateringYear)
    {
      if (cateringYear == null) throw new ArgumentNullException("cateringYear");

      // Removes by reference, since CateringYear does not override Equals. Marking a year Deleted
      // instead keeps it in the list, so it still reaches the save XML.
      Value.Remove(cateringYear);
    }

    public CateringYear this[int index]
    {
      get { return Value[index] as CateringYear; }
    }

    #region Properties

    public int UndeletedCount
    {
      get
      {
        int count = 0;
        // This is the count that validation compares with the minimum and maximum lengths.
        foreach (CateringYear cateringYear in Value) if (cateringYear.Status != StatusEnum.Deleted) count++;
        return count;
      }
    }

    public DateTime? GreatestLastUsedDate
    {
      get
      {
        DateTime? greatestSoFar;
        greatestSoFar = null;
        foreach (CateringYear cateringYear in Value)
        {
          if (cateringYear.Status != StatusEnum.Deleted && !cateringYear.LastUsedDateAttribute.IsNull)
          {
            // A date replaces the current maximum only when it is strictly greater. For example,
            // last-used days 1, 5 and 3 give day 5; with no undeleted year that has been used, the
            // result is null.
            if (greatestSoFar.HasValue && !(cateringYear.LastUsedDateAttribute.Value > greatestSoFar)) continue;
            greatestSoFar = cateringYear.LastUsedDateAttribute.Value;
          }
        }

        return greatestSoFar;
      }
    }

    public void Sort()
    {
      // The cast holds because createEmptyList builds a List<CateringYear>. Sorting uses
      // IComparable<CateringYear>, ascending by catering date, and the reverse then puts the
      // latest year first.
      List<CateringYear> aList = (List<CateringYear>)Value;
      aList.Sort();
      aList.Reverse();
    }

    /// <summary>
    /// Finds the catering year that the current date resides in.
    /// </summary>
    /// <returns>The latest CateringYear whose Catering Date is on or before the current date, or null if there is none.</returns>
    public CateringYear CurrentCateringYear
    {
      get
      {
        DateTime today = dateTimeNow;
        return ContainingCateringYear(today);
      }
    }

    /// <summary>
    /// Picks the latest year starting on or before the date. Deleted years are included, since
    /// status is not checked, and on equal dates the first one found is kept. For example, years
    /// starting on days 10 and 20 give the day-10 year for day 15 and null for day 5. Times are
    /// compared too, so a year starting at midnight today matches the DateTime.Now used by
    /// CurrentCateringYear.
    /// </summary>
    public CateringYear ContainingCateringYear(DateTime date)
    {
      CateringYear matchingCateringYear = null;

      foreach (CateringYear year in Value)
      {
        if (year.CateringDate <= date)
        {
          if (matchingCateringYear == null || (year.CateringDate > matchingCateringYear.CateringDate))
          {
            matchingCateringYear = year;
          }
        }
      }

      return matchingCateringYear;
    }

    #region DateTime.Now is near impossible to Cover!

    [CoverageExclude]
    static DateTime dateTimeNow { get { return DateTime.Now; } }

    #endregion DateTime.Now is near impossible to Cover!

    #endregion Properties

    /// <summary>
    /// Checks a new or edited year against the others. Undeleted years with a different id, or with
    /// no id, are compared first by name and then by catering date. In a dry run, the first clash
    /// adds its message and ends the loop; otherwise it throws ApplicationException.
    /// </summary>
    public bool AllowAddUpdate(CateringYear newExistingCateringYear, bool dryRun, out string errors)
    {
      if (newExistingCateringYear == null) throw new ArgumentNullException("newExistingCateringYear");

      List<string> messages = new List<string>();
      foreach (CateringYear checkExistingCateringYear in Value)
      {
        // if it's deleted then ignore it
        if (checkExistingCateringYear.Status != StatusEnum.Deleted)
        {
          // ignore if it's the same as the one we are adding/updating
          if (checkExistingCateringYear.CateringYearIDAttribute.IsNull || checkExistingCateringYear.CateringYearID != newExistingCateringYear.CateringYearID)
          {
            // same Name?
            if (checkExistingCateringYear.Name == newExistingCateringYear.Name)
            {
              string message = string.Format(MSG_ERROR_FORMAT_NAME_ALREADY_EXISTS, CateringYear.ENTITY_NAME, checkExistingCateringYear.Name);
              if (dryRun) { messages.Add(message); break; } else throw new ApplicationException(message);
            }

            // same date?
            if (checkExistingCateringYear.CateringDate == newExistingCateringYear.CateringDate)
            {
              string message = string.Format(MSG_ERROR_FORMAT_DATE_ALREADY_EXISTS, CateringYear.ENTITY_NAME, checkExistingCateringYear.CateringDateAttribute);
              if (dryRun) { messages.Add(message); break; } else throw new ApplicationException(message);
            }
          }
        }

      }

      // Separately from the loop, the catering date must be at least the day after the greatest
      // last-used date. For example, a greatest last-used date of day 5 at 14:00 gives a limit of
      // day 6 at 00:00, so day 6 passes and day 5 fails. In a dry run, both this message and a
      // clash message can be returned.
      DateTime? greatestLastUsedDate = GreatestLastUsedDate;
      if (greatestLastUsedDate.HasValue )
      {
        if (newExistingCateringYear.CateringDate < greatestLastUsedDate.Value.Date.AddDays(1))
        {
          string message = string.Format(MSG_ERROR_FORMAT_CATERING_DATE_BEFORE_LAST_USED_DATE, CateringYear.ENTITY_NAME, newExistingCateringYear.CateringDate, greatestLastUsedDate.Value );
          if (dryRun) messages.Add(message); else throw new ApplicationException(message);
        }
      }

      // Messages are joined by new lines; with none, errors is empty and the result is true.
      // Outside a dry run the method either returns true or has already thrown.
      errors = string.Join(Environment.NewLine, messages.ToArray());

      return messages.Count == 0;
    }


    #region ListAttribute Members

    /// <summary>
    /// Sort relies on this list type when it casts Value.
    /// </summary>
    protected override IList createEmptyList()
    {
      return new List<CateringYear>();
    }
    /// <summary>
    /// Item changes, including status-only ones seen through Changed(), are checked only when the
    /// base list check finds none.
    /// </summary>
    protected override bool isChanged()
    {
      bool itemChanged = base.isChanged();
      if (!itemChanged)
      {
        foreach (CateringYear cateringYear in Value)
        {
          if (cateringYear.Changed())
          {
            itemChanged = true;

            break;
          }
        }
      }

      return itemChanged;
    }

    /// <summary>
    /// Further checks run only when the base check passes and the list is editable. Counts use
    /// UndeletedCount, so deleted years neither meet a minimum nor break a maximum. The doubled
    /// braces leave a {0} placeholder in the message; a minimum of 2, for example, gives {0} must
    /// contain at least 2 item(s). Item validation stops at the first invalid undeleted year.
    /// </summary>
    public override bool Valid()
    {
      bool isValid = base.Valid();
      if (isValid && !isReadOnly)
      {
        if (Value == null)
        {
          if (Required)
          {
            lastValidationError = "{0} is required.";
            isValid = false;
          }
          else if (minLengthSet)
          {
            lastValidationError = string.Format("{{0}} must contain at least {0} item(s).", minLength);
            isValid = false;
          }
        }
        else if (minLengthSet && UndeletedCount < minLength)
        {
          lastValidationError = string.Format("{{0}} must contain at least {0} item(s).", minLength);
          isValid = false;
        }
        else if (maxLengthSet && UndeletedCount > maxLength)
        {
          lastValidationError = string.Format("{{0}} must contain at most {0} item(s).", maxLength);
          isValid = false;
        }
        else
        {
          foreach (CateringYear cateringYear in Value)
          {
            if (cateringYear.Status != StatusEnum.Deleted && !cateringYear.Valid())
            {
              lastValidationError = "{0} contains invalid item(s).";
              isValid = false;

              break;
            }
          }
        }
      }

      return isValid;
    }

    /// <summary>
    /// The base flag is cleared first, then each year's attribute flags.
    /// </summary>
    public override void ClearChangeFlag()
    {
      base.ClearChangeFlag();
      foreach (CateringYear cateringYear in Value) cateringYear.ClearChangeFlags();
    }

    /// <summary>
    /// Undo likewise runs on the base list first and then cascades to each year.
    /// </summary>
    public override void UndoChanges()
    {
      base.UndoChanges();
      foreach (CateringYear cateringYear in Value) cateringYear.UndoChanges();
    }
    #endregion ListAttribute Members


    /// <summary>
    /// One parameter collects a row for each changed year, deleted ones included; unchanged years
    /// and years with no frequency add nothing.
    /// </summary>
    public string GetCateringYearSaveXMLContent ()
    {
      DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
      foreach (CateringYear cateringYear in Value) cateringYear.BuildXMLForSaving(xmlParameter);
      return xmlParameter.XMLContent(CateringYear.GetSaveXMLColumnNames());
    }

    /// <summary>
    /// Used by the DebuggerDisplay attribute; doubled braces print literal braces around each
    /// count.
    /// </summary>
    public override string ToString()
    {
      return string.Format("Value={{Count = {0}}}, PreviousValue={{Count = {1}}}", Value.Count, PreviousValue.Count);
    }
  }
}
