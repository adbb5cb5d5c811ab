using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A rule that ensures that at least one of a set of tags exists. 
	/// If any xpath in the TagSet matches any nodes then this rule passes.
	/// </summary>
	public class OneOfTagSetRule : TagSetRule
	{
		/// <summary>
		/// Constructor for the OneOfTagSetRule.
		/// </summary>	
		public OneOfTagSetRule(Validator.enumSeverity severity, string strMessage) : base(severity, strMessage)
		{
		}

		/// <summary>
		/// See comments for IRule.Execute
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			bool bFoundNone = true;
			// Stops at the first xpath that matches anything. An empty tag set always fails, with
			// a single error against the parent node.
			foreach(string subtag in this) 
			{
				XmlNodeList nodes = node.SelectNodes(subtag);
				if(nodes.Count > 0) 
				{
					bFoundNone = false;
					break;
				}
			}


			if(bFoundNone) 
			{
				errors.Add(GenerateError(node));
			}
			return bFoundNone;

		}
	}
}
