/*
 * Declares an empty public class with no members.
 */
namespace Shared.Helpers.Connectivity
{
    public class ConnectivityHelperOld
    {
    }
}
