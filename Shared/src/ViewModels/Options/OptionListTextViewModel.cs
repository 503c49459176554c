using System.Collections.Generic;
using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Free-text option with a pick list. Tapping an item copies its description into the text,
    /// which can still be edited before confirming.
    /// </summary>
    public class OptionListTextViewModel : BaseOptionViewModel
    {
        public string OptionText { get; set; }
        public List<OptionItem> Items { get; set; }
        public TapCommand OptionItemTapped { get; set; }

        public Keyboard KeyboardType
        {
            get
            {
                string type = option.OptionParameter.Type.ToLower();
                return type == "numeric" || type == "price" ? Keyboard.Numeric : Keyboard.Default;
            }
        }

        // A MaxLength of zero or less means no limit.
        public int MaximumLength => option.OptionParameter.MaxLength > 0 ? option.OptionParameter.MaxLength : int.MaxValue;

        public OptionListTextViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            Items = option.OptionItems;

            // The saved value wins over the parameter's default value.
            OptionText = !string.IsNullOrEmpty(option.Value) ? option.Value : option.OptionParameter.Value;

            OptionItemTapped = new TapCommand(optionItemTappedMethod);
        }

        void optionItemTappedMethod(object obj)
        {
            var optionItem = obj as OptionItem;
            OptionText = optionItem.Description;
            NotifyPropertyChanged(nameof(OptionText));
        }

        protected override void okayMethod()
        {
            option.Value = OptionText;
            saveOption();
            base.okayMethod();
        }
    }
}
