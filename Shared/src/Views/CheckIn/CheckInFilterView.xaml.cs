/*
 * Check-in filter page that decides once, on its first appearance, whether camera scanning is
 * allowed, then shows or hides a scanner whenever the view model invokes the visibility callback
 * wired in the constructor. Depending on the configured engine, the scanner is either a Scandit
 * popup pushed onto the popup stack or an inline CameraScanner added to gridCameraArea, with its
 * properties bound to the view model. Scan results and the closing of the popup are routed back
 * into the CheckInFilterViewModel held as BindingContext. Leaving the page requests hiding, which
 * tears down whichever scanner is active.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Shared.Controls.Pages;
using Shared.Controls.Views;
using Shared.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Ordering.Filters;
using Shared.Setup;
using Shared.ViewModels.CheckIn;
using Shared.Scanners.Scandit;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;


namespace Shared.Views.CheckIn
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CheckInFilterView : MOBIContentPage
  {
    bool firstAppearance = true;
    /// <summary>
    /// Stays true until the first OnAppearing check finishes, so a visibility request arriving
    /// before then is not blocked.
    /// </summary>
    bool allowCameraScanning = true;

    SettingsReader settingsReader;
    CameraScanner cameraScanner;
    readonly Order order;

    public CheckInFilterView (Order order, CheckInFilter filter)
		{
			InitializeComponent ();
      NavigationPage.SetHasNavigationBar(this, false);
      settingsReader = new SettingsReader(Settings.Instance);

      this.order = order;

      var vm = new CheckInFilterViewModel(this.Navigation, order, filter);
      // The view model calls back into applyCameraVisibility to show or hide the scanner, while
      // the page owns the actual controls.
      vm.CameraVisisbilityApplied = new Delegates.Delegates.OnCameraVisibilityDelegate(applyCameraVisibility);

      BindingContext = vm;
		}

    /// <summary>
    /// Both the app settings and the order's parameters must enable camera scanning. On platforms
    /// other than iOS, the device must also have a camera that can take photos, and camera
    /// permission must already be granted; iOS skips those checks here.
    /// </summary>
    private async Task<bool> canAllowCameraScanning()
    {
      bool allow = true;
      ParameterReader parameterReader = order.ParameterReader;
      if (!settingsReader.CameraScanEnabled)
      {
        allow = false;
      }
      else if (!parameterReader.CameraScanEnabled)
      {
        allow = false;
      }
      else if (Device.RuntimePlatform != Device.iOS)
      {
        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
        {
          allow = false;
        }

        // Only checks the status and never requests permission, so any status other than Granted
        // gives false.
        PermissionStatus camera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

        if (camera != PermissionStatus.Granted)
        {
          allow = false;
        }
      }
      return allow;
    }

    protected override async void OnAppearing()
    {
      if (firstAppearance)
      {
        allowCameraScanning = await canAllowCameraScanning();
        firstAppearance = false;
      }

      base.OnAppearing();
    }

    protected override async void OnDisappearing()
    {
      await applyCameraVisibility(false);

      base.OnDisappearing();
    }

    private async Task applyCameraVisibility(bool isCameraVisisble)
    {
      if (!allowCameraScanning)
      {
        return;
      }

      // Rebuilt on each call so that a changed scan engine setting is picked up.
      settingsReader = new SettingsReader(Settings.Instance);
      if (settingsReader.CameraScanEngine == "scandit")
      {
        if (isCameraVisisble)
        {
          ScanditScanner scanner = new ScanditScanner(Settings.Instance, order, onScanditBarcodeScanned, onScanditScannerClosed);
          await PopupNavigation.Instance.PushAsync(scanner, true);
        }
        else if (PopupNavigation.Instance.PopupStack.Count > 0)
        {
          // Not awaited, and it pops every popup on the stack, not only the scanner.
          PopupNavigation.Instance.PopAllAsync();
        }
      }
      else
      {
        if (isCameraVisisble)
        {
          // The null check stops a second scanner from being added if show is requested twice.
          if (cameraScanner == null)
          {
            cameraScanner = new CameraScanner(order);
            cameraScanner.TopBufferHeight = 50;
            // These bindings resolve against the inherited BindingContext, which is the view
            // model.
            cameraScanner.SetBinding(IsEnabledProperty, "CameraScanVisible");
            cameraScanner.SetBinding(CameraScanner.MiddleBufferHeightProperty, "SearchBarHeight");
            cameraScanner.SetBinding(IsVisibleProperty, "CameraScanVisible");
            cameraScanner.SetBinding(CameraScanner.ScannerEnabledProperty, "CameraScanVisible");
            cameraScanner.SetBinding(CameraScanner.PausedProperty, "CameraScanPaused");
            cameraScanner.SetBinding(CameraScanner.ValueScannedCommandProperty, "CameraValueScanned");
            cameraScanner.SetBinding(CameraScanner.CloseCameraCommandProperty, "CameraCloseCommand");

            gridCameraArea.Children.Add(cameraScanner);
          }
        }
        else
        {
          if (cameraScanner != null)
          {
            // The scanner is stopped before removal and disposal, and the field is cleared so the
            // next show builds a fresh one.
            await cameraScanner.Stop();
            gridCameraArea.Children.Remove(cameraScanner);
            cameraScanner.Dispose();
            cameraScanner = null;
          }
        }
      }
    }

    /// <summary>
    /// Keeps the view model's visibility flag in step when the Scandit popup is closed.
    /// </summary>
    private void onScanditScannerClosed()
    {
      ((CheckInFilterViewModel) BindingContext).CameraScanVisible = false;
    }

    private async Task onScanditBarcodeScanned(string value, string symbology)
    {
      // The symbology is dropped, and only the scanned value is passed on.
      await ((CheckInFilterViewModel)BindingContext).onCameraValueScanned(value);
    }
	}
}
