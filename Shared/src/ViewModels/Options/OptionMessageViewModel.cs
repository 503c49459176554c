/*
 * Shows the option's description as its message. Confirming sets the value to "accepted" and saves
 * it before the base confirm runs.
 */
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Shows the option's full text and records "accepted" on confirm.
    /// </summary>
    public class OptionMessageViewModel : BaseOptionViewModel
    {
        public string Message => option.Description;

        public OptionMessageViewModel(INavigation navigation, Item item, Option option, Grid gridView, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
        }

        protected override void okayMethod()
        {
            // Set and saved before base.okayMethod, so the stored option already holds the
            // acceptance when the confirm completes.
            option.Value = "accepted";
            saveOption();
            base.okayMethod();
        }
    }
}
