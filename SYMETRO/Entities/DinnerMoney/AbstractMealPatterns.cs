/*
 * Date-range list whose items are meal patterns; each pattern appends its rows to one
 * DatabaseXMLParameter, and the date range ID column comes from the first pattern, or is empty
 * when there are none.
 */
using System.Diagnostics.CodeAnalysis;

namespace SYMETRO.Entities.DinnerMoney
{
	public abstract class AbstractMealPatterns : AbstractUsableDateRanges
	{
		#region Constructors

		protected AbstractMealPatterns(InformationDomainEnum domain) : base(domain) { }

		#endregion Constructors

		#region Methods

		public string GetMealPatternsSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (AbstractMealPattern pattern in Value)
			{
				pattern.BuildMealPatternSaveXml(xmlParameter);
			}

			string dateRangeRecordID = Value.Count > 0 ? ((AbstractMealPattern) Value[0]).DateRangeIDColumnName : string.Empty;

			return xmlParameter.XMLContent(AbstractMealPattern.GetMealPatternXmlColumnNames(dateRangeRecordID));
		}

		#endregion Methods
	}
}
