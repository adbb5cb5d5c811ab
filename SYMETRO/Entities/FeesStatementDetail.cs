/*
 * Holds the options for a fees statement run: statement date, notes, transaction date range, flag
 * settings, a pupil status pick and a custom report pick. Each option is kept in a typed attribute
 * and exposed both as a plain value and as the attribute itself. The constructor calls
 * initialiseAttributes to fill defaults. Populate then reads the term name, payment types and
 * custom report list from the first three tables of a result set, and the custom report choices
 * come from that loaded list. Payment types to save are read from PaymentTypesParamter, which
 * callers must assign before GetSaveXMLPaymentTypesContent.
 */
using System;
using System.Data;
namespace SYMETRO.Entities
{
    public class FeesStatementDetail
    {
        public FeesStatementDetail()
        {
            initialiseAttributes();
        }
        /// <summary>
        /// Declared without bounds, unlike statementDate; both are marked required in
        /// initialiseAttributes.
        /// </summary>
        private DateAttribute 
            transactionFrom = new DateAttribute(InformationDomainEnum.Database),
            transactionTo = new DateAttribute(InformationDomainEnum.Database);

        /// <summary>
        /// Read-only as a plain value; callers change the date through StatementDateAttribute.
        /// </summary>
        public DateTime StatementDate
        {
            get{ return statementDate.Value; }
        }
        private DateAttribute statementDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);

        public string StatementNotes
        {
            get{ return statementNotes.Value; }
            set{ statementNotes.Value = value; }
        }
        private StringAttribute statementNotes = new StringAttribute(0, 100, InformationDomainEnum.Database);

        /// <summary>
        /// Read-only here; within this class only Populate writes it, binding it from the term_name
        /// column.
        /// </summary>
        public string Term
        {
            get{ return term.Value; }
        }
        private StringAttribute term = new StringAttribute(0, 60, InformationDomainEnum.Database);


        public bool ZeroBalance
        {
            get{ return zeroBalance.Value; }
            set{ zeroBalance.Value = value; }
        }
        private BoolAttribute zeroBalance = new BoolAttribute(InformationDomainEnum.Database);

        public bool SingleStatementPerPayer
        {
            get{ return singleStatementPerPayer.Value; }
            set{ singleStatementPerPayer.Value = value; }
        }
        private BoolAttribute singleStatementPerPayer = new BoolAttribute(InformationDomainEnum.Database);

        public bool UpdateMessageDetails
        {
            get{ return updateMessageDetails.Value; }
            set{ updateMessageDetails.Value = value; }
        }
        private BoolAttribute updateMessageDetails = new BoolAttribute(InformationDomainEnum.Database);

        public bool OutstandingBalance
        {
            get{ return outstandingBalance.Value; }
            set{ outstandingBalance.Value = value; }
        }
        private BoolAttribute outstandingBalance = new BoolAttribute(InformationDomainEnum.Database);

        /// <summary>
        /// Filled by Populate from the payment types table; an empty table leaves it as it was,
        /// which is null before any load.
        /// </summary>
        public FeesPaymentTypes PaymentTypes
        {
            get{ return paymentTypes; }
        }
        private FeesPaymentTypes paymentTypes;
        
        /// <summary>
        /// Separate from PaymentTypes: this is the collection GeneratePaymentTypesXML serialises,
        /// and nothing in this class assigns it.
        /// </summary>
        public FeesPaymentTypes PaymentTypesParamter
        {
            get{ return paymentTypesParamter; }
            set{ paymentTypesParamter = value; }
        }
        private FeesPaymentTypes paymentTypesParamter;

        public FeesPupilStatus PupilStatus
        {
            get{ return pupilStatus.Value as FeesPupilStatus; }
            set{ pupilStatus.Value = value; }
        }
        /// <summary>
        /// Assigned in initialiseAttributes rather than here; its choices are the pupil status list
        /// that GetPupilStatus builds.
        /// </summary>
        private EntityAttribute pupilStatus;

        public DateTime TransactionFrom
        {
            get{ return transactionFrom.Value; }
            set{ transactionFrom.Value = value; }
        }

        public DateTime TransactionTo
        {
            get{ return transactionTo.Value; }
            set{ transactionTo.Value = value; }
        }

        public FeesStatementCustomReport CustomReport
        {
            get{ return customReport.Value as FeesStatementCustomReport; }
            set{ customReport.Value = value; }
        }
        /// <summary>
        /// Assigned in initialiseAttributes because its delegate binds to the instance method
        /// GetCustomReport, which a field initializer may not reference.
        /// </summary>
        private EntityAttribute customReport;

        public DateAttribute StatementDateAttribute
        {
            get{ return statementDate; }
        }
        public StringAttribute StatementNotesAttribute
        {
            get{ return statementNotes; }
        }
        public StringAttribute TermAttribute
        {
            get{ return term; }
        }
        public BoolAttribute ZeroBalanceAttribute
        {
            get{ return zeroBalance; }
        }
        public BoolAttribute SingleStatementPerPayerAttribute
        {
            get{ return singleStatementPerPayer; }
        }
        public BoolAttribute UpdateMessageDetailsAttribute
        {
            get{ return updateMessageDetails; }
        }
        public BoolAttribute OutstandingBalanceAttribute
        {
            get{ return outstandingBalance; }
        }
        public EntityAttribute PupilStatusAttribute
        {
            get{ return pupilStatus; }

        }
        public DateAttribute TransactionFromAttribute
        {
            get{ return transactionFrom; }
        }

        public DateAttribute TransactionToAttribute
        {
            get{ return transactionTo; }
        }

        public EntityAttribute CustomReportAttribute
        {
            get{ return customReport; }
        }

        /// <summary>
        /// Null until Populate sees a non-empty custom reports table; GetCustomReport hands this
        /// back as the choice list for customReport.
        /// </summary>
        private FeesStatementCustomReports customReports;

        /// <summary>
        /// Public, so a second call resets the date defaults and replaces pupilStatus and
        /// customReport with new attributes, dropping any chosen values. StatementDate gets today's
        /// date with no time part, while TransactionTo gets the current time. TransactionFrom
        /// defaults to the DateCreated of the first billing term in FeesCache; with no terms it
        /// keeps the DateAttribute default.
        /// </summary>
        public void initialiseAttributes()
        {
            statementDate.Value = DateTime.Today.Date;
            statementDate.Required = true;
            pupilStatus = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(GetPupilStatus));
            this.TransactionTo = DateTime.Now;
            if (FeesCache.GetParametersBillingTerms().Count > 0 )
            {
                // ItemByIndex(0) is reached only after the count check, so an empty term list
                // never gets here.
                this.TransactionFrom = ((FeesBillingTerm)FeesCache.GetParametersBillingTerms().ItemByIndex(0)).DateCreated;//always default to earliest date
            }
            transactionFrom.Required = true;
            transactionTo.Required = true;
            customReport = new EntityAttribute(InformationDomainEnum.Database, new AbstractCollectionReference(GetCustomReport));
        }

        /// <summary>
        /// Positions of the result set tables that Populate reads, fixed for this entity.
        /// </summary>
        private const int 
            TABLE_TERM = 0, 
            TABLE_PAYMENT_TYPES = 1,
            TABLE_CUSTOM_REPORTS = 2;

        private const string 
            TERM = "term_name";

        /// <summary>
        /// populate entity with data from database
        /// </summary>
        /// <param name="dataSet">data from database, match table and columns</param>
        public void Populate(DataSet dataSet)
        {
            // Each table is used only when it has rows; an empty table leaves the matching field
            // unchanged, so term keeps its default and customReports can stay null.
            if (dataSet.Tables[TABLE_TERM].Rows.Count > 0)
            {
                SqlBinding.BindAttribute(dataSet.Tables[TABLE_TERM].Rows[0], TERM, term);
            }
            if (dataSet.Tables[TABLE_PAYMENT_TYPES].Rows.Count > 0 )
            {
                paymentTypes = new FeesPaymentTypes(dataSet.Tables[TABLE_PAYMENT_TYPES]);
            }
            if(dataSet.Tables[TABLE_CUSTOM_REPORTS].Rows.Count>0)
            {
                customReports = new FeesStatementCustomReports(dataSet.Tables[TABLE_CUSTOM_REPORTS]);
            }

        }
        
        /// <summary>
        /// get XML column name in string array.
        /// </summary>
        /// <returns>string array ["id", "code", "description"]</returns>
        public static string[] GetPaymentTypesXmlColumnName()
        {
            return (new string[] { "id", "code", "description" });
        }

        /// <summary>
        /// Generates the payment types XML.
        /// </summary>
        /// <param name="xmlParam">The XML param.</param>
        public void GeneratePaymentTypesXML(DatabaseXMLParameter xmlParam)
        {
            // PaymentTypesParamter must be assigned before this runs, since its Value is
            // enumerated directly.
            foreach (IIDCodeDescriptionEntity item in paymentTypesParamter.Value)
            {
                // Values follow the id, code, description order listed by
                // GetPaymentTypesXmlColumnName.
                object[] outArray = new object[]{
							item.ID,
                            item.Code,
                            item.Description
												};
                xmlParam.AppendData(outArray);
            }
        }

        /// <summary>
        /// Gets the save XML payment types content.
        /// </summary>
        /// <returns>XML string</returns>
        public string GetSaveXMLPaymentTypesContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            GeneratePaymentTypesXML(xmlParam);

            // The column list comes from FeesPrintBill, so it must stay aligned with the three
            // values each item appends.
            return xmlParam.XMLContent(FeesPrintBill.GetPaymentTypesXmlColumnName());
        }

        /// <summary>
        /// Returns a new wrapper around a new FeesPupilStatuss each time it is called.
        /// </summary>
        public static AbstractCollection GetPupilStatus()
        {
            return new CollectionBaseWrapper(new FeesPupilStatuss());
        }


        /// <summary>
        /// Returns null until Populate has loaded a non-empty custom reports table.
        /// </summary>
        public AbstractCollection GetCustomReport()
        {
            return customReports;
        }
    }
}
