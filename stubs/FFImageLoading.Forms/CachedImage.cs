// Stand-in for FFImageLoading.Forms (not served here): CachedImage shows its Source as a Xamarin.Forms Image does, without a cache.
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
        public CacheType? CacheType { get; set; }
    }
}
