/*
 * Builds and sends mail through System.Web.Mail from a flat list of tag name/value pairs.
 * AssignValuesToVariablesAndSendMail walks the pairs and stores each recognised tag in a private
 * field. On each separator tag it hands a new MailMessage to SendEmail, which copies the fields
 * into it and sends it with SmtpMail. The fields are never cleared between messages, so a value
 * set for one message carries over to every later message until a tag overwrites it. The public
 * properties read and write the same fields.
 */
using System;
using System.Collections;
using System.Web.Mail;


namespace SYMETROEmail
{
    public abstract class AbstractSYMETROEmailProcess : ISIMSEmailProcess
    {
        #region Declarations etc.
        /// <summary>
        /// SendEmail splits EmailAttachmentPath on this character, so "a.pdf;b.txt" becomes two
        /// attachments.
        /// </summary>
        private const string attachmentSeperator = ";";
        private string emailAddressTo=string.Empty;
        private string emailAddressFrom=string.Empty;
        private string emailBody=string.Empty;
        private string emailAttachmentPath = string.Empty;
        private string emailAddressBCC=string.Empty;
        private string emailAddressCC = string.Empty;
        private string emailSubject=string.Empty;
        private string emailServer=string.Empty;


        /// <summary>
        /// Pairs are matched by index, so tagValues must hold at least as many items as tagNames.
        /// Names are lower-cased before matching, so "EmailTo" and "emailto" set the same field. A
        /// name that matches no case and is not the separator is ignored.
        /// </summary>
        protected void AssignValuesToVariablesAndSendMail(ArrayList tagNames, ArrayList tagValues, string nodeSeperator)
        {
            for (int loop = 0; loop < tagNames.Count;loop ++ )
            {
                switch(tagNames[loop].ToString().ToLower())
                {
                    case "emailto":
                        this.emailAddressTo = tagValues[loop].ToString();
                        // continue ends this loop pass, so a recognised tag never reaches the
                        // separator check below.
                        continue;
                    case "emailbcc":
                        this.emailAddressBCC = tagValues[loop].ToString();
                        continue;
                    case "emailcc":
                        this.emailAddressCC = tagValues[loop].ToString();
                        continue;
                    case "emailsubject":
                        this.emailSubject = tagValues[loop].ToString();
                        continue;
                    case "emailattachmentpath":
                        this.emailAttachmentPath = tagValues[loop].ToString();
                        continue;
                    case "emailbody":
                        this.emailBody = tagValues[loop].ToString();
                        continue;
                    case "emailserver":
                        this.emailServer = tagValues[loop].ToString();
                        continue;
                    case "emailfrom":
                        this.emailAddressFrom = tagValues[loop].ToString();
                        continue;
                }

                // A separator closes one message and sends the fields as they stand now. For
                // example, the names [emailTo, emailSubject, separator] send one mail to that
                // address with that subject.
                if (tagNames[loop].ToString().ToLower() == nodeSeperator.ToLower())  
                {
                    MailMessage oMail = new MailMessage();

                    this.SendEmail(oMail);
                }
            }
        }

        public string EmailServer
        {
            get{return this.emailServer;}
            set{this.emailServer=value;}
        }

        public string EmailAddressTo
        {
            get { return this.emailAddressTo; }
            set { this.emailAddressTo = value; }
        }
        public string EmailSubject
        {
            get { return this.emailSubject; }
            set { this.emailSubject = value; }
        }

        public string EmailAddressCC
        {
            get { return this.emailAddressCC; }
            set { this.emailAddressCC = value; }
        }

        public string EmailAddressBCC
        {
            get { return this.emailAddressBCC; }
            set { this.emailAddressBCC = value; }
        }

        public string EmailAttachmentPath
        {
            get { return this.emailAttachmentPath; }
            set { this.emailAttachmentPath = value; }
        }

        public string EmailAddressFrom
        {
            get { return this.emailAddressFrom; }
            set { this.emailAddressFrom = value; }
        }
        public string EmailBody
        {
            get { return this.emailBody; } 
            set { this.emailBody = value;}
        }

       
        #endregion

       /// <summary>
        /// Send the email
       /// </summary>
       /// <param name="oMail">The message to fill in and send.</param>
       public virtual void SendEmail(MailMessage oMail)
        {
            try
            {
                // To and From are copied even when empty; the other parts are set only when they
                // have content.
                oMail.To = emailAddressTo;
                oMail.From = emailAddressFrom;

                if (emailSubject.Trim().Length > 0)
                {
                    oMail.Subject = emailSubject;
                }
                //account for the possibility of multiple attachments  
                if (emailAttachmentPath.Trim().Length > 0)
                {
                    string[] attachments= emailAttachmentPath.Split (AbstractSYMETROEmailProcess.attachmentSeperator.ToCharArray());
                    MailAttachment attachment;

                    foreach(string oneAttachment in attachments)
                    {
                        attachment = new MailAttachment(oneAttachment);
                        oMail.Attachments.Add(attachment);
                    }
                }

                if (emailAddressBCC.Trim().Length > 0)
                {
                    oMail.Bcc = emailAddressBCC;
                }

                if (emailAddressCC.Trim().Length > 0)
                {
                    oMail.Cc = emailAddressCC;
                }

                // Unlike the subject, the body is not trimmed before the check, so a body of only
                // spaces is still set.
                if (emailBody.Length > 0)
                {
                    oMail.Body = emailBody;
                }

                if (emailServer.Trim().Length > 0)
                {
                    // SmtpMail.SmtpServer is static, so a server set here stays in effect for
                    // later sends that name none.
                    SmtpMail.SmtpServer = emailServer;
                }

                SmtpMail.Send(oMail);
            }
            catch (Exception ee)
            {
                throw ee; 
            }
        } 
    }
}
