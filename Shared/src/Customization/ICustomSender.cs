/*
 * Defines a customization hook that is initialized with the settings and a header.
 */
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Setup;

namespace Shared.Customization
{
    public interface ICustomSender
    {
        void Initialize(Settings settings, Header header);
    }
}
