/*
 * Shows a page for one instruction of an order, with no navigation bar, and hands the page's
 * navigation, the order, the instruction and the done callback to a view model that the page binds
 * to.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.Ordering.Auxiliary;

using BELLABEX.Custom.ViewModels;
using Shared.Delegates;

namespace BELLABEX.Custom.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSurveyItemView : MOBIContentPage
    {
        #region Constructors
        public CustomSurveyItemView(Order order, Instruction instruction, Delegates.OnDoneDelegate onDone)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            //Setup the view model data
            CustomSurveyItemsViewModel vm = new CustomSurveyItemsViewModel(Navigation, order, instruction, onDone);
            // Set after InitializeComponent, so the controls built from the XAML take this view
            // model as their binding source.
            BindingContext = vm;


        }
        #endregion
    }
}
