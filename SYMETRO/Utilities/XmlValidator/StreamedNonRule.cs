using System;
using System.Xml;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// The exception that is thrown when one of the streamed rules is not valid.
	/// </summary>
	public class StreamedNonRule : Exception
	{
		XmlElement m_xmlRule;
		public XmlElement Rule
		{
			get { return m_xmlRule; }
		}
		/// <summary>
		/// Thrown when a rule element names a type that cannot be loaded or does not derive from
		/// Rule; the element is kept for reporting.
		/// </summary>
		public StreamedNonRule(XmlElement rule)
		{
			m_xmlRule = rule;
		}
	}
}
