/*
 * Shows an order's items in a grid list and hosts a camera barcode scanner, driven by a view model
 * that a factory builds from the order and extra parameters. The constructor sets the column
 * count, hides the navigation bar and gives the view model delegates for camera pause, camera
 * visibility, list batching and entry focus. On first appearance the camera checks run once and
 * their result, stored in allowCameraScanning, gates every later visibility change; disappearing
 * always hides the camera. Depending on the configured engine, the scanner is either a popup page
 * or an inline CameraScanner placed in gridCameraArea, and scanned values go back to the view
 * model.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using System.Threading.Tasks;

using Shared.Controls.Views;

using Shared.ViewModels.Ordering;
using Shared.ViewModels.Ordering.Factories;

using Shared.Scanners.Scandit;

namespace Shared.Views.Ordering {
    public partial class OrderView : Shared.Controls.Pages.MOBIContentPage {
        /// <summary>
        /// Inline scanner for the non-Scandit engine; it is created once when shown and is stopped,
        /// disposed and set to null when hidden.
        /// </summary>
        CameraScanner cameraScanner;

        Shared.Ordering.Headers.Order order;
        Shared.Setup.SettingsReader settingsReader;
        /// <summary>
        /// Popup scanner page; it is set when shown and cleared by its close callback, and pause
        /// requests do nothing while it is null.
        /// </summary>
        Shared.Scanners.Scandit.ScanditScanner scanditPage;

        bool firstAppearance = true;
        /// <summary>
        /// Starts true, so visibility requests that come before the first check finishes are not
        /// blocked.
        /// </summary>
        bool allowCameraScanning = true;

        string currentScanEngine = "";

        public OrderView(Shared.Ordering.Headers.Order order, params object[] parameters) {
            // Initialize components
            InitializeComponent();

            // Create the Settings Reader
            settingsReader = new Shared.Setup.SettingsReader(Shared.Setup.Settings.Instance);

            // Set the order variable
            this.order = order;

            // Initialize list view column count
            int itemColumnCount = -1;
            // With a null order the count stays at -1 and the device fallback below applies.
            if (order != null) {
                Shared.Ordering.Auxiliary.ParameterReader reader = new Shared.Ordering.Auxiliary.ParameterReader(order.Parameters);
                itemColumnCount = reader.ListColumnCount;
            }
            // Last ditch save if list view column still not initialized
            if (itemColumnCount < 1) {
                // For example, a tablet whose order gives no valid count gets 2 columns, and a
                // phone gets 1.
                if (Device.Idiom == TargetIdiom.Tablet) {
                    itemColumnCount = 2;
                } else {
                    itemColumnCount = 1;
                }
            }
            ((GridLayout)lstItems.LayoutManager).SpanCount = itemColumnCount;

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // Create and assign the view model
            OrderViewModelFactory factory = new OrderViewModelFactory(order, parameters);
            OrderViewModel vm = factory.Create(Navigation);

            // These delegates let the view model drive parts of the page it cannot reach itself.
            vm.OnCameraPauseChanged = cameraPauseChanged;
            vm.CameraVisisbilityApplied = applyCameraVisibility;
            // Begin and commit wrap a run of list updates so the list applies them together.
            vm.BatchBegin = delegate { lstItems.BatchBegin(); };
            vm.BatchEnd = delegate { lstItems.BatchCommit(); };
            vm.FocusRequest = focusRequested;
            vm.FocusDismiss = focusDismissed;

            // Bind
            BindingContext = vm;
        }

        /// <summary>
        /// Checks in order: app settings, then order parameters, then, off iOS, camera hardware and
        /// the current permission. Either hardware or permission can deny, while on iOS only the
        /// two settings gates apply.
        /// </summary>
        private async Task<bool> canAllowCameraScanning() {
            bool allow = true;
            Shared.Ordering.Auxiliary.ParameterReader reader = order.ParameterReader;
            if (!settingsReader.CameraScanEnabled) {
                allow = false; // Ignore camera scanning per SHARED settings
            } else if (!reader.CameraScanEnabled) {
                allow = false; // Don't allow camera scanning per order parameters

            } else if (Device.RuntimePlatform != Device.iOS) {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported) {
                    // There is no camera available
                    allow = false;
                }
                // Only reads the permission status; it does not ask the user.
                if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
                    // Don't have camera permissions
                    allow = false;
                }
            }
            return allow;
        }

        protected async override void OnAppearing() {
            if (firstAppearance) {
                // Runs on the first appearance only, so the result holds for the page's lifetime.
                allowCameraScanning = await canAllowCameraScanning();
                firstAppearance = false;
            }

            // Runs after the awaited check, so the base handler sees the final allowCameraScanning
            // value.
            base.OnAppearing();
        }

        protected async override void OnDisappearing() {
            // Hides the camera when leaving the page, which pops the popup scanner or removes the
            // inline one.
            await applyCameraVisibility(false);
            base.OnDisappearing();
        }

        private void cameraPauseChanged(bool paused) {
            if (scanditPage == null) {
                return;
            }
            if (paused) {
                scanditPage.Pause();
            } else {
                scanditPage.Resume();
            }
        }

        private async Task applyCameraVisibility(bool isCameraVisisble) {
            if (!allowCameraScanning) {
                return;
            }
            // Settings are read again on each call, so a changed engine choice takes effect
            // without rebuilding the page.
            settingsReader = new Shared.Setup.SettingsReader(Shared.Setup.Settings.Instance);
            if (settingsReader.CameraScanEngine == "scandit") {
                // We are using Scandit
                currentScanEngine = settingsReader.CameraScanEngineFlag;
                if (isCameraVisisble) {
                    // Create the scanner and show it
                    scanditPage = new ScanditScanner(Shared.Setup.Settings.Instance, order, onScanditBarcodeScanned, onScanditScannerClosed);

                    // Each show builds a new popup page.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(scanditPage);
                } else {
                    // Stop and kill the scanner if it exists
                    if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) {
                        // Pops every popup on the stack, not only the scanner, and does not wait
                        // for it to finish.
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                    }
                }
            } else {
                // We are using the HoneyComb camera scanner
                currentScanEngine = "";
                if (isCameraVisisble) {
                    // Stops a second scanner being added when the camera is already shown.
                    if (cameraScanner == null) {
                        // Create
                        cameraScanner = new CameraScanner(order) {
                            TopBufferHeight = 50.0
                        };

                        // Call bindings
                        cameraScanner.SetBinding(IsEnabledProperty, "CameraScanVisible");
                        // The scanner inherits the page's BindingContext from the grid, so these
                        // paths refer to view-model properties.
                        cameraScanner.SetBinding(CameraScanner.MiddleBufferHeightProperty, "SearchBarHeight");
                        cameraScanner.SetBinding(IsVisibleProperty, "CameraScanVisible");
                        cameraScanner.SetBinding(CameraScanner.ScannerEnabledProperty, "CameraScanVisible");
                        cameraScanner.SetBinding(CameraScanner.PausedProperty, "CameraScanPaused");
                        cameraScanner.SetBinding(CameraScanner.ValueScannedCommandProperty, "CameraValueScanned");
                        cameraScanner.SetBinding(CameraScanner.InactiveCommandProperty, "CameraInactiveCommand");
                        cameraScanner.SetBinding(CameraScanner.CloseCameraCommandProperty, "CameraCloseCommand");

                        // Add to grid
                        gridCameraArea.Children.Add(cameraScanner);
                    }
                } else {
                    // Remove
                    if (cameraScanner != null) {
                        // Stops the scanner before removing and disposing it; nulling the field
                        // lets the next show build a fresh one.
                        await cameraScanner.Stop();
                        gridCameraArea.Children.Remove(cameraScanner);
                        cameraScanner.Dispose();
                        cameraScanner = null;
                    }
                }
            }
        }

        private void onScanditScannerClosed() {
            // Tells the view model the camera is hidden once the popup closes itself.
            scanditPage = null;
            ((OrderViewModel)BindingContext).CameraScanVisible = false;
        }

        /// <summary>
        /// Only the scanned value is passed to the view model; the symbology is dropped.
        /// </summary>
        private async Task onScanditBarcodeScanned(string value, string symbology) {
            await ((OrderViewModel)BindingContext).onCameraItemScanned(value);
        }

        private void focusRequested() {
            try {
                // Focus if this page is at the top of the stack
                if (Navigation.NavigationStack.LastOrDefault() == this) {
                    entry.Focus();
                }
            } catch {
            }
        }
        private void focusDismissed() {
            try {
                // Exceptions from unfocusing are swallowed, as they are in focusRequested.
                entry.Unfocus();
            } catch {
            }
        }
    }
}
