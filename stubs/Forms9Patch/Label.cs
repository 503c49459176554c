// Stand-in for Forms9Patch (not served here): a Label that shows HtmlText as Xamarin.Forms HTML text.
namespace Forms9Patch
{
    public class Label : Xamarin.Forms.Label
    {
        public static readonly Xamarin.Forms.BindableProperty HtmlTextProperty = Xamarin.Forms.BindableProperty.Create(
            nameof(HtmlText), typeof(string), typeof(Label), null,
            propertyChanged: (b, o, n) => { var l = (Label)b; l.TextType = Xamarin.Forms.TextType.Html; l.Text = (string)n; });

        public string HtmlText
        {
            get => (string)GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }
    }
}
