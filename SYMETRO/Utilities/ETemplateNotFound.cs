/*
 * Exception reporting that a named template was missing, with the name quoted in its message.
 */
using System;

namespace SYMETRO.Utilities
{
	public class ETemplateNotFound : Exception
	{
		string m_strTemplate = String.Empty;

		public ETemplateNotFound(string strTemplate)
		{
			m_strTemplate = strTemplate;
		}

		public override string Message
		{
			get
			{
				return "Template '"+m_strTemplate+"' not found.";
			}
		}
	}
}
