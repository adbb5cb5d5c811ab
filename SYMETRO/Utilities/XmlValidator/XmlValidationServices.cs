/*
 * Defines the rule types the validator runs and the reflection-based loading that configures them
 * from XML. LoadFromElement and LoadProperty fill each public property marked
 * StreamableRuleProperty from the XML attribute of the same name, so a new marked property of a
 * supported type becomes configurable with no other change. Each concrete rule's Execute receives
 * a node that its RuleSet matched, selects nodes below it by relative XPath, and adds errors to
 * the shared collection through GenerateError. GenerateError uses an optional CreateError factory
 * and then raises OnErrorCreated. The concrete rules check integer sequences, all-or-none tag
 * groups and 13-character UPN values that carry a check letter.
 */
using System;
using System.Xml;
using System.Reflection;
using SYMETRO.Utilities;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// This attribute is used to define which properties of a rule derived from the
	/// ValidatorRule class need to be included in the streamed rule definition.
	/// </summary>
	public class StreamableRuleProperty : Attribute
	{
		public StreamableRuleProperty()
		{
		}
	}
	/// <summary>
	/// The exception that is thrown when one of the properties that is serializeable is
	/// of a type that the validator does not know how to deal with
	/// </summary>
	public class UnknownPropertyTypeException : Exception
	{
		private Type m_PropertyType;
		private string m_strPropertyName;
		public Type PropertyType
		{
			get {return m_PropertyType;}
		}
		public string PropertyName
		{
			get {return m_strPropertyName;}
		}
		/// <summary>
		/// Raised by Rule.LoadFromElement when LoadProperty returns false for an attribute that is
		/// present on the element.
		/// </summary>
		public UnknownPropertyTypeException(Type propertyType, string propertyName)
		{
			m_PropertyType = propertyType;
			m_strPropertyName = propertyName;
		}
	}


	/// <summary>
	/// This class defines what is generated when a ruleset tag and all its decendants are validated.
	/// </summary>
	public class ValidatorObject
	{
		public ValidatorObject(Validator.enumSeverity severity, string strMessage)
		{
			m_Severity = severity;
			m_Message = strMessage;
		}
		public ValidatorObject()
		{
		}
		string m_Message;
        /// <summary>
        /// Severity stays Error unless a constructor argument or the XML sets it.
        /// </summary>
        Validator.enumSeverity m_Severity = Validator.enumSeverity.Error;

		[StreamableRuleProperty()]
		public Validator.enumSeverity Severity
		{
			get { return m_Severity; }
			set { m_Severity = value; }
		}
		[StreamableRuleProperty()]
		public string Message
		{
			get { return m_Message; }
			set { m_Message = value; }
		}

	}
	/// <summary>
	/// This class defines what is generated when a ruleset tag and all its decendants are validated.
	/// </summary>
	public abstract class Rule : ValidatorObject
	{
		/// <summary>
		/// Backing delegate for OnErrorCreated; every GenerateError overload invokes it directly
		/// after building an error.
		/// </summary>
		private onErrorCreatedDelegate onErrorCreated;


		public Rule(Validator.enumSeverity severity, string strMessage) : base(severity, strMessage)
		{
		}
		/// <summary>
		/// Calls the virtual LoadFromElement from the constructor, so an override in a derived
		/// class runs before that class's constructor body.
		/// </summary>
		public Rule(XmlElement ruleDescription)
		{
			LoadFromElement(ruleDescription);
		}
		public Rule()
		{
		}
		/// <summary>
		/// This virtual method is used to load a Rule from a chunk of xml. It's up to 
		/// the specific implementation of a Rule to interpret the parameters it's passed by
		/// the xml loader.
		/// </summary>
		/// <param name="ruleDescription">An xml element that gives details on this rule</param>
		public virtual void LoadFromElement(XmlElement ruleDescription)
		{
			// Get a pointer to the rule...
			Type ruleType = this.GetType();

			// go through all the properties, looking for serialable properties...
			PropertyInfo[] arrProps = ruleType.GetProperties();
			// GetProperties runs on the runtime type, so marked properties of derived rules are
			// found, and the attribute lookup also honours inheritance. A marked property whose
			// attribute is absent from the element keeps its current value. For example,
			// RelativeXPath="UPN" and TagIsMandatory="true" set those two properties on a
			// ValidateUPN and leave Severity at Error.
			foreach (PropertyInfo prop in arrProps)
			{
				object[] oAttribs = prop.GetCustomAttributes(typeof(StreamableRuleProperty), true);
				if (oAttribs.Length > 0)
				{
					// The XML attribute name must equal the property name exactly, including
					// letter case.
					XmlAttribute propertyValue = ruleDescription.Attributes[prop.Name];
					if (propertyValue != null)
					{
						if (!LoadProperty(prop, propertyValue))
						{
							throw new UnknownPropertyTypeException(prop.PropertyType, prop.Name);
						}
					}
				}
			}
		}

		/// <summary>
		/// This method will load a seriablizeable property in a class derived from the Rule class.
		/// </summary>
		/// <param name="property"></param>
		/// <param name="propertyValue"></param>
		/// <returns></returns>
		protected virtual bool LoadProperty(PropertyInfo property, XmlAttribute propertyValue)
		{
			// Returns false, rather than throwing, in two cases: the property type is not string,
			// int, bool, an enum or DateTime, or an enum value names no constant. The caller turns
			// that into UnknownPropertyTypeException. Malformed int, bool or date text throws from
			// the Parse call instead.
			bool bLoadedProperty = false;
			// Determine the type of this property...
			if (property.PropertyType.Equals(typeof(string)))
			{
				property.SetValue(this, propertyValue.InnerText, null);
				bLoadedProperty = true;
			}
			else if (property.PropertyType.Equals(typeof(int)))
			{
				// int.Parse uses the current culture; text such as "abc" throws FormatException
				// here, and nothing catches it.
				int iValue = int.Parse(propertyValue.InnerText);
				property.SetValue(this, iValue, null);
				bLoadedProperty = true;
			}
			else if (property.PropertyType.Equals(typeof(bool)))
			{
				// bool.Parse accepts True or False in any letter case and throws on any other
				// text.
				bool bValue = bool.Parse(propertyValue.InnerText);
				property.SetValue(this, bValue, null);
				bLoadedProperty = true;
			}
			else if (property.PropertyType.IsEnum)
			{
				// We need to parse the enum from the string...
				FieldInfo[] arrEnumConstants = property.PropertyType.GetFields();
				// Compares the text with each field name of the enum, case-sensitively.
				// Severity="Warning" sets Warning, but "warning" leaves the property unset and
				// returns false.
				foreach (FieldInfo currentConstant in arrEnumConstants)
				{
					if (currentConstant.Name == propertyValue.InnerText)
					{
						property.SetValue(this, currentConstant.GetValue(currentConstant), null);
						bLoadedProperty = true;
						break;
					}
				}
			}
			else if (property.PropertyType.Equals(typeof(DateTime)))
			{
				// Only the exact form with a four-digit year and two-digit month and day is
				// accepted. Anything else, including a time part, makes ParseExact throw
				// FormatException.
				DateTime dValue = DateTime.ParseExact(propertyValue.InnerText, "yyyy-MM-dd", null);
				property.SetValue(this, dValue, null);
				bLoadedProperty = true;
			}
			return bLoadedProperty;
		}
		
		/// <summary>
		/// This method will check if the parent node has any decendants that match any of the relative xpaths assigned to the tagset.
		/// </summary>
		/// <returns></returns>
		public abstract bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset); 

		/// <summary>
		/// This event is raised when an error is created. You can use this event to do your own post creation processing on an error.
		/// </summary>
		public event onErrorCreatedDelegate OnErrorCreated
		{
			// Adds the handler without a lock. It reads the current delegate, builds the combined
			// one, and swaps it in with CompareExchange only if the field still holds what was
			// read. If another thread changed the field meanwhile, the loop retries with the newer
			// value, so no concurrent subscription is lost.
			add
			{
				//Multicast delegate. Allow multiple delegates to add handlers for this custom event. 
				onErrorCreatedDelegate handler = onErrorCreated; 
				onErrorCreatedDelegate assumedValue; 
				do 
				{ 
					assumedValue = handler; 
					onErrorCreatedDelegate desiredValue = (onErrorCreatedDelegate)Delegate.Combine(assumedValue, value); 
					handler = System.Threading.Interlocked.CompareExchange(ref onErrorCreated, desiredValue, assumedValue); 
				}
				while (handler != assumedValue); 
			}
			// Uses the same retry loop as add, with Delegate.Remove. Removing a handler that was
			// never added leaves the delegate unchanged.
			remove
			{ 
				//Multicast delegate. Allow multiple delegates to add handlers for this custom event. 
				onErrorCreatedDelegate handler = onErrorCreated; 
				onErrorCreatedDelegate assumedValue; 
				do 
				{ 
					assumedValue = handler; 
					onErrorCreatedDelegate desiredValue = (onErrorCreatedDelegate)Delegate.Remove(assumedValue, value); 
					handler = System.Threading.Interlocked.CompareExchange(ref onErrorCreated, desiredValue, assumedValue); 
				}
				while (handler != assumedValue);
			}
		}

		/// <summary>
		/// Optional factory for errors. When set, every GenerateError overload calls it instead of
		/// constructing Error directly, passing null for whichever of the failed node and the
		/// message that overload lacks.
		/// </summary>
		createErrorDelegate m_CreateError;
		public createErrorDelegate CreateError
		{
			get { return m_CreateError; }
			set { m_CreateError = value; }
		}


		/// <summary>
		/// This method will generate an error and use it as the offending node 
		/// </summary>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		protected virtual Error GenerateError(XmlNode parentNode)
		{
			Error outputError = null;
			// GenerateError only builds the error and raises OnErrorCreated with this rule and its
			// Action text. Adding the error to an ErrorCollection is left to the caller, as the
			// Execute methods below do.
			if (CreateError != null)
			{
				outputError = CreateError(this, parentNode, null, null);
			}
			else
			{
				outputError = new Error(this, parentNode);
			}
			if (onErrorCreated != null){onErrorCreated(outputError, this, Action);}
			return outputError;
		}
		/// <summary>
		/// This method will generate an error and use it as the offending node 
		/// </summary>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		protected virtual Error GenerateError(XmlNode parentNode, string strMessage)
		{
			Error outputError = null;
			if (CreateError != null)
			{
				outputError = CreateError(this, parentNode, null, strMessage);
			}
			else
			{
				outputError = new Error(this, parentNode, strMessage);
			}
			if (onErrorCreated != null){onErrorCreated(outputError, this, Action);}
			return outputError;
		}
		/// <summary>
		/// This method will generate an error and use the xml node passed as the offending node. 
		/// </summary>
		/// <param name="parentNode"></param>
		/// <param name="failedNode"></param>
		/// <returns></returns>
		protected virtual Error GenerateError(XmlNode parentNode, XmlNode failedNode)
		{
			Error outputError = null;
			if (CreateError != null)
			{
				outputError = CreateError(this, parentNode, failedNode, null);
			}
			else
			{
				outputError = new Error(this, parentNode, failedNode);
			}
			if (onErrorCreated != null){onErrorCreated(outputError, this, Action);}
			return outputError;
		}
		/// <summary>
		/// This method will generate an error and use the xml node passed as the offending node. 
		/// </summary>
		/// <param name="parentNode"></param>
		/// <param name="failedNode"></param>
		/// <returns></returns>
		protected virtual Error GenerateError(XmlNode parentNode, XmlNode failedNode, string strMessage)
		{
			Error outputError = null;
			if (CreateError != null)
			{
				outputError = CreateError(this, parentNode, failedNode, strMessage);
			}
			else
			{
				outputError = new Error(this, parentNode, failedNode, strMessage);
			}
			if (onErrorCreated != null){onErrorCreated(outputError, this, Action);}
			return outputError;
		}

		/// <summary>
		/// Free text set from the Action attribute and passed unchanged to OnErrorCreated handlers.
		/// </summary>
		private string m_strAction = null;

		[StreamableRuleProperty]
		public string Action
		{
			get {return m_strAction;}
			set {m_strAction = value;}
		}

		/// <summary>
		/// Defines an ID so the ruleset can be identified
		/// </summary>
		int m_iRuleId;

		[StreamableRuleProperty()]
		public int RuleId
		{
			get { return m_iRuleId; }
			set { m_iRuleId = value; }
		}
	}

	public abstract class SingleXPathRule : Rule
	{

		public SingleXPathRule()
		{
		}
		public SingleXPathRule(XmlElement rule) : base(rule){}

		public SingleXPathRule(string strRelativeXPath, Validator.enumSeverity severity, string strMessage) : base(severity, strMessage)
		{
			m_XPath = strRelativeXPath;
		}

		string m_XPath;
		/// <summary>
		/// Evaluated relative to the node selected by the executing RuleSet's XPath, not to the
		/// document root.
		/// </summary>
		[StreamableRuleProperty()]
		public string RelativeXPath
		{
			get{return m_XPath;}
			set{m_XPath = value;}
		}

	}

	public class ValidateNumericSequence : SingleXPathRule
	{
		public ValidateNumericSequence()
		{
		}

		int m_iSequenceStart = int.MaxValue;

		/// <summary>
		/// Compared with the smallest value found, not with the value of the first node in document
		/// order.
		/// </summary>
		[StreamableRuleProperty()]
		public int SequenceStart
		{
			get { return m_iSequenceStart; }
			set { m_iSequenceStart = value; }
		}

		/// <summary>
		/// Checks that the integers in the selected nodes, in any document order, form a run with
		/// no repeats and no gaps that starts at SequenceStart. It stops at the first problem, adds
		/// one error for it and returns true. No matching nodes, or a valid run, returns false.
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			XmlNodeList nodes = node.SelectNodes(RelativeXPath);
			System.Collections.ArrayList arrValues = new System.Collections.ArrayList();
			int iMin = int.MaxValue;
			int iMax = int.MinValue;
			if (nodes.Count > 0)
			{
				foreach (XmlNode currentNode in nodes)
				{
					int iValue = int.MaxValue;
					// Any parse failure, including overflow or empty text, is caught here and
					// reported as a non-integer.
					try
					{
						iValue = int.Parse(currentNode.InnerText);
					}
					catch
					{
						errors.Add(GenerateError(node, "A member of the sequence identified by the xPath " + executingRuleset.XPath + "/" + RelativeXPath + " was not an integer."));
						return true;
					}
					// Linear scan of the earlier values, so the repeat check takes quadratic time
					// in the node count.
					foreach (int iPreviousValue in arrValues)
					{
						if (iPreviousValue == iValue)
						{
							errors.Add(GenerateError(node, "A number in the sequence identified by the xpath " + executingRuleset.XPath + "/" + RelativeXPath + " is repeated."));
							return true;
						}
					}
					arrValues.Add(iValue);
					if (iValue < iMin)
					{
						iMin = iValue;
					}
					if (iValue > iMax)
					{
						iMax = iValue;
					}
				}
				if (SequenceStart != iMin)
				{
					errors.Add(GenerateError(node, "The sequence identified by the xpath " + executingRuleset.XPath + "/" + RelativeXPath + " does not start at " + SequenceStart.ToString() + "."));
					return true;
				}
				// Once repeats are excluded, the node count equals max minus min plus one only
				// when no value is skipped. For example, values 3, 1, 2 with SequenceStart 1 give
				// 3 + 1 - 1 = 3, matching three nodes. Values 1, 2, 4 give 4, which differs from 3
				// and is reported as a gap.
				if ((iMax + 1 - iMin) != nodes.Count)
				{
					errors.Add(GenerateError(node, "There are gaps in the sequence identified by the xpath " + executingRuleset.XPath + "/" + RelativeXPath + "."));
					return true;
				}
			}
			return false;
		}
	}

	public class ValidatePermanentUpn : SingleXPathRule
	{
		/// <summary>
		/// The pattern is not anchored, so Execute compares the matched text with the whole value
		/// to require a full match. The first character comes from the same 23 letters as the check
		/// table, which leaves out I, O and S.
		/// </summary>
		const string c_strPermanentUpn = @"[ABCDEFGHJKLMNPQRTUVWXYZ]{1}[0-9]{12}";
		const int c_iUPNLength = 13;
		const int c_iUPNDividor = 23;


		public ValidatePermanentUpn(XmlElement ruleDescription) : base(ruleDescription)
		{
		}
		public ValidatePermanentUpn() : base()
		{
		}

		/// <summary>
		/// When true, a node with no match for RelativeXPath produces an error. When false, absence
		/// passes without an error.
		/// </summary>
		bool m_bTagIsMandatory;
		[StreamableRuleProperty()]
		public bool TagIsMandatory
		{
			get { return m_bTagIsMandatory; }
			set { m_bTagIsMandatory = value; }
		}

		/// <summary>
		/// Checks every selected value in turn and can add several errors for one node. Returns
		/// true only when this call added at least one error, judged by the collection count before
		/// and after.
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			int iErrorCount = errors.Count;
			XmlNodeList nodes = node.SelectNodes(RelativeXPath);
			if (nodes.Count == 0)
			{
				if (TagIsMandatory)
				{
					errors.Add(GenerateError(node, "A mandatory tag is missing. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
				}
			}
			else
			{
				foreach (XmlNode currentNode in nodes)
				{
					string strInnerText = currentNode.InnerText;
					// Length is checked first so that the regex and check steps can index
					// positions 0 to 12 without going out of bounds.
					if (strInnerText.Length != c_iUPNLength)
					{
						errors.Add(GenerateError(node, currentNode, "A permanent UPN must be 13 characters long. The faulty tag can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
					}
					else
					{
						System.Text.RegularExpressions.Regex testRegEx = new System.Text.RegularExpressions.Regex(c_strPermanentUpn);
						string strMatched = testRegEx.Match(strInnerText).ToString();
						// A lowercase first letter, or a letter among the twelve digits, fails
						// here because the match would not cover the whole string.
						if (strMatched != strInnerText)
						{
							errors.Add(GenerateError(node, currentNode, "The value of a tag failed a regex match. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
						}
						else
						{
							string[] arrCheckDigit = {"A", "B", "C", "D", "E", "F", "G", "H", "J", "K", "L", "M", "N", "P", "Q", "R", "T", "U", "V", "W", "X", "Y", "Z"};
							int iCheckResult = 0;
							// Weights the twelve digits at positions 1 to 12 by 2 to 13, takes the
							// sum modulo 23, and reads the expected first letter from the table.
							// For example, twelve digits 000000000001 sum to 1 times 13 = 13, and
							// index 13 is P. So P000000000001 passes, and any other first letter
							// fails.
							for (int iCheck = 1; iCheck < c_iUPNLength; iCheck++)
							{
								iCheckResult = iCheckResult + int.Parse(strInnerText[iCheck].ToString()) * (iCheck + 1);
							}
							int iIndex = iCheckResult % c_iUPNDividor;
							string strResult = arrCheckDigit[iIndex];
							if (strResult != strInnerText[0].ToString())
							{
								errors.Add(GenerateError(node, currentNode, "The check character on the UPN does not correspond with the digits of the UPN. The UPN is invalid. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
							}
						}
}
				}
			}
			return errors.Count > iErrorCount;
		}

	}

	public abstract class TagSetRule : Rule, System.Collections.IEnumerable
	{
		public TagSetRule(Validator.enumSeverity severity, string strMessage) : base(severity, strMessage)
		{
		}
		public TagSetRule()
		{
		}
		/// <summary>
		/// Holds the relative XPaths the rule checks; Add, Remove, the indexer and enumeration all
		/// work on this list.
		/// </summary>
		XPathCollection m_XPaths = new XPathCollection();

		public void Add(string strXPath)
		{
			m_XPaths.Add(strXPath);
		}
		public void Remove(string strXPath)
		{
			// Removes the given path from the list.
			m_XPaths.Remove(strXPath);
		}

		public string this[int index]
		{
			get{return m_XPaths[index];}
			set{m_XPaths[index] = value;}
		}
		public int Count
		{
			get { return m_XPaths.Count; }
		}

		public override void LoadFromElement(XmlElement ruleDescription)
		{
			base.LoadFromElement (ruleDescription);

			// Besides the attribute-based properties, each child element named RelativeXPath adds
			// one path. Paths are added in document order, after any paths already present.
			XmlNodeList rules = ruleDescription.SelectNodes("RelativeXPath");
			if (rules.Count > 0)
			{
				foreach (XmlNode xNode in rules)
				{
					this.Add(xNode.InnerText);
				}
			}
		}

		#region IEnumerable Members
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_XPaths.GetEnumerator();
		}
		#endregion
	}

	public class ValidateTagGroup : TagSetRule
	{

		public ValidateTagGroup()
		{
		}

		/// <summary>
		/// Treats the paths as a group that must be present all together or not at all below the
		/// node. If none is found, nothing is reported. If some are found but another is missing,
		/// one error names a missing path.
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
        {
            bool bMatches = true;
			bool bPartial = false;
			string strMissingXPath = null;
			foreach (string strXPath in this)
			{
				XmlNode foundNode = node.SelectSingleNode(strXPath);
				if (foundNode != null)
				{
					bPartial = true;
				}
				else
				{
					strMissingXPath = strXPath;
					bMatches = false;
				}
				// Stops as soon as both a found path and a missing path have been seen, since the
				// outcome is then settled. For paths a, b, c where a is missing and b is present,
				// the loop ends at b and the error names a.
				if (!bMatches && bPartial)
				{
					break;
				}
			}
			if (!bMatches)
			{
				if (bPartial)
				{
                    errors.Add(GenerateError(node, "A tag is missing from a tag group. It can be identified with the xpath of " + executingRuleset.XPath + "/" + strMissingXPath));
				}
				return false;
			}
			return false;
		}
	}

	public class ValidateUPN : SingleXPathRule
	{
        /// <summary>
        /// Permanent values end in a digit and temporary ones in a letter from the same set; both
        /// are 13 characters long.
        /// </summary>
        const string c_strPermanentUpn = @"[ABCDEFGHJKLMNPQRTUVWXYZ]{1}[0-9]{12}";
        const string c_strTemporaryUPN = @"[ABCDEFGHJKLMNPQRTUVWXYZ]{1}[0-9]{11}[ABCDEFGHJKLMNPQRTUVWXYZ]{1}";
        const int c_iUPNLength = 13;
        const int c_iUPNDividor = 23;


		public ValidateUPN(XmlElement ruleDescription) : base(ruleDescription)
		{
		}
		public ValidateUPN() : base()
		{
		}

		bool m_bTagIsMandatory;
		[StreamableRuleProperty()]
		public bool TagIsMandatory
		{
			get { return m_bTagIsMandatory; }
			set { m_bTagIsMandatory = value; }
		}

		/// <summary>
		/// Works like ValidatePermanentUpn.Execute but also accepts the temporary form. The check
		/// goes through CalculateUPNCheckChar, so a trailing letter counts by its mapped value.
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			int iErrorCount = errors.Count;
			XmlNodeList nodes = node.SelectNodes(RelativeXPath);
			if (nodes.Count == 0)
			{
				if (TagIsMandatory)
				{
					errors.Add(GenerateError(node, "A mandatory tag is missing. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
				}
			}
			else
			{
				foreach (XmlNode currentNode in nodes)
				{
					string strInnerText = currentNode.InnerText;
					if (strInnerText.Length != c_iUPNLength)
					{
						errors.Add(GenerateError(node, currentNode, "A permanent UPN must be 13 characters long. The faulty tag can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
					}
					else
					{
						bool bTemporary = false;
						string strLastDigit = strInnerText.Substring(12, 1);
						// The thirteenth character selects the pattern. Char.IsNumber also accepts
						// non-ASCII numerals, which then fail the permanent pattern's 0-9 class.
						if (!Char.IsNumber(strLastDigit, 0))
						{
							bTemporary = true;
						}

						System.Text.RegularExpressions.Regex testRegEx = null;
						if (bTemporary)
						{
							testRegEx = new System.Text.RegularExpressions.Regex(c_strTemporaryUPN);
						}
						else
						{
							testRegEx = new System.Text.RegularExpressions.Regex(c_strPermanentUpn);
						}
						string strMatched = testRegEx.Match(strInnerText).ToString();
						if (strMatched != strInnerText)
						{
							errors.Add(GenerateError(node, currentNode, "The value of a tag failed a regex match. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
						}
						else
						{
							string[] arrCheckDigit = {"A", "B", "C", "D", "E", "F", "G", "H", "J", "K", "L", "M", "N", "P", "Q", "R", "T", "U", "V", "W", "X", "Y", "Z"};
							int iCheckResult = 0;
							iCheckResult = CalculateUPNCheckChar(strInnerText);

							// CalculateUPNCheckChar already returns a value from 0 to 22, so this
							// modulo leaves it unchanged.
							int iIndex = iCheckResult % c_iUPNDividor;
							string strResult = arrCheckDigit[iIndex];
							if (strResult != strInnerText[0].ToString())
							{
								errors.Add(GenerateError(node, currentNode, "The check character on the UPN does not correspond with the digits of the UPN. The UPN is invalid. It can be identified with the xpath of " + executingRuleset.XPath + "/" + RelativeXPath));
							}
						}
					}
				}
			}
			return errors.Count > iErrorCount;
		}

        /// <summary>
        /// Sums positions 1 to 12 weighted by 2 to 13. Digits count at their own value, and the 23
        /// allowed letters count 0 to 22 in table order, so A to K coincide with 0 to 9; any other
        /// character counts as 0. Returns the sum modulo 23. For example, in P00000000000B the
        /// letter B is worth 1 at weight 13, giving 13, which indexes P, so it passes just like
        /// P000000000001. A string shorter than 13 characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Int32 CalculateUPNCheckChar(String upn)
        {

            Int32 iDigitValue = 0;

            Int32 iCheckResult = 0;
            for (Int32 iCheck = 1; iCheck < c_iUPNLength; iCheck++)
            {
                switch (upn.Substring(iCheck, 1))
                {
                    case "0" :
                        iDigitValue = 0;
                        break;
                    case "1" :
                        iDigitValue = 1;
                        break;
                    case "2" :
                        iDigitValue = 2;
                        break;
                    case "3" :
                        iDigitValue = 3;
                        break;
                    case "4" :
                        iDigitValue = 4;
                        break;
                    case "5" :
                        iDigitValue = 5;
                        break;
                    case "6" :
                        iDigitValue = 6;
                        break;
                    case "7" :
                        iDigitValue = 7;
                        break;
                    case "8" :
                        iDigitValue = 8;
                        break;
                    case "9" :
                        iDigitValue = 9;
                        break;
                    case "A" :
                        iDigitValue = 0;
                        break;
                    case "B" :
                        iDigitValue = 1;
                        break;
                    case "C" :
                        iDigitValue = 2;
                        break;
                    case "D" :
                        iDigitValue = 3;
                        break;
                    case "E" :
                        iDigitValue = 4;
                        break;
                    case "F" :
                        iDigitValue = 5;
                        break;
                    case "G" :
                        iDigitValue = 6;
                        break;
                    case "H" :
                        iDigitValue = 7;
                        break;
                    case "J" :
                        iDigitValue = 8;
                        break;
                    case "K" :
                        iDigitValue = 9;
                        break;
                    case "L" :
                        iDigitValue = 10;
                        break;
                    case "M" :
                        iDigitValue = 11;
                        break;
                    case "N" :
                        iDigitValue = 12;
                        break;
                    case "P" :
                        iDigitValue = 13;
                        break;
                    case "Q" :
                        iDigitValue = 14;
                        break;
                    case "R" :
                        iDigitValue = 15;
                        break;
                    case "T" :
                        iDigitValue = 16;
                        break;
                    case "U" :
                        iDigitValue = 17;
                        break;
                    case "V" :
                        iDigitValue = 18;
                        break;
                    case "W" :
                        iDigitValue = 19;
                        break;
                    case "X" :
                        iDigitValue = 20;
                        break;
                    case "Y" :
                        iDigitValue = 21;
                        break;
                    case "Z" :
                        iDigitValue = 22;
                        break;
                    default :
                        iDigitValue = 0;
                        break;
                }
                iCheckResult += iDigitValue * (iCheck + 1);
            }

            return (iCheckResult % c_iUPNDividor);
        }
	}

}
