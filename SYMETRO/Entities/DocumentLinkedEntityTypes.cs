/*
 * Lookup entries of the "DOCENTITY" kind are bound from data rows into DocumentLinkedEntityType
 * objects and gathered into a collection. The collection can be built from a DataTable,
 * deep-copied from another collection, or searched by code. Each entry keeps its id, code,
 * description and active values in attribute objects inherited from AbstractDataLookup.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Document Type Entity
	/// </summary>
	public class DocumentLinkedEntityType : AbstractDataLookup
	{
        public static readonly string LookupTypeCode = "DOCENTITY";

        public DocumentLinkedEntityType (DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_value_id", id);
			SqlBinding.BindAttribute(dataRow, "code", code);
			SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "active", active);
		}

		/// <summary>
		/// Copies each value and, for code, description and active, also the null flag, so an
		/// attribute unset in the source stays unset in the copy; id takes only its value.
		/// </summary>
		public DocumentLinkedEntityType (DocumentLinkedEntityType copyIt)
		{
			id.Value			= copyIt.id.Value;
			code.Value			= copyIt.code.Value;		((AbstractAttribute)code).IsNull			= ((AbstractAttribute)copyIt.code).IsNull; 
			description.Value	= copyIt.description.Value; ((AbstractAttribute)description).IsNull	= ((AbstractAttribute)copyIt.description).IsNull; 
			active.Value		= copyIt.active.Value;		((AbstractAttribute)active).IsNull		= ((AbstractAttribute)copyIt.active).IsNull; 
		}
	}

	public class DocumentLinkedEntityTypes : AbstractCollection
	{
		public DocumentLinkedEntityTypes()
		{
		}
		
		public DocumentLinkedEntityTypes(AbstractCollection valueToClone)
		{
			// The foreach casts every source item to DocumentLinkedEntityType, so a source holding
			// any other item type throws InvalidCastException.
			foreach (DocumentLinkedEntityType values in valueToClone)
			{
				((IIDCodeDescriptionEntityCollection)this).Add(new DocumentLinkedEntityType(values));
			}
		}

		/// <summary>
		/// Returns null when no item has the code, and also when the match is not a
		/// DocumentLinkedEntityType, because of the as cast.
		/// </summary>
		public DocumentLinkedEntityType GetEntityType(string code)
		{
			DocumentLinkedEntityType retVal = null;

			IIDCodeDescriptionEntity entity = ItemByCode(code);
			if (entity != null )
				retVal = entity as DocumentLinkedEntityType;

			return retVal;
		}

		public DocumentLinkedEntityTypes(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new DocumentLinkedEntityType(row));
			}
		}
	}
}
