/*
 * Plain holder for SMTP connection values, plus the sender address used when a message has none.
 */
namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class SmtpSettings
    {
        public bool EnableSSL { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DefaultSenderEmailAddress { get; set; }
    }
}
