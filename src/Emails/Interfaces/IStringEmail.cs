/*
 * Contract that sends one email described by a StringEmailArgs.
 */
namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface IStringEmail
    {
        void SendStringEmail(StringEmailArgs args);
    }
}
