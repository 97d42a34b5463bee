/*
 * Contract sending an email from TemplateEmailArgs; the model defaults to null.
 */
namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface ITemplateEmail
    {
        void SendTemplateEmail(TemplateEmailArgs args, object model = null);
    }
}
