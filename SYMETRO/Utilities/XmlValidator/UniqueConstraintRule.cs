using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A rule that ensures that the values of all the nodes following a xpath match 
	/// this rule have unique values within the xml document. For instance
	/// all the userids may be required to be unique within the xml document.
	/// </summary>
	public class UniqueConstraintRule : SingleXPathRule
	{
		/// <summary>
		/// Creates a Unique constraint rule.
		/// The xpath should point to tags that miust have unique values within the passed XML
		/// document. An error will be generated if for any nodes matching the xpath
		/// another node has the same value.
		/// </summary>
		public UniqueConstraintRule()
		{
		}
	
		/// <summary>
		/// Tests the constraints of this rule
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			int iNumErrs = errors.Count;
			// Uniqueness is checked among the matches of RelativeXPath from the given node.
			XmlNodeList nl = node.SelectNodes(RelativeXPath);
			ArrayList found = new ArrayList();
			ArrayList duplicates = new ArrayList();
			foreach(XmlNode valueNode in nl) 
			{
				// Values are compared by exact string equality on InnerText, so case and
				// surrounding whitespace make values distinct.
				if(found.Contains(valueNode.InnerText)) 
				{
					if(!duplicates.Contains(valueNode.InnerText))
					{
						duplicates.Add(valueNode.InnerText);
					}
				} 
				else 
				{
					found.Add(valueNode.InnerText);
				}
			}

			// There is one error per distinct repeated value. For example, "a","b","a","a" gives
			// one error, for "a". Errors carry only the parent node, not the duplicates.
			foreach(string duplicateValue in duplicates)
			{
				errors.Add(GenerateError(node, "The tags represent by the XPath " + executingRuleset.XPath + "/" +
					RelativeXPath + " should have unique values but the value " + 
					duplicateValue + " occurs more than once."));
			}

			return (errors.Count > iNumErrs);
		}
	}
}
