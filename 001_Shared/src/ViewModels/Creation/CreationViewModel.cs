using Shared.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Shared.Commands;
using Syncfusion.ListView.XForms;
using Shared.ViewCells.Creation;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Base;
using Shared.Comparers;
using Shared.ViewCellModels.Creators;
using Shared.Ordering.Headers.Base;
using Shared.Extensions;
using System.Runtime.CompilerServices;
using Shared.Ordering.Headers;
using Shared.Extensions.Helpers;
using Shared.Instances;
using Shared.Binders;
using Shared.Validation;
using Shared.ViewCells.Header;
using Shared.Carriers;
using Shared.Delegates;
using Shared.Ordering.Committed;
using Shared.HelperCreators;
using Shared.ViewPopups.Grouping;
using Syncfusion.XForms.PopupLayout;
using Rg.Plugins.Popup.Services;
using Shared.ViewPopups.Search;
using Shared.Containers;
using Shared.WebApi.ObjectHelpers;
using Shared.Ordering.Containers;
using Shared.Views.Messaging;
using Shared.WebApi.Objects.Simplified;
using static Shared.ServiceInterfaces.IDevice;
using Shared.ServiceInterfaces;
using Shared.Diagnostics;
using Shared.Validation.Base;
using Shared.Concerns;
using Shared.Setup.Builders;
using Shared.Legacy.Objects;
using Shared.ViewCells.Customers;
using Shared.Ordering.Generic.Groupers;
using Shared.ViewCellModels.Divider;
using Shared.Ordering.Auxiliary;
using Shared.Element.Objects.Response;
using Shared.Ordering.Elements;
using Shared.Ordering.Creators;

namespace Shared.ViewModels.Creation
{
    /// <summary>
    /// Common base for the creation pickers (customer and group); adds nothing to BaseViewModel.
    /// </summary>
    public class CreationViewModel : BaseViewModel
    {
        public CreationViewModel(INavigation navigation) : base(navigation)
        {
        }
    }
}
