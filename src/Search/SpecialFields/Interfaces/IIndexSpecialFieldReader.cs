/*
 * Handles one kind of special index field, identified by its Suffix. It tests a field name, maps
 * it to its real name, reads its value from a data item, and reports the index data type and a
 * default value.
 */
using System;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces
{
    public interface IIndexSpecialFieldReader
    {
        string Suffix { get; }
        Type IndexDataType { get; }
        bool IsType(string field);
        string GetRealName(string field);
        object GetValue(string field, WrapperObject wrapperObject, object dataItem);
        object GetDefault();
    }
}
