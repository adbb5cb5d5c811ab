/*
 * Holds one catering return period as loaded from a data row: its return and year ids, name,
 * catering date, frequency, start and end dates and period number. Apart from the two ids, every
 * attribute is made read-only by the parameterless constructor, which the DataRow constructor
 * chains to before binding. Beyond carrying data, it tests whether two periods sit next to each
 * other and whether any meal day remains before the period ends, and it copies another summary
 * field by field. The IIDEntity members let it appear in lists keyed by return id.
 */
using System;
using System.Diagnostics;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
  [DebuggerDisplay ( "CateringReturnID={cateringReturnID}, StartDate={startDate}, EndDate={endDate}, PeriodNumber={periodNumber}" )]
  public class CateringReturnSummary : IIDEntity
  {
    protected readonly IntegerAttribute cateringReturnID = new IntegerAttribute ( InformationDomainEnum.MainApplication );
    protected readonly IntegerAttribute cateringYearID = new IntegerAttribute ( InformationDomainEnum.MainApplication );
    protected readonly StringAttribute name = new StringAttribute ( InformationDomainEnum.MainApplication );
    protected readonly DateAttribute cateringDate = new DateAttribute ( SYMETRO.Entities.Cache.DBMinDate, SYMETRO.Entities.Cache.DBMaxDate, InformationDomainEnum.MainApplication );
    protected readonly EntityAttribute cateringFrequency = new EntityAttribute ( InformationDomainEnum.MainApplication, new AbstractCollectionReference ( Cache.GetCateringFrequencys ) );
    protected readonly DateAttribute startDate = new DateAttribute ( SYMETRO.Entities.Cache.DBMinDate, SYMETRO.Entities.Cache.DBMaxDate, InformationDomainEnum.MainApplication );
    protected readonly DateAttribute endDate = new DateAttribute ( SYMETRO.Entities.Cache.DBMinDate, SYMETRO.Entities.Cache.DBMaxDate, InformationDomainEnum.MainApplication );
    protected readonly IntegerAttribute periodNumber = new IntegerAttribute ( InformationDomainEnum.MainApplication );

    /// <summary>
    /// The DataRow constructor chains here first, so the read-only flags and end-date mode are in
    /// place before any column is bound.
    /// </summary>
    public CateringReturnSummary ()
    {
      name.ReadOnly             =
      cateringDate.ReadOnly     =
      cateringFrequency.ReadOnly =
      startDate.ReadOnly        =
      endDate.ReadOnly          =
      periodNumber.ReadOnly     = true;

      // changed for date field editting
      endDate.Mode = DateAttribute.DateMode.RangeEndDate;
    }

    /// <summary>
    /// Called by Server.
    /// </summary>
    public CateringReturnSummary ( DataRow dataRow ) : this ()
    {
      if (dataRow == null) throw new ArgumentNullException ( "dataRow" );

      // Each column is bound by name into its attribute; CateringReturn's constructor binds its
      // extra columns only after all of these.
      SqlBinding.BindAttribute ( dataRow, "catering_return_id", cateringReturnID );
      SqlBinding.BindAttribute ( dataRow, "catering_year_id", cateringYearID );
      SqlBinding.BindAttribute ( dataRow, "name", name );
      SqlBinding.BindAttribute ( dataRow, "catering_date", cateringDate );
      SqlBinding.BindAttribute ( dataRow, "catering_frequency_id", cateringFrequency );
      SqlBinding.BindAttribute ( dataRow, "start_date", startDate );
      SqlBinding.BindAttribute ( dataRow, "end_date", endDate );
      SqlBinding.BindAttribute ( dataRow, "period_number", periodNumber );

      //hack for use in comboboxes
      if (cateringReturnID.IsNull) cateringReturnID.Value = -1;
    }

    #region Attributes

    public IntegerAttribute CateringReturnIDAttribute { get { return cateringReturnID; } }
    public IntegerAttribute CateringYearIDAttribute { get { return cateringYearID; } }
    public StringAttribute NameAttribute { get { return name; } }
    public DateAttribute CateringDateAttribute { get { return cateringDate; } }
    public EntityAttribute CateringFrequencyAttribute { get { return cateringFrequency; } }
    public DateAttribute StartDateAttribute { get { return startDate; } }
    public DateAttribute EndDateAttribute { get { return endDate; } }
    public IntegerAttribute PeriodNumberAttribute { get { return periodNumber; } }

    #endregion Attributes

    #region Properties

    public int CateringReturnID { get { return cateringReturnID.Value; } }
    public int CateringYearID { get { return cateringYearID.Value; } }
    public string Name { get { return name.Value; } }
    public DateTime CateringDate { get { return cateringDate.Value; } }
    public CateringFrequency CateringFrequency { get { return (CateringFrequency)cateringFrequency.Value; } }
    public DateTime StartDate { get { return startDate.Value; } }
    public DateTime EndDate { get { return endDate.Value; } }
    public int PeriodNumber { get { return periodNumber.Value; } }

    #endregion Properties

    #region IIDEntity Members

    int IIDEntity.ID
    {
      get { return cateringReturnID.Value; }
      set { ;}
    }

    string IIDEntity.Description
    {
      get
      {
        return string.Format (
                  "Period Number {0} : Start Date {1}",
                  periodNumber,
                  startDate
                );
      }
    }

    #endregion IIDEntity Members

    public bool Preceeds ( CateringReturnSummary cateringReturn )
    {
      // Positive when the other period starts after this one ends. It is accepted only from 0 up
      // to 600000000 ticks, which is 60 seconds since a tick is 100 nanoseconds. For example, an
      // end at 23:59:59 followed by a start at 00:00:00 the next day is 1 second apart and returns
      // true, while a gap of a whole day or any overlap returns false.
      TimeSpan distance = cateringReturn.StartDate.Subtract ( EndDate );
      return distance.Ticks >= 0 && distance.Ticks <= 600000000L;
    }

    public bool Succeeds ( CateringReturnSummary cateringReturn )
    {
      // The mirror of Preceeds: this period's start must come 0 to 60 seconds after the other's
      // end, so a.Preceeds(b) and b.Succeeds(a) compute the same difference and always agree.
      TimeSpan distance = StartDate.Subtract ( cateringReturn.EndDate );
      return distance.Ticks >= 0 && distance.Ticks <= 600000000L;
    }

    // check if we are on the last available day of this period
    public bool LastAvailableDayOfPeriod
    {
      get
      {
        // Today itself is not tested, because the loop steps forward before each check and stops
        // after testing EndDate.Date. If today is already on or past that date, no day is tested
        // and the result is true. For example, with today a Thursday and the period ending on
        // Saturday, Friday and Saturday are checked, and any meal-available day among them gives
        // false.
        DateTime workDate = DateTime.Today;
        bool endOfWeek = true;

        // increment the work date until we either get a valid day or reach the end date
        while (workDate < EndDate.Date)
        {
          // step to the next day
          workDate = workDate.AddDays ( 1.0 );

          // if the meal is available on a later day, we are not at the end of the period in respect to meal times
          if (Cache.DoWMealAvailable ( workDate.DayOfWeek )) { endOfWeek = false; break; }
        }

        return endOfWeek;
      }
    }

    public void Assign ( CateringReturnSummary that )
    {
      // IsNull is copied after each Value, so the source's null state is what remains whatever the
      // Value setter does to the flag. ReadOnly and other settings stay as this object already has
      // them.
      if (that == null) throw new ArgumentNullException ( "that" );

      cateringReturnID.Value         = that.cateringReturnID.Value;
      cateringReturnID.IsNull        = that.cateringReturnID.IsNull;
      cateringYearID.Value           = that.cateringYearID.Value;
      cateringYearID.IsNull          = that.cateringYearID.IsNull;
      name.Value                     = that.name.Value;
      name.IsNull                    = that.name.IsNull;
      cateringDate.Value             = that.cateringDate.Value;
      cateringDate.IsNull            = that.cateringDate.IsNull;
      cateringFrequency.Value        = that.cateringFrequency.Value;
      cateringFrequency.IsNull       = that.cateringFrequency.IsNull;
      startDate.Value                = that.startDate.Value;
      startDate.IsNull               = that.startDate.IsNull;
      endDate.Value                  = that.endDate.Value;
      endDate.IsNull                 = that.endDate.IsNull;
      periodNumber.Value             = that.periodNumber.Value;
      periodNumber.IsNull            = that.periodNumber.IsNull;
    }
  }
}
