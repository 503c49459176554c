/*
 * Defines a customization hook whose awaitable Perform call yields a bool result.
 */
using System.Threading.Tasks;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Setup;

namespace Shared.Customization
{
    public interface ICustomPreOfflineDownload
    {
        Task<bool> Perform();
    }
}
