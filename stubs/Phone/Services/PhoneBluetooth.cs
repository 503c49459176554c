// Phone stand-in: the Bluetooth printer (IBluetooth); what it is sent is appended to Printer/<printer>.txt
// in the data folder. A search finds one printer, "BT PRINTER", until it is paired.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneBluetooth : IBluetooth
    {
        static readonly List<string> paired = new List<string>();

        internal static void Reset() { lock (paired) paired.Clear(); }

        public static string PrinterFile(string printer)
            => Path.Combine(Platform.DataFolder, "Printer", string.Concat(printer.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)) + ".txt");

        public List<string> ConnectedDevices { get { lock (paired) return paired.ToList(); } }
        public Task<List<string>> UnpairedDevices() { lock (paired) return Task.FromResult(new[] { "BT PRINTER" }.Except(paired).ToList()); }
        public Task SelectDevice() => Task.CompletedTask;

        public Task<bool> PairWith(string address)
        {
            lock (paired) if (!paired.Contains(address)) paired.Add(address);
            return Task.FromResult(true);
        }

        public async Task<bool> SendData(string nameOfPrinter, string dataToSend, int millisToDelay)
        {
            if (string.IsNullOrEmpty(nameOfPrinter)) return false;
            var file = PrinterFile(nameOfPrinter);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            lock (paired) File.AppendAllText(file, dataToSend ?? "");
            if (millisToDelay > 0) await Task.Delay(millisToDelay);
            return true;
        }
    }
}
