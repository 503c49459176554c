/*
 * Shows an order's totals in one list. The constructor sets a template selector on lstTotals, then
 * binds an OrderTotalViewModel for the whole order. The nested selector gives the heading template
 * to TotalHeaderViewCellModel items and the entry template to every other row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewCellModels.Totals;
using Shared.ViewModels.Totals;

namespace Shared.Views.Totals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTotalView : MOBIContentPage
    {
        public OrderTotalView(Order order)
        {
            // This must come first, because lstTotals and the XAML Resources used below are only
            // loaded by this call.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Section headings and total lines share one list, each with its own row template.
            lstTotals.ItemTemplate = new TotalTemplateSelector
            {
                Header = (DataTemplate)Resources["headerTemplate"],
                Entry = (DataTemplate)Resources["entryTemplate"]
            };

            // The totals of the whole order, with no check-in filter.
            BindingContext = new OrderTotalViewModel(Navigation, order, null);
        }

        class TotalTemplateSelector : DataTemplateSelector
        {
            public DataTemplate Header { get; set; }
            public DataTemplate Entry { get; set; }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // Any other item, null included, falls through to Entry.
                return item is TotalHeaderViewCellModel ? Header : Entry;
            }
        }
    }
}
