/*
 * Shows an order's check-in filter choices as a searchable list. The user can open a choice by
 * tapping it, typing a search or scanning with the camera. Opening a choice writes it into the
 * shared filter and asks the web API whether another level of choices follows. The answer pushes
 * either another page of this kind or the order view. Typed and scanned codes go through
 * handleAsScan, which matches them against cell descriptions and then takes the tap path. Camera
 * visibility is saved when the page disappears and restored when it appears again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;

using AirServices.DTO.Responses;
using Shared.Commands;
using Shared.Controls.Pages;
using Shared.Controls.Panels;
using static Shared.Delegates.Delegates;
using Shared.Helpers;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ViewCellModels.CheckIn;
using Shared.ViewModels.Base;
using Shared.Views.CheckIn;
using Shared.Views.Ordering.Factories;
using Shared.WebApi;

namespace Shared.ViewModels.CheckIn
{
    public class CheckInFilterViewModel : BaseViewModel
    {
        Shared.Ordering.Headers.Order order;
        Shared.Ordering.Filters.CheckInFilter filter;

        /// <summary>
        /// Bound list of visible cells. It is either the full list below or a search-filtered
        /// subset. After an empty search it is the very same list instance as filters.
        /// </summary>
        public List<CheckInFilterViewCellModel> Filters { get; set; } = new List<CheckInFilterViewCellModel>();
        /// <summary>
        /// Full, unfiltered set of cells, filled once by the constructor. Searches and scans always
        /// match against it, so one search never narrows the next.
        /// </summary>
        private List<CheckInFilterViewCellModel> filters = new List<CheckInFilterViewCellModel>();

        public OnCameraVisibilityDelegate CameraVisisbilityApplied;
        private bool cameraScanVisible;

        /// <summary>
        /// The setter raises no change notification, so code that sets it from the view model, such
        /// as handleAsScan, must notify SearchText itself.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                if(searchText != value)
                {
                    // The start time is stamped only when the text goes from empty to non-empty,
                    // so it marks the first keystroke of a new entry rather than every change.
                    if(string.IsNullOrEmpty(searchText))
                    {
                        inputStartTime = DateTime.Now;
                    }
                    searchText = value;
                }
            }
        }

        private DateTime inputStartTime = DateTime.Now;
        private string searchText = "";

        public bool CameraScanVisible
        {
            get
            {
                return cameraScanVisible;
            }
            set
            {
                if (cameraScanVisible != value)
                {
                    cameraScanVisible = value;
                    this.NotifyPropertyChanged("CameraScanVisible");
                    this.NotifyPropertyChanged("SearchBarHeight");
                    this.NotifyPropertyChanged("SearchBarVisible");
                    CameraVisisbilityApplied?.Invoke(cameraScanVisible);
                }
            }
        }

        private bool cameraScanPaused;
        public bool CameraScanPaused
        {
            get
            {
                return cameraScanPaused;
            }
            set
            {
                if (cameraScanPaused != value)
                {
                    cameraScanPaused = value;
                    this.NotifyPropertyChanged("CameraScanPaused");
                }
            }
        }

        public bool SearchBarVisible
        {
            get
            {
                if (CameraScanVisible)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Height reserved for the search area. While scanning, a configured height above 1 is an
        /// absolute value, and a value up to 1 is a fraction of the display height. Zero or less
        /// falls back to 0.33; for example, 0.5 on a display height of 800 gives 400. If the
        /// product is still not positive, 180 is used. With the camera hidden the height is 60.
        /// </summary>
        public double SearchBarHeight
        {
            get
            {
                if (CameraScanVisible)
                {
                    if(ScannerConfiguration.ScannerWindowHeight > 1)
                    {
                        return ScannerConfiguration.ScannerWindowHeight;
                    }
                    float percentHeightToReserve = ScannerConfiguration.ScannerWindowHeight;
                    if(percentHeightToReserve <= 0f)
                    {
                        percentHeightToReserve = .33f;
                    }
                    double height = DependencyService.Get<IDevice>().DisplayHeight * percentHeightToReserve;
                    if(height <= 0)
                    {
                        height = 180;
                    }
                    return height;
                }
                return 60;
            }
        }

        private ScanConfiguration scanConfiguration;
        /// <summary>
        /// Loaded for the current order on first access and cached, so every later read returns the
        /// same configuration object.
        /// </summary>
        public ScanConfiguration ScannerConfiguration
        {
            get
            {
                if(scanConfiguration == null)
                {
                    scanConfiguration = ScanConfiguration.Get(order);
                }
                return scanConfiguration;
            }
        }

        public TapCommand FilterTappedCommand { get; set; }
        public TapCommand CameraCommand { get; set; }
        public Command CameraValueScanned { get; set; }
        public TapCommand CameraCloseCommand { get; set; }

        public TapCommand SearchCommand { get; set; }
        public Command SearchTextChangedCommand { get; set; }

        public CheckInFilterViewModel(INavigation navigation, Shared.Ordering.Headers.Order order, Shared.Ordering.Filters.CheckInFilter filter) : base(navigation)
        {
            this.order = order;
            this.filter = filter;

            foreach (Shared.Ordering.Filters.CheckInFilterItem filterItem in filter.Items)
            {
                CheckInFilterViewCellModel filterViewCell = new CheckInFilterViewCellModel(order, filterItem);
                filters.Add(filterViewCell);
                this.Filters.Add(filterViewCell);
            }

            this.FilterTappedCommand = new TapCommand(filterTappedCommand, 1000);
            this.CameraCommand = new TapCommand(cameraCommand, 1000);
            this.CameraValueScanned = new Command(cameraValueScanned);
            this.CameraCloseCommand = new TapCommand(closeCameraMethod, 1000);
            this.SearchCommand = new TapCommand(searchCommand, 1000);
            this.SearchTextChangedCommand = new Command(searchTextChangedCommand);
        }

        private bool cameraWasVisible;

        /// <summary>
        /// On later appearances, such as coming back from a deeper filter page, each cell
        /// recalculates its statistics before the list is re-notified. A camera paused by a scan is
        /// resumed here, and the camera is shown again if it was visible when the page disappeared.
        /// </summary>
        public override void ViewAppearing(bool firstApperance)
        {
            if (!firstApperance) {                
                foreach(CheckInFilterViewCellModel item in this.filters)
                {
                    item.CalculateStatistics(true);
                }
                this.NotifyPropertyChanged("Filters");
            }

            base.ViewAppearing(firstApperance);

            if (CameraScanPaused)
                CameraScanPaused = false;

            if (cameraWasVisible)
                CameraScanVisible = true;

        }

        /// <summary>
        /// Rebuilt on every read. The camera scanner setup entry and the blank entry after it
        /// appear only when the settings allow camera scan configuration.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {

                ObservableCollection<HamburgerMenuItem> menus = new ObservableCollection<HamburgerMenuItem>();

                menus.Add(new HamburgerMenuItem("HOME", ""));
                menus.Add(new HamburgerMenuItem("", ""));

                SettingsReader reader = new SettingsReader(settings);
                if (reader.AllowCameraScanConfig)
                {
                    menus.Add(new HamburgerMenuItem("CAMERA SCANNER SETUP", ""));
                    menus.Add(new HamburgerMenuItem("", ""));
                }

                menus.Add(new HamburgerMenuItem("USER SETUP", ""));
                menus.Add(new HamburgerMenuItem("HELP", ""));
                menus.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return menus;
            }
        }

        public override Shared.Ordering.Headers.Order CurrentOrder
        {
            get
            {
                return this.order;
            }
        }

        /// <summary>
        /// Visibility is saved before the camera is hidden so ViewAppearing can bring it back;
        /// hiding also fires CameraVisisbilityApplied.
        /// </summary>
        public override void ViewDisappearing()
        {
            cameraWasVisible = CameraScanVisible;
            this.CameraScanVisible = false;
            base.ViewDisappearing();
        }

        /// <summary>
        /// Opens a tapped cell. The item's abbreviation is written into the filter object passed to
        /// the constructor. The web API then receives it with the user and the order's customers
        /// and types.
        /// </summary>
        private async void filterTappedCommand(object obj)
        {
            if (obj == null)
                return;

            // Show the user that something is happening behind the scenes...
            await ShowWaitScreen("loading item list...");

            CheckInFilterViewCellModel viewCell = obj as CheckInFilterViewCellModel;
            Shared.Ordering.Filters.CheckInFilterItem item = viewCell.Filter;
            filter.Value = item.Abbrev;

            WebApiOrder webApi = new WebApiOrder(settings);
            CheckInFilterResponse response = await webApi.CheckInFilter(settings.User, order.Customers, order.Types, filter);

            // A populated response carries the next level of choices, shown on a new page of this
            // same kind.
            if (response.Populated)
            {
                CheckInFilterView filterView = new CheckInFilterView(order, response.Filter);
                await HideWaitScreen();
                await navigation.PushAsync(filterView, false);
                return;
            }
            // otherwise it means we have proceeded to the next filter so let's go there
            MOBIContentPage filterContentPage = OrderViewFactory.Create(order, item);
            await navigation.PushAsync(filterContentPage, false);
            return;

        }

        private void cameraCommand()
        {
            CameraScanVisible = true;
        }

        protected virtual void closeCameraMethod()
        {
            CameraScanVisible = false;
        }

        

        public async void cameraValueScanned(object obj)
        {
            if (obj == null)
                return;

            onCameraValueScanned(obj);
        }

        public async Task onCameraValueScanned(object obj)
        {
            CameraScan.ScanResult result = obj as CameraScan.ScanResult;

            // The camera is paused while a scan is handled, so one scan is processed at a time; it is
            // resumed when no package matches or when this page appears again.
            this.CameraScanPaused = true;
            await handleAsScan(result.Value);
        }

        private async Task onScanned(string value)
        {
            PopupNavigation.Instance.PopAllAsync(false);
            handleAsScan(value);
        }

        /// <summary>
        /// Codes of 10 or more characters lose their first two characters before matching; for
        /// example "AB12345678" is matched as "12345678", while "1234" is used unchanged. The
        /// search box is cleared. The first cell whose description contains the code, ignoring
        /// case, is then opened as if tapped.
        /// </summary>
        private async Task handleAsScan(string value)
        {
            string trimmed = "";
            if (value.Length >= 10)
            {
                trimmed = value.Substring(2);
            }
            else
            {
                trimmed = value;
            }

            this.SearchText = "";
            this.NotifyPropertyChanged("SearchText");
            
            CheckInFilterViewCellModel foundFilter = filters.FirstOrDefault(x => x.Description.ToLower().Contains(trimmed.ToLower()));
            // On a match the camera stays paused; ViewAppearing resumes it when the user returns
            // to this page.
            if(foundFilter != null)
            {
                this.filterTappedCommand(foundFilter);
                return;
            }
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Not Found", "No matching tote/package " + trimmed, "Okay");
                this.CameraScanPaused = false;
                return;
            }
        }

        /// <summary>
        /// Text of 10 or more characters is handled as a scanned code. Otherwise the search button
        /// opens the only visible cell when exactly one remains, and does nothing in every other
        /// case.
        /// </summary>
        private void searchCommand(object obj)
        {
            if (this.SearchText.Length >= 10)
            {
                handleAsScan(this.SearchText);
                return;
            }

            if(this.Filters.Count == 1)
            {
                this.filterTappedCommand(this.Filters[0]);
            }
        }

        /// <summary>
        /// Filters the visible cells by a case-insensitive substring match on the description. Null
        /// input is ignored and an empty string restores the full list.
        /// </summary>
        private void searchTextChangedCommand(object obj)
        {
            if (obj == null)
                return;

            string output = obj as string;
            if(output == "")
            {
                Filters = filters;
            }
            else
            {
                Filters = filters.Where(x => x.Description.ToLower().Contains(output.ToLower())).ToList();
            }
            this.NotifyPropertyChanged("Filters");
        }

    }
}
