// Phone stand-in: Xamarin.Forms' platform services (what Forms.Init installs on a phone): main-thread
// queue, timers, animation ticker, text sizes, screen info, system styles, isolated storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class PlatformServices : IPlatformServices
    {
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Platform.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is fixed at Light here, whereas Xamarin.Forms on Android reports the device's
        /// current light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Platform.Post(_ => action(), null);
        /// <summary>
        /// Frames come from a 16 ms thread timer (MainTicker below) rather than from Android's
        /// display-synchronised animation clock.
        /// </summary>
        public Ticker CreateTicker() => new MainTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(Path.Combine(Platform.DataFolder, "IsolatedStorage"));
        /// <summary>
        /// The URI is only queued on Platform.OpenedUris and no app opens it, whereas on Android
        /// the platform services start an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Platform.OpenedUris.Enqueue(uri);
        public void QuitApplication() => Platform.RequestQuit();

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        // Android's sizes in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        // Repeats on the main thread while the callback returns true, as Device.StartTimer does on a phone.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Platform.Post(__ =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { lock (timers) timers.Remove(timer); timer.Dispose(); }
                }
            }, null), null, Timeout.Infinite, Timeout.Infinite);
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // A native control's own size: text measured at about half the font size per character, wrapped to the width.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var fontSize = view.GetType().GetProperty("FontSize")?.GetValue(view) is double f && f > 0 ? f : 14;
            string text;
            double padW = 0, padH = 0;
            switch (view)
            {
                case Label l: text = l.FormattedText?.ToString() ?? l.Text; break;
                case Button b: text = b.Text; padW = 32; padH = 24; break;
                case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; padW = 16; padH = 24; break;
                case Editor ed: text = string.IsNullOrEmpty(ed.Text) ? ed.Placeholder : ed.Text; padW = 16; padH = 24; break;
                case SearchBar s: text = string.IsNullOrEmpty(s.Text) ? s.Placeholder : s.Text; padW = 48; padH = 24; break;
                case Picker p: text = p.SelectedItem?.ToString() ?? p.Title; padW = 16; padH = 24; break;
                case DatePicker d: text = d.Date.ToString(d.Format); padW = 16; padH = 24; break;
                case TimePicker t: text = DateTime.Today.Add(t.Time).ToString(t.Format); padW = 16; padH = 24; break;
                default: return new SizeRequest(new Size(40, 40));
            }
            var lineHeight = Math.Ceiling(fontSize * 1.3);
            var width = (text ?? "").Split('\n').Max(line => line.Length) * fontSize * 0.55 + padW;
            var lines = Math.Max(1, (text ?? "").Split('\n').Length);
            if (!double.IsInfinity(widthConstraint) && widthConstraint > padW && width > widthConstraint)
            {
                lines += (int)Math.Ceiling(width / widthConstraint) - 1;
                width = widthConstraint;
            }
            var size = new Size(Math.Ceiling(width), lines * lineHeight + padH);
            return new SizeRequest(size, new Size(Math.Min(size.Width, fontSize + padW), lineHeight + padH));
        }

        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }

    // Animation frames every 16 ms on the main thread.
    sealed class MainTicker : Ticker
    {
        static int active;
        Timer timer;
        int posted;

        public static bool Active => Volatile.Read(ref active) > 0;

        protected override void EnableTimer()
        {
            if (timer != null) return;
            Interlocked.Increment(ref active);
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref posted, 1) == 0)
                    Platform.Post(__ => { posted = 0; SendSignals(-1); }, null);
            }, null, 0, 16);
        }

        protected override void DisableTimer()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
            Interlocked.Decrement(ref active);
        }
    }

    /// <summary>
    /// The screen is fixed at 1080 × 1920 in portrait with a scaling factor of 1, so scaled and
    /// pixel sizes agree, whereas Android reads these values from the real display.
    /// </summary>
    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(1080, 1920);
        public override double ScalingFactor => 1;
    }

    // The phone's system text styles (Device.Styles.*).
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Large, FontAttributes.Bold),
            [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Medium, FontAttributes.None),
            [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Default, FontAttributes.None),
            [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Micro, FontAttributes.None),
            [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default, FontAttributes.None),
            [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small, FontAttributes.None),
        };

        static Style LabelStyle(NamedSize size, FontAttributes attributes) => new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) },
                new Setter { Property = Label.FontAttributesProperty, Value = attributes },
            }
        };
    }

    sealed class IsolatedStorage : IIsolatedStorageFile
    {
        readonly string root;
        public IsolatedStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
