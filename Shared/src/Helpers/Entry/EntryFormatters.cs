using System;
using System.Globalization;

namespace Shared.Helpers.Entry
{
    public class EntryFormatters
    {
        /// <summary>
        /// Unknown format types return the input unchanged.
        /// </summary>
        public static string FormatAs(string input, string formatType)
        {
            string retVal = input;

            if (formatType == "price")
            {
                retVal = AsPrice(input);
            } else if (formatType == "numeric") {
                retVal = AsNumeric(input);
            }
            

            return retVal;
        }

        /// <summary>
        /// Digits are read as cents: the device culture's decimal separator is dropped and put back
        /// before the last two digits. So, with a dot, "123" becomes "1.23", "5" becomes "0.05"
        /// and "1.2" becomes "0.12". Text that fails to parse gives "0.00".
        /// </summary>
        public static string AsPrice(string input)
        {

            if (string.IsNullOrEmpty(input))
                return input;

            string retVal = input;

            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            retVal = retVal.Replace(separator, "");

            if (retVal.Length < 3)
            {
                retVal = retVal.PadLeft(3, '0');
            }

            retVal = retVal.Insert(retVal.Length - 2, separator);

            float n = 0;

            float.TryParse(retVal, out n);

            return n.ToString("F2");

        }

        /// <summary>
        /// Keeps only ASCII digits, so "12-3a" becomes "123".
        /// </summary>
        public static string AsNumeric(string input)
        {

            if (string.IsNullOrEmpty(input))
                return input;

            string retVal = "";

            for (int i = 0; i < input.Length; i++)
            {

                if (input[i] >= '0' && input[i] <= '9')
                {
                    retVal += input[i];
                }
            }

            return retVal;
        }

    }
}
