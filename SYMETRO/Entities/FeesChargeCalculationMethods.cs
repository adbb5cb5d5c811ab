/*
 * Collection of calculation-method lookups built one per DataTable row. Its change-tracking
 * methods either fold the per-item AbstractAttribute checks into one answer or apply one action to
 * every item.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCalculationMethods : AbstractCollection
	{
		public FeesChargeCalculationMethods()
		{
		}


		public FeesChargeCalculationMethods( DataTable dataTable )
		{
			Clear();

			foreach ( DataRow row in dataTable.Rows )
				( (IIDCodeDescriptionEntityCollection)this ).Add( new FeesChargeCalculationMethod( row ) );
		}


		public bool Changed()
		{
			bool hasChanged = false;

			// Elements are cast to FeesChargeCalculationMethod.
			foreach ( FeesChargeCalculationMethod category in this )
				hasChanged = ( hasChanged || AbstractAttribute.Changed(category) );

			return( hasChanged );
		}


		public bool Valid()
		{
			bool valid = true;

			foreach ( FeesChargeCalculationMethod category in this )
				valid = ( valid && AbstractAttribute.Valid(category) );

			return( valid );
		}


		public void ClearChangeFlags()
		{
			foreach ( FeesChargeCalculationMethod category in this )
				AbstractAttribute.ClearChangeFlags(category);
		}


		public void UndoChanges()
		{
			foreach ( FeesChargeCalculationMethod category in this )
				AbstractAttribute.UndoChanges(category);
		}
	}
}
