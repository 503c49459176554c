using System.Collections.Generic;

namespace Shared.WebApi.Cache
{
	/// <summary>
	/// Process-wide store of service replies kept between screens; cleared when the device is
	/// activated again.
	/// </summary>
	public static class ServiceCacheContainer
	{
		private static readonly Dictionary<string, object> collection = new Dictionary<string, object>();

		public static void Clear()
		{
			lock (collection)
			{
				collection.Clear();
			}
		}
	}
}
