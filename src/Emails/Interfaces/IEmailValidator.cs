/*
 * Contract that answers whether an email address string counts as valid.
 */
namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface IEmailValidator
    {
        bool GetIsValid(string email);
    }
}
