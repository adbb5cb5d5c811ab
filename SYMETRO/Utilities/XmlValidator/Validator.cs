/*
 * Loads XML validation rules into groups keyed by the XPath of the nodes they apply to, and runs
 * those groups against a document. LoadFromDocument turns each child of the root Validator element
 * into a Rule object by reflection, lets the rule read its own settings from that element, and
 * files it under its ParentXpath. Rules with the same ParentXpath share one RuleSet stored in a
 * Hashtable. Validate runs each RuleSet on every node its XPath selects and gathers all errors
 * into one ErrorCollection.
 */
using System;
using System.Xml;
using SYMETRO.Utilities;

namespace SYMETRO.Utilities.XmlValidator
{

    /// <summary>
    /// This class will validate an xml document against a set of rules that use the xml structure for representation.
    /// </summary>
    public class Validator
    {
	    /// <summary>
	    /// Defines the type of error record that is supported. 
	    /// </summary>
	    public enum enumSeverity 
	    {
		    Warning,
		    Error
	    }

	    public Validator()
	    {
	    }

        public Validator(XmlDocument xmlValidatorRules)
        {
            LoadFromDocument(xmlValidatorRules);
        }

        public void LoadFromDocument(XmlDocument xmlValidatorRules)
        {
            // The star selects only element children of the root, so the cast to XmlElement below
            // holds. A document whose root is not named Validator yields no rules.
            XmlNodeList rules = xmlValidatorRules.SelectNodes("/Validator/*");
            foreach (XmlNode currentRule in rules)
            {
                XmlElement ruleDescription = (XmlElement)currentRule;
                string strAssemblyName = null;
                string strRuleTypeName = ruleDescription.Name;
                string strParentXPath = null;

                // get the attributes that we need from this rule..
                XmlAttribute xAssembly = ruleDescription.Attributes["Assembly"];
                XmlAttribute xNameSpace = ruleDescription.Attributes["NameSpace"];
                XmlAttribute xParent = ruleDescription.Attributes["ParentXpath"];

                // ParentXpath is checked before the type is loaded, so a rule without it is
                // rejected even if its type exists.
                if (xParent == null)
                {
                    throw new MissingParentXPath(ruleDescription);
                }

                strParentXPath = xParent.InnerText;

                if (xAssembly != null)
                {
                    strAssemblyName = xAssembly.InnerText;
                }
                if (xNameSpace != null)
                {
                    // For example, an element named ValidateUPN with NameSpace
                    // SYMETRO.Utilities.XmlValidator gives the type name
                    // SYMETRO.Utilities.XmlValidator.ValidateUPN.
                    strRuleTypeName = xNameSpace.InnerText + "." + strRuleTypeName;
                }

                // now attempt to instantiate the object...
                System.Runtime.Remoting.ObjectHandle oh = null;
                try
                {
                    // With no Assembly attribute, the assembly name passed here is null and
                    // Activator searches the calling assembly. The type needs a public
                    // parameterless constructor. Only TypeLoadException becomes StreamedNonRule;
                    // other failures propagate to the caller.
                    oh = Activator.CreateInstance(strAssemblyName, strRuleTypeName);
                }
                catch (System.TypeLoadException)
                {
                    throw new StreamedNonRule(ruleDescription);
                }
                object unwrappedObject = oh.Unwrap();
                if (!(unwrappedObject is Rule))
                {
                    throw new StreamedNonRule(ruleDescription);
                }

                Rule loadedRule = (Rule)unwrappedObject;
                loadedRule.LoadFromElement(ruleDescription);
                AddRule(strParentXPath, loadedRule);
            }
        }

	    public Rule AddRule(string strParentXPath, string strRelativeXPath, enumSeverity severity, string strMessage)
	    {
		    RuleSet parentRule = GetRuleSet(strParentXPath);
		    return parentRule.AddRule(strRelativeXPath, severity, strMessage);
	    }


	    /// <summary>
	    /// This method dresses the rule passed as a pass through validator and adds it to the collection of rules.
	    /// </summary>
	    /// <param name="rule"></param>
	    /// 
	    public void AddRule(string strParentXPath, Rule rule)
	    {
		    RuleSet parentRule = GetRuleSet(strParentXPath);
		    parentRule.AddRule(rule);
	    }
	    System.Collections.Hashtable m_hashRulesets = new System.Collections.Hashtable();

	    /// <summary>
	    /// Returns the RuleSet for a parent XPath, creating and storing one on first use, so every
	    /// rule added with the same string lands in the same set. Keys are compared as exact
	    /// strings, and a null key makes the Hashtable throw.
	    /// </summary>
	    private RuleSet GetRuleSet(string strParentXPath)
	    {
		    RuleSet rs = null;
		    object o = m_hashRulesets[strParentXPath];
		    if (o != null)
		    {
			    rs = (RuleSet)o;
		    }
		    else
		    {
			    rs = new RuleSet(strParentXPath);
			    m_hashRulesets.Add(strParentXPath, rs);
		    }
		    return rs;
	    }

	    /// <summary>
	    /// Unlike GetRuleSet, this never creates a set, so an unknown XPath gives null.
	    /// </summary>
	    public RuleSet this[string strXPath]
	    {
		    get
		    {
			    return (m_hashRulesets[strXPath] as RuleSet);
		    } 
	    }

	    public ErrorCollection Validate(XmlDocument xmlDoc)
	    {
		    ErrorCollection errors = new ErrorCollection();
		    // Iterate through the rulesets.
		    foreach (RuleSet rulesToTest in m_hashRulesets.Values)
		    {
			    // Hashtable order is unspecified, so the rulesets run in no fixed order. Errors
			    // from all of them accumulate in the one collection.
			    XmlNodeList nodesToTest = xmlDoc.SelectNodes(rulesToTest.XPath);
			    foreach (XmlNode node in nodesToTest)
			    {

				    rulesToTest.Execute(node, errors);
			    }
		    }
		    return errors;
	    }

	    public System.Collections.ICollection RuleSets
	    {
		    get {return m_hashRulesets.Values;}
	    }
	    public System.Collections.ICollection Rules
	    {
		    get 
		    {
			    // A new list is built on each access by flattening every RuleSet's rules.
			    System.Collections.ArrayList arrRules = new System.Collections.ArrayList();
			    foreach (RuleSet rulesToTest in this.RuleSets)
			    {
				    foreach (Rule currentRule in rulesToTest.Rules)
				    {
					    arrRules.Add(currentRule);
				    }
			    }
			    return arrRules;
		    }
	    }
    }
}
