using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text.RegularExpressions;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A rule that ensures that a Tag does or does not exist and whether tags contents
	/// are syntactically correct using a Regular expression. This is a quick way of defining a rule
	/// as you don't have to subclass Rule
	/// </summary>
	public class RegexRule : SingleXPathRule
	{
		private bool m_bExactMatch = true;
		private bool m_bIsMandatory = false;
		private string m_strExpression;

		/// <summary>
		/// Constructs a new RegexRule using the relative xpath. The severity and message will be those
		/// passed into the function.
		/// The Regular expression, the tag's contents must match.
		/// </summary>
		public RegexRule(string strRelativeXPath, Validator.enumSeverity severity, string strMessage, string expression) : base (strRelativeXPath, severity, strMessage)
		{
			m_strExpression = expression;
		}

		/// <summary>
		/// Constructs a new RegexRule using the relative xpath. The severity and message will be those
		/// passed into the function.
		/// The Regular expression, the tag's contents must match.
		/// True if the node must exist.
		/// </summary>
		public RegexRule(string strRelativeXPath, Validator.enumSeverity severity, string strMessage, string expression, bool bIsMandatory) : 
			this(strRelativeXPath, severity, strMessage, expression)
		{
			m_bIsMandatory = bIsMandatory;
		}

		/// <summary>
		/// True if the node must exist.
		/// </summary>
		public bool IsMandatory
		{
			get{return m_bIsMandatory;}
			set{m_bIsMandatory = value;}
		}


		/// <summary>
		/// The Regular expression, the tag's contents must match.
		/// </summary>
		public string Expression
		{
			get{return m_strExpression;}
			set{m_strExpression = value;}
		}

		/// <summary>
		/// True if the expression should match the contents of the entire tag.
		/// False if the contents of the tag must not contain any match of the expression. 
		/// The default is True.
		/// </summary>
		public bool ExactMatch
		{
			get{return m_bExactMatch;}
			set{m_bExactMatch = value;}
		}


		/// <summary>
		/// See comments for IRule.Execute
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			// True when at least one error was added by this call.
			bool bErrorAdded = false;
			// The pattern is compiled once per call and reused for every matched node. A null
			// Expression makes the Regex constructor throw.
			Regex regEx = new Regex(Expression);
			XmlNodeList taggedNodes = node.SelectNodes(RelativeXPath);

			// When the rule is not mandatory and nothing matches, the loop below runs zero times
			// and no error is added.
			if (IsMandatory && taggedNodes.Count == 0) 
			{
				bErrorAdded = true;
				errors.Add(GenerateError(node));
			}
			else 
			{
				foreach (XmlNode taggedNode in taggedNodes)
				{
					string strInnerText = taggedNode.InnerText;

					// Match() does not return exactly what was passed in if the string does not match!
					string matchedString = regEx.Match(strInnerText).ToString();

					// With ExactMatch, the first match must equal the whole content: "\d+" fails
					// on "12a". Without it, any non-empty first match fails. A failed match yields
					// "", so empty content passes in both modes.
					if ((matchedString != strInnerText && ExactMatch) || 
						(matchedString.Length > 0 && !ExactMatch)) 
					{
						bErrorAdded = true;
						errors.Add(GenerateError(node, taggedNode));
					}
				}
			}

			return bErrorAdded;

		}
	}
}
