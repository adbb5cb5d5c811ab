/*
 * Sends the selected bill payers as XML to a stored procedure that returns authority-form data for
 * preview. The result is both returned and kept for the Data property.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute((ThirdPartyPublicationAttribute.enumType)1)]
    public sealed class FeesPrintAuthorityFormsDetail
        : ProcessBase
    {
        public FeesBillPayerSummarys PayerSummarys = new FeesBillPayerSummarys();
        private DataSet data = new DataSet();
        public DataSet Data
        {
            get
            {
                return data;
            }
        }
        public FeesPrintAuthorityFormsDetail() { }

        [DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesPrintAuthorityFormDetail_Preview")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataSet Preview()
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@payer_xml", PayerSummarys.GetSaveXMLContent());            

            Database db = Cache.CurrentDatabase;
            // Data stays an empty DataSet until Preview runs, and each later call replaces it.
            this.data = db.RetrieveDataSet(command);
            return this.data;
        }
    }
}
