/*
 * Defines a customization hook that is started with an onCreation flag.
 */
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Setup;

namespace Shared.Customization
{
    public interface ICustomStarter
    {
        void Start(bool onCreation);
    }
}
