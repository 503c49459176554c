/*
 * Defines a customization hook awaited with the order it applies to; it returns no value.
 */
using System.Threading.Tasks;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Setup;

namespace Shared.Customization
{
    public interface ICustomPostSend
    {
        Task Perform(Order order);
    }
}
