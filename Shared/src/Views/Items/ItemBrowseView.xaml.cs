/*
 * Browses items for an order and manages camera scanning. The constructor builds an
 * ItemBrowseViewModel and hands it callbacks for hot buttons, done and camera visibility; the view
 * model then shows or hides a scanner through applyCameraVisibility. On first appearance the page
 * decides once whether scanning is allowed, and when it is not, applyCameraVisibility does
 * nothing. The scanner is either a Scandit popup pushed over the page or an embedded CameraScanner
 * bound to the view model. Leaving the page always asks for the camera to be hidden.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Shared.Controls.Pages;
using Shared.Controls.Views;
using Shared.Ordering.Headers;
using Shared.Scanners.Scandit;
using Shared.Setup;
using Shared.ViewModels.Items;
using Shared.WebApi.Objects;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemBrowseView : MOBIContentPage
    {
        /// <summary>
        /// Relayed from the view model's done event; does nothing until the opener sets it.
        /// </summary>
        public OnDoneDelegate OnDone { get; set; }

        readonly Order order;
        /// <summary>
        /// The embedded scanner while it is shown; null when hidden, so each show after a hide
        /// builds a new one.
        /// </summary>
        CameraScanner cameraScanner;
        /// <summary>
        /// The Scandit popup currently pushed; cleared when that popup reports it has closed.
        /// </summary>
        ScanditScanner scanditPage;
        bool firstAppearance = true;
        /// <summary>
        /// Starts true, so calls made before the first-appearance check finishes are not blocked.
        /// </summary>
        bool allowCameraScanning = true;

        public ItemBrowseView(Order order, BrowsableItems browsableItems)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            this.order = order;

            ItemBrowseViewModel vm = new ItemBrowseViewModel(Navigation, order, browsableItems, onAddHotButtons);
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
            // The view model shows or hides the scanner by calling applyCameraVisibility through
            // this delegate.
            vm.CameraVisisbilityApplied = applyCameraVisibility;

            // Items are grouped under their group description when the catalogue has any; a tapped
            // group header goes to the view model, which opens the group's link.
            if (vm.VisibleItems.Any(x => !string.IsNullOrEmpty(x.GroupDescription)))
            {
                // Added once at construction, so grouping depends on the items visible at that
                // moment.
                lstItems.DataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "GroupDescription" });
            }
            lstItems.ItemTapped += (sender, e) =>
            {
                // Only group-header taps are forwarded, and only when the command's CanExecute
                // allows it; other taps are not handled here.
                if (e.ItemData is GroupResult && vm.ItemTappedCommand.CanExecute(e))
                {
                    vm.ItemTappedCommand.Execute(e);
                }
            };

            BindingContext = vm;
        }

        /// <summary>
        /// The hot buttons become the items source of stackHotButtons, which generates one child
        /// per button.
        /// </summary>
        void onAddHotButtons(List<HotButton> hotButtons, ItemBrowseParameters parameters)
        {
            BindableLayout.SetItemsSource(stackHotButtons, hotButtons);
        }

        protected override async void OnAppearing()
        {
            if (firstAppearance)
            {
                // Scanning needs the setting, the order parameter and, off iOS, a camera with
                // permission; it is checked once per page.
                allowCameraScanning = await canAllowCameraScanning();
                firstAppearance = false;
            }

            // The base call comes after the awaited check, so it runs with allowCameraScanning
            // already settled.
            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            // Hiding on every disappearance stops and removes the embedded scanner or pops the
            // popups, so no scanner stays shown under another page.
            await applyCameraVisibility(false);
            base.OnDisappearing();
        }

        async Task<bool> canAllowCameraScanning()
        {
            SettingsReader settingsReader = new SettingsReader(Settings.Instance);
            // Both the app setting and the order's parameter must enable scanning; if either is
            // off, false is returned before any device check.
            if (!settingsReader.CameraScanEnabled || !order.ParameterReader.CameraScanEnabled)
            {
                return false;
            }

            // On iOS the camera and permission checks are skipped, so only the two settings
            // decide.
            if (Device.RuntimePlatform != Device.iOS)
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    return false;
                }

                // This only reads the status and does not request it. For example, with both
                // settings on, an Android device with a camera but a Denied status gets false.
                if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }

        async Task applyCameraVisibility(bool isCameraVisible)
        {
            // Both showing and hiding return here when scanning is not allowed, so no scanner is
            // ever created.
            if (!allowCameraScanning)
            {
                return;
            }

            SettingsReader settingsReader = new SettingsReader(Settings.Instance);
            // The engine is read from settings on every call; "scandit" selects the popup, and any
            // other value selects the embedded scanner.
            if (settingsReader.CameraScanEngine == "scandit")
            {
                if (isCameraVisible)
                {
                    // A new popup is created on every show and wired to the two Scandit callbacks
                    // below.
                    scanditPage = new ScanditScanner(Settings.Instance, order, onScanditBarcodeScanned, onScanditScannerClosed);
                    await PopupNavigation.Instance.PushAsync(scanditPage);
                }
                else if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    // PopAllAsync clears every popup on the stack, not only the scanner.
                    PopupNavigation.Instance.PopAllAsync();
                }
            }
            else if (isCameraVisible)
            {
                // The embedded scanner is built once and reused until hidden; its bindings resolve
                // against the page's view model.
                if (cameraScanner == null)
                {
                    cameraScanner = new CameraScanner(order) { TopBufferHeight = 50 };
                    // Enabled, visible and scanner-enabled all follow CameraScanVisible, so that
                    // one flag turns the scanner fully on or off. The top buffer is fixed at 50,
                    // while the middle buffer follows SearchRowHeight.
                    cameraScanner.SetBinding(IsEnabledProperty, "CameraScanVisible");
                    cameraScanner.SetBinding(CameraScanner.MiddleBufferHeightProperty, "SearchRowHeight");
                    cameraScanner.SetBinding(IsVisibleProperty, "CameraScanVisible");
                    cameraScanner.SetBinding(CameraScanner.ScannerEnabledProperty, "CameraScanVisible");
                    cameraScanner.SetBinding(CameraScanner.PausedProperty, "CameraScanPaused");
                    cameraScanner.SetBinding(CameraScanner.ValueScannedCommandProperty, "CameraValueScanned");
                    cameraScanner.SetBinding(CameraScanner.CloseCameraCommandProperty, "CameraCloseCommand");
                    gridCameraArea.Children.Add(cameraScanner);
                }
            }
            else if (cameraScanner != null)
            {
                // Stopped before it is removed and disposed. The field is then cleared, so the
                // next show builds a fresh scanner and a repeated hide does nothing.
                await cameraScanner.Stop();
                gridCameraArea.Children.Remove(cameraScanner);
                cameraScanner.Dispose();
                cameraScanner = null;
            }
        }

        void onScanditScannerClosed()
        {
            // Clearing CameraScanVisible keeps the view model in step when the popup closes on its
            // own.
            scanditPage = null;
            ((ItemBrowseViewModel)BindingContext).CameraScanVisible = false;
        }

        async Task onScanditBarcodeScanned(string value, string symbology)
        {
            // Only the value is passed on, wrapped as a CameraScan.ScanResult; the symbology is
            // dropped.
            await ((ItemBrowseViewModel)BindingContext).onCameraValueScanned(new CameraScan.ScanResult { Value = value });
        }
    }
}
