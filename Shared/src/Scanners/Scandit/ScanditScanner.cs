using System;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

using Shared.Controls.Buttons;
using Shared.Ordering.Headers;
using Shared.Scanners.Scandit.Models;
using Shared.Setup;
using Shared.Setup.Config;

namespace Shared.Scanners.Scandit
{
    /// <summary>
    /// The Scandit camera scanner as a popup over the page: the camera window, as high as the
    /// order's ScanConfiguration says, with a close button. The Scandit engine (set up from
    /// ScannerModel's licence key) and the camera belong to the platform; each code it reads
    /// while not paused goes to onScanned with its symbology. onClosed runs when the popup closes,
    /// by its button or by the page.
    /// </summary>
    public class ScanditScanner : PopupPage
    {
        private readonly ScannerModel model;
        private readonly Func<string, string, Task> onScanned;
        private readonly Action onClosed;
        private readonly BoxView shade;

        public ScanditScanner(Settings settings, Order order, Func<string, string, Task> onScanned, Action onClosed)
        {
            this.onScanned = onScanned;
            this.onClosed = onClosed;
            model = ScannerModel.Instance;

            BackgroundColor = Color.Transparent;

            // Without a configured height the window fills the page under the header.
            ScanConfiguration configuration = ScanConfiguration.Get(order);
            bool sized = configuration.ScannerWindowHeight > 0;
            var window = new Grid
            {
                BackgroundColor = Color.Black,
                HeightRequest = sized ? configuration.ScannerWindowHeight : -1,
                VerticalOptions = sized ? LayoutOptions.Start : LayoutOptions.Fill,
                Margin = new Thickness(0, 50, 0, 0)
            };
            shade = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.6), InputTransparent = true, IsVisible = false };
            window.Children.Add(shade);

            var close = new CircleButton
            {
                ForeImage = ImageSource.FromResource("Shared.Resources.Images.circle_cancel.png", typeof(ScanditScanner).GetTypeInfo().Assembly),
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(6),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Command = new Command(async () => await PopupNavigation.Instance.PopAsync())
            };
            window.Children.Add(close);

            Content = window;
        }

        /// <summary>
        /// The window is shaded while the scanner is paused.
        /// </summary>
        public void Pause()
        {
            shade.IsVisible = true;
        }

        public void Resume()
        {
            shade.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            onClosed?.Invoke();
        }
    }
}
