/*
 * Declares the shared parent type of the customer and group pickers, which holds no state of its
 * own.
 */
using Shared.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Shared.Commands;
using Syncfusion.ListView.XForms;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Base;
using Shared.Ordering.Headers.Base;
using Shared.Extensions;
using System.Runtime.CompilerServices;
using Shared.Ordering.Headers;
using Shared.Delegates;
using Rg.Plugins.Popup.Services;
using Shared.Ordering.Containers;
using static Shared.ServiceInterfaces.IDevice;
using Shared.ServiceInterfaces;
using Shared.Legacy.Objects;
using Shared.ViewCells.Customers;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Creators;

namespace Shared.ViewModels.Creation
{
    /// <summary>
    /// Common base for the creation pickers (customer and group); adds nothing to BaseViewModel.
    /// </summary>
    public class CreationViewModel : BaseViewModel
    {
        /// <summary>
        /// Forwards the page's INavigation to the base view model; the pickers later use it to pop
        /// their page and to build each HeaderCreator.
        /// </summary>
        public CreationViewModel(INavigation navigation) : base(navigation)
        {
        }
    }
}
