/*
 * Reports whether a value's text parses as a 32-bit integer.
 */
namespace Shared.Converters
{
	public class Check
	{
		public static bool IsInt32(object obj)
		{
			int value = 0;
			return int.TryParse(obj?.ToString() ?? "", out value);
		}
	}
}
