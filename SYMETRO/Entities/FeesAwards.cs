using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAwards.
	/// </summary>
	public class FeesAwards : ListAttribute
	{
        public FeesAwards() : base(InformationDomainEnum.Database) { }

        /// <summary>
        /// Populate adds to any existing items without clearing them first.
        /// </summary>
        public FeesAwards(DataTable dataTable)
            : base(InformationDomainEnum.Database)
        {
            Populate(dataTable);
        }

        // Populate from a data row
        public void Populate(System.Data.DataRow dataRow)
        {
            FeesAward award = new FeesAward(dataRow);
            Value.Add(award);
        }
        // Populate from a datatable
        public void Populate(System.Data.DataTable dataTable)
        {
            // Rows are appended without clearing the list or resetting change flags.
            foreach (DataRow dr in dataTable.Rows)
            {
                FeesAward feesAward = new FeesAward(dr);
                Value.Add(feesAward);
            }
        }

        /// <summary>
		/// Returns a flag that details if the object has changed
		/// </summary>
		/// <returns>true if the object has changed otherwise false</returns>
		protected override bool isChanged()
		{
            return base.isChanged();
        }

        #region "Save Xml method"
         /// <summary>
        /// Method to return the collection as XML for use when saving.
        /// </summary>
        /// <returns></returns>
        public virtual string GetSaveXMLContent(DatabaseXMLParameter xmlParameter)
        {
            bool changed;
            // Only changed awards are written; with none changed the XML has no data rows.
            foreach(FeesAward feeConc in Value)
            {
                changed = feeConc.Changed();
                if( changed)
                {
                    feeConc.GenerateXML(xmlParameter);
                }
            }

            return xmlParameter.XMLContent(FeesAward.GetXMLColumnNames());
        }

		#endregion
		protected override IList createEmptyList()
        {
            return new ArrayList();
        }
	}
}
