/*
 * Holds five sibling discount values, one each for the first through fifth sibling. They are read
 * from the first_sibling_discount to fifth_sibling_discount columns of a row. Each value is
 * exposed both as a plain double and as its attribute object. The plain properties read and write
 * the attribute values, so a value set through either route lands in the same attribute.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class SiblingDiscount : ExtendedAbstractEntity
    {               
        #region Attributes

        /// <summary>
        /// Each attribute's limit is 0.00 to 100.00 at two decimal places, so 12.50 is in range and
        /// 100.01 is not.
        /// </summary>
        private DoubleAttribute firstSiblingDiscount = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Write);
        private DoubleAttribute secondSiblingDiscount = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Write);
        private DoubleAttribute thirdSiblingDiscount = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Write);
        private DoubleAttribute fourthSiblingDiscount = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Write);
        private DoubleAttribute fifthSiblingDiscount = new DoubleAttribute(0.00, 100.00, 2, InformationDomainEnum.Write);

        #endregion //Attributes

        #region Constructors

        /// <summary>
        /// Leaves all five attributes as the DoubleAttribute constructor made them, and clears no
        /// change flags.
        /// </summary>
        public SiblingDiscount()
        {            
        }
        
        /// <summary>
        /// Binds all five columns from the row. Like the parameterless constructor, it does not
        /// clear change flags afterwards.
        /// </summary>
        public SiblingDiscount(DataRow dataRow)
        {
            Populate(dataRow);
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Each plain property reads and writes the value of the matching attribute, so the two
        /// views of a discount cannot drift apart.
        /// </summary>
        public double FirstSiblingDiscount
        {
            get { return firstSiblingDiscount.Value; }
            set { firstSiblingDiscount.Value = value; }
        }
        public double SecondSiblingDiscount
        {
            get { return secondSiblingDiscount.Value; }
            set { secondSiblingDiscount.Value = value; }
        }
        public double ThirdSiblingDiscount
        {
            get { return thirdSiblingDiscount.Value; }
            set { thirdSiblingDiscount.Value = value; }
        }
        public double FourthSiblingDiscount
        {
            get { return fourthSiblingDiscount.Value; }
            set { fourthSiblingDiscount.Value = value; }
        }
        public double FifthSiblingDiscount
        {
            get { return fifthSiblingDiscount.Value; }
            set { fifthSiblingDiscount.Value = value; }
        }

        #region Attribute Properties

        /// <summary>
        /// The attribute objects are handed out directly, so callers that change them change this
        /// entity.
        /// </summary>
        public DoubleAttribute FirstSiblingDiscountAttribute
        {
            get
            {
                return firstSiblingDiscount;
            }
        }

        public DoubleAttribute SecondSiblingDiscountAttribute
        {
            get
            {
                return secondSiblingDiscount;
            }
        }

        public DoubleAttribute ThirdSiblingDiscountAttribute
        {
            get
            {
                return thirdSiblingDiscount;
            }
        }

        public DoubleAttribute FourthSiblingDiscountAttribute
        {
            get
            {
                return fourthSiblingDiscount;
            }
        }

        public DoubleAttribute FifthSiblingDiscountAttribute
        {
            get
            {
                return fifthSiblingDiscount;
            }
        }

        #endregion //AttributeProperties

        #endregion //Properties

        /// <summary>
        /// Columns bind in sibling order, first to fifth, each to its own attribute; no other
        /// column is read from the row.
        /// </summary>
        public override void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "first_sibling_discount", this.FirstSiblingDiscountAttribute);
            SqlBinding.BindAttribute(dataRow, "second_sibling_discount", this.SecondSiblingDiscountAttribute);
            SqlBinding.BindAttribute(dataRow, "third_sibling_discount", this.ThirdSiblingDiscountAttribute);
            SqlBinding.BindAttribute(dataRow, "fourth_sibling_discount", this.FourthSiblingDiscountAttribute);
            SqlBinding.BindAttribute(dataRow, "fifth_sibling_discount", this.FifthSiblingDiscountAttribute);
        }

    }
}
