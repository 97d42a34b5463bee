/*
 * Reads posted form data in two steps. BuildGenericPostDataFromRequest first gathers the request
 * into a dictionary of keys to string arrays, the exact type every getter takes. The typed getters
 * then pull ints, strings, bools, arrays of these, or lists of T from it.
 */
using System.Collections.Generic;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IPostedDataHelper
    {
        Dictionary<string, string[]> BuildGenericPostDataFromRequest(HttpRequestBase request);

        /// <summary>
        /// Scalar getters take a def and array getters a defElem, defaulting to 0, null or false.
        /// </summary>
        int GetInt(IDictionary<string, string[]> postedData, string key, int def = 0);

        string GetString(IDictionary<string, string[]> postedData, string key, string def = null);

        bool GetBool(IDictionary<string, string[]> postedData, string key, bool def = false);

        IList<int> GetIntArray(IDictionary<string, string[]> postedData, string key, int defElem = 0);

        IList<string> GetStringArray(IDictionary<string, string[]> postedData, string key, string defElem = null);

        IList<bool> GetBoolArray(IDictionary<string, string[]> postedData, string key, bool defElem = false);

        IList<T> GetComplexObjectList<T>(IDictionary<string, string[]> postedData, string key);
    }
}
