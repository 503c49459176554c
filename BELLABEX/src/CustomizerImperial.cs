/*
 * Supplies the customization hooks that the shared ordering code asks for. It returns a custom
 * customer list page when the customers are flagged REPT, a new custom starter for every order,
 * and an Imperial view-cell model for each typed prompt item. All other hooks return null, the
 * texts are empty, and the header colors are transparent.
 */
using Shared.Customization;
using Shared.Delegates;
using Shared.Extensions;
using Shared.Ordering.Auxiliary;
using Customer = Shared.Ordering.Auxiliary.Customer;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Architects;
using Shared.Setup;
using Shared.Legacy.Objects;
using Shared.ViewModels.Creation;
using Shared.WebApi.Objects;

using System.Collections.Generic;

using BELLABEX.Custom.Views;
using BELLABEX.Custom.ViewCellModels;

using Xamarin.Forms;
using BELLABEX.Starters;

namespace BELLABEX
{
    public class CustomizerImperial : Shared.Customization.ICustomizer
    {
        public Page GetCustomCustomerList(INavigation naviation, HeaderArchitect architect, CustomerSet customerSet, List<Customer> customers, Shared.Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
        {
            Page page = null;

            // Only the first customer's Extra1 is checked. The Count guard keeps an empty list
            // from throwing on index 0, and that case returns a null page. Example: if the first
            // entry's Extra1 is REPT, the custom view is used even when later entries differ.
            if (customers.Count > 0 && customers[0].Extra1 == "REPT")
            {
                page = new CustomCustomerListView(architect, customerSet, customers, onHeaderCreated);
            }

            return page;
        }

        public ICustomCreator GetCreator(INavigation navigation, Settings settings, Order order)
        {
            return null;
        }

        public ICustomStarter GetStarter(INavigation navigation, Settings settings, Order order)
        {
            // A new starter is built on every call from the given navigation, settings and order.
            // The starter decides which page opens first.
            return new Starters.CustomStarter(navigation, settings, order);
        }

        public ICustomPostSend GetPostSend()
        {
            return null;
        }

        public ICustomPostOfflineDownload GetPostOfflineDownload()
        {
            return null;
        }

        public ICustomPreOfflineDownload GetPreOfflineDownload()
        {
            return null;
        }

        public ICustomSender GetSender()
        {
            return null;
        }

        public ViewCell GetItemViewCell()
        {
            return null;
        }

        public TypeItemViewCellModel GetTypeItemViewCellModel(HeaderArchitect architect, TypePromptItem item)
        {
            // Every typed prompt item is wrapped in the Imperial cell model, which is built
            // together with the header architect.
            return new ImperialTypeItemViewCellModel(architect, item);
        }

        public View GetItemTile()
        {
            return null;
        }

        public string StartNewOrderText => "";
        public string OfflineText => "";

        public Color HeaderFontColor => Color.Transparent;
        public Color HeaderBackColor => Color.Transparent;
        public Color HeaderForeColor => Color.Transparent;


    }
}
