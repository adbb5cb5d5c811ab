/*
 * Builds the parameters for a fees GL reconciliation report, runs it through stored procedures and
 * writes the resulting table out as comma-separated text. The constructor loads payment types,
 * fiscal calendars and calendar periods into static lists. Populate attaches the period pickers
 * and picks a default report-end year, and SetPeriodDates then fills in the year and period
 * choices that follow from it. Valid checks the choices, Preview sends them with the column and
 * sort flags to the preview procedure, and TableToXSVStream trims and formats the returned table
 * using the same column flags.
 */
using System;
using System.Data;
using System.IO;

using SYMETRO.Entities;


namespace SYMETRO.Processes {
	/// <summary>Fees Functionality process to generating GL Reconcliation report. </summary>
	[ ThirdPartyPublication( ThirdPartyPublicationAttribute.enumType.Public ) ]
	public sealed class FeesGLReconcilationDetail : ProcessBase {
		/// <summary>
		/// Positions of the result tables returned by the load procedure: payment types first, then
		/// fiscal calendars, then their periods.
		/// </summary>
		private const int TABLE_PAYMENT_TYPES		= 0;
		private const int TABLE_FISCAL_CALENDARS	= 1;
		private const int TABLE_FISCAL_CALENDAR_PERIODS = 2;		
		
		/// <summary>
		/// Holds the DataSet from the most recent Preview call, or an empty DataSet before any
		/// call.
		/// </summary>
		public DataSet Data {
			get { return data; }
		}

		public FeesBillPayerSummarys PayerSummarys {
			get { return payerSummarys; }
		}
        public string FiscalDescription = "";
		private FeesBillPayerSummarys payerSummarys = new FeesBillPayerSummarys();

		private DataSet data	= new DataSet();
		/// <summary>
		/// Column toggles. Preview sends each as a 1/0 procedure parameter, and TableToXSVStream
		/// drops the matching columns when one is false.
		/// </summary>
		private BoolAttribute pupilDetails	= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private BoolAttribute zeroBalance	= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private BoolAttribute telephoneNo	= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private BoolAttribute address		= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
        

		public bool	ZeroBalance {
			get { return zeroBalance.Value; }
			set { zeroBalance.Value = value; }
		}
		public bool	PupilDetails {
			get { return pupilDetails.Value; }
			set { pupilDetails.Value = value; }
		}

		public bool	TelephoneNo {
			get { return telephoneNo.Value; }
			set { telephoneNo.Value = value; }
		}

		public bool	Address {
			get { return address.Value; }
			set { address.Value = value; }
		}

		public bool	SplArrangements {
			get { return splArrangements.Value; }
			set { splArrangements.Value = value; }
		}

		private BoolAttribute splArrangements			= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private BoolAttribute groupBy			= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		/// <summary>
		/// Both sort choices draw their valid values from FeesCache.GetSortOrderAgedDebtors. Only
		/// sortOrder is marked required in the constructor, so thenBy may stay null.
		/// </summary>
		private EntityAttribute sortOrder		= new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite, new AbstractCollectionReference( SYMETRO.Entities.FeesCache.GetSortOrderAgedDebtors ) );
		private EntityAttribute thenBy			= new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite, new AbstractCollectionReference( SYMETRO.Entities.FeesCache.GetSortOrderAgedDebtors ) );	
		/// <summary>
		/// Direction flags are sent to the procedure as 1 or 0.
		/// </summary>
		private BoolAttribute sortOrderDirection	= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private BoolAttribute thenByDirection	= new BoolAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		
		public bool	GroupBy {
			get { return groupBy.Value; }
			set { groupBy.Value = value; }
		}
		public FeesSortOrderType SortOrder {
			get { return sortOrder.Value as FeesSortOrderType; }
			set { sortOrder.Value = value; }
		}

		public FeesSortOrderType ThenBy {
			get { return thenBy.Value as FeesSortOrderType; }
			set { thenBy.Value = value; }
		}

		public bool	SortOrderDirection {
			get { return sortOrderDirection.Value; }
			set { sortOrderDirection.Value = value; }
		}
		public bool	ThenByDirection {
			get { return thenByDirection.Value; }
			set { thenByDirection.Value = value; }
		}

		/// <summary>
		/// Return the attribute objects themselves rather than their values, so callers can reach
		/// attribute state such as IsNull and the valid-values delegate.
		/// </summary>
		public EntityAttribute SortOrderAttribute {
			get { return sortOrder; }
		}
		public EntityAttribute ThenByAttribute {
			get { return thenBy; }
		}
		public BoolAttribute SortOrderDirectionAttribute {
			get { return sortOrderDirection; }
		}
		public BoolAttribute ThenByDirectionAttribute {
			get { return thenByDirection; }
		}
		public BoolAttribute PupilDetailsAttribute {
			get { return pupilDetails; }
		}
		public BoolAttribute ZeroBalanceAttribute {
			get { return zeroBalance; }
		}
		public BoolAttribute TelephoneNoAttribute {
			get { return telephoneNo; }
		}

		public BoolAttribute AddressAttribute {
			get { return address; }
		}

		public BoolAttribute SplArrangementsAttribute {
			get { return splArrangements; }
		}

		public BoolAttribute GroupByAttribute {
			get { return groupBy; }
		}

		private FeesPaymentTypes paymentTypes;
		public FeesPaymentTypes PaymentTypes {
			get { return paymentTypes; }
		}

		private FeesPaymentTypes paymentTypesParameter;
		public FeesPaymentTypes PaymentTypesParameter {
			get { return paymentTypesParameter; }
			set { paymentTypesParameter = value; }
		}

		private EntityAttribute pupilStatus;

		public EntityAttribute PupilStatusAttribute {
			get { return pupilStatus; }
		}

		public FeesPupilStatus PupilStatus {
			get { return pupilStatus.Value as FeesPupilStatus; }
			set { pupilStatus.Value = value; }
		}

		/// <summary>
		/// Supplies the valid values for the pupil status attribute as a wrapped new
		/// FeesPupilStatuss collection.
		/// </summary>
		public static AbstractCollection GetPupilStatus() {
			return new CollectionBaseWrapper( new FeesPupilStatuss() );
		}
		public EntityAttribute ReportEndFiscalYearAttribute {
			get { return this.reportEndFiscalYear; }
		}
		public EntityAttribute ReportEndFiscalPeriodAttribute {
			get { return this.reportEndFiscalPeriod; }
		}
		public EntityAttribute FromperiodFiscalYearAttribute {
			get { return this.fromperiodFiscalYear; }
		}
		public EntityAttribute FromPeriodFiscalPeriodAttribute {
			get { return this.fromPeriodFiscalPeriod; }
		}

		/// <summary>
		/// Both year attributes list every loaded fiscal calendar. The two period attributes get
		/// their valid-value delegates only in Populate, because an instance field initializer
		/// cannot refer to instance methods such as GetPeriodsForReportEnd.
		/// </summary>
		private EntityAttribute		reportEndFiscalYear = new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite, new AbstractCollectionReference( getReportEndYears ) );
		private EntityAttribute		reportEndFiscalPeriod = new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );
		private EntityAttribute		fromperiodFiscalYear = new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite, new AbstractCollectionReference( getPeriodYears ) );
		private EntityAttribute		fromPeriodFiscalPeriod = new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite );

		/// <summary>
		/// Static, so every instance shares these lists, and each new instance reloads them and
		/// replaces the earlier ones.
		/// </summary>
		private static FeesFiscalCalendarSummarys fiscalCalendars;
		private static FeesFiscalCalendarPeriods fiscalCalendarPeriods;

		/// <summary>
		/// The caches are populated before the load procedure runs, and the fiscal lists must be
		/// loaded before Populate, SetPeriodDates or the year pickers read them.
		/// </summary>
		public FeesGLReconcilationDetail() {
			FeesCache.Populate();
			PersonCache.Populate();

			this.populatePaymentTypesAndFiscalInfo();

			// Marks both year choices, both period choices and the primary sort as required; Valid
			// relies on these attribute checks.
			fromperiodFiscalYear.Required = true;
			fromPeriodFiscalPeriod.Required = true;
			reportEndFiscalYear.Required = true;
			reportEndFiscalPeriod.Required = true;
			sortOrder.Required = true;

			pupilStatus = new EntityAttribute( SYMETRO.Entities.InformationDomainEnum.ReadWrite, new AbstractCollectionReference( GetPupilStatus ) );
		}

		public void Populate() {
			// Removing the delegate and then combining it keeps exactly one copy attached, so
			// calling Populate more than once does not register the period lookup twice. Delegates
			// built from the same target and method compare equal, which makes the Remove match.
			ReportEndFiscalPeriodAttribute.ValidValuesDelegate = (AbstractCollectionReference)Delegate.Remove( ReportEndFiscalPeriodAttribute.ValidValuesDelegate, new AbstractCollectionReference( GetPeriodsForReportEnd ) );
			ReportEndFiscalPeriodAttribute.ValidValuesDelegate = (AbstractCollectionReference)Delegate.Combine( ReportEndFiscalPeriodAttribute.ValidValuesDelegate, new AbstractCollectionReference( GetPeriodsForReportEnd ) );

			FromPeriodFiscalPeriodAttribute.ValidValuesDelegate = (AbstractCollectionReference)Delegate.Remove( FromPeriodFiscalPeriodAttribute.ValidValuesDelegate, new AbstractCollectionReference( GetPeriodsForPeriodDate ) );
			FromPeriodFiscalPeriodAttribute.ValidValuesDelegate = (AbstractCollectionReference)Delegate.Combine( FromPeriodFiscalPeriodAttribute.ValidValuesDelegate, new AbstractCollectionReference( GetPeriodsForPeriodDate ) );
			// The scan runs from the highest index down and takes the first calendar that ended
			// before today. For example, if the list ends with [last year, this year], this year
			// has not ended yet, so last year is chosen.
			if ( reportEndFiscalYear.IsNull ) {
 				// Descending.
				for ( int i = FeesGLReconcilationDetail.fiscalCalendars.Value.Count - 1; i >= 0; --i ) {
					FeesFiscalCalendarSummary fiscalCalendar = (FeesFiscalCalendarSummary) FeesGLReconcilationDetail.fiscalCalendars.Value[ i ];
					if ( fiscalCalendar.EndDate < DateTime.Today ) {
						reportEndFiscalYear.Value = fiscalCalendar;
						break;
					}
				}
			}
			// This runs only when no calendar has ended yet, and then falls back to a calendar
			// whose start and end strictly bracket today. An existing choice is never overwritten.
			if ( reportEndFiscalYear.IsNull ) {
				for ( int i = FeesGLReconcilationDetail.fiscalCalendars.Value.Count - 1; i >= 0; --i ) {
					FeesFiscalCalendarSummary fiscalCalendar = (FeesFiscalCalendarSummary) FeesGLReconcilationDetail.fiscalCalendars.Value[ i ];
					if ( fiscalCalendar.StartDate < DateTime.Today && DateTime.Today < fiscalCalendar.EndDate ) {
						reportEndFiscalYear.Value = fiscalCalendar;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Filters the shared period list down to periods whose FiscalCalendarId equals the chosen
		/// report-end calendar's FiscalId. It returns an empty collection when no year is selected.
		/// </summary>
		public AbstractCollection GetPeriodsForReportEnd() {
			AbstractCollection collection = new AbstractCollection();
			FeesFiscalCalendarSummary fiscalCalendar = reportEndFiscalYear.Value as FeesFiscalCalendarSummary;
			if ( fiscalCalendar != null ) {
				foreach ( FeesFiscalCalendarPeriod fiscalCalendarPeriod in FeesGLReconcilationDetail.fiscalCalendarPeriods.Value ) {
					if ( fiscalCalendar.FiscalId == fiscalCalendarPeriod.FiscalCalendarId ) {
						collection.Add( fiscalCalendarPeriod );
					}
				}
			}
			return collection;
		}

		/// <summary>
		/// Same filter as GetPeriodsForReportEnd, but keyed on the from-period year.
		/// </summary>
		public AbstractCollection GetPeriodsForPeriodDate() {
			AbstractCollection collection = new AbstractCollection();
			FeesFiscalCalendarSummary fiscalCalendar = fromperiodFiscalYear.Value as FeesFiscalCalendarSummary;
			if ( fiscalCalendar != null ) {
				foreach ( FeesFiscalCalendarPeriod fiscalCalendarPeriod in FeesGLReconcilationDetail.fiscalCalendarPeriods.Value ) {					
					if ( fiscalCalendar.FiscalId == fiscalCalendarPeriod.FiscalCalendarId ) {
						collection.Add( fiscalCalendarPeriod );
					}
				}
			}
			return collection;
		}

		/// <summary>
		/// Does nothing unless a report-end year is set. It copies that year into the from-period
		/// year so that both period lookups use the same calendar.
		/// </summary>
		public void SetPeriodDates() {
			if ( !reportEndFiscalYear.IsNull ) {
				fromperiodFiscalYear.Value = reportEndFiscalYear.Value;

				AbstractCollection periodsForReportEnd = GetPeriodsForReportEnd();
				if ( periodsForReportEnd.Count > 0 ) {
					// Defaults the report-end period to the last period in list order for that
					// year.
					ReportEndFiscalPeriodAttribute.Value = periodsForReportEnd.ItemByIndex( periodsForReportEnd.Count - 1 );
				}

				// Uses the first billing term's end date to choose the from-period. For example, a
				// term ending mid-month falls inside the period running from that month's first
				// day to its last day, and both bounds are inclusive. If no period contains the
				// date, the earlier from-period value stays.
				if ( SYMETRO.Entities.FeesCache.ParametersBillingTerms.Count > 0 ) { 
					FeesBillingTerm billTerms = (FeesBillingTerm) SYMETRO.Entities.FeesCache.ParametersBillingTerms.Item( 0 );
					if ( !billTerms.DateTermEndAttribute.IsNull ) {
						foreach ( FeesFiscalCalendarPeriod fiscalCalendarPeriod in GetPeriodsForPeriodDate() ) {
							if ( fiscalCalendarPeriod.StartDate <= billTerms.DateTermEnd && fiscalCalendarPeriod.EndDate >= billTerms.DateTermEnd ) {
								fromPeriodFiscalPeriod.Value = fiscalCalendarPeriod;
								break;
							}
						}
					}
				}
			}
		}

		[ System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining ) ]
		[ DatabaseCommand( "symetro.fees_pix_FeesGLReconcilation_Load" ) ]
		private void populatePaymentTypesAndFiscalInfo() {
			// The command text comes from the DatabaseCommand attribute on this method; NoInlining
			// keeps the method as its own stack frame.
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter( command, "@user_id", Cache.CurrentUser.UserID );
			DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet( command );
			// When the procedure returns no tables, the static fiscal lists keep whatever they
			// held before.
			if ( dataSet.Tables.Count > 0 ) {
				populatePaymentTypes(dataSet.Tables[ FeesGLReconcilationDetail.TABLE_PAYMENT_TYPES ]);
				fiscalCalendars = new FeesFiscalCalendarSummarys( dataSet.Tables[ FeesGLReconcilationDetail.TABLE_FISCAL_CALENDARS ] );
				fiscalCalendarPeriods = new FeesFiscalCalendarPeriods( dataSet.Tables[ FeesGLReconcilationDetail.TABLE_FISCAL_CALENDAR_PERIODS ] );
			}
		}
		/// <summary>
		/// Matches on the lower-cased column name, so case in the result set does not matter.
		/// Columns not listed keep their existing caption, which is what the CSV header prints.
		/// </summary>
		private void SetColumnCaptions(DataTable dt) {
			foreach(DataColumn dataColumn in dt.Columns) {
				switch(dataColumn.ColumnName.ToLower()) {
					case "payer_ref":
						dataColumn.Caption = "Payer Ref.";
						break;
					case "payer_name":
						dataColumn.Caption = "Payer Name";
						break;	
					case "forename":
						dataColumn.Caption = "Forename";
						break;	
					case "surname":
						dataColumn.Caption = "Surname";
						break;	
					case "charge_ref":
						dataColumn.Caption = "Charge Ref";
						break;	
					case "pupil_ref":
						dataColumn.Caption = "Pupil Ref.";
						break;	
					case "pupil_name":
						dataColumn.Caption = "Pupil Name";
						break;	
					case "payment_type":
						dataColumn.Caption = "Payment Type";
						break;
					case "transaction_type":
						dataColumn.Caption = "Transaction Type";
						break;
					case "balance":
						dataColumn.Caption = "Balance";	
						break;	
					case "not_due":
						dataColumn.Caption = "Not Due";
						break;
					case "current_period_amount":
						dataColumn.Caption = "Current Period";
						break;
					case "old_amount":
						dataColumn.Caption = "Older";
						break;	
					case "unallocated_amount":
						dataColumn.Caption = "Unallocated Amount";	
						break;	
					case "due_date":
						dataColumn.Caption = "Due Date";
						break;
					case "telephoneno":
						dataColumn.Caption = "Telephone";
						break;
					case "address":
						dataColumn.Caption = "Address";
						break;
					case "transaction_date":
						dataColumn.Caption = "Transaction Date";	
						break;
					case "house_number":
						dataColumn.Caption = "House Number";
						break;
					case "house_name":
						dataColumn.Caption = "House Name";	
						break;
					case "apartment":
						dataColumn.Caption = "Apartment"; 	
						break;
					case "street_description":
						dataColumn.Caption = "Street";
						break;
					case "district":
						dataColumn.Caption = "District";
						break;	
					case "town":
						dataColumn.Caption = "Town";
						break;
					case "county":
						dataColumn.Caption = "County";
						break;	
					case "country":
						dataColumn.Caption = "Country";	
						break;	
					case "postcode":
						dataColumn.Caption = "Post Code";						
						break;	
					case "spl_arrangements":
						dataColumn.Caption = "Special Arrangements";
						break;
				}
			}
		}
		/// <summary>Generates content for a CSV file that represents the given table's data and column names.</summary>
		/// <param name="dt">A DataTable containing the data to write to the file.</param>
		/// <param name="sr">A Stream to write the data to.</param>
		public void TableToXSVStream(DataTable dt , StreamWriter sr) {
			// Captions are set before any columns are removed. Both steps change the caller's
			// DataTable in place.
			SetColumnCaptions(dt);
			string sSeparator = ",";
			string sQuote = "\"";
			string sSpace = " ";
			string sEndLine = "\r\n";
			int iPrintStartColumn	= 0;
			// Remove Transaction_date column
			if ( dt.Columns[ "transaction_date" ] != null) {
				dt.Columns.Remove("transaction_date");
            }
			// Remove Transaction_type column
			if ( dt.Columns[ "transaction_type" ] != null) {
				dt.Columns.Remove("transaction_type");
			}
			// Remove telephone no
			if (!this.telephoneNo.Value) {
				dt.Columns.Remove("telephoneNo");
			}
			// Remove Address
			if (!this.address.Value) {
				dt.Columns.Remove("address");

				dt.Columns.Remove("house_number");
				dt.Columns.Remove("house_name");
				dt.Columns.Remove("apartment");
				dt.Columns.Remove("street_description");
				dt.Columns.Remove("district");
				dt.Columns.Remove("town");
				dt.Columns.Remove("county");
				dt.Columns.Remove("country");
				dt.Columns.Remove("postcode");
			}
			// Pupil columns are checked one by one, because a result set may lack any of them.
			if (!this.pupilDetails.Value) {
				if ( dt.Columns[ "pupil_name" ] != null) {
					dt.Columns.Remove("pupil_name");
				}
				if ( dt.Columns[ "pupil_ref" ] != null) {
					dt.Columns.Remove("pupil_ref");
				}
				if ( dt.Columns[ "charge_ref" ] != null) {
					dt.Columns.Remove("charge_ref");
				}													
			}
			// Remove Special Arrangements
			if (!this.splArrangements.Value) {
				dt.Columns.Remove("spl_arrangements");
			}		
			// Each header caption is followed by a space and a comma, so the header line ends with
			// a trailing separator. Columns ending in _id are left out of the header and counted.
			foreach(DataColumn dc in dt.Columns) {
				if(dc.ColumnName.ToLower().EndsWith("_id")) {
					iPrintStartColumn++;
				} else {
					sr.Write(dc.Caption + sSpace + sSeparator);
				}
			}
			sr.Write(sEndLine);
			foreach(DataRow dr in dt.Rows) {
				// Every row skips its first iPrintStartColumn positions. The header and the data
				// line up only when all _id columns come first in the table.
				for(int i = iPrintStartColumn; i<dr.ItemArray.Length; i++) {
					if(i>iPrintStartColumn) {
						sr.Write(sSeparator);
					}
					object cellValue = dr.ItemArray[i];
					string sOutput = "";
					// A null database value becomes a single unquoted space.
					if(cellValue is System.DBNull) {
						sOutput = sSpace;
					} else if(cellValue is System.String) {
						string text = cellValue.ToString();
						// An empty string becomes a quoted space, so an empty text cell is written
						// as a quote, a space and a quote.
						if(text.Length == 0) {
							text = sSpace;
						}else {
							// Values holding CRLF get LF line breaks and double quotes replaced by
							// two single quotes. The outer quoting then wraps them once.
							if(text.IndexOf("\r\n") >= 0) {
								text = text.Replace("\r\n","\n");
								text = text.Replace("\"","''");
							}
						}
						// Embedded quotes are doubled. For example, the text a"b is written as
						// "a""b". After the CRLF branch runs, no quotes are left to double.
						sOutput = sQuote + text.Replace(sQuote, sQuote + sQuote) + sQuote;
					} else if(cellValue is System.DateTime) {
						// Dates are written quoted with a spelled-out month name, for example the
						// day, the full month and the four-digit year.
						System.DateTime dtIn = (DateTime)cellValue;
						sOutput = sQuote + dtIn.ToString("dd MMMM yyyy") + sQuote;
					} else {
						// Numbers and other types use their default ToString, so the thread's
						// culture decides decimal separators.
						sOutput = cellValue.ToString();
					}
					sr.Write(sOutput);
				}
				sr.Write(sEndLine);
			}
		}
		/// <summary>Retrieves the GL reconciliation report data.</summary>
		[ System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining ) ]
		[ DatabaseCommand( "symetro.Fees_pix_FeesGLReconcilation_Preview" ) ]
		public DataSet Preview() {
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 28800;   // 8 hrs.
			// Only payer IDs are sent, and the list comes from whatever payerSummarys holds at the
			// time of the call.
			DatabaseCommandCreator.addCommandParameter( command, "@payer_xml", payerSummarys.GetSavePayerIdOnlyXMLContent() );			
			DatabaseCommandCreator.addCommandParameter( command, "@includeTelephone", this.TelephoneNoAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@includeAddress", this.AddressAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@includeSplArr", this.SplArrangementsAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@pupilDetails", this.PupilDetailsAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@sort_order", this.SortOrderAttribute );
			DatabaseCommandCreator.addCommandParameter( command, "@then_by", this.ThenByAttribute );
			DatabaseCommandCreator.addCommandParameter( command, "@sort_order_direction", this.SortOrderDirectionAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@then_by_direction", this.ThenByDirectionAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@group", this.GroupByAttribute.Value ? 1 : 0 );
			DatabaseCommandCreator.addCommandParameter( command, "@showZeroBalance", this.ZeroBalanceAttribute.Value ? 1 : 0 );			
			DatabaseCommandCreator.addCommandParameter( command, "@user_id", Cache.CurrentUser.UserID );
			// Both periods are sent as their EndDate. Valid should pass first, so that both
			// periods are set and the report end is not earlier than the from-period.
			DatabaseCommandCreator.addCommandParameter( command, "@report_end_of_date", ((FeesFiscalCalendarPeriod) this.reportEndFiscalPeriod.Value).EndDate );
			DatabaseCommandCreator.addCommandParameter( command, "@current_period_date", ((FeesFiscalCalendarPeriod) this.fromPeriodFiscalPeriod.Value).EndDate );						
			DatabaseCommandCreator.addCommandParameter( command, "@paymentTypes_xml", GetSaveXMLPaymentTypesContent() );
			// Sends the Code of the selected pupil status.
			DatabaseCommandCreator.addCommandParameter( command, "@pupil_status", this.PupilStatusAttribute.Value.Code );
			SYMETRO.Entities.Database database = SYMETRO.Entities.Cache.CurrentDatabase;
			// Replaces the DataSet that the Data property exposes.
			data = database.RetrieveDataSet( command );
			// When the first table has rows, payerSummarys is replaced with an empty collection,
			// so a later call sends no payer IDs unless the list is refilled.
			if ( data.Tables[0].Rows.Count > 0 ) {
				payerSummarys = new FeesBillPayerSummarys();
			}
			return data;
		}

		public Boolean Valid() {
			Boolean valid = true;
			// Attribute-level checks, including the required flags, run first and end validation
			// early on failure.
			valid = AbstractAttribute.Valid( this );
			if ( !valid ) 
				return valid;

			// Compares the period end dates. Equal end dates pass, and only a report end that
			// falls before the from-period fails and raises a warning.
			if ( valid && ( (FeesFiscalCalendarPeriod) ReportEndFiscalPeriodAttribute.Value ).EndDate < ( (FeesFiscalCalendarPeriod) FromPeriodFiscalPeriodAttribute.Value ).EndDate ) {
				valid = false;
				Cache.StatusMessage( "Period Date should be before the Report End Of Date.", SYMETRO.Entities.UserMessageEventEnum.Warning );
			}
			
			return valid;
		}
		private void populatePaymentTypes(DataTable dataTable) {
			this.paymentTypes = new FeesPaymentTypes( dataTable );
		}
		/// <summary>
		/// Builds the list of years from the shared calendars and skips any entry already added, so
		/// duplicates appear once. getPeriodYears below builds the same list for the from-period
		/// picker.
		/// </summary>
		private static AbstractCollection getReportEndYears() {
			AbstractCollection collection = new AbstractCollection();
			foreach ( FeesFiscalCalendarSummary fiscalCalendar in FeesGLReconcilationDetail.fiscalCalendars.Value ) {
				if ( !collection.Exists( fiscalCalendar ) ) {
					collection.Add( fiscalCalendar );
				}
			}
			return collection;
		}
		private static AbstractCollection getPeriodYears() {
			AbstractCollection collection = new AbstractCollection();
			foreach ( FeesFiscalCalendarSummary fiscalCalendar in FeesGLReconcilationDetail.fiscalCalendars.Value ) {
				if ( !collection.Exists( fiscalCalendar ) ) {
					collection.Add( fiscalCalendar );
				}
			}
			return collection;
		}
		/// <summary>Returns an array of column names</summary>
		public static string[] GetPaymentTypesXmlColumnName() {
			return new string[] { "id", "code", "description" };
		}
		/// <summary>Generates XML that represents the collection.</summary>
		public void GeneratePaymentTypesXML(DatabaseXMLParameter xmlParam) {
			// Writes one row per payment type in the order ID, Code, Description, which matches
			// the names returned by GetPaymentTypesXmlColumnName.
			foreach (IIDCodeDescriptionEntity feesPaymentType in this.paymentTypesParameter.Value) {
				xmlParam.AppendData(new object[] { feesPaymentType.ID, feesPaymentType.Code, feesPaymentType.Description });
			}
		}
		/// <summary>Returns XML that represents the collection.</summary>
		public string GetSaveXMLPaymentTypesContent() {
			DatabaseXMLParameter saveXMLParameter = new DatabaseXMLParameter();
			this.GeneratePaymentTypesXML(saveXMLParameter);
			// Takes the column names from FeesAgedDebtorsDetail.GetPaymentTypesXmlColumnName
			// rather than from this class's own method.
			return saveXMLParameter.XMLContent(FeesAgedDebtorsDetail.GetPaymentTypesXmlColumnName());
		}
	}
}
