/*
 * Lists the help entries from the loaded configuration and, when an entry is tapped, opens its
 * link outside the app. Back pops the page without animation.
 */
using Shared.Commands;
using Shared.Extensions;
using Shared.Setup.Config.Properties;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Shared.ViewModels.Help
{
    public class SlideoutHelpViewModel : Shared.ViewModels.Base.BaseViewModel
    {
        public TapCommand BackCommand { get; set; }

        public TapCommand ItemTappedCommand { get; set; }

        public ObservableCollection<Shared.Setup.Config.Properties.Help> Items { get; set; } = new();

        public SlideoutHelpViewModel(INavigation navigation) : base(navigation)
        {
            this.BackCommand = new TapCommand(this.backMethod);

            // Items are filled once here, so later configuration changes only show in a newly
            // built view model.
            this.Items.AddRange(settings.Configuration.Help);

            this.ItemTappedCommand = new TapCommand(itemTappedMethod);
        }

        private void itemTappedMethod(object obj)
        {
            if (obj == null) return;

            var item = obj as Shared.Setup.Config.Properties.Help;

            // Tapping an entry without a link does nothing. A link that is not a valid absolute
            // URI makes the Uri constructor throw.
            if (!string.IsNullOrEmpty(item.Link))
            {
                Device.OpenUri(new System.Uri(item.Link));
            }
        }

        private void backMethod()
        {
            this.navigation.PopAsync(false);
        }
    }
}
