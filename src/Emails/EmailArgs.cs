/*
 * Carries everything one outgoing message needs. The constructor gives every list an empty
 * instance and makes HTML the default body type, so callers can add recipients and attachments
 * straight away.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class EmailArgs
    {
        public IList<string> ToAddresses { get; set; }
        public IList<string> CC { get; set; }
        public IList<string> BCC { get; set; }
        public string FromAddress { get; set; }
        public string FromName { get; set; }
        public string Subject { get; set; }
        public string ReplyTo { get; set; }
        public bool IsHtml { get; set; }
        public SmtpSettings SmtpSettingsOverride { get; set; }
        public IList<Attachment> Attachments { get; set; }

        public EmailArgs()
        {
            ToAddresses = new List<string>();
            CC = new List<string>();
            BCC = new List<string>();
            IsHtml = true;
            Attachments = new List<Attachment>();
        }

        public void AddAttachment(string fileName, byte[] bytes)
        {
            // Wraps the bytes in a memory stream named fileName. EmailBase.Send later adds this
            // same Attachment object to the message.
            var attachment = new Attachment(new System.IO.MemoryStream(bytes), fileName);
            Attachments.Add(attachment);
        }
    }
}
