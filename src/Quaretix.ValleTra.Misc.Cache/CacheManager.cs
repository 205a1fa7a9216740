using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Quaretix.ValleTra.Misc.Cache
{
	// In-memory cache of objects keyed by type, key and five ids, each with an absolute expiry time.
	// An expired item is not returned and is removed.
	public class CacheManager
	{
		private class CacheItem
		{
			public object Value;
			public ItemExpiration Expiration;
		}

		// expired items that nobody asks for again are swept out after this many additions
		private const int SWEEP_INTERVAL = 256;

		private readonly ConcurrentDictionary<string, CacheItem> _Items = new ConcurrentDictionary<string, CacheItem>();
		private int _AddCount = 0;

		public CacheManager()
		{
		}

		public object Get(string type, string key)
		{
			return Get(type, key, 0, 0, 0, 0, 0);
		}

		public object Get(string type, string key, int id1, int id2, int id3, int id4, int id5)
		{
			string itemKey = MakeKey(type, key, id1, id2, id3, id4, id5);
			CacheItem item;
			if (!_Items.TryGetValue(itemKey, out item))
				return null;
			if (item.Expiration.IsExpired(DateTime.Now))
			{
				// remove only this expired entry, not one added meanwhile
				_Items.TryRemove(new KeyValuePair<string, CacheItem>(itemKey, item));
				return null;
			}
			return item.Value;
		}

		public void Add(string type, string key, object value, DateTime expires)
		{
			Add(type, key, value, 0, 0, 0, 0, 0, 0, expires);
		}

		// priority is accepted for the callers; the cache has no size limit, so nothing is evicted by it
		public void Add(string type, string key, object value, int id1, int id2, int id3, int id4, int id5, int priority, DateTime expires)
		{
			CacheItem item = new CacheItem();
			item.Value = value;
			item.Expiration = new ItemExpiration(expires);
			_Items[MakeKey(type, key, id1, id2, id3, id4, id5)] = item;

			if (Interlocked.Increment(ref _AddCount) % SWEEP_INTERVAL == 0)
				RemoveExpired();
		}

		private void RemoveExpired()
		{
			DateTime now = DateTime.Now;
			foreach (KeyValuePair<string, CacheItem> pair in _Items)
			{
				if (pair.Value.Expiration.IsExpired(now))
					_Items.TryRemove(pair);
			}
		}

		private static string MakeKey(string type, string key, int id1, int id2, int id3, int id4, int id5)
		{
			// '\u001f' cannot be confused with text in a type or key
			return string.Join("\u001f", type, key, id1, id2, id3, id4, id5);
		}
	}
}
