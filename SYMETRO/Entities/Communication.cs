/*
 * Bundles a telephone collection and an e-mail collection built for the same information domain.
 * Change checks, flag clearing, XML output and read-only marking all go to both collections.
 */
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
	public class Communication : ICommunication
	{
		private TelephoneCollection phones;
		private EMailCollection emails;
		private InformationDomainEnum infoDomain;
		public TelephoneCollection Phones{ get { return this.phones; }}
		public EMailCollection Emails{ get { return this.emails; }}
		public InformationDomainEnum InfoDomain { get { return this.infoDomain; }}
		public Communication(InformationDomainEnum domain)
		{
			this.infoDomain = domain;
			emails = new EMailCollection(domain);
			phones = new TelephoneCollection(domain);
		}
		public  Communication(InformationDomainEnum domain, DataTable emailData, DataTable phoneData)
		{
			this.infoDomain = domain;
			emails = new EMailCollection(domain, emailData);
			phones = new TelephoneCollection(phoneData, domain);
		}

		/// <summary>
		/// True when either collection reports a change or has the Updated state. The || chain
		/// skips the remaining checks once one of them is true.
		/// </summary>
		public bool Changed()
		{
			bool result = false;
			result = result || emails.Changed();
			result = result || emails.State == EMailState.Updated;
			result = result || phones.Changed();
			result = result || phones.State == TelephoneState.Updated;
			return result;
		}

		public void ClearChangeFlags()
		{
			this.emails.ClearChangeFlag();
			this.phones.ClearChangeFlag();
		}

		public string ToXml()
		{
			XmlDocument result = new XmlDocument();
			XmlElement communicationElement = result.CreateElement("Communication");
			result.AppendChild(communicationElement);
			// Phones come before e-mails inside the single Communication root element.
			communicationElement.AppendChild(phones.ToXml(result));
			communicationElement.AppendChild(emails.ToXml(result));
			return result.OuterXml;
		}

		/// <summary>
		/// Marks both collections read-only and then each item in them, phones first.
		/// </summary>
		public void SetReadOnly()
		{
			phones.ReadOnly = true;
			emails.ReadOnly = true;
			for(int i = 0; i < phones.Value.Count; ++i)
			{
				phones.Item(i).SetReadOnly();
			}
			for(int i = 0; i < emails.Value.Count; ++i)
			{
				emails.Item(i).SetReadOnly();
			}
		}
	}
}
