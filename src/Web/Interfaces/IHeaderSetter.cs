/*
 * Applies a dictionary of header names and values to an outgoing WebRequest.
 */
using System.Collections.Generic;
using System.Net;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IHeaderSetter
    {
        void SetHeader(WebRequest request, IDictionary<string, string> headers);
    }
}
