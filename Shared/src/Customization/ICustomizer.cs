/*
 * Supplies per-client customization: a custom customer list page, factories for the creator,
 * starter, sender, offline-download and post-send hooks, item tile and cell views, and a type-item
 * cell model. It also supplies texts and header colors. The creator and starter are built per
 * order and receive the navigation and settings; the other hook getters take no arguments.
 */
using System.Collections.Generic;
using Shared.Customization;
using Shared.Legacy.Objects;
using Shared.Ordering.Headers.Architects;

using Xamarin.Forms;
using Shared.WebApi.Objects;
using Shared.ViewModels.Creation;
using Shared.Ordering.Auxiliary;
using Customer = Shared.Ordering.Auxiliary.Customer;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Setup;
using Shared.Delegates;

namespace Shared.Customization
{
    public interface ICustomizer
    {
        Page GetCustomCustomerList(INavigation naviation, HeaderArchitect architect, CustomerSet customerSet, List<Customer> customers,
                                   Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated);

        ICustomCreator GetCreator(INavigation navigation, Settings settings, Order order);
        ICustomStarter GetStarter(INavigation navigation, Settings settings, Order order);
        ICustomPostSend GetPostSend();
        ICustomSender GetSender();
        ICustomPostOfflineDownload GetPostOfflineDownload();
        ICustomPreOfflineDownload GetPreOfflineDownload();

        View GetItemTile();
        ViewCell GetItemViewCell();

        TypeItemViewCellModel GetTypeItemViewCellModel(HeaderArchitect architect, TypePromptItem item);


        string OfflineText { get; }
        string StartNewOrderText { get; }

        Color HeaderFontColor { get; }
        Color HeaderBackColor { get; }
        Color HeaderForeColor { get; }
    }
}
