/*
 * Sends a text; RequiresDomain tells callers whether a carrierDomain must be supplied.
 */
namespace Zalrivel.Sitefinity.Utils.SMS.Interfaces
{
    public interface ITextSender
    {
        bool RequiresDomain { get; }
        void SendText(string phone, string carrierDomain, string content);
    }
}
