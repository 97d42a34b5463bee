/*
 * Creates the ITextSender to use, so callers do not choose the concrete sender.
 */
namespace Zalrivel.Sitefinity.Utils.SMS.Interfaces
{
    public interface ITextSenderFactory
    {
        ITextSender CreateTextSender();
    }
}
