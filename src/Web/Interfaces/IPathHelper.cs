/*
 * Works with the current request URL and with return URLs. It tests whether a path is relative,
 * builds absolute and relative forms, and encodes or decodes a return URL.
 */
namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IPathHelper
    {
        bool IsRelativeUrl(string path);

        string GetRelativeUrl();

        string GetProtocolAndDomain();

        string GetCurrentUrl();

        string GetCurrentUrlWithoutQueryString();

        string GenerateReturnUrl(string url);

        string DecodeReturnUrl(string encodedUrl, string def = "/");

        string GetQueryString(params string[] exclude);

        string ToAbsolute(string url);
    }
}
