/*
 * Produces a new URL from an existing one plus a dictionary of query data.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IQueryStringBuilder
    {
        string GetNewUrl(string url, IDictionary<string, string> data);
    }
}
