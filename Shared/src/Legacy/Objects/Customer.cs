namespace Shared.Legacy.Objects
{
    /// <summary>
    /// The customer the settings' header shows as "number - name".
    /// </summary>
    public class Customer
    {
        public string Number { get; set; }
        public string Name { get; set; }
    }
}
