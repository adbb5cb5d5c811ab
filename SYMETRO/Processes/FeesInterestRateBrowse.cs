/*
 * Lists fee interest rates within an optional start and end date, deletes a single rate, and
 * checks the date range. Populate and DeleteEntity call stored procedures and rebuild
 * InterestRates from the first returned table. Each then clears the collection's change flags, so
 * the freshly loaded list does not count as edited. DeleteEntity also refreshes FeesCache after
 * the delete. Valid checks dateFrom and dateTo, and Populate turns any unset date into
 * Cache.DBMinDate.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    using SYMETRO;
    using SYMETRO.Entities;



    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.published)]
    public sealed class FeesInterestRateBrowse : ProcessBase
    {

        public FeesInterestRates InterestRates;
        /// <summary>
        /// Both bounds are limited to the database's date range; an unset bound does not become a
        /// parameter.
        /// </summary>
        public DateAttribute dateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.database);
        public DateAttribute dateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.database);

        //---------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesInterestRatesBrowser_Populate")]
        public void Populate()
        {
            // A null bound is set to DBMinDate, which the checks below treat as meaning no bound;
            // dateTo also uses DBMinDate, not DBMaxDate.
            this.dateFrom.Value = this.dateFrom.IsNull ? Cache.DBMinDate : this.dateFrom.Value;
            this.dateTo.Value = this.dateTo.IsNull ? Cache.DBMinDate : this.dateTo.Value;

            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Only bounds later than DBMinDate become parameters, so an unset date leaves that
            // parameter off the command.
            if (this.dateFrom.Value > Cache.DBMinDate)
                addCommandParameter(dbCommand, "@startdate", this.dateFrom);
            if (this.dateTo.Value > Cache.DBMinDate)
                addCommandParameter(dbCommand, "@endDate", this.dateTo);

            Database dba = Cache.CurrentDatabase;
            DataSet dataSet = dba.RetrieveDataSet(dbCommand);

            //If the table count is greater than 0 then populate else
            //make the IsNull true
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // Rows are loaded only when the first table has any. In either branch
                // InterestRates is a new object with its change flags cleared, and Tables[0] must
                // exist.
                this.InterestRates = new FeesInterestRates();
                this.InterestRates.Populate(dataSet.Tables[0].Rows);

                //Resetion is mandatory
                this.InterestRates.ClearChangeFlag();
            }
            else
            {
                this.InterestRates = new FeesInterestRates();

                //Resetion is mandatory
                this.InterestRates.ClearChangeFlag();
            }
        }


        //-------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesInterestRatesBrowser_Delete")]
        public bool DeleteEntity(int interestrateid)
        {
            bool ok_status = false;
            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Rate id to delete; the procedure's answer is read as the list of rates that remain.
            addCommandParameter(dbCommand, "@rateid", interestrateid);

            try
            {
                Database dba = Cache.CurrentDatabase;
                DataSet dataSet = dba.RetrieveDataSet(dbCommand);

                // After the delete, the procedure returns the remaining rates. If it returns none,
                // InterestRates is left empty.
                this.InterestRates = new FeesInterestRates();
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    this.InterestRates.Populate(dataSet.Tables[0].Rows);
                }

                //update the cache..so that whereever required..it picksup the proper rates
                //coming from the system.
                FeesCache.Repopulate();

                // ok_status becomes true only after the reload and the cache refresh have both
                // succeeded.
                ok_status = true;

                //Resetion is mandatory
                this.InterestRates.ClearChangeFlag();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only SqlException is caught; its message is shown and false is returned. If the
                // procedure call itself failed, InterestRates keeps its previous value.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.failure);
            }
            return ok_status;
        }

        //-----------------------------------------------------------------------
        public bool Valid()
        {
            bool valid_status = true;

            // Starts from the attribute-level checks; the date rules below can only turn the
            // result false.
            valid_status = AbstractAttribute.Valid(this);

            // The range rules apply only when both dates differ from DateTime.MinValue. A To date
            // equal to its own MinValue, with a From date above the From minimum, is rejected as
            // blank. Otherwise a From date later than the To date is rejected.
            if (this.dateFrom.Value != DateTime.MinValue && this.dateTo.Value != DateTime.MinValue)
            {
                if (this.dateFrom.Value > this.dateFrom.MinValue && this.dateTo.Value == this.dateTo.MinValue)
                {
                    Cache.StatusMessage(" 'To Date' can't be blank", UserMessageEventEnum.failure);
                    valid_status = false;
                }

                else if (dateFrom.Value > this.dateTo.Value)
                {
                    Cache.StatusMessage("'From Date' cannot be greater than 'To Date'", UserMessageEventEnum.failure);
                    valid_status = false;
                }
            }

            return valid_status;
        }
    }

}
