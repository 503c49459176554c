using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Shared.Permissions
{
    /// <summary>
    /// Asks, on a new device, for the permissions the app works with: the camera, for scanning.
    /// </summary>
    public class PermissionHandler
    {
        public async Task CheckAndPrompt()
        {
            PermissionStatus camera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (camera != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
            }
        }
    }
}
