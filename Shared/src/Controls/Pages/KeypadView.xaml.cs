/*
 * Declares a parameterless void keypad delegate in the pages namespace.
 */
using Shared.Controls.Keyboards;
using Shared.Controls.Pages;
using Shared.Delegates;
using Shared.Setup;
using Shared.ViewModels;
using Xamarin.Forms;

namespace Shared.Controls.Pages
{
    public delegate void OnKeypadGoneHandler();
}
