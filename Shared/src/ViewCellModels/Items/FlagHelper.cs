/*
 * Computes, on every read, whether each flag of an item tile is shown and what text or colour it
 * uses, from the item and its Details. Nothing is cached, so the values follow the item as it
 * changes. A null Details turns off every flag that depends on Details. Action flags also need
 * allowActionFlags from the constructor.
 */
using System.Linq;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Resources;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewCellModels.Items
{
    /// <summary>
    /// Which small flags an item tile shows (history, prebook, substitute, guarantee, quantity
    /// break, complement, unit, user action) and their texts.
    /// </summary>
    public class FlagHelper
    {
        private Item item;
        private bool allowActionFlags;

        public OnFlagClickedHandler OnFlagClicked { get; set; }

        public FlagHelper(Item item, bool allowActionFlags)
        {
            this.item = item;
            this.allowActionFlags = allowActionFlags;
        }

        private ItemDetail details => item.Details;

        public bool ShowHistory => details != null && details.HistoryList.Count > 0;

        /// <summary>
        /// The first history entry: its own text, else quantity and date.
        /// </summary>
        public string HistoryText
        {
            get
            {
                // Example: a first entry with empty Text, Qty 5 and some Date gives "5 on "
                // followed by the date. The "historyText" resource, when present, goes on the line
                // above.
                if (!ShowHistory) return "";
                History history = details.HistoryList[0];
                string text = !string.IsNullOrEmpty(history.Text) ? history.Text : history.Qty + " on " + history.Date;
                string header = ResourceContainer.Get<string>("historyText");
                return string.IsNullOrEmpty(header) ? text : header + "\r\n" + text;
            }
        }

        public bool ShowPrebook => details != null && details.ForceOutList.Count > 0;

        public string PrebookText
        {
            get
            {
                if (!ShowPrebook) return "";
                // Only the first prebook entry is shown, below the "prebookText" resource and a
                // line break.
                return ResourceContainer.Get<string>("prebookText") + "\r\n" + details.ForceOutList[0].Qty + " on " + details.ForceOutList[0].Date;
            }
        }

        public bool ShowSubstitute => !string.IsNullOrEmpty(item.OriginalItem);

        public string SubstituteText => "SUBBED\r\n" + item.OriginalItem;

        public bool ShowGuarantee => details != null && details.Guaranteed;

        public bool ShowQuantityBreak => details != null && details.QuantityBreakList.Count > 0;

        public bool ShowComplement => details != null && details.ComplementList.Count > 0;

        /// <summary>
        /// Tied to UnitText, so a UOM outside 1 to 3, missing Details or an empty unit name hides
        /// the unit flag.
        /// </summary>
        public bool ShowUnit => !string.IsNullOrEmpty(UnitText);

        public string UnitText
        {
            get
            {
                if (details == null) return "";
                switch (item.UOM)
                {
                    case 1: return details.UOM1 ?? "";
                    case 2: return details.UOM2 ?? "";
                    case 3: return details.UOM3 ?? "";
                }
                return "";
            }
        }

        public Color UnitColor
        {
            get
            {
                // Any UOM other than 2 or 3, including 0, uses the colorUom1 resource.
                if (item.UOM == 2) return ResourceContainer.Get<Color>("colorUom2");
                if (item.UOM == 3) return ResourceContainer.Get<Color>("colorUom3");
                return ResourceContainer.Get<Color>("colorUom1");
            }
        }

        /// <summary>
        /// The first option answered by the user whose parameter names an action colour or text.
        /// </summary>
        private Option actionOption
        {
            get
            {
                if (!allowActionFlags || details == null) return null;
                // An option counts as answered when its Value is neither empty nor "0". The first
                // such option in OptionList order that has an action colour or text wins.
                return details.OptionList.FirstOrDefault(x => !string.IsNullOrEmpty(x.Value) && x.Value != "0" && (x.HasActionColor() || x.HasActionText()));
            }
        }

        public bool ShowUserAction => actionOption != null;

        public string UserActionText => actionOption?.OptionParameter.TextOnAction ?? "";

        public Color UserActionColor
        {
            get
            {
                // Read once into a local, because each access of actionOption searches the option
                // list again.
                Option option = actionOption;
                if (option == null || !option.HasActionColor()) return Color.Transparent;
                // The colour string is parsed with the Xamarin.Forms ColorTypeConverter. The
                // HasActionColor check comes first because an option may qualify through its
                // action text alone.
                return (Color)new ColorTypeConverter().ConvertFromInvariantString(option.OptionParameter.ColorOnAction);
            }
        }
    }
}
