using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Ordering;
using Shared.Helpers;
using Shared.ViewModels.Dashboards;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewCells.Dashboards;
using Shared.ViewCellModels.Dashboards;
using Shared.Helpers.ListView;

namespace Shared.Views.Dashboards
{
    /// <summary>
    /// an order dashboard page where customers can continue with their order, select the reports menu, view items, and access the shopping cart 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDashboardView : MOBIContentPage
    {
        ScrollHelper bottomScrollHelper;
        ScrollHelper topScrollHelper;
        Shared.Ordering.Headers.Order order;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="order"> the order associated with this dashboard</param>
        /// <param name="parentView">the view displaying this dashboard</param>
        public OrderDashboardView(Shared.Ordering.Headers.Order order, string parentView = null)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // The cart image sits in the same grid row as the header panel; it must accept input
            // so its tap reaches CartCommand, while the count badge above it is input transparent.
            imageCart.InputTransparent = false;

            this.order = order;

            // The helpers need the named list views, which exist only after InitializeComponent.
            topScrollHelper = new ScrollHelper(carouselTop);
            bottomScrollHelper = new ScrollHelper(carouselBottom);

            BindingContext = new OrderDashboardViewModel(Navigation, this.gridButtons, order, parentView);
        }

        /// <summary>
        /// start the scrolling of the carousels
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Scrolling restarts on every appearance because OnDisappearing stops both helpers, so
            // returning to the page resumes the carousels.
            topScrollHelper.StartAutoScrolling(order.ParameterReader.TopCarouselScrollInterval);
            bottomScrollHelper.StartAutoScrolling(order.ParameterReader.BottomCarouselScrollInterval);

        }

        /// <summary>
        /// stop the scrolling of the carousels
        /// </summary>
        protected override void OnDisappearing()
        {
            bottomScrollHelper.StopAutoScrolling();
            topScrollHelper.StopAutoScrolling();
            base.OnDisappearing();

        }

        /// <summary>
        /// tap event handler for an item in the carousels
        /// Execute the command associated with the item
        /// </summary>
        /// <param name="sender">the tapped view cell</param>
        /// <param name="e">unused</param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Relies on the handler being attached only to DashboardCarouselViewCell recognizers
            // whose binding context is a DashboardViewCellModel; any other sender or context
            // throws a null reference here.
            DashboardViewCellModel model = (sender as DashboardCarouselViewCell).BindingContext as DashboardViewCellModel;

            // The same handler serves both carousels; the model's own command decides whether the
            // tap does anything, so a disabled tile is ignored rather than run.
            if (model.itemTappedCommand.CanExecute(model))
            {
                 model.itemTappedCommand.Execute(model);
            }
           
        }
    }
}
