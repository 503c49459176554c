/*
 * Drives the customer-picking step of header creation. The constructor wraps each supplied
 * customer in a CustomerViewCellModel and flags those that have unsent, undeleted orders. It then
 * shows at most 250 of them through Customers. Each search change refilters the full wrapped list
 * into Customers, and the setter raises a property change so the bound list refreshes. Tapping a
 * customer makes it the only customer on the shared HeaderArchitect, resets the type step and
 * calls HeaderCreator.Next; Back clears the customer choice and pops the page.
 * CustomerViewCellModel supplies each row's text, HTML and colours, using the CustomerSet for the
 * colours.
 */
using System;
using System.Collections.Generic;
using Shared.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Shared.Commands;
using Shared.ViewModels.Base;
using Shared.Ordering.Containers;
using System.Linq;
using Syncfusion.ListView.XForms;
using Shared.Legacy.Objects;
using Shared.ViewCells.Customers;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Headers;
using Shared.Delegates;
using Shared.Ordering.Creators;
using Shared.Ordering.Auxiliary;
using Shared.ServiceInterfaces;

namespace Shared.ViewModels.Creation
{
    public class CustomerViewModel : CreationViewModel
    {
        /// <summary>
        /// Handed unchanged to the HeaderCreator built when a customer is tapped.
        /// </summary>
        private Delegates.Delegates.OnHeaderCreatedDelegate OnHeaderCreated;

        /// <summary>
        /// Built on the first read of CustomerCellTemplate and reused after that.
        /// </summary>
        private DataTemplate customerCellTemplate;

        private Shared.Legacy.Objects.CustomerSet customerSet;

        /// <summary>
        /// Visible rows: the current search result, capped at maximumToShow, read and replaced
        /// through Customers.
        /// </summary>
        private List<CustomerViewCellModel> _customers = new List<CustomerViewCellModel>();
        /// <summary>
        /// Every wrapped customer from the constructor; each search filters from this list, never
        /// from the visible one.
        /// </summary>
        private List<CustomerViewCellModel> customers = new List<CustomerViewCellModel>();

        /// <summary>
        /// The same architect object the caller holds; tapping a customer and going back both
        /// change its state in place.
        /// </summary>
        private HeaderArchitect architect;

        private Shared.Setup.SettingsReader settingsReader;

        /// <summary>
        /// Row cap for both the first display and each search, e.g. 1000 customers or 300 matches
        /// both show only the first 250.
        /// </summary>
        private int maximumToShow = 250;

        public override string SecondaryHeaderDisplayString => "CUSTOMER LIST";

        public double RowHeight
        {
            get
            {
                // Height comes from the first shown customer, or 0 when the list is empty; 0 or
                // less falls back to 88.
                var val = Customers.FirstOrDefault()?.HtmlTileHeight ?? 0;

                if (val > 0)
                {
                    return val;
                }
                else
                {
                    return 88;
                }
            }
        }

        public DataTemplate CustomerCellTemplate
        {
            get
            {
                if (customerCellTemplate == null)
                {
                    // The factory runs each time a cell is created. Outside the "dashboard" home
                    // screen it checks only the first entry of Customers, so every row gets the
                    // same cell type: the HTML cell if that customer has HtmlDisplay text,
                    // otherwise the plain cell.
                    customerCellTemplate = new DataTemplate(() =>
                    {
                        if (settingsReader.HomeScreen == "dashboard")
                        {
                            return new CustomerDashViewCell();
                        }
                        else
                        {
                            var first = Customers.First();

                            if (!string.IsNullOrEmpty(first.HtmlDisplay))
                            {
                                return new CustomerHtmlViewCell();
                            }
                            else
                            {
                                return new CustomerViewCell();
                            }
                        }
                    });
                }

                return customerCellTemplate;
            }
        }

        public List<CustomerViewCellModel> Customers
        {
            get
            {
                return _customers;
            }
            // Raises the change on every assignment without comparing values, so each search
            // refreshes the list even when the result is the same.
            set
            {
                _customers = value;

                NotifyPropertyChanged();
            }
        }

        public Command SearchTextChangedCommand { get; set; }

        public Commands.TapCommand BackCommand { get; set; }

        public Commands.TapCommand CustomerTappedCommand { get; set; }

        public CustomerViewModel(INavigation navigation, HeaderArchitect architect, CustomerSet customerSet, List<Shared.Ordering.Auxiliary.Customer> customers, Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated) : base(navigation)
        {
            OnHeaderCreated = onHeaderCreated;

            this.architect = architect;
            this.customerSet = customerSet;

            // Worked out once here, so orders added or sent later do not change the flags set
            // below.
            HashSet<string> activeCustomerNumbers = customersWithActiveOrders();

            foreach (var c in customers)
            {
                var cellModel = new CustomerViewCellModel(customerSet, c);

                if (activeCustomerNumbers.Contains(c.Number))
                {
                    cellModel.HasActiveOrders = true;
                }

                this.customers.Add(cellModel);
            }

            // First display before any search: the first 250 customers in their given order.
            _customers = this.customers.Take(maximumToShow).ToList();

            // Only the template factory reads this, and that factory runs when cells are created,
            // after construction has finished.
            settingsReader = new SettingsReader(Settings.Instance);

            BackCommand = new TapCommand(backMethod, 1000);
            SearchTextChangedCommand = new Command(textChangedMethod);
            CustomerTappedCommand = new TapCommand(customerTappedMethod, 1000);
        }

        /// <summary>
        /// Collects customer numbers from every header that is not sent, not deleted and whose
        /// runtime type is exactly Order, so subclasses of Order are skipped. Only the first
        /// customer of each header counts.
        /// </summary>
        private HashSet<string> customersWithActiveOrders()
        {
            var ret = new HashSet<string>();

            foreach (var header in HeaderContainer.All)
            {
                if (!header.Sent && !header.Deleted && header.GetType() == typeof(Order))
                {
                    var customerNumber = header.Customers[0].Number;

                    if (!ret.Contains(customerNumber))
                    {
                        ret.Add(customerNumber);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A null argument leaves the list unchanged. An empty string restores the first 250 of all
        /// customers. Any other text keeps the customers whose MatchesSearchTerm accepts it, in
        /// original order and capped at 250; e.g. 3 matches give 3 rows.
        /// </summary>
        private void textChangedMethod(object obj)
        {
            if (obj != null)
            {
                var val = obj as string;

                if (val == "")
                {
                    Customers = customers.Take(maximumToShow).ToList();
                }
                else
                {
                    Customers = customers.Where(x => x.Customer.MatchesSearchTerm(val)).Take(maximumToShow).ToList();
                }
            }
        }

        /// <summary>
        /// The list passes Syncfusion ItemTappedEventArgs, and its ItemData is the tapped
        /// CustomerViewCellModel.
        /// </summary>
        private void customerTappedMethod(object obj)
        {
            if (obj != null)
            {
                var args = obj as Syncfusion.ListView.XForms.ItemTappedEventArgs;

                Shared.Ordering.Auxiliary.Customer customer = (args.ItemData as CustomerViewCellModel).Customer;

                // Marks the customer step done with exactly one customer, and clears any chosen
                // types with the type step marked not done before HeaderCreator.Next runs from
                // this state.
                architect.CustomerPromptCompleted = true;
                architect.Customers.Clear();
                architect.Customers.Add(customer);
                architect.Types.Clear();
                architect.TypePromptCompleted = false;

                HeaderCreator creator = new HeaderCreator(navigation, settings, architect, OnHeaderCreated);
                creator.Next();
            }
        }

        /// <summary>
        /// Undoes the customer step on the shared architect before leaving, so the previous page
        /// sees no customer selected.
        /// </summary>
        private void backMethod()
        {
            architect.CustomerPromptCompleted = false;
            architect.Customers.Clear();

            navigation.PopAsync(false);
        }
    }

    /// <summary>
    /// Read-only display wrapper over one customer. It adds fallbacks for font size, HTML and
    /// colour, and the HasActiveOrders flag that CustomerViewModel sets.
    /// </summary>
    public class CustomerViewCellModel
    {
        private Shared.Ordering.Auxiliary.Customer customer;
        private Shared.Legacy.Objects.CustomerSet set;

        public Shared.Ordering.Auxiliary.Customer Customer => customer;

        public string Number => customer.Number;
        public string Name => customer.Name;
        public string Address => customer.Address;
        public string City => customer.City;
        public string State => customer.State;
        public string Zip => customer.Zip;
        public string Phone => customer.Phone;
        public string Rep => customer.Rep;

        public double HtmlFontSize
        {
            get
            {
                // A size of zero or less falls back to 10.
                return customer.HtmlFontSize > 0 ? customer.HtmlFontSize : 10;
            }
        }

        public double HtmlTileHeight => customer.HtmlTileHeight;

        public string HtmlDisplay => customer.HtmlDisplay;

        private string defaultHtmlDisplay;
        /// <summary>
        /// When the customer has no HtmlDisplay, builds markup from number, name, address and
        /// location once and caches it. E.g. number 100 in Reno, NV 89501 gives
        /// "&lt;br/&gt;&lt;b&gt;100&lt;/b&gt;&lt;br/&gt;" followed by name, address and "Reno, NV
        /// 89501".
        /// </summary>
        public string HtmlTileDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(HtmlDisplay))
                {
                    if (string.IsNullOrEmpty(defaultHtmlDisplay))
                    {
                        defaultHtmlDisplay = "<br/><b>" + Number + "</b><br/>" + Name + "<br/>" + Address + "<br/>" + City + ", " + State + " " + Zip;
                    }

                    return defaultHtmlDisplay;
                }
                else
                {
                    return HtmlDisplay;
                }
            }
        }

        /// <summary>
        /// Active customers use the set's ActiveBackcolor hex, or LightGreen when it is empty.
        /// Others use DefaultBackcolor, or LightGray when it is empty.
        /// </summary>
        public Xamarin.Forms.Color Backcolor
        {
            get
            {
                if (HasActiveOrders)
                {
                    if (!string.IsNullOrEmpty(set.ActiveBackcolor))
                    {
                        return Xamarin.Forms.Color.FromHex(set.ActiveBackcolor);
                    }
                    else
                    {
                        return Xamarin.Forms.Color.LightGreen;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(set.DefaultBackcolor))
                    {
                        return Xamarin.Forms.Color.FromHex(set.DefaultBackcolor);
                    }
                    else
                    {
                        return Xamarin.Forms.Color.LightGray;
                    }
                }
            }
        }

        /// <summary>
        /// Set only by CustomerViewModel's constructor, from its scan of open orders.
        /// </summary>
        public bool HasActiveOrders { get; set; }
        public string ActiveOrderText
        {
            get
            {
                if (HasActiveOrders)
                {
                    return "With Active Orders";
                }
                else
                {
                    return "No Active Orders";
                }
            }
        }
        public string Extra1Label => customer.Extra1Label;
        public string Extra1 => customer.Extra1;
        public string Extra1Display => customer.Extra1Display;

        public string Extra2Label => customer.Extra2Label;
        public string Extra2 => customer.Extra2;
        public string Extra2Display => customer.Extra2Display;

        public string Extra3Label => customer.Extra3Label;
        public string Extra3 => customer.Extra3;
        public string Extra3Display => customer.Extra3Display;

        /// <summary>
        /// E.g. "Reno, NV 89501".
        /// </summary>
        public string Location => City + ", " + State + " " + Zip;

        /// <summary>
        /// E.g. "100 - Name", or just "100" when the name is empty.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return Number;
                }
                else
                {
                    return Number + " - " + Name;
                }
            }
        }

        public CustomerViewCellModel(Shared.Legacy.Objects.CustomerSet set, Shared.Ordering.Auxiliary.Customer customer)
        {
            this.customer = customer;
            this.set = set;
        }
    }
}
