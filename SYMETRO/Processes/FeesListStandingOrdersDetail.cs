/*
 * Holds a list of bill payers and fetches their standing orders in one stored procedure call. The
 * constructor fills FeesCache and GroupCache. AddPayers and RemovePayer edit Payers, and Populate
 * sends Payers as XML and keeps the result in dataSetListStandingOrders. Changed is true whenever
 * the list has any payer.
 */
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.Generic;


namespace SYMETRO.Processes
{
    using SYMETRO;
    using SYMETRO.Entities;


    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.published)]
    public sealed class FeesListStandingOrdersDetail : ProcessBase
    {
        // Contains group AND pupil/student bill payer 
        public FeesBillPayerSummarys Payers=new FeesBillPayerSummarys();
        public DataSet dataSetListStandingOrders =new DataSet();
        public ValidationErrors ValidationErrors = new ValidationErrors();

        public FeesListStandingOrdersDetail()
        {
            // Both caches are filled each time an instance is created, before any payer is added.
            FeesCache.Populate();
            GroupCache.Populate();
            // Replaces the list made by the field initializer with a new empty one.
            Payers = new FeesBillPayerSummarys();
            
        }


        //------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesListStandingOrdersDetail_Populate")]
        public bool Populate()
        {
            bool tableAvailable=false;
            // The previous result is dropped before the call.
            dataSetListStandingOrders =new DataSet();

            IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // The current payer list is the only input; with no payers, the XML of an empty list
            // is sent.
            addCommandParameter(dbCommand, "@payers_xml", Payers.GetSaveXMLContent());

            Database dba = Cache.CurrentDatabase;
            dataSetListStandingOrders = dba.RetrieveDataSet(dbCommand);


            // True means at least one table came back, even if that table has no rows.
            if (dataSetListStandingOrders.Tables.Count > 0)
                tableAvailable = true;

            return tableAvailable;
        }
        //--------------------------------------------------------------------
        public void RemovePayer(FeesBillPayerSummary paramPayer)
        {
            
            Payers.Remove(paramPayer);

        }

        //------------------------------------------------------------------------
        public void AddPayers(FeesBillPayerSummarys paramPayers)
        {
            foreach (FeesBillPayerSummary ppayer in paramPayers.Value)
            {
                // Appends each payer of paramPayers to Payers, in order.
                this.Payers.Append(ppayer);
            }
            
        }

        //------------------------------------------------------------------
        public bool Changed()
        {
            // Changed only reports whether the list is non-empty, so removing every payer reads as
            // no change.
            if (Payers.Value.Count == 0)
                return false;
            return true;

        }
    }
}
