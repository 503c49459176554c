using System.Reflection;

namespace Shared.Helpers.Reflection
{
    /// <summary>
    /// Reads template variables such as "Number" or "Details.UPC1" from an object by property
    /// name, ignoring case; dots walk into nested objects.
    /// </summary>
    public static class Property
    {
        public static bool TryGetVariableValue(string variable, object source, out object value)
        {
            value = source;
            if (string.IsNullOrEmpty(variable))
                return false;

            foreach (string name in variable.Split('.'))
            {
                if (value == null)
                    return false;

                PropertyInfo property = value.GetType().GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    value = null;
                    return false;
                }

                value = property.GetValue(value);
            }

            return true;
        }
    }
}
