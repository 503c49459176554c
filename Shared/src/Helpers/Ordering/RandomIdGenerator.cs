using System;

namespace Shared.Helpers.Ordering
{
    public class RandomIdGenerator
    {
        private const string base36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly Random random = new Random();
        private static readonly object locker = new object();

        /// <summary>
        /// A random text of the given length from the digits and upper-case letters.
        /// </summary>
        public static string GetBase36(int length)
        {
            char[] chars = new char[length];
            lock (locker)
            {
                for (int i = 0; i < length; i++)
                {
                    chars[i] = base36[random.Next(base36.Length)];
                }
            }
            return new string(chars);
        }
    }
}
