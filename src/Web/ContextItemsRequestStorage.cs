/*
 * Stores and reads values in the given HTTP context's Items collection, so they last only for that
 * request.
 */
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class ContextItemsRequestStorage : IRequestStorage
    {
        private readonly HttpContext _context;

        public ContextItemsRequestStorage(HttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            _context = context;
        }

        public T Get<T>(string key)
        {
            var obj = _context.Items[key];

            // A missing key or stored null yields default(T); a stored value of another type makes
            // the cast throw.
            if (obj == null)
                return default(T);

            return (T)obj;
        }

        public void Set<T>(string key, T obj)
        {
            _context.Items[key] = obj;
        }
    }
}
