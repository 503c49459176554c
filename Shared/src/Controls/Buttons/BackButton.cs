using System.Reflection;
using Xamarin.Forms;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// The navigation button that goes back: "BACK" after the back arrow on the dark bar colour.
    /// </summary>
    public class BackButton : NavigationButton
    {
        public BackButton()
        {
            Text = "BACK";
            ImageIcon = ImageSource.FromResource("Shared.Resources.Images.circle_back.png", typeof(BackButton).GetTypeInfo().Assembly);
            SetDynamicResource(BackColorProperty, "colorBackgroundDark");
            IconAlignment = TextAlignment.Start;
            HorizontalTextAlignment = TextAlignment.Start;
            TextPadding = new Thickness(3, 0, 0, 0);
            ImagePadding = new Thickness(5);
            HeightRequest = 60;
        }
    }
}
