// Stand-in for FFImageLoading.Forms (not served here): the cache choice that callers set on CachedImage.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        None
    }
}
