using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using System.Globalization;


namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Tests whether an XML Element follows certain constraints e.g. Minimum and Maximum Values, 
	/// maximum and mininum length of a string.
	/// </summary>
	public class ValidatorComplexConstraintRule : SingleXPathRule
	{
		#region private variables
		private bool m_bTrimForValidValues = false;
		private bool m_bIsDate = false;
		private bool m_bIsNullAndIsDate = false;
		private bool m_bIsInteger = false;
		private int m_iMinimumLength = 0;
		private int m_iMaximumLength = 0;
		private int m_iMinimumTags = 0;
		/// <summary>
		/// A default of int.MaxValue means there is no upper limit on matching tags unless one is
		/// configured.
		/// </summary>
		private int m_iMaximumTags = int.MaxValue;
		/// <summary>
		/// The bounds default to the full int range, so an IsInteger rule with no bounds only
		/// checks that the text parses.
		/// </summary>
		private int m_iMinimumValue = int.MinValue;
		private int m_iMaximumValue = int.MaxValue;
		/// <summary>
		/// The bounds default to the DateTime extremes, so an IsDate rule with no bounds only
		/// checks the format.
		/// </summary>
		private DateTime m_dtMinimumDate = DateTime.MinValue;
		private DateTime m_dtMaximumDate = DateTime.MaxValue;
		private bool m_bTagIsMandatory = false;
		private string m_strRegEx = null;
		private ValidValue[] m_ValidValues;

		#endregion private variables

		#region constructor
		public ValidatorComplexConstraintRule()
		{
		}
		#endregion constructor

		#region constructor
		public ValidatorComplexConstraintRule(XmlElement ruleDescription) : base(ruleDescription)
		{

		}
		#endregion constructor

		#region Override Functions  _______________________________________________________________________________________
		/// <summary>
		/// Tests the constraints of this rule
		/// </summary>
		public override bool Execute(XmlNode node, ErrorCollection errors, RuleSet executingRuleset)
		{
			// This is the error count before the rule runs. The return value compares against it,
			// so errors left by earlier rules in the shared collection are not counted.
			int iNumErrs = errors.Count;
			XmlNodeList taggedNodes = node.SelectNodes(RelativeXPath);

			if(taggedNodes.Count == 0)
			{
				// This branch only runs with zero matches, so the count test holds whenever
				// MinimumTags is above 0. For example, MinimumTags = 1 reports a missing tag even
				// when TagIsMandatory is false.
				if (TagIsMandatory || taggedNodes.Count < MinimumTags)
					errors.Add(GenerateError(node, "A mandatory tag is missing. It can be identified with the xpath of " +
						executingRuleset.XPath + "/" + RelativeXPath));
			}
			else
			{
				// The count checks and the per-node checks are independent. Too many matches still
				// lets every node be checked below.
				if (taggedNodes.Count < MinimumTags)
					errors.Add(GenerateError(node, "There are too few nodes matching this xpath: " + executingRuleset.XPath +
						"/" + RelativeXPath));

				if (taggedNodes.Count > MaximumTags)
					errors.Add(GenerateError(node, "There are too many nodes matching this xpath: " + executingRuleset.XPath +
						"/" + RelativeXPath));
               	
				foreach (XmlNode taggedNode in taggedNodes)
				{
					string strInnerText = taggedNode.InnerText;	

					// Empty text is accepted here. Any other text must pass both parsers. If
					// IsDate is also set, a badly formatted value is reported twice.
					if (IsNullAndIsDate && !(strInnerText == string.Empty))
					{
						try
						{
                            // The text must satisfy both the culture-dependent DateTime.Parse and
                            // ParseExact against s_strFormats. Text that only the lenient parse
                            // accepts still fails.
                            DateTime.Parse(strInnerText);
							IFormatProvider culture = CultureInfo.CurrentCulture;
							DateTime.ParseExact(strInnerText, s_strFormats, culture, DateTimeStyles.NoCurrentDateDefault);
						}
						catch
						{
							errors.Add(GenerateError(node, taggedNode, "The date time is in an invalid format. It can be identified with the xpath of " +
														executingRuleset.XPath + "/" + RelativeXPath));
						}
					}

					if (IsDate)
					{
						try
						{				
							// The bounds use the value from DateTime.Parse. The ParseExact result
							// is discarded and only gates the format. Empty text fails to parse,
							// so IsDate also rejects empty content.
							DateTime dateToCheck = DateTime.Parse(strInnerText);
							IFormatProvider culture = CultureInfo.CurrentCulture;
							DateTime.ParseExact(strInnerText, s_strFormats, culture, DateTimeStyles.NoCurrentDateDefault);

							// Both bounds are inclusive: a date equal to MinimumDate or
							// MaximumDate passes. A format error jumps to the catch and skips both
							// bound checks.
							if (dateToCheck.CompareTo(MinimumDate) < 0)
							{
								errors.Add(GenerateError(node, taggedNode, "The date time is less than the minimum date. It can be identified with the xpath of " +
									executingRuleset.XPath + "/" + RelativeXPath));
							}
							if (dateToCheck.CompareTo(MaximumDate) > 0)
							{
								errors.Add(GenerateError(node, taggedNode, "The date time is greater than the minimum date. It can be identified with the xpath of " +
									executingRuleset.XPath + "/" + RelativeXPath));
							}
						}
						catch
						{
							errors.Add(GenerateError(node, taggedNode, "The date time is in an invalid format. It can be identified with the xpath of " +
														executingRuleset.XPath + "/" + RelativeXPath));
						}
					}

					if (IsInteger)
					{
						bool isInt = true;

						int valueToCheck = 0;
						try
						{
							// Empty text, decimals, and values outside the int range all throw.
							// They produce the "integer expected" error and skip the range checks.
							// Surrounding whitespace and a leading sign are accepted.
							valueToCheck = int.Parse(strInnerText);
						}
						catch
						{
							errors.Add(GenerateError(node, taggedNode, "An integer was expected. The tag wtih the incorrect contents can be identified with the xpath of " +
								executingRuleset.XPath + "/" + RelativeXPath));
							isInt = false;
						}
						
						if (isInt)
						{
							// Both bounds are inclusive.
							if (valueToCheck < MinimumValue)
							{
								errors.Add(GenerateError(node, taggedNode, "The value was below the minimum value. The tag wtih the incorrect contents can be identified with the xpath of " +
									executingRuleset.XPath + "/" + RelativeXPath));
							}

							if (valueToCheck > MaximumValue)
							{
								errors.Add(GenerateError(node, taggedNode, "The value was above the maximum value. The tag wtih the incorrect contents can be identified with the xpath of " +
									executingRuleset.XPath + "/" + RelativeXPath));
							}
						}
					}

					// The length counts every character of InnerText, including whitespace and the
					// text of descendant elements. A MinimumLength of 0 never fails.
					if (strInnerText.Length < MinimumLength)
					{
						errors.Add(GenerateError(node, taggedNode, "The tag value is less than the minimum length. It can be identified with the xpath of " +
							executingRuleset.XPath + "/" + RelativeXPath));
					}

					// A MaximumLength of 0 or less disables the upper length check.
					if ((MaximumLength > 0) && (strInnerText.Length > MaximumLength))
					{
						errors.Add(GenerateError(node, taggedNode, "The tag value is greater than the maximum length. It can be identified with the xpath of " +
							executingRuleset.XPath + "/" + RelativeXPath));
					}

					// This is null when the rule description had no ValidValue elements, and then
					// any content is accepted.
					if (m_ValidValues != null)
					{
						bool found = false;
						foreach (ValidValue vv in m_ValidValues)
						{
							// Case-insensitive entries compare upper-cased copies of both sides
							// using the current culture. Trimming applies only to the document
							// text: " abc " matches "abc" only when TrimForValidValues is set.
							string validValue = vv.CaseSensitive ? vv.Value : vv.Value.ToUpper();
							string actualValue = vv.CaseSensitive ? strInnerText : strInnerText.ToUpper();
							if (TrimForValidValues == true)
								actualValue = actualValue.Trim();

							if (validValue == actualValue)
							{
								found = true;
								break;
							}
						}

						if (!found)
						{
							errors.Add(GenerateError(node, taggedNode, "The value of a tag is not one of the possible valid entries. It can be identified with the xpath of " +
								executingRuleset.XPath + "/" + RelativeXPath));
						}
					}

					if (m_strRegEx != null && m_strRegEx.Length > 0)
					{
						// Match returns the first match anywhere, so comparing it with the whole
						// text makes this a whole-content check. For example, "\d+" on "12a"
						// yields "12" and fails. A failed match yields an empty string, so empty
						// content passes any pattern.
						Regex regex = new Regex(m_strRegEx);
						// Match() does not return exactly what was passed in if the string does not match!
						string matchedString = regex.Match(strInnerText).ToString();
						if (matchedString != strInnerText)
						{
							errors.Add(GenerateError(node, taggedNode, "The value of a tag failed a regex match. It can be identified with the xpath of " +
								executingRuleset.XPath + "/" + RelativeXPath));
						}
					}
				}
			}

			// True only when this rule added at least one error.
			return errors.Count > iNumErrs;
		}
		#endregion Override Functions

		#region Properties  _______________________________________________________________________________________

		/// <summary>
		/// True if the Tag's contents are trimmed before being compared with the valid values
		/// </summary>
		[StreamableRuleProperty()]
		public bool TrimForValidValues
		{
			get{return m_bTrimForValidValues;}
			set{m_bTrimForValidValues = value;}
		}

		/// <summary>
		/// True if date format tests are required whenever the Tag is not empty
		/// </summary>
		[StreamableRuleProperty()]
		public bool IsNullAndIsDate
		{
			get{return m_bIsNullAndIsDate;}
			set{m_bIsNullAndIsDate = value;}
		}

		/// <summary>
		/// True if date tests are required
		/// </summary>
		[StreamableRuleProperty()]
		public bool IsDate
		{
			get{return m_bIsDate;}
			set{m_bIsDate = value;}
		}

		/// <summary>
		/// True if integer tests are required
		/// </summary>
		[StreamableRuleProperty()]
		public bool IsInteger
		{
			get{return m_bIsInteger;}
			set{m_bIsInteger = value;}
		}

		/// <summary>
		/// The minimum length of the Tag's contents.
		/// </summary>
		[StreamableRuleProperty()]
		public int MinimumLength
		{
			get{return m_iMinimumLength;}
			set{m_iMinimumLength = value;}
		}

		/// <summary>
		/// The maximum length of the Tag's contents.
		/// If 0 than no length is tested
		/// </summary>
		[StreamableRuleProperty()]
		public int MaximumLength
		{
			get{return m_iMaximumLength;}
			set{m_iMaximumLength = value;}
		}

		/// <summary>
		/// The minimum tags (matching the XPath) that should exist.
		/// </summary>
		[StreamableRuleProperty()]
		public int MinimumTags
		{
			get{return m_iMinimumTags;}
			set{m_iMinimumTags = value;}
		}

		/// <summary>
		/// The maximum tags (matching the XPath) that should exist.
		/// </summary>
		[StreamableRuleProperty()]
		public int MaximumTags
		{
			get{return m_iMaximumTags;}
			set{m_iMaximumTags = value;}
		}

		/// <summary>
		/// The minimum integer value allowed in the Tag's contents.
		/// </summary>
		[StreamableRuleProperty()]
		public int MinimumValue
		{
			get{return m_iMinimumValue;}
			set{m_iMinimumValue = value;}
		}

		/// <summary>
		/// The maximum integer value allowed in the Tag's contents.
		/// </summary>
		[StreamableRuleProperty()]
		public int MaximumValue
		{
			get{return m_iMaximumValue;}
			set{m_iMaximumValue = value;}
		}

		/// <summary>
		/// The minimum date value allowed in the Tag's contents.
		/// </summary>
		[StreamableRuleProperty()]
		public DateTime MinimumDate
		{
			get{return m_dtMinimumDate;}
			set{m_dtMinimumDate = value;}
		}

		/// <summary>
		/// The maximum date value allowed in the Tag's contents.
		/// </summary>
		[StreamableRuleProperty()]
		public DateTime MaximumDate
		{
			get{return m_dtMaximumDate;}
			set{m_dtMaximumDate = value;}
		}

		/// <summary>
		/// Whether the tag is mandatory
		/// </summary>
		[StreamableRuleProperty()]
		public bool TagIsMandatory
		{
			get{return m_bTagIsMandatory;}
			set{m_bTagIsMandatory = value;}
		}

		/// <summary>
		/// The regular expression the Tag's contents must match.
		/// </summary>
		[StreamableRuleProperty()]
		public string RegEx
		{
			get{return m_strRegEx;}
			set{m_strRegEx = value;}
		}

		#endregion Properties

		#region public functions

		/// <summary>
		/// Loads a Rule Definition from an Xml Element.
		/// </summary>
		public override void LoadFromElement(XmlElement ruleDescription)
		{
            base.LoadFromElement(ruleDescription);

			// This selects only direct child elements named ValidValue.
			XmlNodeList validValues = ruleDescription.SelectNodes("ValidValue");

			// Optional ValidValue elements, each with an optional CaseSensitive attribute, 
			// list the possible values for the contents of the tag
			if (validValues.Count > 0)
			{
				int i = 0;
				m_ValidValues = new ValidValue[validValues.Count]; 
				foreach (XmlNode validValue in validValues)
				{
					bool caseSensitive = false;
					XmlAttribute attr = validValue.Attributes["CaseSensitive"];
					if (attr != null)
					{
						// The attribute is compared case-insensitively, so "true" and "TRUE" both
						// enable it. Any other value, such as "yes", leaves the entry
						// case-insensitive.
						caseSensitive = attr.InnerText.ToUpper() == "TRUE";
					}

					m_ValidValues[i] = new ValidValue(validValue.InnerText, caseSensitive);
					i++;
				}
			}
			else
			{
				// Reset to null so that reloading a description without ValidValue elements drops
				// any list loaded before.
				m_ValidValues = null;
			}
		}
		#endregion Public Functions

		#region private classes
		/// <summary>
		/// The formats that may be passed to the DateTime.ParseExact function to check validity of dates.
		/// </summary>
		private static string[] s_strFormats = new string[]{"s", "yyyy-MM-dd"};	

		/// <summary>
		/// Encapsulates a valid value. Can be case sensitive or case insensitive.
		/// </summary>
		private class ValidValue
		{
			private string m_strValue;
			private bool m_bCaseSensitive = false;

			/// <summary>
			/// The value to test
			/// </summary>
			public string Value 
			{
				get{return m_strValue;}
				set{m_strValue = value;}
			}

			/// <summary>
			/// Whether the comparison should be performed in a case sensitive manner
			/// </summary>
			public bool CaseSensitive
			{
				get{return m_bCaseSensitive;}
				set{m_bCaseSensitive = value;}
			}

			/// <summary>
			/// Constructs a ValidValue
			/// </summary>
			public ValidValue(string val, bool caseSensitive)
			{
				m_strValue = val;
				m_bCaseSensitive = caseSensitive;
			}
		}
		#endregion private classes
	}
}
