using Shared.Converters;

namespace Shared.Legacy.Objects
{
    /// <summary>
    /// Conversions of text read from configuration: "1" and "true" in any case are true.
    /// </summary>
    public static class Convert
    {
        public static bool ToBool(string value)
        {
            return value.ToBool();
        }
    }
}
