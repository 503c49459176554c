/*
 * Supplies the customer picker with a row template that draws each customer as a
 * CustomCustomerViewCell, while all list behavior comes from CustomerViewModel, to which the
 * constructor passes every argument unchanged.
 */
using System.Collections.Generic;

using Shared.Legacy.Objects;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Creation;

using BELLABEX.Custom.ViewCells;

using Xamarin.Forms;

namespace BELLABEX.Custom.ViewModels
{
    /// <summary>
    /// The standard customer picker, shown with the client's own customer row (number, address,
    /// phone and the three extra fields).
    /// </summary>
    public class CustomCustomerListViewModel : CustomerViewModel
    {
        private DataTemplate customerCellTemplate;

        /// <summary>
        /// Hides the base member with new rather than overriding it, so code that reads
        /// CustomerCellTemplate through a CustomerViewModel reference gets the base value, not this
        /// one; the template is built on the first read and the same instance is returned
        /// afterwards.
        /// </summary>
        public new DataTemplate CustomerCellTemplate
        {
            get
            {
                if (customerCellTemplate == null)
                {
                    customerCellTemplate = new DataTemplate(() => new CustomCustomerViewCell());
                }

                return customerCellTemplate;
            }
        }

        public CustomCustomerListViewModel(INavigation navigation, HeaderArchitect architect, CustomerSet customerSet, List<Shared.Ordering.Auxiliary.Customer> customers, Shared.Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
            : base(navigation, architect, customerSet, customers, onHeaderCreated)
        {
        }
    }
}
