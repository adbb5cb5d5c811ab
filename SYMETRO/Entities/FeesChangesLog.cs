/*
 * Represents one row of a fee change log as a set of bound attributes, each exposed both as a
 * plain value property and as its attribute object. An instance can only be built from a DataRow:
 * the constructor calls Populate, which fills just the screen name, action and number-of-actions
 * attributes from the screen, action and number columns. All other attributes are left untouched
 * by Populate and change only through their setters. Id and ID read and write the same id
 * attribute, and Description returns the screen name for use through IIDEntity.
 */
using SYMETRO.Entities;
using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesChangesLog.
    /// </summary>
    public class FeesChangesLog : IIDEntity
    {
        #region Fields
        private IntegerAttribute id = new IntegerAttribute(0, 9999, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute screenName = new StringAttribute(0, 100, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute fieldName = new StringAttribute(0, 50, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute fieldOldValue = new StringAttribute(0, 200, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute fieldNewValue = new StringAttribute(0, 200, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute userName = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
        private DateTimeAttribute logDate = new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute action = new StringAttribute(0, 32, InformationDomainEnum.DatabaseAndUser);
        private StringAttribute fieldDescription = new StringAttribute(0, 200, InformationDomainEnum.DatabaseAndUser);
        /// <summary>
        /// Built without bounds, unlike the other attributes here; it is one of only three
        /// attributes that Populate reads from the row.
        /// </summary>
        private IntegerAttribute numberOfAction = new IntegerAttribute(InformationDomainEnum.DatabaseAndUser);
        #endregion
        #region Properties
        public int Id
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        public string ScreenName
        {
            get { return screenName.Value; }
            set { screenName.Value = value; }
        }

        public string FieldName
        {
            get { return fieldName.Value; }
            set { fieldName.Value = value; }
        }

        public string FieldOldValue
        {
            get { return fieldOldValue.Value; }
            set { fieldOldValue.Value = value; }
        }

        public string FieldNewValue
        {
            get { return fieldNewValue.Value; }
            set { fieldNewValue.Value = value; }
        }

        public string UserName
        {
            get { return userName.Value; }
            set { userName.Value = value; }
        }

        public DateTime LogDate
        {
            get { return logDate.Value; }
            set { logDate.Value = value; }
        }

        public string Action
        {
            get { return action.Value; }
            set { action.Value = value; }
        }

        public string FieldDescription
        {
            get { return fieldDescription.Value; }
            set { fieldDescription.Value = value; }
        }

        public int NumberOfAction
        {
            get { return numberOfAction.Value; }
            set { numberOfAction.Value = value; }
        }

        /// <summary>
        /// Has no access modifier, so it is private; code outside this class reaches the id only
        /// through Id or ID.
        /// </summary>
        IntegerAttribute IdAttribute
        {
            get { return id; }
        }

        /// <summary>
        /// Returns the same screenName attribute as ScreenNameAttribute, so a change made through
        /// either is seen through both.
        /// </summary>
        public StringAttribute NameAttribute
        {
            get { return screenName; }
        }

        public StringAttribute FieldNameAttribute
        {
            get { return fieldName; }
        }

        public StringAttribute FieldOldValueAttribute
        {
            get { return fieldOldValue; }
        }

        public StringAttribute FieldNewValueAttribute
        {
            get { return fieldNewValue; }
        }

        public StringAttribute UserNameAttribute
        {
            get { return userName; }
        }

        public DateTimeAttribute LogDateAttribute
        {
            get { return logDate; }
        }

        public StringAttribute ActionAttribute
        {
            get { return action; }
        }

        public StringAttribute ScreenNameAttribute
        {
            get { return screenName; }
        }


        public StringAttribute FieldDescriptionAttribute
        {
            get { return fieldDescription; }
        }

        /// <summary>
        /// Private like IdAttribute; Populate binds the number column through it.
        /// </summary>
        IntegerAttribute NumberOfActionAttribute
        {
            get { return numberOfAction; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// There is no parameterless constructor, so every instance starts from a row.
        /// </summary>
        public FeesChangesLog(DataRow dataRow)
        {
            this.Populate(dataRow);
        }

        /// <summary>
        /// Binds only the screen, action and number columns; any other column in the row is
        /// ignored, and FieldName, LogDate and the rest keep whatever values they had before the
        /// call.
        /// </summary>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "screen", ScreenNameAttribute);
            SqlBinding.BindAttribute(dataRow, "action", ActionAttribute);
            SqlBinding.BindAttribute(dataRow, "number", NumberOfActionAttribute);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the screen name, the same value as ScreenName, as this entity's description.
        /// </summary>
        public string Description
        {
            get
            {
                return screenName.Value;
            }
        }

        /// <summary>
        /// Duplicates Id: both get and set the same id attribute.
        /// </summary>
        public int ID
        {
            get
            {
                return id.Value;
            }
            set
            {
                id.Value = value;
            }
        }
        #endregion
    }
}
