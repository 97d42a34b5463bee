/*
 * Contract for sending text content to a phone through a carrier.
 */
namespace Zalrivel.Utils.Web.Interfaces
{
    public interface ITextSender
    {
        void SendText(string phone, string carrierDomain, string content);
    }
}
