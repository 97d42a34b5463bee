/*
 * Reads typed values out of posted form data. BuildGenericPostDataFromRequest copies every form
 * field of a request into a dictionary of string arrays. The Get methods take that dictionary and
 * a key and return a bool, int or string, or a list of them, falling back to a default when a
 * value is missing or does not parse. GetComplexObjectList rebuilds objects from indexed field
 * names by reflection. All lookups go through GetArrayValue, so a missing key and a null entry
 * both behave like an empty array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class PostedDataHelper : IPostedDataHelper
    {
        public Dictionary<string, string[]> BuildGenericPostDataFromRequest(HttpRequestBase request)
        {
            request = request ?? throw new ArgumentNullException(nameof(request));

            var postData = new Dictionary<string, string[]>();

            foreach (var key in request.Form.Keys)
            {
                // Values come from request.Unvalidated, so ASP.NET request validation is not
                // applied to them. All values of a repeated field are kept: two checkboxes named
                // "ids" give one key with two entries.
                var value = request.Unvalidated.Form.GetValues(key.ToString());
                postData[key.ToString()] = value;
            }

            return postData;
        }

        public bool GetBool(IDictionary<string, string[]> postedData, string key, bool def = false)
        {
            ValidateArgs(postedData, key);

            // Only the first value is parsed. A missing key gives "", which fails TryParse and
            // returns def; so do "on" and "1", since bool.TryParse accepts only true or false in
            // any letter case.
            if (!bool.TryParse(GetSingleValue(postedData, key), out var b))
            {
                return def;
            }
            return b;
        }

        public IList<bool> GetBoolArray(IDictionary<string, string[]> postedData, string key, bool defElem = false)
        {
            ValidateArgs(postedData, key);

            var strings = GetArrayValue(postedData, key);
            var list = new List<bool>();
            // Each element is parsed on its own, so ["true","x"] with defElem false gives [true,
            // false], and the list length always matches the posted value count.
            foreach (string s in strings)
            {
                bool b = false;
                if (!bool.TryParse(s, out b))
                {
                    b = defElem;
                }
                list.Add(b);
            }
            return list;
        }

        public int GetInt(IDictionary<string, string[]> postedData, string key, int def = 0)
        {
            ValidateArgs(postedData, key);

            // int.TryParse fails on blank text, decimals and values beyond the Int32 range such as
            // "2147483648", and all of these return def.
            if (!int.TryParse(GetSingleValue(postedData, key), out var i))
            {
                return def;
            }

            return i;
        }

        public IList<int> GetIntArray(IDictionary<string, string[]> postedData, string key, int defElem = 0)
        {
            ValidateArgs(postedData, key);

            var strings = GetArrayValue(postedData, key);
            var list = new List<int>();
            foreach (string s in strings)
            {
                int i = 0;
                if (!int.TryParse(s, out i))
                {
                    i = defElem;
                }
                list.Add(i);
            }
            return list;
        }

        public string GetString(IDictionary<string, string[]> postedData, string key, string def = null)
        {
            ValidateArgs(postedData, key);

            string s = GetSingleValue(postedData, key);

            // Blank or whitespace text, including a missing key, counts as absent and yields def.
            if (string.IsNullOrWhiteSpace(s))
            {
                s = def;
            }
            return s;
        }

        public IList<string> GetStringArray(IDictionary<string, string[]> postedData, string key, string defElem = null)
        {
            ValidateArgs(postedData, key);

            var strings = GetArrayValue(postedData, key);
            var list = new List<string>();
            foreach (string s1 in strings)
            {
                string s = "";
                if (string.IsNullOrWhiteSpace(s1))
                {
                    s = defElem;
                }
                else
                {
                    s = s1;
                }
                list.Add(s);
            }
            return list;
        }

        public IList<T> GetComplexObjectList<T>(IDictionary<string, string[]> postedData, string key)
        {
            ValidateArgs(postedData, key);

            // The key + ".index" field lists the indices actually posted, so gaps are allowed: key
            // "Items" with indices ["0","3"] reads fields such as "Items[0].Name" and
            // "Items[3].Name".
            IList<string> indices = GetStringArray(postedData, key + ".index");
            List<T> list = new List<T>();

            foreach (string i in indices)
            {
                T obj = Activator.CreateInstance<T>();
                // DeclaredOnly skips properties inherited from base classes, so only properties
                // declared on T itself are filled.
                foreach (var prop in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    string name = $"{key}[{i}].{prop.Name}";
                    string s = GetString(postedData, name);

                    // A blank field comes back null from GetString and leaves the property at its
                    // initial value.
                    if (s != null)
                    {
                        try
                        {
                            object value = null;
                            // A nullable property is filled through its underlying type.
                            var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                            if (type.IsEnum)
                            {
                                value = Enum.Parse(type, s);
                            }
                            else
                            {
                                // Convert.ChangeType needs an IConvertible target such as int,
                                // decimal, bool or DateTime, and parses with the current culture.
                                value = Convert.ChangeType(s, type);
                            }
                            // A value that fails to convert or set is dropped by the catch below.
                            // That property stays unset, but the object is still added to the
                            // list.
                            prop.SetValue(obj, value);
                        }
                        catch
                        {
                        }
                    }
                }

                list.Add(obj);
            }

            return list;
        }

        private string GetSingleValue(IDictionary<string, string[]> postedData, string key)
        {
            var i = GetArrayValue(postedData, key);
            if (i.Length > 0)
            {
                return i[0];
            }
            return "";
        }

        private string[] GetArrayValue(IDictionary<string, string[]> postedData, string key)
        {
            if (postedData.ContainsKey(key))
            {
                var res = postedData[key];
                if (res != null)
                {
                    return res;
                }
            }
            return new string[0];
        }

        private void ValidateArgs(IDictionary<string, string[]> postedData, string key)
        {
            // Throws ArgumentNullException for a null dictionary and also for a blank key, so each
            // public Get method fails before any lookup.
            postedData = postedData ?? throw new ArgumentNullException(nameof(postedData));

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }
    }
}
