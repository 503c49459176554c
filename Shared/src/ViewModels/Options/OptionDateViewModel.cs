using System;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Date option. The date is stored in the option as text.
    /// </summary>
    public class OptionDateViewModel : BaseOptionViewModel
    {
        public DateTime Value { get; set; }

        // Without a bound in the parameter, the range is ten years either side of now.
        public DateTime MinimumDate => option.OptionParameter.MinDate ?? DateTime.Now.AddYears(-10);
        public DateTime MaximumDate => option.OptionParameter.MaxDate ?? DateTime.Now.AddYears(10);

        public OptionDateViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            // Parsed with the current culture, the same culture used to write it back below.
            Value = string.IsNullOrEmpty(option.Value) ? DateTime.Now : DateTime.Parse(option.Value);
        }

        protected override void okayMethod()
        {
            option.Value = Value.ToString();
            saveOption();
            base.okayMethod();
        }
    }
}
