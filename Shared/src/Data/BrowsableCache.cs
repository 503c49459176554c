/*
 * Cache of BrowsableItems that shares the Cache<BrowsableItems> static store.
 */
using Shared.WebApi.Objects;

namespace Shared.Data
{
	public class BrowsableCache : Cache<BrowsableItems>
	{

	}
}
