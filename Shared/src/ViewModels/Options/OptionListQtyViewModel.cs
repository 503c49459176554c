/*
 * Builds one row model per choice of a quantity option and connects each row's change and keypad
 * callbacks back to this view model. A keypad entry writes the typed count into that choice.
 * valueChanged then totals every choice into the item's quantity, saves the option through the
 * base class and passes the item to OnModified.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Converters;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewCellModels.Options;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Quantity-per-choice option. Each choice keeps its count in its own value, and the item's
    /// quantity is the sum of all counts.
    /// </summary>
    public class OptionListQtyViewModel : BaseOptionViewModel
    {
        public OnItemModifiedDelegate OnModified;

        public List<OptionItemQtyViewCellModel> Items { get; set; } = new List<OptionItemQtyViewCellModel>();

        public OptionListQtyViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            foreach (OptionItem optionItem in option.OptionItems)
            {
                var cell = new OptionItemQtyViewCellModel(optionItem);
                cell.OnValueChanged = valueChanged;
                cell.OnKeypadRequested = keypadRequested;
                Items.Add(cell);
            }
        }

        void valueChanged()
        {
            // Sums the option's own items rather than the row models. For example, counts 2 and 3
            // give an item quantity of 5.
            item.Qty = option.OptionItems.Sum(x => x.Value.ToInt32());
            saveOption();
            OnModified?.Invoke(item);
        }

        /// <summary>
        /// Asks for the count of one choice; a cancelled or unreadable entry leaves it unchanged.
        /// </summary>
        async void keypadRequested(object obj)
        {
            var cell = obj as OptionItemQtyViewCellModel;
            cell.Selected = true;
            // The row is highlighted only while the prompt is open. The entry is capped at three
            // characters, so a count can reach at most 999.
            string text = await Application.Current.MainPage.DisplayPromptAsync(cell.Description, "Enter the quantity", "Okay", "Cancel", null, 3, Keyboard.Numeric, cell.Quantity);
            cell.Selected = false;

            if (text == null || !int.TryParse(text, out int qty) || qty < 0)
            {
                return;
            }

            // A count of zero is stored as an empty value, not "0".
            cell.OptionItem.Value = qty > 0 ? qty.ToString() : "";
            cell.NotifyPropertyChanged("Quantity");
            valueChanged();
        }
    }
}
