using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Employee only finance balance data. Others gets from AbstractFinancial.
    /// </summary>
    public class EmployeeFinancial : AbstractFinancial
    {
        /// <summary>
        /// The staff code.
        /// </summary>
        protected StringAttribute staffCode = new StringAttribute(0, 4, InformationDomainEnum.StaffCommon);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EmployeeFinancial() : base(InformationDomainEnum.StaffCommon)
        {
            // Staff code is read-only to edits and comes only from the bound "staff_code" column,
            // up to 4 characters.
            staffCode.ReadOnly = true;
        }

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="dataSet">Data from the database.</param>
        public EmployeeFinancial(DataSet dataSet) : this()
        {
            Populate(dataSet);
        }

        /// <summary>
        /// Staff Code Attribute.
        /// </summary>
        public StringAttribute StaffCodeAttribute
        {
            get { return staffCode; }
        }

        /// <summary>
        /// Staff Code.
        /// </summary>
        public string StaffCode
        {
            get { return staffCode.Value; }
        }

        /// <summary>
        /// Populates the object with data from the database.
        /// </summary>
        /// <param name="dataRow">The data from the database.</param>
        protected override void doPopulate(DataRow dataRow)
        {
            // Base financial fields are bound before the staff code, from the same row.
            base.doPopulate(dataRow);

            SqlBinding.BindAttribute(dataRow, "staff_code", staffCode);
        }
    }
}
