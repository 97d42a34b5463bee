/*
 * Base class giving subclasses a key-based cache of objects: the first request for a key builds
 * and stores the instance, and later requests return that same object.
 */
using System;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public abstract class CachedInstanceContainer
	{
		private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

		protected T GetInstance<T>(string key)
			where T : new()
		{
			return GetInstance<T>(key, () => new T());
		}

		/// <summary>
		/// The factory runs only on a cache miss.
		/// </summary>
		protected T GetInstance<T>(string key, Func<object> getInstance)
		{
			if (_cache.ContainsKey(key))
			{
				// A value cached under the same key as another type makes this cast throw
				// InvalidCastException.
				return (T)_cache[key];
			}

			var instance = (T)getInstance();

			_cache.Add(key, instance);
			return instance;
		}
	}
}
