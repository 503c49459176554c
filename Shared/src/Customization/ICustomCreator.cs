/*
 * Defines a custom creation contract with a settable header-created callback and a parameterless
 * Next call.
 */
using Shared.Delegates;

namespace Shared.Customization
{
    public interface ICustomCreator
    {
        Delegates.Delegates.OnHeaderCreatedDelegate HeaderCreated { get; set; }
        void Next();
    }
}
