/*
 * Declares a download from a URL to a local path, with no result returned.
 */
namespace Shared.ServiceInterfaces
{
    public interface IDownloader
    {
        void Download(string url, string local);
    }
}
