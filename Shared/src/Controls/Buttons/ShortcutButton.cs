using Xamarin.Forms;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// The navigation button for an order shortcut: the icon above a small caption.
    /// </summary>
    public class ShortcutButton : NavigationButton
    {
        protected override void Arrange()
        {
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            SetRow(icon, 0);
            SetRow(label, 1);
        }
    }
}
