/*
 * Logging sink with tagged debug and info levels.
 */
namespace Shared.ServiceInterfaces
{
    public interface ILog
    {
        void Debug(string tag, string text);
        void Info(string tag, string text);
    }
}
