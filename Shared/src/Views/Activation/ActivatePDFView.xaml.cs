using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Activation;

namespace Shared.Views.Activation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePDFView : MOBIContentPage
    {
        public ActivatePDFView(Settings settings, ActivatePrompt prompt)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The viewer cannot run below SDK 21; the view model does not load the document there.
            if (DependencyService.Get<IDevice>().SDK < 21)
                gridView.Children.Remove(pdfViewerControl);

            // The answer is written into the new settings and submitted by the view model.
            BindingContext = new ActivationHelpViewModel(settings, prompt, Navigation);
        }
    }
}
