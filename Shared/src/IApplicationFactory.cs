/*
 * Defines a factory with a single method that builds the App instance.
 */
namespace Shared
{
    public interface IApplicationFactory
    {
        App Create();
    }
}
