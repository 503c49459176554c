/*
 * Device and app facts: version string plus major, minor and build numbers, app context, SDK
 * level, display sizes and densities, device id and carrier name; it also fetches latest-version
 * info asynchronously and shows an update page.
 */
using Shared.Setup.Config;
using System;
using System.Threading.Tasks;

namespace Shared.ServiceInterfaces
{
    public interface IDevice
    {
        string Version { get; }
        int Major { get; }
        int Minor { get; }
        int Build { get; }
        object AppContext { get; }
        int SDK { get; }
        int DisplayWidth { get; }
        int DisplayHeight { get; }
        int AbsoluteWidth { get; }
        int AbsoluteHeight { get; }
        float Density { get; }
        float ScaledDensity { get; }
        string DeviceId { get; }
        string CarrierName { get; }

        Task<DeviceVersionInfo> GetLatestVersion();
        void ShowUpdatePage();
    }
}
