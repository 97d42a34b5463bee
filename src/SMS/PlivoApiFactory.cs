/*
 * Builds a new Plivo API client from an auth id and token on every call. Null credentials throw
 * ArgumentNullException, while empty strings pass through.
 */
using System;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;
using Plivo;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class PlivoApiFactory : IPlivoApiFactory
    {
        public PlivoApi GetInstance(string authId, string authToken)
        {
            authId = authId ?? throw new ArgumentNullException(nameof(authId));
            authToken = authToken ?? throw new ArgumentNullException(nameof(authToken));

            return new PlivoApi(authId, authToken);
        }
    }
}
