namespace SYMETRO.Entities
{
	using System;
	using System.Data;

    /// <summary>
    /// This class manages Special arrangements.
    /// </summary>
    public class FeesSpecialArrangement
    {
        #region Attribute Access Methods

        /// <summary>
        /// The arrangement unique id
        /// </summary>
        public Int32 ArrangementId
        {
            get { return arrangementId.Value; }
            set { arrangementId.Value = value; }
        }

        /// <summary>
        /// The associated bill unique id
        /// </summary>
        public Int32 BillPayerId
        {
            get { return billPayerId.Value; }
            set { billPayerId.Value = value; }
        }

        /// <summary>
        /// The special arrangement coded value
        /// </summary>
        public string Arrangement
        {
            get { return arrangement.Value; }
            set { arrangement.Value = value; }
        }

        /// <summary>
        /// The special arrangement start date
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate.Value; }
            set { startDate.Value = value; }
        }

        /// <summary>
        /// The special arrangement end date
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate.Value; }
            set { endDate.Value = value; }
        }

        /// <summary>
        /// Status for the entity
        /// </summary>
        public int Status
        {
            get { return status.Value; }
            set { status.Value = value; }
        }

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public IntegerAttribute ArrangementIdAttribute
        {
            get { return arrangementId; }
        }

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public IntegerAttribute BillPayerIdAttribute
        {
            get { return billPayerId; }
        }

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public StringAttribute ArrangementAttribute
        {
            get { return arrangement; }
        }

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public DateAttribute StartDateAttribute
        {
            get { return startDate; }
        }

        /// <summary>
        /// Lazy load implmentation for the Attribute using the Value
        /// </summary>
        public DateAttribute EndDateAttribute
        {
            get { return endDate; }
        }

        /// <summary>
        /// Lazy load implementation for the attribute using the Value
        /// </summary>
        public IntegerAttribute StatusAttribute
        {
            get { return status; }
        }

        #endregion

        #region Private Attribute data type abstraction methods

        // Private representations of our Attribute access methods
        private IntegerAttribute arrangementId = new IntegerAttribute(InformationDomainEnum.Fees);
        private IntegerAttribute billPayerId = new IntegerAttribute(InformationDomainEnum.Fees);
        private StringAttribute arrangement = new StringAttribute(0, 200, InformationDomainEnum.Fees);
        private DateAttribute startDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Fees);
        private DateAttribute endDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Fees);
        private IntegerAttribute status = new IntegerAttribute(InformationDomainEnum.Fees);

        #endregion

        /// <summary>
        /// Constructs a FeesSpecialArrangement from a bill payer Id
        /// </summary>
        /// <param name="bill_payer_id"></param>
        public FeesSpecialArrangement( Int32 bill_payer_id )  
        {
            this.billPayerId.Value = bill_payer_id;
        }

        /// <summary>
        /// Constructs a FeesSpecialArrangement from a DataRow
        /// </summary>
        /// <param name="dataRow"></param>
        public FeesSpecialArrangement( DataRow dataRow)
        {
            Populate( dataRow );
        }

        /// <summary>
        /// Populates the objects attributes from a DataRow
        /// </summary>
        /// <param name="dataRow"></param>
        private void Populate(DataRow dataRow)
        {
            // Status 3 marks rows loaded from the database as complete and correct; the change
            // flags are cleared afterwards so loading itself does not count as a change.
            Status = 3; // assume objects are coming from a query in complete and correct
            SqlBinding.BindAttribute( dataRow, "arrangement_id", arrangementId );
            SqlBinding.BindAttribute( dataRow, "bill_payer_id", billPayerId);
            SqlBinding.BindAttribute( dataRow, "start_date", startDate);
            SqlBinding.BindAttribute( dataRow, "end_date", endDate);
            SqlBinding.BindAttribute( dataRow, "arrangement", arrangement);
            // Must run after the bindings, otherwise the bound values would show up as changes.
            ClearChangeFlags();
        }

        /// <summary>
        /// The only way to access the change flag of attributes is through static methods
        /// So this is a pass through from the instance layer to the static layer
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Checks to see if any attributes of this entity have changed
        /// </summary>
        /// <returns></returns>
        public bool Changed()
        {
            bool e = false;
            // Only arrangement text and dates count as changes; ids and status do not, and a
            // status of 2 is checked by the collection instead.
            e = ArrangementAttribute.Changed() ||
                StartDateAttribute.Changed() ||
                EndDateAttribute.Changed();

            return e;
        }

        /// <summary>
        /// Defines fields for the entity and their order in the xml document
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            // This order must match the argument order in BuildSaveXML, since values are matched
            // to columns by position.
            return new string[] { "arrangement", "start_date", "end_date", "status", "arrangement_id" };
        }

        /// <summary>
        /// Puts the entity in a DataStream for a stored procedure
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Argument order mirrors GetSaveXMLColumnNames; changing one without the other puts
            // values under the wrong columns.
            xmlParameter.AppendData(arrangement, startDate, endDate, status, arrangementId);
        }
    }
}
