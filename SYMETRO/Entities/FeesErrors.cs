/*
 * Keeps a list of FeesError objects, backed by an ArrayList, and writes every error into one XML
 * string using FeesError's column names.
 */
namespace SYMETRO.Entities
{
	using System.Collections;

	public class FeesErrors : ListAttribute
	{
		public FeesErrors(InformationDomainEnum domain) : base(domain)
		{
		}

		public void Add(FeesError error)
		{
			Value.Add(error);
		}

		public FeesError Item(int itemIndex)
		{
			return Value[itemIndex] as FeesError;
		}

		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter param = new DatabaseXMLParameter();
			foreach (FeesError error in Value)
			{
				error.BuildSaveXML(param);
			}
			return param.XMLContent(FeesError.GetSaveXMLColumnNames());
		}

		protected override IList createEmptyList()
		{
			return new ArrayList();
		}
	}
}
