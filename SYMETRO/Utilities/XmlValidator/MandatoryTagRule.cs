using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A rule that ensures that a Tag exists. This is a quick way of defining a rule
	/// as you don't have to subclass Rule
	/// </summary>
	public class MandatoryTagRule : SingleXPathRule
	{
		/// <summary>
		/// Constructs a new MandatoryTagRule using the relative xpath. The severity and message will be those
		/// passed into the function.
		/// </summary>
		public MandatoryTagRule(string strRelativeXPath, Validator.enumSeverity severity, string strMessage) : base (strRelativeXPath, severity, strMessage)
		{
		}

		/// <summary>
		/// See comments for IRule.Execute
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			bool bRet = false;
			// Only presence is tested: an empty matching element passes. The return value is true
			// when an error was added.
			if(node.SelectNodes(RelativeXPath).Count == 0) 
			{
				errors.Add(GenerateError(node));
				bRet = true;
			}
			return bRet;
		}
	}
}
