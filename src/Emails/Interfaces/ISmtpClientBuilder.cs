/*
 * Contract returning an SmtpClient; the optional SmtpSettings argument defaults to null.
 */
using System.Net.Mail;

namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface ISmtpClientBuilder
    {
        SmtpClient GetClient(SmtpSettings smtpSettingsOverride = null);
    }
}
