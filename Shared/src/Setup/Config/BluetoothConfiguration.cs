/*
 * Carries the Bluetooth printer's name and address, the label and receipt formats, and a
 * print-on-demand flag that is false unless set.
 */
using Shared.Printing;

namespace Shared.Setup.Config
{

    public class BluetoothConfiguration
    {
        public string PrinterName { get; set; }
        public string PrinterAddress { get; set; }
        public bool PrintOnDemand { get; set; } = false;
        public LabelFormat LabelFormat { get; set; }
        public ReceiptFormat ReceiptFormat { get; set; }

    }
}
