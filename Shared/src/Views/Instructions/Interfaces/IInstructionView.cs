/*
 * Instruction view contract: exposes its Xamarin.Forms ContentPage and settable done and back
 * callbacks.
 */
using Shared.Delegates;
using Xamarin.Forms;

namespace Shared.Views.Instructions.Interfaces
{
    public interface IInstructionView
    {
        ContentPage Page { get; }

        Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
        Delegates.Delegates.OnBackDelegate OnBack { get; set; }
    }
}
