/*
 * Type step of header creation. It hides the navigation bar and binds a TypeViewModel built from
 * the header architect, the type prompt and the callback that reports the created header.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Creation;
using Shared.WebApi.Objects;

namespace Shared.Views.Creation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TypeSelectView : MOBIContentPage
    {
        public TypeSelectView(HeaderArchitect architect, TypePrompt prompt, Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // A tapped type is recorded on the architect and the header creator continues.
            BindingContext = new TypeViewModel(Navigation, architect, prompt, onHeaderCreated);
        }
    }
}
