using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.Licensing;

using Shared.Setup;
using Shared.Ordering.Headers;
using Shared.ViewModels.Items;
using Shared.ViewCellModels.Items;
using Shared.Controls.Buttons;
using Shared.Controls.Views;
using Shared.Controls.Pages;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Auxiliary;

using Shared.Behaviors;
using Shared.WebApi.Objects;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Shared.Scanners.Scandit;
using Shared.Scanners;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.SfPdfViewer.XForms.Internal;

#if __IOS__
using DeviceOrientation = UIKit.UIDeviceOrientation;
using UIKit;
#else
using DeviceOrientation = Xamarin.Forms.Internals.DeviceOrientation;
#endif

namespace Shared.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemListView : MOBIContentPage
    {
        private TypeOfList listType;
        private SettingsReader settingsReader = null;

        private bool firstAppearance = true;
        private bool allowCameraScanning = true;

        private Order order = null;

        private CameraScanner cameraScanner;

        private enum TypeOfList
        {
            LIST,
            GROUP,
            CAROUSEL,
            PDF
        }

        private TypeOfList GetTypeOfList(ItemSetDisplay display)
        {
            if (display != null)
            {
                string type = display.Type.ToLower();
                switch (type)
                {
                    case "group":
                        return TypeOfList.GROUP;
                    case "carousel":
                        return TypeOfList.CAROUSEL;
                    case "pdf":
                        return TypeOfList.PDF;
                    default:
                        break;
                }
            }
            return TypeOfList.LIST;
        }

        private VisualContainer container = null;

        public ItemListView()
        {
            InitializeComponent();
            settingsReader = new SettingsReader(Settings.Instance);

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                (lstItems.LayoutManager as GridLayout).SpanCount = 2;
            }
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public ItemListView(Order order, ItemSetDisplay itemSetDisplay = null)
        {
            InitializeComponent();
            settingsReader = new SettingsReader(Settings.Instance);
            
            this.order = order;

            container = SfListViewHelper.GetVisualContainer(lstItems);
            listType = GetTypeOfList(itemSetDisplay);
            if (listType == TypeOfList.LIST)
            {
                int columns = -1;
                if (order != null)
                {
                    ParameterReader parameterReader = new ParameterReader(order.Parameters);
                    columns = parameterReader.ListColumnCount;
                }
                if (columns < 1)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        columns = 2;
                    }
                    else
                    {
                        columns = 1;
                    }
                }
                (lstItems.LayoutManager as GridLayout).SpanCount = columns;
            }
            else
            {
                lstItems.ScrollStateChanged += ListView_ScrollStateChanged;
            }
            NavigationPage.SetHasNavigationBar(this, false);
            this.pdfviewer.Toolbar.Enabled = false;
            this.pdfviewer.MaximumZoomPercentage = 300;
        }

        private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Idle)
            {
                VisibleLinesCollection rows = container.ScrollRows.GetVisibleLines(false);
                if (rows.Count < 1)
                {
                    return;
                }
                else
                {
                    if(rows[0].IsClipped)
                    {
                        if(rows[0].ScrollOffset < (this.lstItems.ItemSize)/2.0)
                        {
                            (this.BindingContext as ItemListViewModel).ReportFocusedIndex(rows[0].LineIndex);
                            this.lstItems.LayoutManager.ScrollToRowIndex(rows[0].LineIndex, true);
                        }
                        else if(rows.Count > 1)
                        {
                            (this.BindingContext as ItemListViewModel).ReportFocusedIndex(rows[1].LineIndex);
                            this.lstItems.LayoutManager.ScrollToRowIndex(rows[1].LineIndex, true);
                        }
                    }
                    else
                    {
                        (this.BindingContext as ItemListViewModel).ReportFocusedIndex(rows[0].LineIndex);
                    }
                }
            }
        }

        private async Task<bool> canAllowCameraScanning()
        {
            bool allow = true;
            if(settingsReader == null)
            {
                settingsReader = new SettingsReader(Settings.Instance);
            }

            ParameterReader parameterReader = null;
            if(order != null)
            {
                parameterReader = order.ParameterReader;
            }
            if (!settingsReader.CameraScanEnabled)
            {
                allow = false;
            }
            else if(parameterReader != null && !parameterReader.CameraScanEnabled)
            {
                allow = false;
            }
            else if (Device.RuntimePlatform != Device.iOS)
            {
                if ((!Plugin.Media.CrossMedia.Current.IsCameraAvailable) || (!Plugin.Media.CrossMedia.Current.IsTakePhotoSupported))
                {
                    allow = false;
                }
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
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
                if(BindingContext != null && BindingContext is ItemListViewModel)
                {
                    (BindingContext as ItemListViewModel).CameraVisisbilityApplied = applyCameraVisibility;
                }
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
            settingsReader = new SettingsReader(Settings.Instance);
            if (settingsReader.CameraScanEngine == "scandit")
            {
                if (isCameraVisisble)
                {
                    ScanditScanner scanditScanner = new ScanditScanner(Settings.Instance, order, onScanditBarcodeScanned, onScanditScannerClosed);
                    await PopupNavigation.Instance.PushAsync(scanditScanner, true);
                }
                else
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        PopupNavigation.Instance.PopAllAsync(true);
                    }
                }
            }
            else //native camera
            {
                if (isCameraVisisble)
                {
                    if (cameraScanner == null)
                    {
                        cameraScanner = new CameraScanner(order);
                        cameraScanner.TopBufferHeight = 50;
                        cameraScanner.SetBinding(CameraScanner.IsEnabledProperty, "CameraScanVisible");
                        cameraScanner.SetBinding(CameraScanner.MiddleBufferHeightProperty, "SearchBarHeight");
                        cameraScanner.SetBinding(CameraScanner.IsVisibleProperty, "CameraScanVisible");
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
                        await cameraScanner.Stop();
                        gridCameraArea.Children.Remove(cameraScanner);
                        cameraScanner.Dispose();
                        cameraScanner = null;
                    }
                }
            }
        }

        private void onScanditScannerClosed()
        {
            if(BindingContext != null && BindingContext is ItemListViewModel)
            {
                (BindingContext as ItemListViewModel).CameraScanVisible = false;
            }
        }

        private async Task onScanditBarcodeScanned(string value, string symbology)
        {
            if (BindingContext != null && BindingContext is ItemListViewModel)
            {
                await (BindingContext as ItemListViewModel).onCameraValueScanned(value);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (listType == TypeOfList.CAROUSEL)
            {
                double height = 0;
                foreach (var rowDefinition in gridMain.RowDefinitions)
                {
                    height += rowDefinition.Height.Value;
                }
            }
        }

        private void PdfViewerControl_DoubleTapped(object sender, TouchInteractionEventArgs e)
        {
            if(this.pdfviewer.ZoomPercentage < this.pdfviewer.MaximumZoomPercentage)
            {
                this.pdfviewer.ZoomPercentage = this.pdfviewer.MaximumZoomPercentage;
            }
            else
            {
                this.pdfviewer.ZoomPercentage = 100;
            }
            
        }

        public ItemListView(Order order, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails) : this(order, itemSetDisplay)
        {

        }

        public Entry entry => searchEntry;

        public void OnItemFocused(ItemViewCellModel item)
        {
            if (lstItems != null)
            {
                if (lstItems.Orientation == Syncfusion.ListView.XForms.Orientation.Vertical)
                {
                    lstItems.ScrollTo(item, Syncfusion.ListView.XForms.ScrollToPosition.Start, true);
                }
                else
                {
                    lstItems.ScrollTo(item, Syncfusion.ListView.XForms.ScrollToPosition.Center, false);
                }
            }
        }

        private void pdfviewer_HyperlinkClicked(object sender, HyperlinkClickedEventArgs args)
        {
            string pdfHyperlink = args.Uri;
            if(pdfHyperlink.Contains(":"))
            {
                int index = pdfHyperlink.IndexOf(":");
                pdfHyperlink = pdfHyperlink.Substring(index + 1);
            }
            if(pdfHyperlink.Contains("."))
            {
                pdfHyperlink = pdfHyperlink.Substring(0, pdfHyperlink.IndexOf("."));
            }

            pdfHyperlink = pdfHyperlink.Replace("/", "");
            if(listType == TypeOfList.PDF)
            {
                (BindingContext as ItemListViewModel).ShowItemByNumber(pdfHyperlink);
            }
            else
            {
                (BindingContext as ItemListViewModel).ReportFocusedItemByNumber(pdfHyperlink);
            }
            
            args.Handled = true;
        }
    }
}
