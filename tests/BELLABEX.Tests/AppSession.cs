using System;
using System.IO;
using Phone;
using Shared.Data;
using Shared.Ordering.Containers;
using Shared.Setup;
using Shared.WebApi.Base;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BELLABEX.Tests
{
    /// <summary>
    /// The program as the phone starts it: the server stand-in on a free port, and the app created through
    /// ApplicationFactory on the phone stand-in with a new data folder.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public global::Server.Host Server { get; set; }
        public string DataFolder { get; }
        readonly System.Collections.Concurrent.ConcurrentQueue<Page> shown = new System.Collections.Concurrent.ConcurrentQueue<Page>();

        /// <summary>Starts the app on a new data folder, or on dataFolder as a second start of the program.</summary>
        public AppSession(Action<string> prepareDataFolder = null, string dataFolder = null)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "bellabex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            prepareDataFolder?.Invoke(DataFolder);
            Server = global::Server.Host.Start();
            WebApiClient.DefaultServiceURL = Server.ServiceUrl;
            Platform.Init(DataFolder);
            Platform.RunOnMainThread(() =>
            {
                // The cached settings of an earlier session are dropped (setting Instance to null would delete the file).
                typeof(Settings).GetField("current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                Database.Instance = null;
                HeaderContainer.Clear();
            });
            Platform.PageChanged += onPageChanged;
            Platform.LoadApplication(() => new ApplicationFactory().Create());
        }

        void onPageChanged(Page page) => shown.Enqueue(page);

        /// <summary>Waits until a page of type T has been on screen, however briefly.</summary>
        public void WaitUntilShown<T>(int seconds = 30) where T : Page
        {
            Assert.True(Platform.WaitUntil(() => System.Linq.Enumerable.Any(shown, p => p is T), TimeSpan.FromSeconds(seconds)),
                typeof(T).Name + " was not shown; the screen shows " + Platform.CurrentPage?.GetType().Name);
        }

        public T WaitFor<T>(int seconds = 30) where T : Page
        {
            Assert.True(Platform.WaitUntil(() => Platform.CurrentPage is T, TimeSpan.FromSeconds(seconds)),
                "expected " + typeof(T).Name + ", the screen shows " + Platform.CurrentPage?.GetType().Name);
            return (T)Platform.CurrentPage;
        }

        public TModel ModelOf<TModel>(Page page) => Platform.RunOnMainThread(() => (TModel)page.BindingContext);

        public void Run(Action action) => Platform.RunOnMainThread(action);

        public void Dispose()
        {
            Platform.PageChanged -= onPageChanged;
            Server.Dispose();
        }
    }
}
