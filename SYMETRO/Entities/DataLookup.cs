using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class DataLookup : AbstractDataLookup, IComparable
    {
        /// <summary>
        /// built by the parameterless constructor. ClearChangeFlags walks this collection, so every
        /// constructor must chain to that one first.
        /// </summary>
        private AttributesCollection attributes;
        private StringAttribute  externalCode = new StringAttribute ( 0, 32, InformationDomainEnum.INVALID );
        private IntegerAttribute displayOrder = new IntegerAttribute( InformationDomainEnum.INVALID );
        private BoolAttribute    system       = new BoolAttribute   ( InformationDomainEnum.INVALID );

        /// <summary>
        /// builds a placeholder entry with masked text, marked as system. Its change flags are
        /// cleared, so it reads as unedited.
        /// </summary>
        public static DataLookup CreateNotVisibleSubstitute()
        {
            DataLookup substitute = new DataLookup();
            // -1 lies outside the 0..Int32.MaxValue range of the id attribute, so it differs from
            // any ID that passes that range.
            substitute.ID = -1;
            substitute.Code = "*****";
            substitute.Description = "*****";
            substitute.ExternalCode = "*****";
            substitute.Active = true;
            substitute.System = true;
            substitute.DisplayOrder = 0;              // this means designed to be displayed first is most cases.
            // cleared last, so the assignments above do not count as user changes.
            substitute.ClearChangeFlags();
            
            return substitute;
        }


        /// <summary>
        /// set a bunch of Attributes with values from the passed data row.
        /// </summary>
        /// <param name="row">expected to be a lookup_value record.</param>
        public  DataLookup( DataRow row ) : this()
        {
            // the ID comes from the lookup_value_id column, not from a column named id.
            SqlBinding.BindAttribute( row, "lookup_value_id", id );
            SqlBinding.BindAttribute( row, "code",            code );
            SqlBinding.BindAttribute( row, "description",     description );
            SqlBinding.BindAttribute( row, "external_code",   externalCode );
            SqlBinding.BindAttribute( row, "active",          active );
            SqlBinding.BindAttribute( row, "system",          system );
            SqlBinding.BindAttribute( row, "display_order",   displayOrder );
            // cleared after binding, so freshly loaded values are not reported as changes.
            ClearChangeFlags();
        }


        /// <summary>
        /// constructor.
        /// </summary>
        public DataLookup()
        {
            // must run before any binding or flag clearing. The DataRow constructor chains here
            // through this().
            attributes = new AttributesCollection(this);
        }

        /// <summary>
        /// External code attribute for Application information domain.
        /// </summary>
        protected StringAttribute  ExternalCodeAttribute { get { return externalCode; } }
        /// <summary>
        /// Display order attribute for Application information domain.
        /// </summary>
        protected IntegerAttribute DisplayOrderAttribute { get { return displayOrder; } }
        /// <summary>
        /// System attribute for Application information domain.
        /// </summary>
        protected BoolAttribute    SystemAttribute       { get { return system; } }

        /// <summary>
        /// External Code for Application information domain.
        /// </summary>
        public String  ExternalCode { get { return externalCode.Value; } set { externalCode.Value = value; } }
        /// <summary>
        /// Display order for Application information domain.
        /// </summary>
        public Int32   DisplayOrder { get { return displayOrder.Value; } set { displayOrder.Value = value; } }
        /// <summary>
        /// System for Application information domain.
        /// </summary>
        public Boolean System       { get { return system.Value; } set { system.Value = value; } }
        /// <summary>
        /// Collection of all the Attributes of this instance.
        /// </summary>
        public AttributesCollection Attributes { get { return attributes; } }
        /// <summary>
        /// makes all enclosed Attributes stop marking themselves as changed.
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            // relies on the constructor having created Attributes.
            foreach (AbstractAttribute a in Attributes)
                a.ClearChangeFlag();
        }


        /// <summary>
        /// Override method returns a displayable version of this instance.
        /// </summary>
        /// <returns>umm... a string.</returns>
        public override string ToString()
        {
            return Description;
        }

        public int CompareTo(object obj)
        {
            // obj must be a non-null DataLookup. Otherwise other is null and reading DisplayOrder
            // throws NullReferenceException.
            DataLookup other = (obj as DataLookup);
            
            if (DisplayOrder<other.DisplayOrder)
                return -1;
            
            if (DisplayOrder>other.DisplayOrder)
                return 1;
            
            // ordering is by DisplayOrder alone, for example 3 against 5 gives -1. Equal orders
            // give 0 whatever the descriptions are, so a sort leaves their relative order
            // undefined.
            return 0;
        }
    }
}
