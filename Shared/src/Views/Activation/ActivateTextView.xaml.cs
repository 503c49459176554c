/*
 * Shows one activation prompt as a text entry. The view model is built from the settings and the
 * prompt, and it supplies the entry mask.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Behaviors;
using Shared.Controls.Pages;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ViewModels.Activation;

namespace Shared.Views.Activation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateTextView : MOBIContentPage
    {
        public ActivateTextView(Settings settings, ActivatePrompt prompt)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Built before the binding context is set because its EntryMask decides whether a
            // MaskedBehavior is attached; a null or empty mask leaves the entry unmasked.
            ActivationTextViewModel vm = new ActivationTextViewModel(settings, prompt, Navigation);

            // Behaviours do not inherit the binding context, so the mask (phone prompts only) is
            // applied here.
            if (!string.IsNullOrEmpty(vm.EntryMask))
                entry.Behaviors.Add(new MaskedBehavior { Mask = vm.EntryMask });

            BindingContext = vm;
        }
    }
}
