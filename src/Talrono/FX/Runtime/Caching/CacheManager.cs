using System.Runtime.Caching;

namespace Talrono.FX.Runtime.Caching
{
	/// <summary>
	/// Gives the cache that serves an owner object.
	/// </summary>
	public static class CacheManager
	{
		/// <summary>
		/// Returns the process-wide memory cache for any owner, or null when there is no owner.
		/// </summary>
		public static ObjectCache GetCache(object owner)
		{
			if (owner == null)
				return null;
			return MemoryCache.Default;
		}
	}
}
