/*
 * Runs the print setup page. The printer name and print-on-demand flag come from the settings at
 * construction. The first appearance fills the printer list from connected Bluetooth devices and
 * loads the label and receipt formats the server offers for the order's customers and types.
 * Search adds connected and unpaired devices to the list. DONE pairs a printer that is not yet
 * connected, then writes the choices to the settings and leaves the page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AirServices.DTO.Responses;
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Printing;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Base;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.ViewModels.Printing
{
    /// <summary>
    /// Printer setup: the Bluetooth printer, the tag and receipt formats offered for the order's
    /// customer and type, and print on demand. DONE saves them into the settings.
    /// </summary>
    public class PrintSetupViewModel : BaseViewModel
    {
        /// <summary>
        /// May be null; load then asks the server with empty customer and type lists.
        /// </summary>
        private Order order;

        public override string SecondaryHeaderDisplayString
        {
            get { return "PRINT SETUP"; }
        }

        public ObservableCollection<string> Printers { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<LabelFormat> LabelFormats { get; set; } = new ObservableCollection<LabelFormat>();
        public ObservableCollection<ReceiptFormat> ReceiptFormats { get; set; } = new ObservableCollection<ReceiptFormat>();

        private string printerName;
        public string PrinterName
        {
            get { return printerName; }
            set { printerName = value; NotifyPropertyChanged("PrinterName"); }
        }

        private LabelFormat labelFormat;
        public LabelFormat LabelFormat
        {
            get { return labelFormat; }
            set { labelFormat = value; NotifyPropertyChanged("LabelFormat"); }
        }

        private ReceiptFormat receiptFormat;
        public ReceiptFormat ReceiptFormat
        {
            get { return receiptFormat; }
            set { receiptFormat = value; NotifyPropertyChanged("ReceiptFormat"); }
        }

        public bool PrintOnDemand { get; set; }

        public TapCommand SearchCommand { get; set; }
        public TapCommand DoneCommand { get; set; }

        /// <summary>
        /// Resolved from DependencyService on every use rather than stored.
        /// </summary>
        private IBluetooth bluetooth
        {
            get { return DependencyService.Get<IBluetooth>(); }
        }

        /// <param name="order">the order whose customer and type select the formats offered; may be null</param>
        public PrintSetupViewModel(INavigation navigation, Order order) : base(navigation)
        {
            this.order = order;

            PrinterName = settings.Bluetooth.PrinterName;
            PrintOnDemand = settings.Bluetooth.PrintOnDemand;

            SearchCommand = new TapCommand(searchMethod, 1000);
            DoneCommand = new TapCommand(doneMethod, 1000);
        }

        public override void ViewAppearing(bool firstApperance)
        {
            if (firstApperance)
            {
                // Only the first appearance loads, since load appends to the collections and a
                // second run would list every format twice.
                load();
            }

            base.ViewAppearing(firstApperance);
        }

        private async void load()
        {
            await ShowWaitScreen("retrieving print formats...");

            addPrinters(bluetooth.ConnectedDevices);

            List<Customer> customers = order?.Customers ?? new List<Customer>();
            List<Shared.Ordering.Auxiliary.Type> types = order?.Types ?? new List<Shared.Ordering.Auxiliary.Type>();

            WebApiPrint api = new WebApiPrint(settings);
            // The two requests run one after the other, and a null response gives an empty list
            // rather than an error.
            PrintResponse labels = await api.GetLabelFormats(settings.User, customers, types);
            PrintResponse receipts = await api.GetReceiptFormats(settings.User, customers, types);

            // The saved formats are matched by name, since the server sends new instances.
            foreach (LabelFormat format in labels?.LabelFormats ?? new List<LabelFormat>())
            {
                LabelFormats.Add(format);
            }
            LabelFormat = LabelFormats.FirstOrDefault(x => x.Name == settings.Bluetooth.LabelFormat?.Name);

            foreach (ReceiptFormat format in receipts?.ReceiptFormats ?? new List<ReceiptFormat>())
            {
                ReceiptFormats.Add(format);
            }
            // When no format was saved, or the saved one is not offered now, the selection stays
            // null.
            ReceiptFormat = ReceiptFormats.FirstOrDefault(x => x.Name == settings.Bluetooth.ReceiptFormat?.Name);

            await HideWaitScreen();
        }

        private void addPrinters(IEnumerable<string> devices)
        {
            string current = PrinterName;
            foreach (string device in devices ?? new List<string>())
            {
                // Contains keeps each device name once, so repeated searches and the connected
                // list add no duplicate entries.
                if (!Printers.Contains(device))
                {
                    Printers.Add(device);
                }
            }

            // Filling the picker clears its selection, so the chosen printer is set again.
            PrinterName = current;
        }

        private async void searchMethod()
        {
            // The device picker is awaited first; then the connected devices and the unpaired
            // devices are merged in that order.
            await bluetooth.SelectDevice();
            addPrinters(bluetooth.ConnectedDevices);
            addPrinters(await bluetooth.UnpairedDevices());
        }

        private async void doneMethod()
        {
            // A printer found by the search is paired before it is kept.
            if (!string.IsNullOrEmpty(PrinterName) && !bluetooth.ConnectedDevices.Contains(PrinterName))
            {
                // A failed pairing shows an alert and returns without saving, leaving the page
                // open with the previous settings intact.
                if (!await bluetooth.PairWith(PrinterName))
                {
                    await DisplayAlert("Pairing Failed", "Sorry, but the printer " + PrinterName + " could not be paired.", "Okay");
                    return;
                }
            }

            settings.Bluetooth.PrinterName = PrinterName;
            // PrinterAddress is given the same name string as PrinterName.
            settings.Bluetooth.PrinterAddress = PrinterName;
            settings.Bluetooth.LabelFormat = LabelFormat;
            settings.Bluetooth.ReceiptFormat = ReceiptFormat;
            settings.Bluetooth.PrintOnDemand = PrintOnDemand;
            // Saved before the page is popped without animation, so the settings are stored by the
            // time the page closes.
            settings.Save();

            await navigation.PopAsync(false);
        }
    }
}
