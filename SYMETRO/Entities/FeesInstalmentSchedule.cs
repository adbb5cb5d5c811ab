namespace SYMETRO.Entities
{
    using System;

    /// <summary>
    /// This class represents the instance of InstalmentSchedule entity.
    /// </summary>
    public class FeesInstalmentSchedule : FeesBaseInstalmentSchedule
    {
               
        #region attributes of InstalmentSchedule object

        /// <summary>
        /// This method gets a collection of bill elements.
        /// </summary>
        protected EntityAttribute billContent = new EntityAttribute(InformationDomainEnum.Rules, new AbstractCollectionReference(FeesCache.GetBillElements));

        /// <summary>
        /// This method gets a collection of balances for which this schedule applies.
        /// </summary>
        protected EntityAttribute instalmentsFor = new EntityAttribute(InformationDomainEnum.Rules, new AbstractCollectionReference(FeesCache.GetBillBalanceTypes));

        /// <summary>
        /// This method returns and sets the status.
        /// </summary>
        private FeesEntityStatusEnum status = FeesEntityStatusEnum.Unchanged;

        #endregion

        #region Properties

        /// <summary>
        /// This method returns and sets the Bill Content Value.
        /// </summary>
        public FeesBillElement BillContent
        {
            get
            {
                return this.billContent.Value as FeesBillElement;
            }
        }

        /// <summary>
        /// This method returns and sets the instalmentsfor value.
        /// </summary>
        public FeesBillBalanceType InstalmentsFor
        {
            get
            {
                return this.instalmentsFor.Value as FeesBillBalanceType;
            }
        }
        
        /// <summary>
        /// This method specifies the status of the instalment schedule.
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
        #endregion Properties



       
        #region attributes of instalmentSchedule

        /// <summary>
        /// This attribute specifies: Any Fixed amounts requested by user from the user.
        /// This is the total of all the instalment amounts.
        /// If this total equals the bill then no more than one instalment can be created for each instalment period
        /// </summary>
        private DoubleAttribute fixedAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Rules);

        /// <summary>
        /// This method gets and sets the fixed amount attribute.
        /// </summary>
        public double FixedAmount
        {
            get
            {
                return this.fixedAmount.Value;
            }
            set
            {
                this.fixedAmount.Value = value;
            }
        }

        /// <summary>
        /// This method creats new IDs for instance of type instalmentschedule
        /// </summary>
        /// 
        /// <example>
        /// This example shows how this class property can be used.
        /// creates new id
        /// NextNewInstalmentScheduleID;
        /// <seealso cref="NextNewInstalmentScheduleID"/>
        /// </example>
        public static int LastNewInstalmentScheduleID;

        /// <summary>
        /// This property assigns a new id to the instance.
        /// </summary>
        public static int NextNewInstalmentScheduleID
        {
            get
            {
                // The counter is shared by all instances and counts downward: from the default 0
                // the first call gives -1. The decrement is not atomic.
                return --LastNewInstalmentScheduleID;
            }
        }

        /// <summary>
        /// Handling charge setting of type FeesParametersHandlingChargeSetting
        /// </summary>
        private EntityAttribute handlingCharge = new EntityAttribute(InformationDomainEnum.Rules, new AbstractCollectionReference(GetHandlingChargeTypes));

        /// <summary>
        /// This method returns the handling charge setting of type FeesParametersHandlingChargeSetting
        /// </summary>
        public FeesParametersHandlingChargeSetting HandlingCharge
        {
            get
            {
                return this.handlingCharge.Value as FeesParametersHandlingChargeSetting;
            }
        }

        /// <summary>
        /// Handling charge amount of type double
        /// </summary>
        private DoubleAttribute handlingChargeAmount = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.Rules);

        /// <summary>
        /// This method gets and sets the handling charge amount.
        /// </summary>
        public double HandlingChargeAmount
        {
            get
            {
                return this.handlingChargeAmount.Value;
            }
            set
            {
                this.handlingChargeAmount.Value = value;
            }
        }

        #endregion attributes of instalmentSchedule

        #region Get Attributes

        /// <summary>
        /// This method returns the billContentAttribute.
        /// </summary>
        public EntityAttribute BillContentAttribute
        {
            get
            {
                return billContent;
            }
        }

        /// <summary>
        /// This method returns the instalmentsForAttribute.
        /// </summary>
        public EntityAttribute InstalmentsForAttribute
        {
            get
            {
                return instalmentsFor;
            }
        }

        /// <summary>
        /// This method returns the fixedAmountsAttribute.
        /// </summary>
        public DoubleAttribute FixedAmountsAttribute
        {
            get
            {
                return fixedAmount;
            }
        }

        /// <summary>
        /// This method returns the handlingChargeAttribute.
        /// </summary>
        public EntityAttribute HandlingChargeAttribute
        {
            get
            {
                return handlingCharge;
            }
        }

        /// <summary>
        /// This method returns the handlingChargeAmountAttribute.
        /// </summary>
        public DoubleAttribute HandlingChargeAmountAttribute
        {
            get
            {
                return handlingChargeAmount;
            }
        }

        #endregion


        #region Constructor
        /// <summary>
        /// constructor for FeesInstalmentSchedule
        /// </summary>
        public FeesInstalmentSchedule()
        {
            // Clearing the flags makes a new empty schedule report itself as unchanged.
            ClearChangeFlags();
        }

        /// <summary>
        /// constructor for FeesInstalmentSchedule populated from a data row
        /// </summary>
        /// <param name="dataRow">The data row holding the InstalmentSchedule data</param>
        public FeesInstalmentSchedule(System.Data.DataRow dataRow)
        {
            // Populate clears the change flags after binding.
            Populate(dataRow);
        }

        #endregion constructor
        
        #region Populate
       
        /// <summary>
        /// This method populates the attributes of this object with data from the database
        /// </summary>
        /// <param name="dataRow">This is the data row which have the 
        /// correct form of InstalmentSchedule data</param>
        public void Populate(System.Data.DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "instalment_schedule_id", this.InstalmentScheduleIdAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "from_date", this.StartDateAttribute);
            // The same column is bound to both the current and the original number of instalments,
            // so the two values start out equal.
            SqlBinding.BindAttribute(dataRow, "no_of_instalments", this.NumInstalmentsAttribute);
            SqlBinding.BindAttribute(dataRow, "no_of_instalments", this.OriginalNumInstalmentsAttribute);
            SqlBinding.BindAttribute(dataRow, "payment_type", this.PaymentTypeAttribute);
            SqlBinding.BindAttribute(dataRow, "bill_element_id", this.BillContentAttribute);
            SqlBinding.BindAttribute(dataRow, "bill_balance_type_id", this.InstalmentsForAttribute);
            SqlBinding.BindAttribute(dataRow, "fixed_amounts", this.FixedAmountsAttribute);
            // The handling charge is resolved from the list returned by GetHandlingChargeTypes.
            SqlBinding.BindAttribute(dataRow, "handling_charge_type_id", this.HandlingChargeAttribute);
            SqlBinding.BindAttribute(dataRow, "handling_charge_amount", this.HandlingChargeAmountAttribute);
            // Flags are cleared only after every attribute has been bound, so loaded values are
            // not seen as edits.
            this.ClearChangeFlags();
        }
		#endregion populate
        
        
        #region Get Handling Charge Types
        /// <summary>
        /// this method gets the handling charge types; for a standing order all types
        /// are returned, otherwise all types except the one with code PER
        /// </summary>       
        /// <returns>Returns AbstractCollection</returns>
        public static AbstractCollection GetHandlingChargeTypes()
        {
            AbstractCollection chargeTypes = new AbstractCollection();
            
            // The filter depends on a static flag in the base class, so the choices offered follow
            // whatever that flag holds when the list is built.
            if (FeesBaseInstalmentSchedule.IsStandingOrder)
            {
                foreach (FeesParametersHandlingChargeSetting chargeType in FeesCache.HandlingChargeSettings)
                {
                    ((IIDCodeDescriptionEntityCollection)chargeTypes).Add(chargeType);
                }
            }
            else
            {
                foreach (FeesParametersHandlingChargeSetting chargeType in FeesCache.HandlingChargeSettings)
                {
                    // Handling charge settings with code "PER" are offered only for standing
                    // orders.
                    if (chargeType.CodeAttribute.Value != "PER")
                    {
                        ((IIDCodeDescriptionEntityCollection)chargeTypes).Add(chargeType);
                    }
                }
            }
            return chargeTypes;
        }

        #endregion Get Handling Charge Types


        #region Save Methods

        /// <summary>
        /// Produces XML content for this object using the passed XML parameter.
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // The order of these values has to match GetSaveXMLColumnNames. The payment type and
            // handling charge have no null check, while the bill element and balance type become
            // null when unset.
            xmlParameter.AppendData(
                this.InstalmentScheduleIdAttribute,
                this.DescriptionAttribute,
                this.PaymentTypeAttribute.Value.ID,
                this.FixedAmountsAttribute.Value,                
                (this.BillContentAttribute.Value != null) ? this.BillContentAttribute.Value.ID : (int?)null,
                (this.InstalmentsForAttribute.Value != null) ? this.InstalmentsForAttribute.Value.ID : (int?)null,
                this.HandlingChargeAttribute.Value.ID,
                this.HandlingChargeAmountAttribute.Value                            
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
				"instalment_schedule_id",
				"description",
				"payment_type_id",
                "fixed_amounts",
				"bill_element_id",
				"bill_balance_type_id",
                "handling_charge_type_id",
                "handling_charge_amount"
            };
        }

        /// <summary>
        /// Produces XML content for this object using a new XML parameter.
        /// </summary>
        /// <returns>Returns the xml col names.</returns>
        public string BuildSaveXML()
        {
            //Create the XML parameter generator
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            GenerateXML(xmlParameter);

            //The sequence here is the same in which AppendData methods are used to fill XML
            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }

        #endregion Save Methods

        #region Standard Methods

        /// <summary>
        /// Tells this entity to clear its change flags.
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Checks to see whether the entity is valid.
        /// </summary>
        /// <returns>Returns true when the object is found to be valid.</returns>
        public virtual bool Valid()
        {
            //Trim out the white spaces
            description.Value = description.Value.Trim();
            // The description is trimmed before validation, which changes the stored value, and
            // the trim throws if the description is null.
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// Checks to see whether the entity has changed.
        /// </summary>
        /// <returns>Returns true if the entity has changed.</returns>
        public virtual bool Changed()
        {
            // Check to see that no attribute within the entity has changed
            return AbstractAttribute.Changed(this);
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
