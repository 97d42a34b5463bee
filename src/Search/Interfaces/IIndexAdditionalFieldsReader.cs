/*
 * Reads a list of SpecialField entries from a publishing IPipe.
 */
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IIndexAdditionalFieldsReader
    {
        IList<SpecialField> ReadFromPipe(IPipe pipe);
    }
}
