/*
 * Reports the operating system's Light or Dark theme asynchronously.
 */
using System.Threading.Tasks;

namespace Shared.ServiceInterfaces
{
    public enum Theme
    {
        Light, Dark
    }
    public interface IEnvironment
    {
        Task<Theme> GetOperatingSystemTheme();
    }
}
