/*
 * Keeps one pending success message and one error message in session state under fixed keys, so a
 * message set during one request can be read on a later one. Reading consumes the message unless
 * peek is true.
 */
using System;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class SessionUIMessages : IUIMessages
    {
        public const string SuccessKey = "Zalrivel.Sitefinity.Utils.Web.SessionUIMessages.Success";
        public const string ErrorKey = "Zalrivel.Sitefinity.Utils.Web.SessionUIMessages.Error";

        private readonly ISessionState _session;

        public SessionUIMessages(ISessionState session)
        {
            _session = session ?? throw new ArgumentNullException(nameof(session));
        }

        public string GetError(bool peek = false)
        {
            return GetMessage(ErrorKey, peek);
        }

        public string GetSuccess(bool peek = false)
        {
            return GetMessage(SuccessKey, peek);
        }

        public void SetError(string message)
        {
            _session.Set(ErrorKey, message);
        }

        public void SetSuccess(string message)
        {
            _session.Set(SuccessKey, message);
        }

        private string GetMessage(string key, bool peek)
        {
            var value = _session.Get<string>(key);
            if (!peek)
            {
                // Consuming writes "" rather than removing the entry. After SetError("Failed"),
                // the first read returns "Failed" and a second returns "", while a message never
                // set returns null.
                _session.Set(key, "");
            }
            return value;
        }
    }
}
