/*
 * Scanner control: initialization plus disabling and enabling the reader.
 */
namespace Shared.ServiceInterfaces
{
    public interface IScanner
    {
        void Initialize();
        void DisableReader();
        void EnableReader();
    }
}
