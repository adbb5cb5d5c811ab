using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// <para>This entity class represents the changes to data settings, which alter the way data change is 
	/// recorded for validations.</para>
	/// </summary>
	/// <remarks>
	/// <para>&#160;</para>
	/// </remarks>
	public class DataChangeSettings : IValidateable
    {
        #region Enumerations

        /// <summary>
        /// Stored as an integer in LimitTypeAttribute, so the member order fixes the stored values:
        /// Unlimited is 0, RelativeDays 1, FixedDate 2. Reordering or inserting members changes the
        /// meaning of saved rows, and the attribute's 0..2 range must follow any added member.
        /// </summary>
        public enum LimitTypeEnum
        {
            /// <summary>
            /// <para>Enum for no limit type.</para>
            /// </summary>
            /// 
            Unlimited,
            /// <summary>
            /// <para>A limit in relative days.</para>
            /// </summary>
            /// 
            RelativeDays,
            /// <summary>
            /// <para>A limit in fixed dates.</para>
            /// </summary>
            /// 
            FixedDate
        }

        #endregion //Enumerations

        /// <summary>
        /// Default hours
        /// </summary>
        private const int DEFAULT_HOURS = 6;

        /// <summary>
        /// Default days
        /// </summary>
        private const int DEFAULT_DAYS = 30;

        /// <summary>
        /// Default Start Time (8am same day)
        /// </summary>
        private readonly DateTime DEFAULT_START = new DateTime(1900, 1, 1, 8, 0, 0); // same day 8am
        
        /// <summary>
        /// Default End Time (10am same day)
        /// </summary>
        private readonly DateTime DEFAULT_END = new DateTime(1900, 1, 1, 10, 0, 0); // same day 10am
        /// <summary>
        /// Parallel arrays: attributes[i] is bound from and written to the column columnNames[i],
        /// so both must keep the same length and order.
        /// </summary>
        private AbstractAttribute[] attributes;
		private string[] columnNames;

        /// <summary>
        /// <para>Gets and sets the value which indicates enabling service broker.</para>
        /// </summary>
        /// 
        public bool ServiceBrokerEnabled
        {
            get { return ServiceBrokerEnabledAttribute.Value; }
            set { ServiceBrokerEnabledAttribute.Value = value; }
        }
        
        /// <summary>
        /// <para>Get and set the boolean value in enabled attribute.</para>
        /// </summary>
        /// 
        public bool Enabled
        {
            get { return EnabledAttribute.Value; }
            set { EnabledAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Get and set the boolean value in log_daily attribute.</para>
        /// </summary>
        /// 
        public bool LogDaily
        {
            get { return LogDailyAttribute.Value; }
            set { LogDailyAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the integer value in log_hours attribute.</para>
        /// </summary>
        /// 
        public int LogHours
        {
            get { return LogHoursAttribute.Value; }
            set { LogHoursAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the integer value in limit_days attribute.</para>
        /// </summary>
        /// 
        public int LimitDays
        {
            get { return LimitDaysAttribute.Value; }
            set { LimitDaysAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the item date in limit_date attribute.</para>
        /// </summary>
        /// 
        public DateTime LimitDate
        {
            get { return LimitDateAttribute.Value; }
            set { LimitDateAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the protected time attribute.</para>
        /// </summary>
        /// 
        public bool ProtectedTime
        {
            get { return ProtectedTimeAttribute.Value; }
            set { ProtectedTimeAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the protected start attribute.</para>
        /// </summary>
        /// 
        public DateTime ProtectedStart
        {
            get { return ProtectedStartAttribute.Value; }
            set { ProtectedStartAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the protected end attribute.</para>
        /// </summary>
        /// 
        public DateTime ProtectedEnd
        {
            get { return ProtectedEndAttribute.Value; }
            set { ProtectedEndAttribute.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the limit type attribute.</para>
        /// </summary>
        /// 
        public LimitTypeEnum LimitType
        {
            // Enum.ToObject does not check that the number is a defined member, so an out-of-range
            // stored value comes back as an undefined LimitTypeEnum rather than throwing.
            get { return (LimitTypeEnum)Enum.ToObject(typeof(LimitTypeEnum), LimitTypeAttribute.Value); }
            set { LimitTypeAttribute.Value = (int)value; }
        }

        /// <summary>
        /// <para>Serice broker <c>BoolAttribute</c>.</para>
        /// </summary>
        /// 
        public readonly BoolAttribute ServiceBrokerEnabledAttribute = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>RO/ enabled <c>BoolAttribute</c>.</para>
        /// </summary>
        /// 
        public readonly BoolAttribute EnabledAttribute = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        
        /// <summary>
        /// <para>Whether the data changes will be logged or not.</para>
        /// </summary>
        /// 
        public readonly BoolAttribute LogDailyAttribute = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>The number of hours</para>
        /// </summary>
        /// 
        public readonly IntegerAttribute LogHoursAttribute = new IntegerAttribute(1, 99, InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>The type of the limit on the data change.</para>
        /// </summary>
        /// 
        public readonly IntegerAttribute LimitTypeAttribute = new IntegerAttribute(0, 2, InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>The number of days for which the limit will apply.</para>
        /// </summary>
        /// 
        public readonly IntegerAttribute LimitDaysAttribute = new IntegerAttribute(0, 999, InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>The specific date the limit applies till.</para>
        /// </summary>
        /// 
        public readonly DateAttribute LimitDateAttribute = new DateAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>Indicates the whether the protected time will apply.</para>
        /// </summary>
        /// 
        public readonly BoolAttribute ProtectedTimeAttribute = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>Indicates the start of the protected time.</para>
        /// </summary>
        /// 
        public readonly DateTimeAttribute ProtectedStartAttribute = new DateTimeAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        
        /// <summary>
        /// <para>Indicates the end of the protected time.</para>
        /// </summary>
        /// 
        public readonly DateTimeAttribute ProtectedEndAttribute = new DateTimeAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        /// <para>Instantiates a new instance of the <c>DataChangeSettings</c> class using the default Values.</para>
        /// </summary>
        /// 
        public DataChangeSettings()
		{
            // Must run before the property setters below and before any binding, because the
            // DataSet constructor walks the arrays it builds.
            initialiseAttributes();

            ServiceBrokerEnabled = false;
            Enabled = false;
            // Defaults give a new instance 6 log hours, an unlimited limit with 30 days ready,
            // today as the limit date, and protected time off from 8am to 10am.
            LogDaily = true;
            LogHours = DEFAULT_HOURS;
            LimitType = LimitTypeEnum.Unlimited;
            LimitDays = DEFAULT_DAYS;
            LimitDate = DateTime.Today;
            ProtectedTime = false;
            // Only the time of day matters here; the fixed 1900-01-01 date keeps start and end on
            // the same day so that they compare by time alone.
            ProtectedStart = DEFAULT_START;
            ProtectedEnd = DEFAULT_END;

            // Without this every default assignment above would count as a change, and Changed()
            // would report true on an untouched instance.
            ClearChangeFlags();     // Prevents anything from initialisation from being saved.
		}

        /// <summary>
        /// <para>Creates a new <c>DataChangedSettings</c> entity using the passed dataset.</para>
        /// <para>The default values are applied, if the dataset contains null values or errorstate exists.</para>
        /// </summary>
        /// <param name="set">
        /// <para>This parameter contains the collection of data tables.</para>
        /// </param>
        /// 
        public DataChangeSettings(DataSet set)
            : this()
        {
            // Table 0 holds the settings row and table 1 the service broker flag. Both tables must
            // exist even when empty, or Tables[n] throws. With no settings row, the defaults from
            // this() are kept.
            if (set.Tables[0].Rows.Count > 0)
            {
                DataRow row = set.Tables[0].Rows[0];
                // Dispatch on the concrete attribute type so the matching typed BindAttribute
                // overload is used. An attribute of any other type is left at its default.
                for (int i = 0; i < attributes.Length; i++)
                {
                    if (attributes[i] is StringAttribute)
                    {
                        SqlBinding.BindAttribute(row, columnNames[i], (StringAttribute)attributes[i]);
                    }
                    else if (attributes[i] is IntegerAttribute)
                    {
                        SqlBinding.BindAttribute(row, columnNames[i], (IntegerAttribute)attributes[i]);
                    }
                    else if (attributes[i] is BoolAttribute)
                    {
                        SqlBinding.BindAttribute(row, columnNames[i], (BoolAttribute)attributes[i]);
                    }
                    else if (attributes[i] is DateAttribute)
                    {
                        SqlBinding.BindAttribute(row, columnNames[i], (DateAttribute)attributes[i]);
                    }
                    else if (attributes[i] is DateTimeAttribute)
                    {
                        SqlBinding.BindAttribute(row, columnNames[i], (DateTimeAttribute)attributes[i]);
                    }
                }

                // Deal with DBNULLs or incorrect values to fall back on defaults.
                if (LogHoursAttribute.IsNull || !LogHoursAttribute.Valid())
                {
                    LogHours = DEFAULT_HOURS;
                }

                if (ProtectedStartAttribute.IsNull || !ProtectedStartAttribute.Valid())
                {
                    ProtectedStart = DEFAULT_START;
                }

                if (ProtectedEndAttribute.IsNull || !ProtectedEndAttribute.Valid())
                {
                    ProtectedEnd = DEFAULT_END;
                }

                if (LimitDaysAttribute.IsNull || !LimitDaysAttribute.Valid())
                {
                    LimitDays = DEFAULT_DAYS;
                }

                if (LimitDateAttribute.IsNull || !LimitDateAttribute.Valid())
                {
                    LimitDate = DateTime.Today;
                }

                // Strips any time part so the MinValue and MaxValue comparisons below work on
                // whole days.
                LimitDate = LimitDate.Date; // remove and validation errors over minutes etc.
                // The stored date becomes the lower bound, so a loaded fixed limit can only be
                // moved later, never earlier, and never past today.
                LimitDateAttribute.MinValue = LimitDate;
                LimitDateAttribute.MaxValue = DateTime.Today;
                LimitDateAttribute.Required = true;
                // When the stored date is already today the allowed range is a single day, so the
                // field is locked.
                if (LimitDateAttribute.MinValue == LimitDateAttribute.MaxValue)
                {
                    LimitDateAttribute.ReadOnly = true;
                }

            }
            // Read after the settings row so the broker flag from table 1 overrides the
            // servicebroker_enabled value bound from table 0, if any.
            if (set.Tables[1].Rows.Count > 0)
            {
                DataRow row = set.Tables[1].Rows[0];
                SqlBinding.BindAttribute(row, "servicebroker_enabled", ServiceBrokerEnabledAttribute);
            }
            // Loaded and defaulted values count as the baseline, so only later user edits are
            // reported as changes.
            ClearChangeFlags();
        }

        /// <summary>
        /// <para>The method is to initialise attribute using the specific attribute.</para>
        /// </summary>
        /// 
        private void initialiseAttributes()
        {
            attributes = new AbstractAttribute[]
            {
                ServiceBrokerEnabledAttribute,
                EnabledAttribute,
                LogDailyAttribute,
                LogHoursAttribute,
                LimitTypeAttribute,
                LimitDaysAttribute,
                LimitDateAttribute,
                ProtectedTimeAttribute,
                ProtectedStartAttribute,
                ProtectedEndAttribute
            };

            columnNames = new string[]
                {
                    "servicebroker_enabled",
                    "enabled",
                    "log_daily",
                    "log_hours",
                    "limit_type",
                    "limit_days",
                    "limit_date",
                    "protected_time",
                    "protected_start",
                    "protected_end"
                };
        }

        /// <summary>
        /// <para>Converts the current instance as an xml element.</para>
        /// </summary>
        /// <returns>
        /// <para>The xml element of the current instance.</para>
        /// </returns>
        /// 
        public string ToXml()
		{
			// The XML uses columnNames for element names, so it matches the columns the DataSet
			// constructor reads.
			DatabaseXMLParameter result = new DatabaseXMLParameter();
			result.AppendData(attributes);
			return result.XMLContent(columnNames);
		}

        /// <summary>
        /// <para>Validates the entity is valid object.</para>
        /// <para>This method tests the attribute using formatting rules and required flags rules.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the entity is valid or not.</para>
        /// </returns>
        /// 
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// <para>Determines whether there are changes on the attributes of the current instance.</para>
        /// </summary>
        /// <returns>
        /// The result of whether there are changes occuring or not.
        /// </returns>
        /// 
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Clears all the change flags using the current instance.</para>
        /// </summary>
        /// 
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Undo changes on the attribute changed in the current instance.</para>
        /// </summary>
        /// 
        public void Undo()
        {
            AbstractAttribute.UndoChanges(this);
        }
	}
}
