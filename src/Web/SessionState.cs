/*
 * Typed get and set over the current request's session, keyed by non-blank strings.
 */
using System;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class SessionState : ISessionState
    {
        private readonly HttpContextBase _context;

        public SessionState(HttpContextBase context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public T Get<T>(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // A missing key or a stored null returns default(T), such as 0 for int; a stored value
            // of another type makes the cast throw InvalidCastException.
            var obj = _context.Session[key];
            if (obj == null)
            {
                return default(T);
            }
            return (T)obj;
        }

        public void Set<T>(string key, T obj)
        {
            // Blank keys are rejected on set as on get, so every stored entry has a usable key.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            _context.Session[key] = obj;
        }
    }
}
