using System;

namespace Quaretix.ValleTra.Misc.Cache
{
	// Absolute expiry time of a cached item
	public class ItemExpiration
	{
		public DateTime Expires { get; private set; }

		public ItemExpiration(DateTime expires)
		{
			Expires = expires;
		}

		public bool IsExpired(DateTime now)
		{
			return now >= Expires;
		}
	}
}
