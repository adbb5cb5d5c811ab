using System;
using System.Xml;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// This exception should be thrown from the fromXmlDocument method in the Validator class when it finds a
	/// rule description that does not have a parent xpath specified.
	/// </summary>
	public class MissingParentXPath : System.Exception
	{
		XmlElement m_xmlRule = null;
		public XmlElement Rule
		{
			get {return m_xmlRule;}
		}

		/// <summary>
		/// Holds the rule element that lacked a ParentXpath attribute, so the caller can report
		/// which rule description was rejected.
		/// </summary>
		public MissingParentXPath(XmlElement rule)
		{
			m_xmlRule = rule;
		}
	}
}
