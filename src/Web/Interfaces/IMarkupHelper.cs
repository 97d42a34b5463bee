/*
 * Contract for reducing an HTML string to text without markup.
 */
namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IMarkupHelper
    {
        string StripHtml(string html);
    }

}
