namespace Shared.Masters
{

    /// <summary>
    /// The supplier the server confirmed for the supplier code at activation, kept in the settings.
    /// </summary>
    public class SupplierConfiguration
    {
    }

}
