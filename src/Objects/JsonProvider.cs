/*
 * Wraps Json.NET behind IJsonProvider: typed decoding, decoding into the shape of an example
 * anonymous object, and encoding with the default serializer settings.
 */
using Newtonsoft.Json;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class JsonProvider : Interfaces.IJsonProvider
	{
		public TClass Decode<TClass>(string json)
		{   
			return JsonConvert.DeserializeObject<TClass>(json);
		}

		public T DecodeAnonymous<T>(string json, T definition)
		{
			return JsonConvert.DeserializeAnonymousType<T>(json, definition);
		}

		public string Encode(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
