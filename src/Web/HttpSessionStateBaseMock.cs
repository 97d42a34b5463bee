/*
 * In-memory HttpSessionStateBase that overrides only the string indexer and Keys; no other member
 * is overridden.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class HttpSessionStateBaseMock : HttpSessionStateBase
    {
        private readonly NameValueCollection _keyCollection = new NameValueCollection();
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public override NameObjectCollectionBase.KeysCollection Keys => _keyCollection.Keys;

        public override object this[string name]
        {
            get
            {
                object o = null;
                // Reading an unknown name returns null instead of throwing.
                if (_objects.ContainsKey(name)) o = _objects[name];
                return o;
            }
            set
            {
                _objects[name] = value;
                // The name is recorded in a separate collection only so that Keys can list it; the
                // value itself lives in the dictionary.
                _keyCollection[name] = null;
            }
        }
    }
}
