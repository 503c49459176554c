using Xamarin.Forms;

namespace Shared.Controls.Images
{
    /// <summary>
    /// An image drawn in one colour: the platform renderer tints every visible pixel of Source with
    /// Color, so the same glyph serves every brand theme. Transparent leaves the image as it is.
    /// </summary>
    public class ColorizedImage : Image
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(ColorizedImage), Color.Transparent);
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public ColorizedImage()
        {
            Aspect = Aspect.AspectFit;
        }
    }
}
