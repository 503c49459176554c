// Phone stand-in: the built-in barcode reader (IScanner); it keeps its state in flags.
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneScanner : IScanner
    {
        public static bool Initialized { get; private set; }
        public static bool Enabled { get; private set; }

        internal static void Reset() { Initialized = false; Enabled = false; }

        public void Initialize() => Initialized = true;
        public void EnableReader() => Enabled = true;
        public void DisableReader() => Enabled = false;
    }
}
