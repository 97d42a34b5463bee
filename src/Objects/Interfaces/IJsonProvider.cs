/*
 * Converts between JSON text and objects; DecodeAnonymous takes a sample value so that T can be
 * inferred for anonymous types.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IJsonProvider
    {
        TClass Decode<TClass>(string json);
        T DecodeAnonymous<T>(string json, T definition);
        string Encode(object obj);
    }
}
