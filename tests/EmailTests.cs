/*
 * Tests the SYMETROEmail senders against one SmtpServer fixture by sending through three entry
 * points and then finding the received raw message by recipient. The entry points are an XML
 * string of mail elements, properties followed by SendEmail, and a positional name/value list
 * given to AbstractSysNetEmailProcess. Each test then checks the subject, body, copy recipient or
 * attachment name in the message it finds.
 */
using System;
using System.Collections;
using System.IO;
using SYMETROEmail;
using Xunit;

namespace SYMETRO.Tests
{
    public class EmailTests : IClassFixture<SmtpServer>
    {
        /// <summary>
        /// xUnit shares this one fixture across every test in the class, so Received() can hold
        /// mail from the other tests. Lookups therefore go by a recipient that each test keeps
        /// distinct.
        /// </summary>
        readonly SmtpServer smtp;
        public EmailTests(SmtpServer smtp) { this.smtp = smtp; }

        /// <summary>
        /// Subclass that only exposes the inherited AssignValuesToVariablesAndSendMail; its "end"
        /// argument matches the last entry of both lists the test passes.
        /// </summary>
        class AuthenticatedMail : AbstractSysNetEmailProcess
        {
            public void Send(ArrayList names, ArrayList values) { AssignValuesToVariablesAndSendMail(names, values, "end"); }
        }

        /// <summary>
        /// Returns the first received message whose raw text contains the recipient as a plain
        /// substring, and fails the test when none does.
        /// </summary>
        string MailTo(string recipient)
        {
            foreach (string mail in smtp.Received())
                if (mail.Contains(recipient)) return mail;
            throw new Xunit.Sdk.XunitException("no mail reached " + recipient);
        }

        [Fact]
        public void SendsEachMailThatAnXmlStringDescribes()
        {
            string attachment = Path.GetTempFileName();
            File.WriteAllText(attachment, "termly statement");
            // The first mail element spells EmailTo with capitals and follows an XML comment. The
            // second element has no server or body but names the temp file as its attachment,
            // whose file name must then appear in the received text.
            new GenericSYMETROEmailProcess().ReadXMLStringAndSendMail(
                "<mails><!-- fees --><mail EmailTo='bursar@school.test' emailfrom='fees@school.test' emailsubject='Fees due' emailbody='Please pay' emailserver='127.0.0.1'/>" +
                "<mail emailto='head@school.test' emailcc='office@school.test' emailsubject='Statement' emailattachmentpath='" + attachment + "'/></mails>");

            string first = MailTo("bursar@school.test");
            Assert.Contains("Subject: Fees due", first);
            Assert.Contains("Please pay", first);
            string second = MailTo("head@school.test");
            Assert.Contains("office@school.test", second);
            Assert.Contains(Path.GetFileName(attachment), second);
        }

        [Fact]
        public void SendsOneMailSetThroughProperties()
        {
            var mail = new GenericSYMETROEmailProcess
            {
                EmailServer = "127.0.0.1", EmailAddressTo = "parent@school.test", EmailAddressFrom = "office@school.test",
                EmailAddressBCC = "archive@school.test", EmailSubject = "Dinner money", EmailBody = "Balance low"
            };
            // The MailMessage passed in is empty; the assertions below show that subject and body
            // still arrive from the properties set above.
            mail.SendEmail(new System.Web.Mail.MailMessage());

            string received = MailTo("parent@school.test");
            Assert.Contains("Subject: Dinner money", received);
            Assert.Contains("Balance low", received);
        }

        [Fact]
        public void SendsThroughSystemNetMailWithThePortFromItsTags()
        {
            // Names and values pair by position, and both lists end with "end". The port value is
            // the fixture's own port, turned into text.
            new AuthenticatedMail().Send(
                new ArrayList { "emailto", "emailfrom", "emailsubject", "emailbody", "emailserver", "emailportnumber", "emailserverusername", "emailserverpwd", "end" },
                new ArrayList { "payer@school.test", "fees@school.test", "Bill", "Amount due", "127.0.0.1", SmtpServer.Port.ToString(), "fees", "secret", "end" });

            string received = MailTo("payer@school.test");
            Assert.Contains("Subject: Bill", received);
            Assert.Contains("Amount due", received);
        }
    }
}
