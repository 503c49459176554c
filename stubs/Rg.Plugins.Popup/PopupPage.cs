// Stand-in for Rg.Plugins.Popup (not served here): the page type every popup derives from.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        // False lets the back key close the popup; a popup that handles back itself returns true.
        protected override bool OnBackButtonPressed() => false;
    }
}
