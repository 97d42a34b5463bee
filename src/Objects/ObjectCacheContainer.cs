/*
 * Keyed object store whose keys are trimmed and must not be blank. AddItem refuses a key already
 * present, GetItem returns null for a missing key, and AddAndGet reads first and creates the item
 * only when nothing is found.
 */
using System;
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class ObjectCacheContainer: IObjectCacheContainer
	{
		private readonly IDictionary<string, object> _items = new Dictionary<string, object>();

		public ObjectCacheContainer()
		{
		}

		/// <summary>
		/// Uses the given dictionary itself rather than a copy, so the caller can pre-fill it or
		/// share it.
		/// </summary>
		public ObjectCacheContainer(IDictionary<string, object> items)
		{
			_items = items;
		}

		public void AddItem(string key, object item)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				throw new ArgumentException("Invalid key");
			}

			key = key.Trim();

			if (_items.ContainsKey(key))
			{
				throw new InvalidOperationException(key + " is already added.");
			}

			_items[key] = item;
		}

		public object AddAndGet(string key, Func<object> createItem)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				throw new ArgumentException("Invalid key");
			}

			// Trimming before every lookup and insert makes ' a ' and 'a' the same entry.
			key = key.Trim();
			object item = GetItem(key);

			if (item == null)
			{
				item = createItem();
				AddItem(key, item);
			}

			return item;
		}

		public object GetItem(string key)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				throw new ArgumentException("Invalid key");
			}

			key = key.Trim();

			if (!_items.ContainsKey(key))
			{
				return null;
			}

			return _items[key];
		}
	}
}
