using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// The value "1" means checked; any other value, including none, means unchecked. Taps change
    /// only a local copy until the option is confirmed.
    /// </summary>
    public class OptionCheckBoxViewModel : BaseOptionViewModel
    {
        string value;

        public bool IsChecked => value == "1";
        public bool IsUnchecked => value != "1";

        public TapCommand ToggleCommand { get; set; }

        public OptionCheckBoxViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            value = option.Value;
            ToggleCommand = new TapCommand(toggleMethod);
        }

        void toggleMethod()
        {
            value = value == "1" ? "0" : "1";

            NotifyPropertyChanged(nameof(IsChecked));
            NotifyPropertyChanged(nameof(IsUnchecked));
        }

        protected override void okayMethod()
        {
            option.Value = value;
            saveOption();
            base.okayMethod();
        }
    }
}
