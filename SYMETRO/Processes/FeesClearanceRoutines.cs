using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// To generate clearance
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class FeesClearanceRoutines : ProcessBase
    {
        #region Attributes
        private DataSet clearData = new DataSet();

        /// <summary>
        /// Hold clearance process parameters.
        /// </summary>
        private FeesClearanceParameter parameters;
        /// <summary>
        /// Returns the clearance process parameters.
        /// </summary>
        public FeesClearanceParameter Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
        /// <summary>
        /// Gets the clear data from database after execution of stored procedture.
        /// </summary>
        public DataSet ClearData  
        {
            get { return clearData; }
        }

        /// <summary>
        /// The date from of the generated bill
        /// </summary>
        public DateAttribute dateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        /// <summary>
        /// The  Date to of the generated bill
        /// </summary>
        public DateAttribute dateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        /// <summary>
        /// Billing to previous date from
        /// </summary>
        public DateAttribute prevdateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        /// <summary>
        /// Billing to previous date, upto which the transaction will retrieve
        /// </summary>
        public DateAttribute prevdateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        /// <summary>
        /// Only transactional records uptil this date will retrieved
        /// </summary>
        public DateAttribute transactionUpto = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        #endregion //Private Attributes

        #region Constructors
        public FeesClearanceRoutines()
        {
            parameters = new FeesClearanceParameter();
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Rollback the clearance Operations.
        /// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesClearanceRoutine_Clear")]
		public void Clear()
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@ClearanceData", parameters.BuildSaveXML());
			DatabaseCommandCreator.addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);

			Database database = Cache.CurrentDatabase;

            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                clearData = database.RetrieveDataSet(command);
                transaction.Commit();
            } 
			
			// Clearing the flags after the run means the parameters count as unchanged until the
			// user edits them again.
			Parameters.ClearChangeFlags();       
        }
        #endregion Methods
    }
}
