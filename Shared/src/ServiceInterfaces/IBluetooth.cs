/*
 * Bluetooth access: connected devices, async unpaired-device discovery and selection, pairing by
 * address, and sending data to a named printer after a millisecond delay.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.ServiceInterfaces
{
    public interface IBluetooth
    {
        List<string> ConnectedDevices { get; }
        Task<List<string>> UnpairedDevices();
        Task SelectDevice();
        Task<bool> PairWith(string address);
        Task<bool> SendData(string nameOfPrinter, string dataToSend, int millisToDelay);
    }
}
