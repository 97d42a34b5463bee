/*
 * Produces Guid values through GetSequential, which takes no inputs.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IGuidUtils
    {
        Guid GetSequential();
    }
}
