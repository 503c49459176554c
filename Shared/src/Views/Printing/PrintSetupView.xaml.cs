using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.Printing;

namespace Shared.Views.Printing
{
    /// <summary>
    /// Chooses the Bluetooth printer and the tag and receipt formats.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintSetupView : MOBIContentPage
    {
        /// <param name="order">the order printed from; null when opened outside an order</param>
        public PrintSetupView(Order order)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new PrintSetupViewModel(Navigation, order);
        }
    }
}
