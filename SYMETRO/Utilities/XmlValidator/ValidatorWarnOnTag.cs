using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Generates a warning if a tag with the given xpath exists.
	/// </summary>
	public class ValidatorWarnOnTag : SingleXPathRule
	{
		/// <summary>
		/// Constructor. Generates a warning when used via SingleXPathRule.LoadFromElement() 
		/// if an element exists that matches the xpath. 
		/// </summary>
		public ValidatorWarnOnTag()
		{
		}

		/// <summary>
		/// Tests the constraints of this rule
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			bool bRet = false;
			XmlNodeList taggedNodes = node.SelectNodes(RelativeXPath);
			if(taggedNodes.Count > 0)
			{
				// This adds one error per call however many nodes match. Whether it reads as a
				// warning depends on the rule's configured Severity.
				errors.Add(GenerateError(node, Message));
				bRet = true;
			}
			return bRet;
		}

	}
}
