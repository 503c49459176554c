/*
 * Option view contract: exposes its Xamarin.Forms ContentPage, settable done and back callbacks,
 * and a switch that enables or disables saving.
 */
using Shared.Delegates;
using Xamarin.Forms;

namespace Shared.Views.Options.Interfaces
{
    public interface IOptionView
    {
        ContentPage Page { get; }

        Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
        Delegates.Delegates.OnBackDelegate OnBack { get; set; }

        void ApplySaveFunctionality(bool enabled);
    }
}
