/*
 * Declares showing a message asynchronously, with an optional callback action that defaults to
 * null.
 */
using System.Threading.Tasks;

namespace Shared.Scanners.Scandit.Services
{
    public interface IMessageService
    {
        Task ShowAsync(string message, System.Action handler = null);
    }
}
