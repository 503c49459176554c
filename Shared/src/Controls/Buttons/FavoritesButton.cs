using Xamarin.Forms;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// The star that marks an item as a favourite: filled while IsFavorite, hollow otherwise.
    /// </summary>
    public class FavoritesButton : ColorizedButton
    {
        public static readonly BindableProperty IsFavoriteProperty = BindableProperty.Create("IsFavorite", typeof(bool), typeof(FavoritesButton), false,
            propertyChanged: (b, o, n) => ((FavoritesButton)b).Text = (bool)n ? "\u2605" : "\u2606");
        public bool IsFavorite
        {
            get { return (bool)GetValue(IsFavoriteProperty); }
            set { SetValue(IsFavoriteProperty, value); }
        }

        public FavoritesButton()
        {
            Text = "\u2606";
            label.FontSize = 28;
            label.SetDynamicResource(Label.TextColorProperty, "colorBackgroundLight");
        }
    }
}
