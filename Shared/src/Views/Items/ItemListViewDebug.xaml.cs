/*
 * Plain page with no binding context: it loads its XAML layout and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemListViewDebug : ContentPage
    {
        public ItemListViewDebug()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
