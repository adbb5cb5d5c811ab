using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.IO;
using SYMETRO.Entities;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
	#region FeesAgedDebtorsDetail
	/// <summary>
	///  Represents a aged debtor detail which gets the balances associated with each debtor.
	///  It will provide simple methods to manipulate the detail.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.LocalAndRegional)]
	public sealed class FeesAgedDebtorsDetail : ProcessBase
	{

		private FeesBillPayerSummarys payerSummarys = new FeesBillPayerSummarys();
		private DataSet data = new DataSet();
		private DateAttribute dateFrom1 = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Options);
		private DateAttribute dateFrom2 = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Options);
		private DateAttribute dateFrom3 = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Options);
		private BoolAttribute pupilDetails = new BoolAttribute(InformationDomainEnum.Options);
		private BoolAttribute zeroBalance = new BoolAttribute(InformationDomainEnum.Options);
		private BoolAttribute telephoneNo = new BoolAttribute(InformationDomainEnum.Options);
		private BoolAttribute address = new BoolAttribute(InformationDomainEnum.Options);
		private BoolAttribute groupBy = new BoolAttribute(InformationDomainEnum.Options);
		private EntityAttribute sortOrder = new EntityAttribute(InformationDomainEnum.Options, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderAgedDebtors));
		private EntityAttribute thenBy = new EntityAttribute(InformationDomainEnum.Options, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetSortOrderAgedDebtors));
		private BoolAttribute sortOrderDirection = new BoolAttribute(InformationDomainEnum.Options);
		private BoolAttribute thenByDirection = new BoolAttribute(InformationDomainEnum.Options);
		private DateAttribute reportAsOfDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Options);
		private BoolAttribute specialArrangements = new BoolAttribute(InformationDomainEnum.Options);

		// Table indexes of the user's saved search data
		private const int TABLE_FROM_DATE = 0;
		private const int TABLE_PAYMENT_TYPES = 1;
		/// <summary>
		/// Loaded from table 1 of the user's saved search. PaymentTypesParamter is what the report
		/// actually filters by.
		/// </summary>
		private FeesPaymentTypes paymentTypes; // bill payers payment types based on selection value 

		/// <summary>
		///  A try out setting to specify the required attributes in the detail
		/// </summary>
		public FeesAgedDebtorsDetail()
		{
			FeesCache.Populate();
			PersonCache.Populate();

			// These are checked by AbstractAttribute.Valid. ThenBy and pupil status are optional
			// at that level.
			dateFrom1.Required = true;
			dateFrom2.Required = true;
			dateFrom3.Required = true;
			sortOrder.Required = true;
			reportAsOfDate.Required = true;

			// Built here rather than at its field so the collection is read through GetPupilStatus
			// when the values are needed.
			pupilStatus = new EntityAttribute(
				InformationDomainEnum.Options,
				new AbstractCollectionReference(GetPupilStatus));
		}

		/// <summary>
		/// Retrieves debtor data
		/// </summary>
		public DataSet Data { get { return data; } }

		/// <summary>
		/// Selected end date for the report
		/// </summary>
		public DateTime ReportAsOfDate { get { return reportAsOfDate.Value; } }

		/// <summary>
		/// Returns the payer id's for the debtors
		/// </summary>
		public FeesBillPayerSummarys PayerSummarys { get { return payerSummarys; } }

		/// <summary>
		/// Returns the start date of period 1  
		/// </summary>
		public DateTime FromDate1 { get { return dateFrom1.Value; } }

		/// <summary>
		/// Returns the start date of period 2  
		/// </summary>
		public DateTime FromDate2 { get { return dateFrom2.Value; } }

		/// <summary>
		/// Returns the start date of period 3  
		/// </summary>
		public DateTime FromDate3 { get { return dateFrom3.Value; } }

		/// <summary>
		/// Returns the value if the report show balances having zero balances
		/// </summary>
		public bool ZeroBalance
		{
			get { return zeroBalance.Value; }
			set
			{
				zeroBalance.Value = value;
			}
		}

		/// <summary>
		/// returns the value if the report shows pupil details
		/// </summary>
		public bool PupilDetails
		{
			get { return pupilDetails.Value; }
			set
			{
				pupilDetails.Value = value;
			}
		}

		/// <summary>
		/// returns the value if the report shows telephone number
		/// </summary>
		public bool TelephoneNo
		{
			get { return telephoneNo.Value; }
			set
			{
				telephoneNo.Value = value;
			}
		}

		/// <summary>
		/// returns the value if the report shows address
		/// </summary>
		public bool Address
		{
			get { return address.Value; }
			set
			{
				address.Value = value;
			}
		}

		/// <summary>
		/// returns the value if the report shows special arrangement
		/// </summary>
		public bool SpecialArrangements
		{
			get { return specialArrangements.Value; }
			set { specialArrangements.Value = value; }
		}

		/// <summary>
		/// returns the value if the report is grouped based on sort order.
		/// </summary>
		public bool GroupBy
		{
			get { return groupBy.Value; }
			set
			{
				groupBy.Value = value;
			}
		}

		/// <summary>
		/// returns the sort order as set in the report
		/// </summary>
		public FeesSortOrderType SortOrder
		{
			get { return sortOrder.Value as FeesSortOrderType; }
			set { sortOrder.Value = value; }
		}

		/// <summary>
		/// Returns the then by selection as defined in the report
		/// </summary>
		public FeesSortOrderType ThenBy
		{
			get { return thenBy.Value as FeesSortOrderType; }
			set { thenBy.Value = value; }
		}

		/// <summary>
		/// Return the sort order as ascending of descending
		/// </summary>
		public bool SortOrderDirection
		{
			get { return sortOrderDirection.Value; }
			set { sortOrderDirection.Value = value; }
		}

		/// <summary>
		/// Return the "then by" as ascending of descending
		/// </summary>
		public bool ThenByDirection
		{
			get { return thenByDirection.Value; }
			set { thenByDirection.Value = value; }
		}

		/// <summary>
		/// Returns the validator for the sort order
		/// </summary>
		public EntityAttribute SortOrderAttribute
		{
			get { return sortOrder; }
		}

		/// <summary>
		/// Returns the validator for the "then by" selection
		/// </summary>
		public EntityAttribute ThenByAttribute
		{
			get { return thenBy; }
		}

		/// <summary>
		/// Returns the flag if sort order is ascending or descending
		/// </summary>
		public BoolAttribute SortOrderDirectionAttribute
		{
			get { return sortOrderDirection; }
		}

		/// <summary>
		/// Returns the flag if "then by" is ascending or descending
		/// </summary>
		public BoolAttribute ThenByDirectionAttribute
		{
			get { return thenByDirection; }
		}

		/// <summary>
		/// Returns the flag if to include pupil reference and pupil name
		/// </summary>
		public BoolAttribute PupilDetailsAttribute
		{
			get { return pupilDetails; }
		}

		/// <summary>
		/// Returns the flag if to include balances those have zero balance.
		/// </summary>
		public BoolAttribute ZeroBalanceAttribute
		{
			get { return zeroBalance; }
		}

		/// <summary>
		/// Returns the flag if to include telephone number
		/// </summary>
		public BoolAttribute TelephoneNoAttribute
		{
			get { return telephoneNo; }
		}

		/// <summary>
		/// Returns the flag if to include address details
		/// </summary>
		public BoolAttribute AddressAttribute
		{
			get { return address; }
		}

		/// <summary>
		/// Returns the flag if to include special arrangement details
		/// </summary>
		public BoolAttribute SpecialArrangementsAttribute
		{
			get { return specialArrangements; }
		}

		/// <summary>
		/// Returns the flag if report should be grouped.
		/// </summary>
		public BoolAttribute GroupByAttribute
		{
			get { return groupBy; }
		}

		/// <summary>
		/// Returns the validator for period 1
		/// </summary>
		public DateAttribute FromDate1Attribute
		{
			get { return dateFrom1; }
		}

		/// <summary>
		/// Returns the validator for the period 2
		/// </summary>
		public DateAttribute FromDate2Attribute
		{
			get { return dateFrom2; }
		}

		/// <summary>
		/// Returns the validator for the report end date
		/// </summary>
		public DateAttribute ReportAsOfDateAttribute
		{
			get { return reportAsOfDate; }
		}

		/// <summary>
		/// Returns the validator for period 3
		/// </summary>
		public DateAttribute FromDate3Attribute
		{
			get { return dateFrom3; }
		}
		
		/// <summary>
		/// Returns the payment types for payers
		/// </summary>
		public FeesPaymentTypes PaymentTypes
		{
			get { return paymentTypes; }
		}

		private FeesPaymentTypes paymentTypesParamter; // required for filtering bill payers

		/// <summary>
		/// Get or set the payment types used for filtering
		/// </summary>
		public FeesPaymentTypes PaymentTypesParamter
		{
			set { paymentTypesParamter = value; }
			get { return paymentTypesParamter; }
		}
		

		private EntityAttribute pupilStatus;
		/// <summary>
		/// returns the pupil status validator
		/// </summary>
		public EntityAttribute PupilStatusAttribute
		{
			get { return pupilStatus; }
		}

		/// <summary>
		/// returns the pupil status selected for the report
		/// </summary>
		public FeesPupilStatus PupilStatus
		{
			get { return pupilStatus.Value as FeesPupilStatus; }
			set { pupilStatus.Value = value; }
		}

		/// <summary>
		/// Gets the pupil statuses from the db.
		/// </summary>
		public static AbstractCollection GetPupilStatus()
		{
			return new CollectionBaseWrapper(new FeesPupilStatuss());
		}

		/// <summary>
		///  Populate the properties in the detail.
		/// </summary>
		public void Populate()
		{
			// Report as of date defaults to now. It must be set before SetPeriodDates, which does
			// nothing while it is null.
			if (reportAsOfDate.IsNull)
			{
				reportAsOfDate.Value = DateTime.Now;
			}

			SetPeriodDates();
		}

		/// <summary>
		/// Sets the period dates
		/// </summary>
		public void SetPeriodDates()
		{
			if (!reportAsOfDate.IsNull)
			{
				bool returnValue = false;
				// Saved user dates come first. Billing terms are used only when the saved set
				// lacks any of the three dates.
				SetPreviousFromDatesForUser();
				if (!FromDate1Attribute.IsNull && !FromDate2Attribute.IsNull && !FromDate3Attribute.IsNull)
				{
					returnValue = true;
				}
				if (!returnValue)
				{
					FeesBillingTerm _tempBillingTerm;
					FeesBillingTerm _tempBillingTermNext = null;
					FeesBillingTerm _tempBillingTermLater = null;
					for (int i = 0; i < SYMETRO.Entities.FeesCache.ParametersBillingTerms.Count; i++)
					{
						_tempBillingTerm = (FeesBillingTerm)SYMETRO.Entities.FeesCache.ParametersBillingTerms.Item(i);
						// Takes the first billing term, in cache order, whose end date is on or
						// before the report date and has a value. Periods 2 and 3 then come from
						// the next two terms in that order. The code does not sort the terms, so
						// the cache order decides which term is picked.
						if (reportAsOfDate.Value >= _tempBillingTerm.DateTermEnd && !_tempBillingTerm.DateTermEndAttribute.IsNull)
						{
							FromDate1Attribute.Value = _tempBillingTerm.DateTermEnd;
							FromDate1Attribute.IsNull = _tempBillingTerm.DateTermEndAttribute.IsNull;
							returnValue = true;
							// The check on i > -1 always holds inside the loop. The real limit is
							// that a next term exists; if none does, period 2 is set null and
							// period 3 keeps whatever value it had.
							if (i > -1 && i < SYMETRO.Entities.FeesCache.ParametersBillingTerms.Count - 1)
							{
								_tempBillingTermNext = (FeesBillingTerm)SYMETRO.Entities.FeesCache.ParametersBillingTerms.Item(i + 1);
								FromDate2Attribute.Value = _tempBillingTermNext.DateTermEnd;
								FromDate2Attribute.IsNull = _tempBillingTermNext.DateTermEndAttribute.IsNull;
								// Period 3 is filled only when i is at least 1, so a match on the
								// first term always leaves period 3 null, even when two more terms
								// follow it.
								if (i >= 1 && i < SYMETRO.Entities.FeesCache.ParametersBillingTerms.Count - 2)
								{
									_tempBillingTermLater = (FeesBillingTerm)SYMETRO.Entities.FeesCache.ParametersBillingTerms.Item(i + 2);
									FromDate3Attribute.Value = _tempBillingTermLater.DateTermEnd;
									FromDate3Attribute.IsNull = _tempBillingTermLater.DateTermEndAttribute.IsNull;
								}
								else
								{
									FromDate3Attribute.IsNull = true;
								}
							}
							else
							{
								FromDate2Attribute.IsNull = true;
							}
							break;
						}
						else
						{
							// Until a term matches, all three period dates are cleared, so any
							// dates from earlier steps are lost. If no term ends on or before the
							// report date, the three dates end up null and Valid fails on the
							// required dates.
							if (!returnValue)
							{
								FromDate1Attribute.IsNull = true;
								FromDate2Attribute.IsNull = true;
								FromDate3Attribute.IsNull = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Populate the last user search criteria
		/// </summary>
		[DatabaseCommand("symetro.fees_pix_FeesAgedDebtors_UserFromDates_Load")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPreviousFromDatesForUser()
		{
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;

			Database.addCommandParameter(dbCmd, "@user_id", Cache.CurrentUser.UserID);
			DataSet dsUserData = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
			// If no tables come back, the period dates and payment types keep their current
			// values. Table 1 holds the payment types and is read whether or not the dates row was
			// found.
			if (dsUserData.Tables.Count > 0)
			{
				// A saved row is used only when exactly one row exists. A DBNull in any date
				// column makes the cast throw rather than leaving that date null.
				if (dsUserData.Tables[TABLE_FROM_DATE] != null && dsUserData.Tables[TABLE_FROM_DATE].Rows.Count == 1)
				{
					FromDate1Attribute.Value = (DateTime)dsUserData.Tables[TABLE_FROM_DATE].Rows[0]["from_date_1"];
					FromDate2Attribute.Value = (DateTime)dsUserData.Tables[TABLE_FROM_DATE].Rows[0]["from_date_2"];
					FromDate3Attribute.Value = (DateTime)dsUserData.Tables[TABLE_FROM_DATE].Rows[0]["from_date_3"];
				}
				else
				{
					FromDate1Attribute.IsNull = true;
					FromDate2Attribute.IsNull = true;
					FromDate3Attribute.IsNull = true;
				}

				PopulatePaymentTypes(dsUserData.Tables[TABLE_PAYMENT_TYPES]);
			}
		}

		/// <summary>
		/// Sets the captions of the columns in the given table
		/// </summary>
		private void SetColumnCaptions(DataTable dt)
		{

			foreach (DataColumn dc in dt.Columns)
			{
				// Names are matched in lower case, so this switch is case-insensitive. The
				// removals below use DataColumnCollection lookups, which also ignore case when the
				// match is unique.
				switch (dc.ColumnName.ToLower())
				{
					case "payer_ref":
						dc.Caption = "Payer Ref.";
						break;
					case "payer_name":
						dc.Caption = "Payer Name";
						break;
					case "forename":
						dc.Caption = "Forename";
						break;
					case "surname":
						dc.Caption = "Surname";
						break;
					case "charge_ref":
						dc.Caption = "Charge Ref";
						break;
					case "pupil_ref":
						dc.Caption = "Pupil Ref.";
						break;
					case "pupil_name":
						dc.Caption = "Pupil Name";
						break;
					case "payment_type":
						dc.Caption = "Payment Type";
						break;
					case "transaction_type":
						dc.Caption = "Transaction Type";
						break;
					case "amount":
						dc.Caption = "Balance";
						break;
                    case "outstandingamount":
                        dc.Caption = "O/S Balance";
                        break;
                    case "unallocated_amount":
                        dc.Caption = "Unallocated Amount";
                        break;
					case "period1_amount":
						// Each period ends the day before the later period starts. For example,
						// with FromDate1 01-04-2024, period 2 ends 31-03-2024. These captions read
						// all four dates, so every one of them must be set before captions are
						// built.
						dc.Caption = FromDate1.ToString("dd-MM-yyyy") + " - " + ReportAsOfDate.ToString("dd-MM-yyyy");
						break;
					case "period2_amount":
						dc.Caption = FromDate2.ToString("dd-MM-yyyy") + " - " + FromDate1.AddDays(-1).ToString("dd-MM-yyyy");
						break;
					case "period3_amount":
						dc.Caption = FromDate3.ToString("dd-MM-yyyy") + " - " + FromDate2.AddDays(-1).ToString("dd-MM-yyyy");
						break;
					case "period4_amount":
						// Period 4 holds everything older than FromDate3 and has no lower bound.
						dc.Caption = "Period before " + FromDate3.ToString("dd-MM-yyyy");
						break;
					case "due_date":
						dc.Caption = "Due Date";
						break;
					case "next_bill":
						dc.Caption = "Next Bill";
						break;
					case "telephoneno":
						dc.Caption = "Telephone";
						break;
					case "address":
						dc.Caption = "Address";
						break;
					case "transaction_date":
						dc.Caption = "Transaction Date";
						break;
					case "house_number":
						dc.Caption = "House Number";
						break;
					case "house_name":
						dc.Caption = "House Name";
						break;
					case "apartment":
						dc.Caption = "Apartment";
						break;
					case "street_description":
						dc.Caption = "Street";
						break;
					case "district":
						dc.Caption = "District";
						break;
					case "town":
						dc.Caption = "Town";
						break;
					case "county":
						dc.Caption = "County";
						break;
					case "country":
						dc.Caption = "Country";
						break;
					case "postcode":
						dc.Caption = "Post Code";
						break;
					case "not_due":
						dc.Caption = "Not Due";
						break;
					case "spl_arrangements":
						dc.Caption = "Special Arrangements";
						break;
                    case "totalunprocessed":
                        dc.Caption = "Total Unprocessed Direct Debits";
                        break;
                    case "totalfutureinstalments":
                        dc.Caption = "Total Future Unprocessed Direct Debits";
                        break;
                    case "totalpreviousunprocessedinstalments":
                        dc.Caption = "Total Previous Unprocessed Direct Debits";
                        break;
                    case "lastreceiptdate":
                        dc.Caption = "Last Receipt Received On";
                        break;
                    case "lastreceiptamount":
                        dc.Caption = "Last Receipt Amount";
                        break;
				}
			}
		}

		/// <summary>
		/// Populate and export the aged debtors into dataset
		/// </summary>
		public DataSet TableToXSVStream(DataSet ds)
		{
			DataTable dt = ds.Tables[0];
			SetColumnCaptions(dt);
			// This overload only trims the table in place and returns the same DataSet. It writes
			// nothing.
			ArrayList removedColumns = new ArrayList();

			if (dt.Columns["transaction_date"] != null)
			{
				dt.Columns.Remove("transaction_date");
			}
			if (dt.Columns["transaction_type"] != null)
			{
				dt.Columns.Remove("transaction_type");
			}

			if (!telephoneNo.Value)
			{
				// Unlike the checked removals, these Remove calls throw ArgumentException if the
				// query did not return the column. The query gets the same flags, so the flag here
				// and the flag sent to Preview must agree.
				dt.Columns.Remove("telephoneNo");
			}
			if (!address.Value)
			{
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
			if (!pupilDetails.Value)
			{
				if (dt.Columns["pupil_name"] != null)
				{
					dt.Columns.Remove("pupil_name");
				}
				if (dt.Columns["pupil_ref"] != null)
				{
					dt.Columns.Remove("pupil_ref");
				}
				if (dt.Columns["charge_ref"] != null)
				{
					dt.Columns.Remove("charge_ref");
				}
			}
			if (!specialArrangements.Value)
			{
				dt.Columns.Remove("spl_arrangements");
			}
			// The names are gathered first and removed in a second loop, because removing a column
			// while enumerating the collection throws.
			foreach (DataColumn dc in dt.Columns)
			{
				if (dc.ColumnName.ToLower().EndsWith("_id"))
				{
					removedColumns.Add(dc.ColumnName);
				}
				
			}
			foreach (string s in removedColumns)
			{
				dt.Columns.Remove(s);
			}
			return ds;
		}

		/// <summary>
		/// Exports the result set to the given file.
		/// </summary>
		public void TableToXSVStream(DataTable dt, StreamWriter sr)
		{
			SetColumnCaptions(dt);
			string sColumnSeperator = ",";
			string sDelimiter = "\"";
			string sNullString = " ";
			string sRowSeperator = "\r\n";
			int TotalIDColumns = 0;

			if (dt.Columns["transaction_date"] != null)
			{
				dt.Columns.Remove("transaction_date");
			}
			if (dt.Columns["transaction_type"] != null)
			{
				dt.Columns.Remove("transaction_type");
			}
			if (!telephoneNo.Value)
			{
				dt.Columns.Remove("telephoneNo");
			}
			if (!address.Value)
			{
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
			if (!pupilDetails.Value)
			{
				if (dt.Columns["pupil_name"] != null)
				{
					dt.Columns.Remove("pupil_name");
				}
				if (dt.Columns["pupil_ref"] != null)
				{
					dt.Columns.Remove("pupil_ref");
				}
				if (dt.Columns["charge_ref"] != null)
				{
					dt.Columns.Remove("charge_ref");
				}
			}
			if (!specialArrangements.Value)
			{
				dt.Columns.Remove("spl_arrangements");
			}

			// The loop skips _id columns in the header but counts them. Row output then skips the
			// first TotalIDColumns values, which lines up with the header only when every _id
			// column comes before all other columns.
			foreach (DataColumn dc in dt.Columns)
			{
				if (dc.ColumnName.ToLower().EndsWith("_id"))
				{
					TotalIDColumns++;
					continue;
				}

				// Every caption is followed by a space and a comma, so the header row ends with a
				// trailing comma that data rows do not have.
				sr.Write(dc.Caption + sNullString + sColumnSeperator);
			}
			sr.Write(sRowSeperator);

			foreach (DataRow dr in dt.Rows)
			{
				for (int icol = TotalIDColumns; icol < dr.ItemArray.Length; icol++)
				{
					if (icol > TotalIDColumns)
					{
						sr.Write(sColumnSeperator);
					}
					object dataValue = dr.ItemArray[icol];
					string data = "";
					if (dataValue is DBNull)
					{
						data = sNullString;
					}
					else if (dataValue is string)
					{
						string sTemp = (string)dataValue;
						if (sTemp.Length == 0) sTemp = sNullString;
						else if (sTemp.IndexOf("\r\n") >= 0)
						{
							sTemp = sTemp.Replace("\r\n", "\n");
							sTemp = sTemp.Replace("\"", "''");

						}
						data = sDelimiter + sTemp + sDelimiter;
					}
					else if (dataValue is DateTime)
					{
						DateTime TempDate = (DateTime)dataValue;
						// Dates in the file use a day, month name, year layout, not the dd-MM-yyyy
						// used in the period captions.
						data = sDelimiter + TempDate.ToString("dd MMMM yyyy") + sDelimiter;
					}
					else
					{
						// Numbers use the current culture's ToString, so a culture with a comma as
						// its decimal separator splits the value across columns.
						data = (dataValue).ToString();
					}
					sr.Write(data);
				}
				sr.Write(sRowSeperator);
			}
		}

		/// <summary>
		/// Runs the database query to generate the detail.
		/// </summary>
		/// <returns>A dataset filled with the suitable rows</returns>
		[DatabaseCommand("symetro.Fees_pix_FeesAgedDebtors_Preview")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSet Preview()
		{
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
			// Eight hours, in seconds. The aged debtors query can run long over many payers.
			dbCmd.CommandTimeout = 28800;
			Database.addCommandParameter(dbCmd, "@payer_xml", PayerSummarys.GetSavePayerIdOnlyXMLContent());
			Database.addCommandParameter(dbCmd, "@includeTelephone", (TelephoneNoAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@includeAddress", (AddressAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@pupilDetails", (PupilDetailsAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@sort_order", SortOrderAttribute);
			Database.addCommandParameter(dbCmd, "@then_by", ThenByAttribute);
			Database.addCommandParameter(dbCmd, "@sort_order_direction", (SortOrderDirectionAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@then_by_direction", (ThenByDirectionAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@group", (GroupByAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@showZeroBalance", (ZeroBalanceAttribute.Value ? 1 : 0));
			Database.addCommandParameter(dbCmd, "@user_id", Cache.CurrentUser.UserID);
			Database.addCommandParameter(dbCmd, "@fromDate1", FromDate1Attribute);
			Database.addCommandParameter(dbCmd, "@fromDate2", FromDate2Attribute);
			Database.addCommandParameter(dbCmd, "@fromDate3", FromDate3Attribute);
			Database.addCommandParameter(dbCmd, "@reportAsOfDate", reportAsOfDate.Value);
			// paymentTypesParamter must be set before Preview; GeneratePaymentTypesXML reads its
			// Value directly.
			Database.addCommandParameter(dbCmd, "@paymentTypes_xml", GetSaveXMLPaymentTypesContent());
			// A null code is passed when no pupil status is chosen. The status is not
			// marked required in the constructor.
			Database.addCommandParameter(dbCmd, "@pupil_status", PupilStatusAttribute.Value == null ? null : PupilStatusAttribute.Value.Code);
			Database.addCommandParameter(dbCmd, "@includeSplArr", (SpecialArrangementsAttribute.Value ? 1 : 0));
			Database database = Cache.CurrentDatabase;
			data = database.RetrieveDataSet(dbCmd);
			// Assumes the procedure always returns at least one table. The payer selection is kept
			// when no rows come back, so the user can adjust options and run again with the same
			// payers.
			if (data.Tables[0].Rows.Count > 0)
			{
				// Once rows are returned the payer summarys object is cleared.
				payerSummarys = new FeesBillPayerSummarys();
			}
			return data;
		}

		/// <summary>
		/// return true if all mandatory fields are filled in the report
		/// </summary>
		public bool Valid()
		{
			bool valid = true;
			valid = AbstractAttribute.Valid(this);
			if (!valid)
			{
				return valid;
			}
			if (valid)
			{
				// Periods run backwards from the report date, so each from date must be strictly
				// later than the next. For example 01-04, 01-01, 01-09 of the year before passes,
				// while two equal dates fail.
				if (FromDate1Attribute.Value <= FromDate2Attribute.Value || FromDate2Attribute.Value <= FromDate3Attribute.Value)
				{
					valid = false;
					Cache.StatusMessage("Period dates must be in decreasing order", UserMessageEventEnum.Error);
				}
				// Period 1 runs from FromDate1 to the report date, so the report date cannot come
				// before FromDate1. Both checks run, so one call can report two messages.
				if (reportAsOfDate.Value < FromDate1Attribute.Value)
				{
					valid = false;
					Cache.StatusMessage("'Report as of Date' should be in period 1", UserMessageEventEnum.Error);
				}
			}
			return valid;
		}

		/// <summary>
		/// Populate Payment Types
		/// </summary>
		public void PopulatePaymentTypes(DataTable dataTable)
		{
			// Replaces the list on every load, so it always reflects the last saved search read.
			paymentTypes = new FeesPaymentTypes(dataTable);
		}

		/// <summary>
		/// Exports the result set to the given file.
		/// </summary>
		public void ExportToCSV(StreamWriter sr, DataSet data)
		{
			DataTable dt = data.Tables[0];
			SetColumnCaptions(dt);
			string sColumnSeperator = ",";
			string sDelimiter = "\"";
			string sNullString = " ";
			string sRowSeperator = "\r\n";
			int TotalIDColumns = 0;
			// No columns are removed here, so the caller must have trimmed the table already, for
			// example with TableToXSVStream(DataSet). TotalIDColumns stays 0, so every value is
			// written.
			foreach (DataColumn dc in dt.Columns)
			{
				sr.Write(dc.Caption + sNullString + sColumnSeperator);
			}
			sr.Write(sRowSeperator);

			foreach (DataRow dr in dt.Rows)
			{
				for (int icol = TotalIDColumns; icol < dr.ItemArray.Length; icol++)
				{
					if (icol > TotalIDColumns)
					{
						sr.Write(sColumnSeperator);
					}
					object dataValue = dr.ItemArray[icol];
					string data1 = "";
					if (dataValue is DBNull)
					{
						data1 = sNullString;
					}
					else if (dataValue is string)
					{
						// Strings here are wrapped as they are. Embedded quotes and line breaks
						// are not handled.
						string sTemp = (string)dataValue;
						if (sTemp.Length == 0) sTemp = sNullString;
						data1 = sDelimiter + sTemp + sDelimiter;
					}
					else if (dataValue is DateTime)
					{
						DateTime TempDate = (DateTime)dataValue;
						data1 = sDelimiter + TempDate.ToString("dd MMMM yyyy") + sDelimiter;
					}
					else
					{
						data1 = (dataValue).ToString();
					}
					sr.Write(data1);
				}
				sr.Write(sRowSeperator);
			}
		}

		/// <summary>
		/// Get Payment Types Xml Column Name
		/// </summary>
		public static string[] GetPaymentTypesXmlColumnName()
		{
			return new string[]{
									 "id", 
							 		 "code",
								     "description"
								  };
		}

		/// <summary>
		/// Generate Payment Types Xml
		/// </summary>
		public void GeneratePaymentTypesXML(DatabaseXMLParameter xmlParam)
		{
			foreach (IIDCodeDescriptionEntity objPaymentTypes in paymentTypesParamter.Value)
				xmlParam.AppendData(new Object[] {
													  objPaymentTypes.ID,
													  objPaymentTypes.Code,
													  objPaymentTypes.Description
												  });
		}

		/// <summary>
		/// Generate Payment Types Xml content
		/// </summary>
		public string GetSaveXMLPaymentTypesContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GeneratePaymentTypesXML(xmlParam);
			return xmlParam.XMLContent(GetPaymentTypesXmlColumnName());
		}

	}
	#endregion
}
