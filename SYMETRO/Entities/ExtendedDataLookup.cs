using System;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Intermediate base class that adds some attribtues to the data lookup class that
    /// specific problem domains need based on the main data lookup table.
    /// </summary>
    public class ExtendedDataLookup : AbstractDataLookup
    {
        /// <summary>
        /// expose additional protected attributes in derived classes.
        /// </summary>
        protected StringAttribute  externalCode     = new StringAttribute   ( 0, 32, InformationDomainEnum.INVALID );
        /// <summary>
        /// category code is limited to 0 to 10 characters.
        /// </summary>
        protected StringAttribute  categoryCode     = new StringAttribute   ( 0, 10, InformationDomainEnum.INVALID );
        /// <summary>
        /// category description is limited to 0 to 10 characters as well, the same as the category
        /// code.
        /// </summary>
        protected StringAttribute  categoryDescription = new StringAttribute( 0, 10, InformationDomainEnum.INVALID );
        protected BoolAttribute    categoryActive      = new BoolAttribute     ( InformationDomainEnum.INVALID );
        protected BoolAttribute    isSystem            = new BoolAttribute     ( InformationDomainEnum.INVALID );
        /// <summary>
        /// display order must lie between 0 and 9999.
        /// </summary>
        protected IntegerAttribute displayOrder        = new IntegerAttribute  ( 0, 9999, InformationDomainEnum.INVALID );

        /// <summary>
        /// construct an empty instance.
        /// </summary>
        public ExtendedDataLookup()
            : base()
        {
        }

        /// <summary>
        /// construct a fully persisted instance based on the row from a lookup_value table (or other table with the same columns).
        /// </summary>
        /// <param name="row">a lookup_value column.</param>
        public ExtendedDataLookup( DataRow row )
            : this()
        {
            // the ID comes from a column named id here, unlike DataLookup, which reads
            // lookup_value_id. Derived classes for other tables rebind the ID after this
            // constructor.
            SqlBinding.BindAttribute( row, "id",                       id);
            SqlBinding.BindAttribute( row, "code",                     code);
            SqlBinding.BindAttribute( row, "description",              description);
            SqlBinding.BindAttribute( row, "active",                   active );
            SqlBinding.BindAttribute( row, "external_code",            externalCode);
            SqlBinding.BindAttribute( row, "display_order",            displayOrder);
            SqlBinding.BindAttribute( row, "category_code",            categoryCode);
            SqlBinding.BindAttribute( row, "category_description",     categoryDescription);
            SqlBinding.BindAttribute( row, "category_active",          categoryActive);
            // the system column feeds isSystem, exposed as IsSystem and SystemAttribute.
            SqlBinding.BindAttribute( row, "system",                   isSystem);
        }

        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        StringAttribute  ExternalCodeAttribute { get { return externalCode;   } }
        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        StringAttribute  CategoryCodeAttribute { get { return categoryCode;   } }
        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        StringAttribute  CategoryDescriptionAttribute { get { return categoryDescription; } }
        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        BoolAttribute    CategoryActiveAttribute      { get { return categoryActive; } }
        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        BoolAttribute    SystemAttribute       { get { return isSystem;         } }
        /// <summary>
        /// access an attribute to be handed out to the consumer of this class.
        /// </summary>
        public        IntegerAttribute DisplayOrderAttribute { get { return displayOrder;     } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        String           ExternalCode          { get { return externalCode.Value;   } set { externalCode.Value   = value; } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        String           CategoryCode          { get { return categoryCode.Value;   } set { categoryCode.Value   = value; } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        String           CategoryDescription   { get { return categoryDescription.Value;   } set { categoryDescription.Value   = value; } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        Boolean          CategoryActive        { get { return categoryActive.Value;   } set { categoryActive.Value   = value; } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        Boolean          IsSystem      { get { return isSystem.Value;         } set { isSystem.Value         = value; } }
        /// <summary>
        /// access a value from an attribute.
        /// </summary>
        public        Int32            DisplayOrder  { get { return displayOrder.Value;     } set { displayOrder.Value     = value; } }
    }
}
