/*
 * List attribute holding FeesChargeCodeSummary items built from data rows, which turns its changed
 * items into save XML. Both Populate overloads append without clearing, so calling one twice keeps
 * both sets.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesChargeCodeSummarys : ListAttribute
	{
		public FeesChargeCodeSummarys() : base( InformationDomainEnum.Undefined )
		{
		}


		public FeesChargeCodeSummarys( DataTable dataTable ) : base( InformationDomainEnum.Undefined )
		{
			Populate( dataTable );
		}


		public void Populate( DataRow dataRow )
		{
			Value.Add( new FeesChargeCodeSummary( dataRow ) );
		}


		public void Populate( DataTable dataTable )
		{
			foreach ( DataRow row in dataTable.Rows )
				Value.Add( new FeesChargeCodeSummary( row ) );
		}


		protected override bool isChanged()
		{
			return( base.isChanged() );
		}


		/// <summary>
		/// Adds a row to xmlParameter only for items whose Changed() is true, then renders the
		/// parameter's content under FeesChargeCodeSummary's column names, so unchanged items
		/// contribute nothing.
		/// </summary>
		public virtual string GetSaveXMLContent( DatabaseXMLParameter xmlParameter )
		{
			bool bRowHasChanged;

			foreach ( FeesChargeCodeSummary lineItem in Value )
			{
				bRowHasChanged = lineItem.Changed();

				if ( bRowHasChanged )
					lineItem.GenerateXML( xmlParameter );
			}

			return( xmlParameter.XMLContent( FeesChargeCodeSummary.GetXMLColumnNames() ) );
		}


		protected override IList createEmptyList()
		{
			return( new ArrayList() );
		}
	}
}
