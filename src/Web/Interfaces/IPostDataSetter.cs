/*
 * Puts a dictionary of post data onto an outgoing WebRequest.
 */
using System.Collections.Generic;
using System.Net;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IPostDataSetter
    {
        void SetPostData(WebRequest request, IDictionary<string, string> data);
    }
}
