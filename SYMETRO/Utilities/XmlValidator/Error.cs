using System.Xml;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Encapsulates information for generating a valid xml string to describe errors.
	/// </summary>
	public class Error
	{
		#region  Private Members
		private Rule m_BrokenRule;
		private XmlNode m_ParentNode;
		private string m_strMessage;
		private Validator.enumSeverity m_enumSeverity;
		private XmlNode m_FailedNode;
		#endregion  Private Members

		#region constructors
		/// <summary>
		/// Constructor Function
		/// </summary>
		public Error(Rule brokenRule, XmlNode parentNode)
		{
			// Message and severity are copied from the rule when the error is created. Changing
			// the rule later does not alter existing errors.
			m_BrokenRule = brokenRule;
			m_ParentNode = parentNode;
			m_strMessage = brokenRule.Message;
			m_enumSeverity = brokenRule.Severity;
		}
		/// <summary>
		/// Constructor Function
		/// </summary>
		public Error(Rule brokenRule, XmlNode parentNode, string strMessage) : this(brokenRule, parentNode)
		{
			// This replaces the rule's message set by the chained constructor. The severity stays
			// the rule's.
			Message = strMessage;
			m_enumSeverity = brokenRule.Severity;
		}
		/// <summary>
		/// Constructor Function
		/// </summary>
		public Error(Rule brokenRule, XmlNode parentNode, XmlNode failedNode)
		{
			// Only the constructors taking failedNode set FailedNode. The others leave it null.
			m_BrokenRule = brokenRule;
			m_ParentNode = parentNode;
			m_FailedNode = failedNode;
			m_strMessage = m_BrokenRule.Message;
			m_enumSeverity = m_BrokenRule.Severity;
		}
		/// <summary>
		/// Constructor Function
		/// </summary>
		public Error(Rule brokenRule, XmlNode parentNode, XmlNode failedNode, string strMessage) : this(brokenRule, parentNode, failedNode)
		{
			Message = strMessage;
			m_enumSeverity = m_BrokenRule.Severity;
		}
		#endregion constructors
    
		#region Properties
		//*******************	Store of Properties ****************************  

		/// <summary>
		/// Represents the Rule whose constraint was broken when validating the parent node representing this error
		/// </summary>
		public Rule BrokenRule
		{
			get{return m_BrokenRule;}
			set{m_BrokenRule = value;}
		}

		
		/// <summary>
		/// The parent node containing the child that failed validation
		/// </summary>
		public XmlNode ParentNode
		{
			get{return m_ParentNode;}
			set{m_ParentNode = value;}
		}
		
		/// <summary>
		/// Contains the problem message.
		/// </summary>
		public string Message
		{
			get{return m_strMessage;}
			set{m_strMessage = value;}
		}

		/// <summary>
		/// See the Comments for the Seveirty property of IRule
		/// </summary>
		public Validator.enumSeverity Severity
		{
			get{return m_enumSeverity;}
			set{m_enumSeverity = value;}
		}

		/// <summary>
		/// Returns the node that caused the rule to fail
		/// </summary>
		public XmlNode FailedNode
		{
			get{return m_FailedNode;}
			set{m_FailedNode = value;}
		}
		#endregion Properties

		#region virtual methods

		/// <summary>
		/// Returns the Error as an XmlElement
		/// </summary>
		public virtual XmlElement ToXml(XmlDocument xmlDoc)
		{
			// Only the message and severity are written. The rule, parent node and failed node are
			// not. The element is created in xmlDoc but not appended, so the caller must place it.
			XmlElement ret = xmlDoc.CreateElement("error");

			XmlElement message = xmlDoc.CreateElement("message");
			message.InnerText = Message;
			ret.AppendChild(message);

			XmlElement severity = xmlDoc.CreateElement("severity");
			severity.InnerText = Severity.ToString();
			ret.AppendChild(severity);
			
			return ret;
		}
		#endregion virtual methods
	}
}
