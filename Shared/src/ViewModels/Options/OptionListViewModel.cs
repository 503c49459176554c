/*
 * Lists the option's items. On a tap it stores the tapped item's Abbrev as the option's value,
 * saves it and confirms through the base view model.
 */
using System.Collections.Generic;
using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Single-choice list option. Tapping an item stores its Abbrev and confirms at once.
    /// </summary>
    public class OptionListViewModel : BaseOptionViewModel
    {
        public List<OptionItem> Items { get; set; }
        public TapCommand OptionItemTapped { get; set; }

        public OptionListViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            Items = option.OptionItems;
            OptionItemTapped = new TapCommand(optionItemTappedMethod);
        }

        void optionItemTappedMethod(object obj)
        {
            // The command parameter must be an OptionItem; anything else makes the cast null and
            // this line throw.
            option.Value = (obj as OptionItem).Abbrev;
            saveOption();
            okayMethod();
        }
    }
}
