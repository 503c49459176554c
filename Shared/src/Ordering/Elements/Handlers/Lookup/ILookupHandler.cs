/*
 * Declares an asynchronous item lookup that takes a millisecond value and yields a bool.
 */
using System.Threading.Tasks;

namespace Shared.Ordering.Elements.Handlers.Lookup
{
    public interface ILookupHandler
    {
        Task<bool> Lookup(Item item, double milliseconds);
    }
}
