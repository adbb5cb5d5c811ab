using System.Xml;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Encapsulates a set of Rules and allows for the simple definition of basic
	/// rules eg. The tag exists rule.. 
	/// </summary>
	public class RuleSet
	{
		#region private vars
		/// <summary>
		/// Execute does not select by this path. Callers pass the node themselves, and rules use
		/// the path only to build their messages.
		/// </summary>
		string m_strXPath;
		private RuleCollection m_collRules = new RuleCollection();
		#endregion private vars

		#region constructor
		/// <summary>
		/// Constructor takes the parent xpath for the rule set.
		/// </summary>
		public RuleSet(string strParentXPath)
		{
			XPath = strParentXPath;
		}
		#endregion constructor

		#region properties
		/// <summary>
		/// Gets or sets the parent xpath for the rule set
		/// </summary>
		public string XPath
		{
			get {return m_strXPath;}
			set {m_strXPath = value;}
		}

		/// <summary>
		/// Returns the rule set of rules for a given element.
		/// </summary>
		public RuleCollection Rules
		{
			get {return m_collRules;}
		}
		#endregion properties

		#region public functions
		/// <summary>
		/// Creates a new Rule from a MandatoryTagRule.
		/// </summary>
		/// <remarks>
		/// This can be used in place of defining a whole new class that inherits from the Rule class.
		/// eg rules.AddRule("@usertype", SYMETRO.Utilities.XmlValidator.Validator.enumSeverity.c_enumSevCriticalError, "The tag with the invalid contents can be identified by the XPath: " + rules.XPath + "/" +"@usertype"); 
		/// </remarks>
		public Rule AddRule(string strRelativeXPath, SYMETRO.Utilities.XmlValidator.Validator.enumSeverity severity, string strMessage)
		{
			// This is shorthand for a presence-only MandatoryTagRule. The rule is returned so the
			// caller can adjust it.
			Rule newRule = new MandatoryTagRule(strRelativeXPath, severity, strMessage);
			m_collRules.Add(newRule);
			return newRule;
		}

		/// <summary>
		/// Adds an existing rule to the rule set.
		/// </summary>
		public void AddRule(Rule rule)
		{
			m_collRules.Add(rule);
		}


		/// <summary>
		/// Executes each of the rules in the rule set
		/// </summary>
		public void Execute(XmlNode node, ErrorCollection errors)
		{
			// Rules run in insertion order, and every rule runs whatever earlier ones reported.
			// Their return values are ignored, and all errors accumulate in the shared collection.
			foreach(Rule rule in Rules) 
			{
				rule.Execute(node, errors, this);
			}
		}

		#endregion public functions
	}
}
