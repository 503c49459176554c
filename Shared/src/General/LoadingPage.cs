using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Shared.General
{
    /// <summary>
    /// The wait screen: a popup with a spinner and a line of text over the whole app. There is one
    /// at a time; Show while it is up only changes its text, and Hide takes it down.
    /// </summary>
    public class LoadingPage : PopupPage
    {
        private static LoadingPage current;

        private readonly Label label;

        private LoadingPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);

            label = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.TextColorProperty, "fontDark");

            var spinner = new ActivityIndicator { IsRunning = true };
            spinner.SetDynamicResource(ActivityIndicator.ColorProperty, "colorBackgroundDark");

            Content = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 6,
                HasShadow = false,
                Padding = new Thickness(20),
                Margin = new Thickness(40, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Spacing = 12, Children = { spinner, label } }
            };
        }

        public static Task Show(string text)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                // A wait screen closed by someone else (PopAllAsync) is replaced by a new one.
                if (current != null && PopupNavigation.Instance.PopupStack.Contains(current))
                {
                    current.label.Text = text;
                    return;
                }
                current = new LoadingPage();
                current.label.Text = text;
                await PopupNavigation.Instance.PushAsync(current, false);
            });
        }

        public static Task Hide()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                if (current == null)
                {
                    return;
                }
                var stack = PopupNavigation.Instance.PopupStack;
                if (!stack.Contains(current))
                {
                    current = null;
                }
                else if (stack.Last() == current)
                {
                    current = null;
                    await PopupNavigation.Instance.PopAsync(false);
                }
                // Under another popup it stays up, and the next Hide takes it down; a popup opened
                // above the wait screen is never closed in its place.
            });
        }

        /// <summary>
        /// The back button does not dismiss the wait screen; the work behind it does.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
