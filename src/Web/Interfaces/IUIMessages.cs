/*
 * Holds success and error messages for the UI; peek defaults to false on reads.
 */
namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IUIMessages
    {
        string GetSuccess(bool peek = false);

        string GetError(bool peek = false);

        void SetSuccess(string message);

        void SetError(string message);
    }
}
