/*
 * Declares the mail settings and send method of an email process; AbstractSYMETROEmailProcess
 * implements it, filling a System.Web.Mail message from these properties in SendEmail.
 */
using System.Web.Mail;


namespace SYMETROEmail
{
    interface ISIMSEmailProcess
    {

        string EmailServer
        {
            get;
            set;
        }

        string EmailSubject
        {
            get;
            set;
        }

        string EmailAddressTo
        {
            get;
            set;
        }

        string EmailAddressFrom
        {
            get;
            set;
        }

        string EmailBody
        {
            get;
            set;
        }

        string EmailAttachmentPath
        {
            get;
            set;
        }

        void SendEmail(MailMessage oMail);
    }
}
