/*
 * Maps a special field from a data item onto a publishing WrapperObject, and supplies a default
 * value for a named field.
 */
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces
{
    public interface IIndexSpecialFieldLoader
    {
        void MapField(string field, WrapperObject wrapperObject, object dataItem);
        object GetDefault(string field);
    }
}
