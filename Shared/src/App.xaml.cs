/*
 * Sets up the shared app: it keeps the brand and customizer in static fields for app-wide access,
 * listens for connection mode changes, starts crash and analytics reporting with per-platform keys
 * from the brand, initializes a Honeywell scanner and hands the app to ApplicationEntry. On start
 * and resume it maps the OS light or dark theme onto the page background style. On start, sleep
 * and resume it also broadcasts a MessagingCenter message so other code can react to lifecycle
 * events.
 */
using Shared.Barcodes.Honeywell;
using Shared.Connectivity;
using Shared.Customization;
using Shared.Scanners;
using System.Linq;
using Shared.Scanners.Scandit.Services;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Base;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// Keys sent through MessagingCenter with this App as sender; subscribers must use the same
        /// key and the App sender type.
        /// </summary>
        public class MessageKeys
        {
            public const string OnStart = "OnStart";
            public const string OnSleep = "OnSleep";
            public const string OnResume = "OnResume";

        }

        /// <summary>
        /// Static, so each new App overwrites the brand that App.Brand returns everywhere.
        /// </summary>
        static IBrand _brand;
        public static IBrand Brand
        {
            get { return _brand; }
        }
        static Customization.ICustomizer _customizer;
        public static Customization.ICustomizer Customizer
        {
            get { return _customizer; }
        }
        public static double ScreenWidth;
        public static double ScreenHeight;
        private IFileSystem FileSystem => DependencyService.Get<IFileSystem>();
        HoneywellScanner scanner = new HoneywellScanner();
        /// <summary>
        /// The customizer defaults to null, so App.Customizer can be null.
        /// </summary>
        public App(IBrand brand, Customization.ICustomizer customizer = null)
        {
            _brand = brand;
            _customizer = customizer;

            ConnectionV2.Subscribe(onConnectionStateUpdated, onModeChanged);

            SyncfusionLicenseProvider.RegisterLicense("<SYNCFUSION_LICENSE_KEY>");

            // Loads the XAML resources, including the "pageStyle" style that setTheme reads.
            InitializeComponent();
            string ankeyAndroid = brand.AppCenterKeyAndroid;
            string ankeyIOS = brand.AppCenterKeyIOS;
            try
            {
                // The key string has the form "android=key;ios=key;". Any exception here is
                // swallowed, so startup goes on without reporting.
                Microsoft.AppCenter.AppCenter.Start("android=" + ankeyAndroid + ";" +
                  "ios=" + ankeyIOS + ";",
                  typeof(Microsoft.AppCenter.Analytics.Analytics),
                  typeof(Microsoft.AppCenter.Crashes.Crashes));
            }
            catch { }



            scanner.Initialize();
            var applicationInit = new ApplicationEntry();
            applicationInit.Start(this);

            DependencyService.Register<IMessageService, MessageService>();
        }

        async void onConnectionStateUpdated(bool successful)
        {
        }

        async void onModeChanged()
        {
            // Takes the page on top of the navigation stack and, if its binding context is a
            // BaseViewModel, asks it to refresh its header.
            Page _page = Application.Current.MainPage.Navigation.NavigationStack.Last();

            if (_page.BindingContext != null && _page.BindingContext is BaseViewModel)
            {
                (_page.BindingContext as BaseViewModel).NotifyHeaderChanges();
            }
        }

        protected override async void OnStart()
        {
            // Handle when your app starts
            OSAppTheme theme = Xamarin.Forms.Application.Current.RequestedTheme;
            // The theme is set before the OnStart message, so subscribers see the page style
            // already applied.
            setTheme(theme);


            MessagingCenter.Send(this, MessageKeys.OnStart);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            MessagingCenter.Send(this, MessageKeys.OnSleep);
        }

        protected override async void OnResume()
        {
            // Handle when your app resumes
            OSAppTheme theme = Xamarin.Forms.Application.Current.RequestedTheme;
            setTheme(theme);

            MessagingCenter.Send(this, MessageKeys.OnResume);
        }

        private void setTheme(Xamarin.Forms.OSAppTheme theme)
        {
            // Changes the Value of the BackgroundColor setter in the "pageStyle" resource. Light
            // maps to white; any other theme, Dark or Unspecified, maps to black.
            var pageBackgroundSetter = ((this.Resources)["pageStyle"] as Style).Setters.FirstOrDefault(x => x.Property.PropertyName == "BackgroundColor");
            if (theme == OSAppTheme.Light)
            {
                pageBackgroundSetter.Value = Color.White;
            }
            else {
                pageBackgroundSetter.Value = Color.Black;
            }
        }

        private void setTheme(Theme theme)
        {
            // Same mapping as above, but for the app's own Theme enum: Light gives white, anything
            // else gives black.
            var pageBackgroundSetter = ((this.Resources)["pageStyle"] as Style).Setters.FirstOrDefault(x => x.Property.PropertyName == "BackgroundColor");
            if (theme == Theme.Light)
            {
                pageBackgroundSetter.Value = Color.White;
            }
            else
            {
                pageBackgroundSetter.Value = Color.Black;
            }
        }
    }

}
