/*
 * Defines a customization hook with one awaitable Perform call that returns no result.
 */
using System.Threading.Tasks;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Setup;

namespace Shared.Customization
{
    public interface ICustomPostOfflineDownload
    {
        Task Perform();
    }
}
