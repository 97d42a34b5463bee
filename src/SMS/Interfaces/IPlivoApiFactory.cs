/*
 * Builds a PlivoApi client from an auth id and an auth token.
 */
using Plivo;

namespace Zalrivel.Sitefinity.Utils.SMS.Interfaces
{
    public interface IPlivoApiFactory
    {
        PlivoApi GetInstance(string authId, string authToken);
    }
}
