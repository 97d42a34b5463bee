/*
 * Contract exposing SmtpSettings through a single read-only property.
 */
namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface ISmtpSettingsAccessor
    {
        SmtpSettings Settings { get; }
    }
}
