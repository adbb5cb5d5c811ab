using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Tests whether a tag exists and that none of the tags matching the xpath are empty.
	/// </summary>
	public class MandatoryTagContentsRule : SingleXPathRule
	{
		/// <summary>
		/// Appended to the relative xpath, this selects only matches whose string value is empty.
		/// For example, "Name" becomes "Name[string-length(.)=0]".
		/// </summary>
		private const string c_strXpathExtension = "[string-length(.)=0]";
		private string m_strXPathWithStringCheck;

		/// <summary>
		/// Constructs a new MandatoryTagContentsRule using the relative xpath. The severity and message will be those
		/// passed into the function.
		/// </summary>
		public MandatoryTagContentsRule(string strRelativeXPath, Validator.enumSeverity severity, string strMessage) : base (strRelativeXPath, severity, strMessage)
		{
			// The check path is fixed here from the constructor argument, not read from
			// RelativeXPath at execution.
			m_strXPathWithStringCheck = strRelativeXPath + c_strXpathExtension;
		}

		/// <summary>
		/// See comments for IRule.Execute
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			bool bRet = false;
			XmlNodeList nodes = node.SelectNodes(RelativeXPath);
			// No match gives one error against the parent. Otherwise there is one error per empty
			// match, each carrying that node.
			if(nodes.Count == 0) 
			{
				errors.Add(GenerateError(node));
				bRet = true;
			}
			else 
			{
				nodes = node.SelectNodes(m_strXPathWithStringCheck);
				if(nodes.Count > 0) 
				{
					foreach(XmlNode failedNode in nodes)
					{
						errors.Add(GenerateError(node, failedNode));
					}
					bRet = true;
				}
			}

			return bRet;
		}
	}
}
