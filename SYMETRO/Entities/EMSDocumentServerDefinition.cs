/*
 * A concrete document server definition for EMS that adds no fields of its own; loading from a row
 * uses the base column binding and leaves the definition marked Unchanged.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Defines the configuration for an EMS server instance.
	/// </summary>
    public sealed class EMSDocumentServerDefinition: DocumentServerDefinition
	{
        public EMSDocumentServerDefinition()
            :base()
        {

        }

        /// <summary>
        /// Runs the base parameterless constructor implicitly, which sets InUse, Priority 1 and the
        /// New state; Populate then overwrites these from the row.
        /// </summary>
        public EMSDocumentServerDefinition(DataRow row)
        {
            Populate(row);
        }
		
        public override void  Populate(DataRow dr)
        {
    	    base.Populate(dr);
            state = DocumentServerState.Unchanged;
        }

    }
}
