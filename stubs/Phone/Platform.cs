// Phone stand-in: the platform head (what Forms.Init and the activity do on a phone), headless.
// One dedicated main thread runs a queue; timers, animations and awaits come back onto it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Shared.ServiceInterfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public static class Platform
    {
        static readonly object gate = new object();
        static readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        static readonly MainContext context = new MainContext();
        static Thread mainThread;
        static int busy;
        static TaskCompletionSource<bool> quit = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public static string DataFolder { get; private set; }
        public static bool IsMainThread => Thread.CurrentThread == mainThread;
        public static ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();
        public static ConcurrentQueue<Uri> OpenedUris { get; } = new ConcurrentQueue<Uri>();
        public static Task Quit => quit.Task;
        public static event Action<Exception> UnhandledException;

        public static void Init(string dataFolder)
        {
            DataFolder = System.IO.Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(System.IO.Path.Combine(DataFolder, "Archive"));
            while (Errors.TryDequeue(out _)) { }
            while (OpenedUris.TryDequeue(out _)) { }
            quit = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            PhoneAudio.Reset(); PhoneDevice.Reset(); PhoneBluetooth.Reset(); PhoneScanner.Reset();

            if (mainThread == null)
            {
                mainThread = new Thread(Loop) { Name = "Main", IsBackground = true };
                mainThread.Start();
            }
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            // Always Phone here, whereas Xamarin.Forms.Init on Android picks Tablet or Phone from
            // the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            // No flags are set here, whereas Forms.Init passes on any flags given earlier to
            // Forms.SetFlags.
            Device.SetFlags(new List<string>());
            // Fixed left-to-right here, whereas Android's Forms.Init takes the direction from the
            // device configuration's layout direction.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Ticker.SetDefault(null);

            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IFileSystem, PhoneFileSystem>();
            DependencyService.Register<IDevice, PhoneDevice>();
            DependencyService.Register<IAudio, PhoneAudio>();
            DependencyService.Register<IBluetooth, PhoneBluetooth>();
            DependencyService.Register<IDownloader, PhoneDownloader>();
            DependencyService.Register<IFtpWebRequest, PhoneFtpWebRequest>();
            DependencyService.Register<IScanner, PhoneScanner>();
            RunOnMainThread(Screen.Init);
        }

        // What the activity does with the app: create it on the main thread and start it.
        public static Application LoadApplication(Func<Application> create)
        {
            return RunOnMainThread(() =>
            {
                var app = create();
                app.SendStart();
                Screen.Update();
                return app;
            });
        }

        public static Page CurrentPage => Screen.Current;
        public static event Action<Page> PageChanged { add => Screen.PageChanged += value; remove => Screen.PageChanged -= value; }
        public static IReadOnlyList<Dialog> Dialogs => Screen.OpenDialogs;
        public static event Action<Dialog> DialogShown { add => Screen.DialogShown += value; remove => Screen.DialogShown -= value; }

        public static bool PressBack() => RunOnMainThread(Screen.Back);

        public static void RunOnMainThread(Action action, TimeSpan? timeout = null)
            => RunOnMainThread<object>(() => { action(); return null; }, timeout);

        public static T RunOnMainThread<T>(Func<T> func, TimeSpan? timeout = null)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } }, null);
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(timeout ?? TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The main thread did not run the action in time.");
            return Result(done.Task);
        }

        public static Task InvokeAsync(Func<Task> func) => InvokeAsync(async () => { await func(); return true; });

        public static Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try { done.SetResult(await func()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task;
        }

        // Checks the condition on the main thread until it holds; on the main thread itself it pumps the queue meanwhile.
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var left = end - DateTime.UtcNow;
                try
                {
                    if (RunOnMainThread(condition, left > TimeSpan.FromMilliseconds(1) ? left : TimeSpan.FromMilliseconds(1)))
                        return true;
                }
                catch (TimeoutException) { return false; }
                left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;
                if (IsMainThread)
                    RunOne(Math.Min(20, (int)left.TotalMilliseconds + 1));
                else
                    Thread.Sleep(Math.Min(20, (int)left.TotalMilliseconds + 1));
            }
        }

        // Idle: nothing queued or running on the main thread and no animation ticking, for a quiet spell.
        public static bool WaitForIdle(TimeSpan timeout, int quietMillis = 50)
        {
            if (IsMainThread)
                throw new InvalidOperationException("WaitForIdle is for test threads; the main thread is never idle while it runs.");
            var end = DateTime.UtcNow + timeout;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                bool idle;
                lock (gate) idle = queue.Count == 0 && busy == 0 && !MainTicker.Active;
                if (!idle)
                    quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMillis)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        internal static void Post(SendOrPostCallback callback, object state)
        {
            lock (gate)
            {
                queue.Enqueue((callback, state));
                Monitor.PulseAll(gate);
            }
        }

        internal static void RequestQuit() => quit.TrySetResult(true);

        internal static void Report(Exception e)
        {
            Errors.Enqueue(e);
            Console.Error.WriteLine("[phone] unhandled on main thread: " + e);
            UnhandledException?.Invoke(e);
        }

        static void Loop()
        {
            while (true)
                RunOne(Timeout.Infinite);
        }

        static void RunOne(int waitMillis)
        {
            (SendOrPostCallback callback, object state) item;
            lock (gate)
            {
                if (queue.Count == 0 && !Monitor.Wait(gate, waitMillis))
                    return;
                if (queue.Count == 0)
                    return;
                item = queue.Dequeue();
                busy++;
            }
            try
            {
                SynchronizationContext.SetSynchronizationContext(context);
                item.callback(item.state);
                Screen.Update();
            }
            catch (Exception e) { Report(e); }
            finally { lock (gate) busy--; }
        }

        static T Result<T>(Task<T> task)
        {
            if (task.IsFaulted)
                ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
            return task.Result;
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Platform.Post(d, state);
            public override void Send(SendOrPostCallback d, object state) => RunOnMainThread(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
