using System.Reflection;
using Xamarin.Forms;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// A round button: an empty circle in the theme's light colour with the ForeImage glyph in it.
    /// </summary>
    public class CircleButton : ColorizedButton
    {
        public CircleButton()
        {
            BackImage = ImageSource.FromResource("Shared.Resources.Images.circle_empty.png", typeof(CircleButton).GetTypeInfo().Assembly);
            SetDynamicResource(BackColorProperty, "colorBackgroundLight");
        }
    }
}
