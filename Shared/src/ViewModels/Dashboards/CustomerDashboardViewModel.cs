/*
 * Backs the customer dashboard screen by exposing its header strings, carousel and item
 * collections, hamburger menu and tap command for binding. The constructor stores the navigation,
 * button grid, header architect, customer list and header-created callback, then builds the tap
 * command and calls populateDasboardButtons. Appearing and disappearing events switch carousel
 * auto-play on and off, with change notification going to the bound view.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;
using Shared.Commands;
using Shared.Controls.Panels;
using Shared.Extensions;
using Shared.Ordering.Headers.Architects;
using Shared.ServiceInterfaces;
using Shared.ViewCellModels.Dashboards;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Dashboards
{
    public partial class CustomerDashboardViewModel : BaseViewModel
    {
        #region Members

        bool hasCarouselItems = false;
        bool enableAutoPlay = false;
        Grid gridButtons;

        public override string PrimaryHeaderDisplayString => base.PrimaryHeaderDisplayString;

        public override string SecondaryHeaderDisplayString => "CUSTOMERS";

        /// <summary>
        /// Each carousel item is 60 units narrower than the device display width, so a
        /// 400-unit-wide display gives items 340 units wide.
        /// </summary>
        public double CarouselItemWidth => DependencyService.Get<IDevice>().DisplayWidth - 60;

        /// <summary>
        /// With hasCarouselItems false the row is 1 unit high and effectively collapsed. Otherwise
        /// it is the tallest item plus 20, but never below 140: a tallest item of 100 gives 140,
        /// one of 150 gives 170. Max on an empty CarouselItems would throw, so hasCarouselItems
        /// should only be true while the collection holds items.
        /// </summary>
        public double CarouselRowHeight => hasCarouselItems ? Math.Max(CarouselItems.Max(x => x.Height) + 20, 140) : 1;

        HeaderArchitect architect;

        List<Shared.Ordering.Auxiliary.Customer> customers;
        
        Shared.Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated;

        public bool EnableAutoPlay
        {
            get => enableAutoPlay;
            set
            {
                // The event is raised only on a real change, so repeated appear or disappear
                // events do not notify the view again.
                if (enableAutoPlay != value)
                {
                    enableAutoPlay = value;
                    NotifyPropertyChanged(nameof(EnableAutoPlay));
                }
            }
        }


        #region Models

        public ObservableCollection<DashboardTypeViewCellModel> CarouselItems { get; set; } = 
            new ObservableCollection<DashboardTypeViewCellModel>();

        public ObservableCollection<DashboardTypeViewCellModel> Items { get; set; } = 
            new ObservableCollection<DashboardTypeViewCellModel>();

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                // The getter builds a new collection on each read, in this order: HOME, a blank
                // entry, the offline options from the helper for the current settings, then USER
                // SETUP, HELP and REPORT A PROBLEM.
                var menuItems = new ObservableCollection<HamburgerMenuItem>
                {
                    new HamburgerMenuItem("HOME", ""),
                    new HamburgerMenuItem("", "")
                };

                menuItems.AddRange(new Shared.Helpers.Offline.OfflineOptionHelper(settings).GetHamburgerMenuItems());

                menuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                menuItems.Add(new HamburgerMenuItem("HELP", ""));
                menuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return menuItems;
            }
        }

        #endregion Models

        #region Commands
        public TapCommand ItemTappedCommand { get; set; }
        #endregion Commands
        #endregion Members

        public CustomerDashboardViewModel(INavigation navigation, Grid gridButtons, HeaderArchitect architect, List<Shared.Ordering.Auxiliary.Customer> customers, Shared.Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated) : base(navigation)
        {
            this.customers = customers;
            this.architect = architect;
            this.gridButtons = gridButtons;
            this.onHeaderCreated = onHeaderCreated;

            ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);

            populateDasboardButtons();
		}

        public override async void ViewAppearing(bool firstAppearance)
        {
            base.ViewAppearing(firstAppearance);
            // Auto-play is on only while the view is showing and is switched off before the base
            // class handles disappearing.
            EnableAutoPlay = true;
        }

        public override void ViewDisappearing()
        {
            EnableAutoPlay = false;
            base.ViewDisappearing();
        }


        public override async Task SlideoutAction(object obj)
        {
            await base.SlideoutAction(obj);
        }

        void itemTappedMethod(object obj)
		{
            // Nothing yet
		}

        async void populateDasboardButtons()
        {


        }
    }
}
