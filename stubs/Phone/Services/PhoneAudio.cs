// Phone stand-in: the speaker (IAudio); it records what was played.
using System.Collections.Concurrent;
using System.Threading;
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneAudio : IAudio
    {
        static int keyboardClicks;
        public static ConcurrentQueue<string> Played { get; } = new ConcurrentQueue<string>();
        public static int KeyboardClicks => keyboardClicks;

        internal static void Reset() { while (Played.TryDequeue(out _)) { } keyboardClicks = 0; }

        public void KeyboardClick() => Interlocked.Increment(ref keyboardClicks);
        public void Play(string file) => Played.Enqueue(file);
    }
}
