/*
 * Holds the default registration fee and default deposit, each a two-decimal amount from 0 to
 * 999999999.99. A new instance starts both at zero with change flags cleared. An instance built
 * from a row takes both values from the default_registration_fee and default_deposit columns.
 */
using System.Data;

namespace SYMETRO.Entities
{    
    public class RegFeeDepositDefault : ExtendedAbstractEntity
    {
        private DoubleAttribute defaultDeposit = new DoubleAttribute(0.00, 999999999.99, 2, InformationDomainEnum.Write);
        private DoubleAttribute defaultRegFee = new DoubleAttribute(0.00, 999999999.99, 2, InformationDomainEnum.Write);

        public double DefaultDeposit
        {
            get { return defaultDeposit.Value; }
            set { defaultDeposit.Value = value; }
        }
        public double DefaultRegFee
        {
            get { return defaultRegFee.Value; }
            set { defaultRegFee.Value = value; }
        }
        public DoubleAttribute DefaultDepositAttribute
        {
            get { return defaultDeposit; }
        }

        public DoubleAttribute DefaultRegFeeAttribute
        {
            get { return defaultRegFee; }
        }

        public RegFeeDepositDefault()
        {
            initialiseAttributes();
        }

        private void initialiseAttributes()
        {
            defaultRegFee.Value = 0;
            defaultDeposit.Value = 0;

            // Cleared after the zeros are set, so a fresh default reports no changes.
            ClearChangeFlags();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call initialiseAttributes, so no
        /// ClearChangeFlags call follows the binding.
        /// </summary>
        public RegFeeDepositDefault(DataRow dataRow) 
        {
            Populate(dataRow);
        }        

        /// <summary>
        /// Only the two amounts are read from the row; nothing else on the entity is bound here.
        /// </summary>
        public override void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "default_registration_fee", DefaultRegFeeAttribute);
            SqlBinding.BindAttribute(dataRow, "default_deposit", DefaultDepositAttribute);
        }
    }
}
