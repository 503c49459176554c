/*
 * Expands an eight-digit UPC-E code whose number system is 0 into a twelve-digit UPC-A code and
 * appends a newly computed check digit. IsUPCE0 is the length-and-prefix test to run before
 * ExpandUPCE0, which needs at least seven digit characters.
 */
using System;

namespace Shared.Helpers.Barcodes
{
    public class Barcode
    {
        public static bool IsUPCE0(string value)
        {
            if(value.Length == 8 && value.StartsWith("0"))
            {
                return true;
            }
            return false;
        }

        public static string ExpandUPCE0(string value)
        {
            // Only characters two through seven are read: the leading 0 is added back below and
            // the input's own check digit is ignored.
            string str = value.Substring(1, 6);
            string s1 = str.Substring(0, 1);
            string s2 = str.Substring(1, 1);
            string s3 = str.Substring(2, 1);
            string s4 = str.Substring(3, 1);
            string s5 = str.Substring(4, 1);
            string s6 = str.Substring(5, 1);
            string result1 = "";
            string result2 = "";

            // The last of the six digits decides how the others spread out; for 01234505, s6 is 0,
            // which gives 12000 and 00345, so the UPC-A is 01200000345 before its check digit.
            if (s6 == "0")
            {
                result1 = s1 + s2 + s6 + "00";
                result2 = "00" + s3 + s4 + s5;
            } else if (s6 == "1")
            {
                result1 = s1 + s2 + s6 + "00";
                result2 = "00" + s3 + s4 + s5;
            } else if (s6 == "2")
            {
                result1 = s1 + s2 + s6 + "00";
                result2 = "00" + s3 + s4 + s5;
            } else if (s6 == "3")
            {
                result1 = s1 + s2 + s3 + "00";
                result2 = "000" + s4 + s5;
            } else if(s6 == "4")
            {
                result1 = s1 + s2 + s3 + s4 + "0";
                result2 = "0000" + s5;
            } else
            {
                // Last digits 5 to 9, and any other character, take this branch.
                result1 = s1 + s2 + s3 + s4 + s5;
                result2 = "0000" + s6;
            }

            string upca = "0" + result1 + result2;
            string lastDigit = CalcCheckDigit(upca);

            return upca + lastDigit;
        }

        private static string CalcCheckDigit(string strMsg)
        {
            int j;
            string strChk;
            j = 0;

            // Weights 7 and 9 equal -3 and -1 modulo 10, so the sum's last digit is the standard
            // UPC check digit; for 01200000345 the odd positions give 10×7 and the even ones 5×9,
            // 115, so the digit is 5.
            for (int i = 1; i <= 11; i++)
            {
                strChk = strMsg.Substring(i - 1, 1);

                if (isOdd(i))
                {
                    j = j + (System.Convert.ToInt32(strChk) * 7);
                }
                else
                {
                    j = j + (System.Convert.ToInt32(strChk) * 9);
                }
            }

            // Adding 48 turns the 0–9 remainder into its ASCII digit character.
            j = (j % 10) + 48;
            return ((char)j).ToString();
        }

        private static bool isEven(int y)
        {
            if (y % 2 != 1)
                return true;

            return false;
        }

        private static bool isOdd(int y)
        {
            return !isEven(y);
        }
    }
}
