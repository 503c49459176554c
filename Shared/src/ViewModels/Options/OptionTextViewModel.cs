using Shared.Helpers.Entry;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Typed text option, formatted by the parameter's Type and checked against its length and
    /// decimal limits before it is accepted.
    /// </summary>
    public class OptionTextViewModel : BaseOptionViewModel
    {
        private string optionText = "";
        private string warningText = "";

        public string OptionText
        {
            get { return optionText; }
            set
            {
                // Every assignment is passed through FormatAs for the lower-cased type.
                optionText = EntryFormatters.FormatAs(value, option.OptionParameter.Type.ToLower());
                NotifyPropertyChanged(nameof(OptionText));
            }
        }

        public string WarningText => warningText;
        public bool HasWarning => !string.IsNullOrEmpty(warningText);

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

        public OptionTextViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
            // A saved value wins; the parameter's Value is the default when none exists.
            OptionText = !string.IsNullOrEmpty(option.Value) ? option.Value : option.OptionParameter.Value;
        }

        /// <summary>
        /// Returns the reason the text cannot be accepted, or "" when it can. Numeric and price
        /// text is also checked against MinDecimal and MaxDecimal.
        /// </summary>
        string validate()
        {
            OptionParameter parameter = option.OptionParameter;
            string text = optionText ?? "";

            if (parameter.MinLength > 0 && text.Length < parameter.MinLength)
                return "Please enter at least " + parameter.MinLength + " characters.";

            string type = parameter.Type.ToLower();
            if ((type == "numeric" || type == "price") && float.TryParse(text, out float number))
            {
                if (number < parameter.MinDecimal)
                    return "The value cannot be less than " + parameter.MinDecimal + ".";
                if (number > parameter.MaxDecimal)
                    return "The value cannot be more than " + parameter.MaxDecimal + ".";
            }

            return "";
        }

        protected override void okayMethod()
        {
            warningText = validate();
            NotifyPropertyChanged(nameof(WarningText));
            NotifyPropertyChanged(nameof(HasWarning));
            if (HasWarning) return;

            option.Value = OptionText;
            saveOption();
            base.okayMethod();
        }
    }
}
