using Xamarin.Forms;

using Shared.ServiceInterfaces;

namespace Shared.Barcodes.Honeywell
{
    /// <summary>
    /// The Honeywell hardware reader. Its SDK lives in the platform, behind the IScanner service;
    /// a phone without one has no such service and nothing to start.
    /// </summary>
    public class HoneywellScanner
    {
        public void Initialize()
        {
            DependencyService.Get<IScanner>()?.Initialize();
        }
    }
}
