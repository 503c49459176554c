/*
 * Drives a tile button that is a Xamarin.Forms Frame, through a view model built from an Item and
 * an action string. The action string is either one of five built-in keywords (uom, history,
 * substitute, prebook, component) or, when it begins with "{", a JSON TileAction that the
 * constructor parses. Each bindable getter switches on that string and reads the item, settings,
 * resource colors or the parsed TileAction at the moment it is read; nothing is cached. A tap runs
 * ActionCommand, which passes the view model to the supplied handler. When the handler returns
 * true, a PropertyChanged with no property name makes bindings reread every getter.
 */
using System;
using System.ComponentModel;
using Shared.Commands;
using Shared.Helpers;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Helpers;
using Shared.Resources;
using Shared.Serializers;
using Shared.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TileActionButton : Frame
    {

        public TileActionButton()
        {
            // Loads the controls declared in the matching XAML; nothing else is set up here.
            InitializeComponent();
        }

        
    }

    public class TileActionViewModel : INotifyPropertyChanged
    {

        public bool IsVisible
        {
            get
            {
                // A null or empty action hides the button before the switch, so no keyword check
                // or custom-action rule runs.
                if (string.IsNullOrEmpty(action)) return false;

                bool visible = false;
                switch (action)
                {
                    case "uom":
                        visible = uomVisible; break;
                    case "history":
                        visible = historyVisible; break;
                    case "substitute":
                        visible = substituteVisible; break;
                    case "prebook":
                        visible = prebookVisible; break;
                    case "component":
                        visible = componentVisible; break;
                    default:
                        // Custom actions show only when the caller allows them. An item with more
                        // than one ItemDetails entry hides them. Otherwise a parsed TileAction
                        // with non-empty Text is needed: "{\"Text\":\"Cut\"}" with one detail is
                        // visible, while an unknown plain word leaves tileAction null and stays
                        // hidden.
                        if (allowCustomActions)
                        {
                            if (item.ItemDetails != null && item.ItemDetails.Count > 1)
                            {
                                visible = false;
                                break;
                            }
                            if (tileAction != null && !string.IsNullOrEmpty(tileAction.Text)) visible = true;
                        }
                        break;
                }
                return visible;
            }

        }

        public string ActionType
        {
            get
            {
                // Any JSON action reports the generic type "action"; keywords and other plain
                // strings are returned unchanged.
                if (tileAction != null) return "action";
                return action;
            }
        }

        public TileAction TileAction
        {
            get { return tileAction; }
        }


        public double CornerRadius
        {
            get
            {
                // settingsReader is assigned only by the full constructor, so this and the
                // settings-based colors need that constructor to have run.
                return settingsReader.TileButtonCornerRadius;
            }
        }
       
       
        public string Text
        {
            get
            {
                string text = "";
                switch (action)
                {
                    case "uom":
                        text = uomText; break;
                    case "history":
                        text = historyText; break;
                    case "substitute":
                        text = substituteText; break;
                    case "prebook":
                        text = prebookText; break;
                    case "component":
                        text = componentText; break;
                    default:
                        // An unknown plain word has no TileAction, so its text stays empty.
                        if (tileAction != null) text = tileAction.Text;
                        break;
                }
                return text;
            }
        }
                

        public bool IsCustomAction
        {
            get
            {
                // Anything outside the five keywords counts as custom, including strings that
                // never parsed as JSON. For example, "foo" gives IsCustomAction true while
                // ActionType stays "foo".
                bool isCustom = true;
                switch (action)
                {
                    case "uom":
                    case "history":
                    case "substitute":
                    case "prebook":
                    case "component":

                        isCustom = false;
                        break;

                    default:
                        
                        break;
                }
                return isCustom;
            }
        }

       
        public Color TextColor
        {
            get
            {
                // uom and substitute fall to the default branch, where tileAction is null because
                // keywords do not start with "{". Their text therefore stays black.
                Color foreColor = Color.Black;
                switch (action)
                {
                    case "history":
                        foreColor = settingsReader.HistoryForecolor.Value; break;
                    case "prebook":
                        foreColor = settingsReader.PrebookForecolor.Value; break;
                    case "component":
                        foreColor = settingsReader.ComponentForecolor.Value; break;
                    default:
                        if (tileAction != null) foreColor = tileAction.ForecolorValue;
                        break;
                }
                return foreColor;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                Color backColor = Color.White;
                switch (action)
                {
                    case "uom":
                        backColor = uomBackColor; break;
                    case "history":
                        backColor = settingsReader.HistoryBackcolor.Value; break;
                    case "substitute":
                        // Substitute tiles use a fixed hex color for both background and border
                        // rather than a settings entry.
                        backColor = Color.FromHex("#ffe933"); break;
                    case "prebook":
                        backColor = settingsReader.PrebookBackcolor.Value; break;
                    case "component":
                        backColor = settingsReader.ComponentBackcolor.Value; break;
                    default:
                        if (tileAction != null) backColor = tileAction.BackcolorValue;
                        break;
                }
                return backColor;
            }
        }

        public Color BorderColor
        {
            get
            {
                Color borderColor = Color.White;
                switch (action)
                {
                    case "uom":
                        borderColor = uomBorderColor; break;
                    case "history":
                        borderColor = settingsReader.HistoryBordercolor.Value; break;
                    case "substitute":
                        borderColor = Color.FromHex("#ffe933"); break;
                    case "prebook":
                        borderColor = settingsReader.PrebookBordercolor.Value; break;
                    case "component":
                        borderColor = settingsReader.ComponentBordercolor.Value; break;
                    default:
                        // A custom border falls back to the custom background when Bordercolor is
                        // empty (see BordercolorValue).
                        if (tileAction != null) borderColor = tileAction.BordercolorValue;
                        break;
                }
                return borderColor;
            }
        }

        public double TextSize
        {
            get
            {
                // Order matters: uom is fixed at 20 before any custom size is considered. A custom
                // FontSize of 0 or missing falls through to 10, as do all other keywords.
                if (action == "uom") return 20;
                if (tileAction != null && tileAction.FontSize > 0) return tileAction.FontSize;
                return 10;
            }
        }
        

        /// <summary>
        /// Set only by the full constructor; the parameterless constructor leaves it null.
        /// </summary>
        public TapCommand ActionCommand
        { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
       
        public TileActionViewModel()
        {
        }

        /// <summary>
        /// action must not be null, since StartsWith is called on it here; item must not be null
        /// either, because the getters dereference it.
        /// </summary>
        public TileActionViewModel(Item item, string action, ActionHelper.OnTileActionClickedHandler onClickedHandler, bool allowCustomActions, int number)
        {
            this.item = item;
            this.action = action;
            this.onClickedHandler = onClickedHandler;
            this.allowCustomActions = allowCustomActions;
            this.number = number;

            settingsReader = new SettingsReader(Settings.Instance);

            // Only strings beginning with "{" are parsed as TileAction JSON; every other string
            // stays a keyword or plain word with tileAction null.
            if (action.StartsWith("{")) tileAction = JSON.Deserialize<TileAction>(action);

            double actionMin = 1000;
            // The uom tile passes 0 as the TapCommand's second argument, while every other action
            // passes 1000.
            if (action == "uom") actionMin = 0;
            ActionCommand = new TapCommand(actionMethod, actionMin);
        }

        
        private Item item;
        private string action;
        private SettingsReader settingsReader;
        private TileAction tileAction;
        private ActionHelper.OnTileActionClickedHandler onClickedHandler;
        private bool allowCustomActions;
        private int number;

        private void actionMethod()
        {
            
            // The handler receives this view model and returns a nullable bool. A missing handler
            // yields null, and null or false skips the refresh.
            bool? updatingUI = onClickedHandler?.Invoke(this);
            if (updatingUI.HasValue && updatingUI.Value == true) NotifyPropertyChanged();
        }
           

        public void NotifyPropertyChanged()
        {
            // A null property name tells bindings that all properties changed, so every getter
            // here re-evaluates against the item's current state.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }


        #region Uom button
        private bool uomVisible
        {
            get
            {
                // The uom tile needs item details plus a non-empty label for the current unit.
                if (item.Details == null) return false;
                if (!string.IsNullOrEmpty(uomText))
                    return true;
                
                return false;
            }
        }

        private string uomText
        {
            get
            {
                var uom = item.UOM;
                // item.UOM selects a label: 1, 2 or 3 map to UOM1, UOM2 or UOM3, so UOM 2 returns
                // Details.UOM2. Zero, negative values or values above 3 return an empty string.
                if (item.Details != null && uom > 0)
                {
                    switch (uom)
                    {
                        case 1:
                            return item.Details.UOM1;
                        case 2:
                            return item.Details.UOM2;
                        case 3:
                            return item.Details.UOM3;
                        default:
                            break;
                    }
                }
                return "";
            }
        }


        public Color uomBackColor
        {
            get
            {
                var uom = item.UOM;

                //If we can't toggle, background color should be light grey
                if (!canToggleToOtherUOM(uom)) return Color.WhiteSmoke;

                //Otherwise use the current uom color
                Color defaultColor = ResourceContainer.Get<Color>("colorUom1");
                switch (uom)
                {
                    case 1:
                        defaultColor = ResourceContainer.Get<Color>("colorUom1");
                        break;
                    case 2:
                        defaultColor = ResourceContainer.Get<Color>("colorUom2");
                        break;
                    case 3:
                        defaultColor = ResourceContainer.Get<Color>("colorUom3");
                        break;

                    default:
                        break;
                }
                return defaultColor;
            }
        }

        private bool canToggleToOtherUOM(int uom)
        {
            // Toggling is possible when at least one other unit is both allowed and labelled. With
            // UOM 1, AllowedUOM2 false and AllowedUOM3 true with UOM3 set to "CS", the result is
            // true. Null Details gives false.
            var canToggle = false;

            if (item.Details == null) return canToggle;

            switch (uom)
            {
                case 1:
                    if (item.Details.AllowedUOM2 && !string.IsNullOrEmpty(item.Details.UOM2)) canToggle = true;
                    if (!canToggle && item.Details.AllowedUOM3 && !string.IsNullOrEmpty(item.Details.UOM3)) canToggle = true;
                    break;
                case 2:
                    if (item.Details.AllowedUOM1 && !string.IsNullOrEmpty(item.Details.UOM1)) canToggle = true;
                    if (!canToggle && item.Details.AllowedUOM3 && !string.IsNullOrEmpty(item.Details.UOM3)) canToggle = true;
                    break;
                case 3:
                    if (item.Details.AllowedUOM1 && !string.IsNullOrEmpty(item.Details.UOM1)) canToggle = true;
                    if (!canToggle && item.Details.AllowedUOM2 && !string.IsNullOrEmpty(item.Details.UOM2)) canToggle = true;
                    break;

                default:
                    break;
            }
            return canToggle;
        }

        public Color uomBorderColor
        {
            get
            {
                var uom = item.UOM;

                // Unlike the background, the border ignores whether toggling is possible. UOM
                // values outside 1 to 3 keep colorUom1.
                Color defaultColor = ResourceContainer.Get<Color>("colorUom1");
                switch (uom)
                {
                    case 1:
                        defaultColor = ResourceContainer.Get<Color>("colorUom1");
                        break;
                    case 2:
                        defaultColor = ResourceContainer.Get<Color>("colorUom2");
                        break;
                    case 3:
                        defaultColor = ResourceContainer.Get<Color>("colorUom3");
                        break;

                    default:
                        break;
                }
                return defaultColor;
            }
        }
        #endregion

        #region History button
        public bool historyVisible
        {
            get
            {
                // Visible only when the history list exists and has at least one entry;
                // historyText relies on this before indexing entry 0.
                if (item.Details == null || item.Details.HistoryList == null || item.Details.HistoryList.Count == 0)
                    return false;

                return true;
            }
        }

        public string historyText
        {
            get
            {
                if (!historyVisible) return "";

                string historyText = ResourceContainer.Get<string>("historyText");
                string textPart = "";
                // Only the first history entry is shown. Its Text wins, and otherwise Qty and Date
                // are joined, so Qty 5 gives "5 on " followed by the Date value.
                if (!string.IsNullOrEmpty(item.Details.HistoryList[0].Text))
                {
                    textPart = item.Details.HistoryList[0].Text;
                } else
                {
                    textPart = item.Details.HistoryList[0].Qty + " on " + item.Details.HistoryList[0].Date;
                }
                // The resource label goes on its own line above the entry only when it is
                // non-empty; otherwise the entry text stands alone.
                if (!string.IsNullOrEmpty(historyText)) return historyText + "\r\n" + textPart;
                return textPart;
            }
        }
        #endregion
        #region Substitute button
        public bool substituteVisible
        {
            get
            {
                // A non-empty OriginalItem marks the item as substituted. substituteText then
                // shows "SUBBED" with that original item on a second line.
                if (string.IsNullOrEmpty(item.OriginalItem)) return false;

                return true;
            }
        }

        public string substituteText
        {
            get
            {
                return "SUBBED\r\n" + item.OriginalItem;
            }
        }
        #endregion
        #region Prebook button
        public bool prebookVisible
        {
            get
            {
                // Visible only with at least one ForceOutList entry; prebookText relies on this
                // before reading entry 0.
                if (item.Details == null || item.Details.ForceOutList == null || item.Details.ForceOutList.Count == 0)
                    return false;

                return true;
            }
        }

        public string prebookText
        {
            get
            {
                if (!prebookVisible) return "";

                string prebookText = ResourceContainer.Get<string>("prebookText");
                // Uses the first force-out entry only. Unlike history, the label and line break
                // are added without checking whether the label is empty.
                var textPart = item.Details.ForceOutList[0].Qty + " on " + item.Details.ForceOutList[0].Date;
                return prebookText + "\r\n" + textPart;
            }
        }
        #endregion
        #region Component button
        public bool componentVisible
        {
            get
            {
                // Visible only when the component list has entries; componentText relies on this.
                if (item.Details == null || item.Details.ComponentList == null || item.Details.ComponentList.Count == 0)
                    return false;

                return true;
            }
        }

        public string componentText
        {
            get
            {

                if (!componentVisible) return "";

                string componentText = ResourceContainer.Get<string>("componentText");
                // Shows the number of components, so three entries give the label, a line break,
                // then "3".
                var textPart = item.Details.ComponentList.Count + "";
                return componentText + "\r\n" + textPart;
            }
        }
        #endregion
    }

    /// <summary>
    /// The shape that JSON action strings are deserialized into. Colors are hex strings converted
    /// with Color.FromHex, and empty strings fall back to defaults.
    /// </summary>
    public class TileAction
    {
        public string Text { get; set; }

        public string Action { get; set; }
        public string Property { get; set; }

        public string Backcolor { get; set; }
        public string Bordercolor { get; set; }
        public string Forecolor { get; set; }
        public double FontSize { get; set; }
        

        public Color BackcolorValue
        {
            get
            {
                if (string.IsNullOrEmpty(Backcolor)) return Color.White;
                return Color.FromHex(Backcolor);
            }
        }

        public Color BordercolorValue
        {
            get
            {
                // With only Backcolor given, the border matches the background, so the tile shows
                // no contrasting outline.
                if (string.IsNullOrEmpty(Bordercolor)) return BackcolorValue;
                return Color.FromHex(Bordercolor);
            }
        }

        public Color ForecolorValue
        {
            get
            {
                // Black is the default text color for custom tiles, matching the view model's own
                // default.
                if (string.IsNullOrEmpty(Forecolor)) return Color.Black;
                return Color.FromHex(Forecolor);
            }
        }
                
    }
}
