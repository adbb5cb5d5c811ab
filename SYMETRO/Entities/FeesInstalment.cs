namespace SYMETRO.Entities
{
    using System;
    using System.Xml;

    /// <summary>
    /// This class represents the Instalments entity
    /// </summary>
    public class FeesInstalment : IValidateable, IIDCodeDescriptionEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FeesInstalment class.
        /// </summary>
        public FeesInstalment()
        {
            // Only the parameterless constructor marks the instance New; one built from a row
            // keeps the field default of Unchanged.
            status = FeesEntityStatusEnum.New;
        }

        /// <summary>
        /// Initializes a new instance of the FeesInstalment class.
        /// </summary>
        /// <param name="dataRow">The DataRow to pupulate the instance from.</param>
        public FeesInstalment(System.Data.DataRow dataRow)
        {
            // Populate clears the change flags, so a freshly loaded instalment does not report
            // itself as changed.
            Populate(dataRow);
        }
        #endregion

        #region Public Attributes

        #region Attributes of InstalmentSchedules

        /// <summary>
        /// Gets and sets the identifier of the instalment.
        /// </summary>
        public int InstalmentId
        {
            get
            {
                return instalmentId.Value;
            }
            set
            {
                instalmentId.Value = value;
            }
        }

        /// <summary>
        /// Gets and sets the instalment scehdule link identifier.
        /// </summary>
        public int PayerPayForLinkId 
        {
            get
            {
                return payerPayforLinkId.Value;
            }
            set
            {
                payerPayforLinkId.Value = value;
            }
        }

        /// <summary>
        /// Gets and sets the amount of the installment.
        /// </summary>
        public Double Amount
        {
            get
            {
                return amount.Value;
            }
            set
            {
                amount.Value = value;
            }
        }

        /// <summary>
        /// Gets and sets the collection date.
        /// </summary>
        public DateTime CollectionDate
        {
            get
            {
                return collectionDate.Value;
            }
            set
            {
                collectionDate.Value = value;
            }
        }

        /// <summary>
        /// Gets and sets the processed date.
        /// </summary>
        public DateTime ProcessedDate
        {
            get
            {
                return processedDate.Value;
            }
            set
            {
                processedDate.Value = value;
            }
        }

        /// <summary>
        /// Gets the bill element to which the instalment is linked to.
        /// </summary>
        public FeesBillElement BillContent
        {
            get
            {
                return billContent.Value as FeesBillElement;
            }
        }

        /// <summary>
        /// Gets the bill balance for which the instalment is linked to.
        /// </summary>
        public FeesBillBalanceType InstalmentsFor
        {
            get
            {
                return instalmentsFor.Value as FeesBillBalanceType;
            }
        }

        /// <summary>
        /// Gets the status of the instalment.
        /// </summary>
        public FeesEntityStatusEnum Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Gets the next available new instalment id.
        /// </summary>
        public static int NextNewInstalmentID
        {
            get
            {
                // The counter is shared by all instances and counts downward, so new ids are
                // negative: from the default 0 the first call gives -1 and the next gives -2. The
                // decrement is not atomic.
                return --LastNewInstalmentID;
            }
        }
        #endregion Attributes of InstalmentSchedules

        #region Attributes of Instalments

        /// <summary>
        /// Gets and sets whether the collection is on hold.
        /// </summary>
        public bool OnHold
        {
            get
            {
                return onHold.Value;
            }
            set
            {
                onHold.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets name of the pupil.
        /// </summary>
        public string PupilName
        {
            get
            {
                return pupilName.Value;
            }
            set
            {
                pupilName.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets schedule name.
        /// </summary>
        public string ScheduleName
        {
            get
            {
                return scheduleName.Value;
            }
            set
            {
                scheduleName.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets pupil identifier.
        /// </summary>
        public int PupilId
        {
            get
            {
                return pupilId.Value;
            }
            set
            {
                pupilId.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the schedule code.
        /// </summary>
        public string ScheduleCode
        {
            get
            {
                return scheduleCode.Value;
            }
            set
            {
                scheduleCode.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the instalment schedule identifier.
        /// </summary>
        public int InstalmentScheduleId
        {
            get
            {
                return instalmentScheduleId.Value;
            }
            set
            {
                instalmentScheduleId.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the payer name.
        /// </summary>
        public string PayerName
        {
            get
            {
                return payerName.Value;
            }
            set
            {
                payerName.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the payer identifier.
        /// </summary>
        public int PayerId
        {
            get
            {
                return payerId.Value;
            }
            set
            {
                payerId.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets whether whe change is a refund.
        /// </summary>
        public bool Refund
        {
            get
            {
                return refund.Value;
            }
            set
            {
                refund.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the instalment has been posted.
        /// </summary>
        public bool Posted
        {
            get
            {
                return posted.Value;
            }
            set
            {
                posted.Value = value;
            }
        }
        #endregion
        #region Attribute access members

        /// <summary>
        /// Gets the IntegerAttribute of the instalmentId.
        /// </summary>
        public IntegerAttribute InstalmentIdAttribute
        {
            get
            {
                return instalmentId;
            }
        }

        /// <summary>
        /// Gets the IntegerAttribute of the payerPayforLinkId.
        /// </summary>
        public IntegerAttribute PayerPayForLinkIdAttribute
        {
            get
            {
                return payerPayforLinkId;
            }
        }

        /// <summary>
        /// Gets the DoubleAttribute of the amount.
        /// </summary>
        public DoubleAttribute AmountAttribute
        {
            get
            {
                return amount;
            }
        }

        /// <summary>
        /// Gets the DateAttribute of the collection date.
        /// </summary>
        public DateAttribute CollectionDateAttribute
        {
            get
            {
                return collectionDate;
            }
        }

        /// <summary>
        /// Gets the DateAttribute of the processed date.
        /// </summary>
        public DateAttribute ProcessedDateAttribute
        {
            get
            {
                return processedDate;
            }
        }

        /// <summary>
        /// Gets the EntityAttribute of the bill content.
        /// </summary>
        public EntityAttribute BillContentAttribute
        {
            get
            {
                return billContent;
            }
        }

        /// <summary>
        /// Gets the EntityAttribute of the instalments for.
        /// </summary>
        public EntityAttribute InstalmentsForAttribute
        {
            get
            {
                return instalmentsFor;
            }
        }

        #endregion Attribute access members

        #region Attribute access bool Instalments

        /// <summary>
        /// Gets the BoolAttribute of the onHold.
        /// </summary>
        public BoolAttribute OnHoldAttribute
        {
            get
            {
                return onHold;
            }
        }

        /// <summary>
        /// Gets the StringAttribute of the pupil name.
        /// </summary>
        public StringAttribute PupilNameAttribute
        {
            get
            {
                return pupilName;
            }
        }

        /// <summary>
        /// Gets the StringAttribute of the schedule name.
        /// </summary>
        public StringAttribute ScheduleNameAttribute
        {
            get
            {
                return scheduleName;
            }
        }

        /// <summary>
        /// Gets the IntegerAttribute of the pupil identifier.
        /// </summary>
        public IntegerAttribute PupilIdAttribute
        {
            get
            {
                return pupilId;
            }
        }

        /// <summary>
        /// Gets the StringAttribute of the schedule code.
        /// </summary>
        public StringAttribute ScheduleCodeAttribute
        {
            get
            {
                return scheduleCode;
            }
        }

        /// <summary>
        /// Gets the IntegerAttribute of the instalment schedule identifier.
        /// </summary>
        public IntegerAttribute InstalmentScheduleIdAttribute
        {
            get
            {
                return instalmentScheduleId;
            }
        }

        /// <summary>
        /// Gets the StringAttribute of the payer name.
        /// </summary>
        public StringAttribute PayerNameAttribute
        {
            get
            {
                return payerName;
            }
        }

        /// <summary>
        /// Gets the IntegerAttribute of the payer identifier.
        /// </summary>
        public IntegerAttribute PayerIdAttribute
        {
            get
            {
                return payerId;
            }
        }

        /// <summary>
        /// Gets the BoolAttribute of the refund.
        /// </summary>
        public BoolAttribute RefundAttribute
        {
            get
            {
                return refund;
            }
        }

        /// <summary>
        /// Gets the BoolAttribute of the posted.
        /// </summary>
        public BoolAttribute PostedAttribute
        {
            get
            {
                return posted;
            }
        }
        #endregion Attribute access

        #endregion Public Attributes

        #region Private Attributes

        #region Attributes of InstalmentSchedule
        /// <summary>
        /// The 0 to 999999 range is the rule checked by Valid, so a negative id from
        /// NextNewInstalmentID may fail validation.
        /// </summary>
        private IntegerAttribute instalmentId = new IntegerAttribute(0, 999999, InformationDomainEnum.Rules);
        private IntegerAttribute payerPayforLinkId = new IntegerAttribute(0, 999999, InformationDomainEnum.Rules);
        /// <summary>
        /// Amounts are limited to 0 through 9999999.99 with two decimal places.
        /// </summary>
        protected DoubleAttribute amount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Rules);
        /// <summary>
        /// Collection and processed dates are limited to the database's minimum and maximum dates
        /// held in Cache.
        /// </summary>
        protected DateAttribute collectionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Rules);
        protected DateAttribute processedDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Rules);
        protected EntityAttribute billContent = new EntityAttribute(InformationDomainEnum.Rules, new AbstractCollectionReference(FeesCache.GetBillElements));
        protected EntityAttribute instalmentsFor = new EntityAttribute(InformationDomainEnum.Rules, new AbstractCollectionReference(FeesCache.GetBillBalanceTypes));
        private FeesEntityStatusEnum status = FeesEntityStatusEnum.Unchanged;
        #endregion Attributes of Instalment Schedules

        #region Attributes of Instalments
        private BoolAttribute onHold = new BoolAttribute(InformationDomainEnum.Rules);
        private StringAttribute pupilName = new StringAttribute(0, 200, InformationDomainEnum.Rules);
        private StringAttribute scheduleName = new StringAttribute(0, 200, InformationDomainEnum.Rules);
        private IntegerAttribute pupilId = new IntegerAttribute(0, 999999, InformationDomainEnum.Rules);
        /// <summary>
        /// The schedule code allows at most 5 characters.
        /// </summary>
        private StringAttribute scheduleCode = new StringAttribute(0, 5, InformationDomainEnum.Rules);
        private IntegerAttribute instalmentScheduleId = new IntegerAttribute(0, 999999, InformationDomainEnum.Rules);
        private StringAttribute payerName = new StringAttribute(0, 200, InformationDomainEnum.Rules);
        private IntegerAttribute payerId = new IntegerAttribute(0, 999999, InformationDomainEnum.Rules);
        private BoolAttribute refund = new BoolAttribute(InformationDomainEnum.Rules);
        private BoolAttribute posted = new BoolAttribute(InformationDomainEnum.Rules);
        #endregion Attributes of Instalments

        #region Other Private Instalment Members

        /// <summary>
        /// Last new instalment id.
        /// </summary>
        public static int LastNewInstalmentID;

        /// <summary>
        /// The schedule date.
        /// </summary>
        public FeesScheduleCollectionDates ScheduleDates =  new FeesScheduleCollectionDates(InformationDomainEnum.Rules);

        #endregion Other Private Instalment Members

        #endregion Private Attributes

        #region Public Methods

        /// <summary>
        /// This method populates the Instalment instance from a datarow.
        /// </summary>
        /// <param name="dataRow">The DataRow to pupulate the instance from.</param>
        public void Populate(System.Data.DataRow dataRow)
        {
            // pupulate the attributes with values from the data row
            SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", payerPayforLinkId);
            // The processed date is read from the "processing_date" column, whose name differs
            // from the property's.
            SqlBinding.BindAttribute(dataRow, "instalment_id", instalmentId);
            SqlBinding.BindAttribute(dataRow, "amount", amount);
            SqlBinding.BindAttribute(dataRow, "collection_date", collectionDate);
            SqlBinding.BindAttribute(dataRow, "processing_date", processedDate);
            SqlBinding.BindAttribute(dataRow, "on_hold", onHold);
            SqlBinding.BindAttribute(dataRow, "pupil_name", pupilName);
            SqlBinding.BindAttribute(dataRow, "schedule_name", scheduleName);
            SqlBinding.BindAttribute(dataRow, "pupil_id", pupilId);
            // The schedule code is read from the "code" column.
            SqlBinding.BindAttribute(dataRow, "code", scheduleCode);
            SqlBinding.BindAttribute(dataRow, "instalment_schedule_id", instalmentScheduleId);
            SqlBinding.BindAttribute(dataRow, "payer_name", payerName);
            SqlBinding.BindAttribute(dataRow, "payer_id", payerId);
            SqlBinding.BindAttribute(dataRow, "refund", refund);
            SqlBinding.BindAttribute(dataRow, "posted", posted);
            // Flags are cleared last so that none of the loaded values count as user changes.
            this.ClearChangeFlags();            
        }

        /// <summary>
        /// This method assigns all the attributed values in the instalment reference parameter to the instance.
        /// </summary>
        /// <param name="instalment">Instalment to assign the attributes to the instance.</param>
        public void Assign(FeesInstalment instalment)
        {
            // Values assigned through the public setters can set the change flags on this
            // instance.
            Amount = instalment.Amount;
            CollectionDate = instalment.CollectionDate;
            InstalmentId = instalment.InstalmentId;
            PayerPayForLinkId = instalment.PayerPayForLinkId;
            ProcessedDate = instalment.ProcessedDate;

            // Entity references are shared, not copied, so both instalments point to the same bill
            // element and balance type.
            this.billContent.Value = instalment.billContent.Value;
            this.instalmentsFor.Value = instalment.instalmentsFor.Value;
            this.onHold.Value = instalment.onHold.Value;

            // Code and Description have empty setters, so these two lines change nothing.
            this.Code = instalment.Code;
            this.Description = instalment.Description;
            this.InstalmentScheduleId = instalment.InstalmentScheduleId;
            this.PayerId = instalment.PayerId;
            this.PupilId = instalment.PupilId;
            this.PupilName = instalment.PupilName;
            this.Refund = instalment.Refund;
            this.ScheduleCode = instalment.ScheduleCode;
            this.ScheduleName = instalment.ScheduleName;
            // Status is copied as well, so the copy is saved with the source's status.
            this.Status = instalment.Status;
            this.PayerName = instalment.PayerName;
            this.Posted = instalment.Posted;
        }
        #endregion

        #region IIDCodeDescriptionEntity Members

        /// <summary>
        /// This method gets and sets the description of the instalment.
        /// </summary>
        public string Description
        {
            // Description and Code both return the schedule name, and their setters discard the
            // value.
            get{ return this.ScheduleName; }
            set {  }
        }

        /// <summary>
        /// This method gets and sets the identifier of the instalment.
        /// </summary>
        public int ID
        {
            // ID returns the schedule id, not InstalmentId.
            get{ return this.InstalmentScheduleId; }
            set {  }
        }

        /// <summary>
        /// This method gets and sets the code of the instalment.
        /// </summary>
        public string Code
        {
            get { return this.ScheduleName; }
            set {   }
        }

        /// <summary>
        /// Returns the instalment description as string.
        /// </summary>
        /// <returns>Returns the instalment description as string.</returns>
        public override string ToString()
        {
            return this.Description;
        }

        
        #endregion IIDCodeDescriptionEntity Members

        #region Saving Logic

        /// <summary>
        /// Produces XML content for this object using the passed XML parameter.
        /// </summary>
        /// <param name="xmlParameter">The XML container to add the XML to.</param>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // The order of these values has to match GetSaveXMLColumnNames exactly, because the
            // names are paired with the values by position.
            xmlParameter.AppendData(
                this.InstalmentIdAttribute,
                this.PayerPayForLinkIdAttribute,
                this.CollectionDateAttribute,
                this.AmountAttribute,
                (this.BillContentAttribute.Value != null) ? this.BillContentAttribute.Value.ID : (int?)null,
                (this.InstalmentsForAttribute.Value != null) ? this.InstalmentsForAttribute.Value.ID : (int?)null,
                this.InstalmentScheduleId == 0 ? (object)null : this.InstalmentScheduleIdAttribute,
                this.RefundAttribute.Value ? 1 : 0,
                (int)this.Status
                );
        }

        /// <summary>
        /// This method Gets the SaveXMLColumnNames of the parameters.
        /// </summary>
        /// <returns>Returns the SaveXMLColumnNames of the parameters.</returns>
        public static string[] GetSaveXMLColumnNames()
        {
            //The sequence here is the same in which AppendData methods are used to fill XML
            return new string[]
            {
				"instalment_id",
				"payer_payfor_link_id",
				"collection_date",
				"amount",
				"bill_element_id",
				"bill_balance_type_id",
				"instalment_schedule_id",
                "refund",
                "status"
            };
        }

        /// <summary>
        /// Produces XML content for this object using the passed XML parameter.
        /// </summary>
        /// <param name="xmlParameter">The XML container to add the XML to.</param>
        /// <returns>Returns the xmlcontent with the column names.</returns>
        public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            GenerateXML(xmlParameter);

            //The sequence here is the same in which AppendData methods are used to fill XML
            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }

        #region XML Storage

        /// <summary>
        /// Produces XML content for this object using the passed XML parameter.
        /// </summary>
        /// <param name="xmlDoc">The XML container to add the XML to.</param>
        public void GenerateXMLForInstalments(XmlDocument xmlDoc)
        {
            XmlElement xmlRoot = xmlDoc.CreateElement("row");
            xmlDoc.DocumentElement.AppendChild(xmlRoot);
            // The element-based format is built independently of GenerateXML; a column added to
            // one of them has to be added to the other by hand.
            xmlRoot.SetAttribute("instalment_id", this.InstalmentId.ToString());
            xmlRoot.SetAttribute("payer_payfor_link_id", this.PayerPayForLinkId.ToString());
            // The time part is always written as midnight.
            xmlRoot.SetAttribute("collection_date", this.CollectionDateAttribute.ToString("yyyy-MM-ddT00:00:00"));
            // The amount is written with the invariant culture, so its decimal
            // separator is always a point.
            xmlRoot.SetAttribute("amount", this.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xmlRoot.SetAttribute("bill_element_id", this.BillContentAttribute.Value == null ? null : this.BillContentAttribute.Value.ID.ToString());
            xmlRoot.SetAttribute("bill_balance_type_id", this.InstalmentsForAttribute.Value == null ? null : this.InstalmentsForAttribute.Value.ID.ToString());
            // An instalment schedule id of 0 is written as null, the same as in GenerateXML.
            xmlRoot.SetAttribute("instalment_schedule_id", this.InstalmentScheduleId == 0 ? null : this.InstalmentScheduleId.ToString());
            // Refund is written as 1 or 0, not true or false.
            xmlRoot.SetAttribute("refund", this.RefundAttribute.Value ? "1" : "0");
            // Status is written as its integer enum value.
            xmlRoot.SetAttribute("status", ((int)this.Status).ToString());
        }
        #endregion

        #endregion Saving Logic

        #region Standard Methods

        /// <summary>
        /// Tells this entity to clear its change flags.
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            // Resetting the change flags is left to AbstractAttribute for every attribute of the
            // entity.
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Checks to see whether the entity is valid.
        /// </summary>
        /// <returns>Returns true if the entity is valid.</returns>
        public virtual bool Valid()
        {
            // Validity is the result of every attribute's range check, for example that amount
            // lies between 0 and 9999999.99.
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// Checks to see whether the entity has changed.
        /// </summary>
        /// <returns>Returns true if the entity has changed.</returns>
        public virtual bool Changed()
        {
            // Check to see that no attribute within the entity has changed
            bool changed = AbstractAttribute.Changed(this);
            // A change of Status alone is not reported here because status is a plain field;
            // FeesInstalments.Changed checks Deleted separately.
            return changed;
        }

        /// <summary>
        /// Discards any changes made to the entity.
        /// </summary>
        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        #endregion Standard Methods
    }
}
