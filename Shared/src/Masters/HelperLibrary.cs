namespace Shared.Masters
{

    /// <summary>
    /// The settings' library of helper data; kept in the settings file.
    /// </summary>
    public class HelperLibrary
    {
    }

}
