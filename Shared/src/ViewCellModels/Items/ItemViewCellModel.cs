/*
 * Presents one order item to a tile view through bindable properties: layout bounds and colours
 * from the order's ParameterReader, HTML detail text built from templates or display fields, and
 * commands for quantity, unit, popups and delete. The HTML strings are built lazily and cached in
 * private fields. RebuildHtml, Item_PropertyUpdated and NotifyPropertyChanged clear those caches
 * so the next getter read builds them again. A template passes through applyItemDataToHtmlString,
 * which fills justified price and quantity placeholders, then other {name} placeholders, then
 * turns spaces outside tags into &nbsp;. Command methods change Item and call Item.Save(true),
 * then raise OnItemModified or the delete callbacks and NotifyInputPropertiesChanged so bindings
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

using Shared.Controls.Buttons;
using Shared.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Elements.Helpers;
using Shared.ViewModels.Ordering.Submodels;
using Shared.ViewPopups.Components;
using Shared.ViewPopups.History;
using Shared.ViewPopups.Items;
using Shared.ViewPopups.Prebooks;
using Shared.ViewPopups.Images;
using static Shared.Delegates.Delegates;
using Shared.Helpers.Reflection;
using Shared.Commands;

namespace Shared.ViewCellModels.Items
{
    public class ItemViewCellModel : INotifyPropertyChanged
    {

        #region Properties

        /// <summary>
        /// Read only when the Flag and Actions helpers are first created, so it must be set before
        /// either property is first accessed; a later change does not reach helpers that already
        /// exist.
        /// </summary>
        public bool AllowActionFlags { get; set; }
        /// <summary>
        /// Set from the constructor's flagClicked argument and invoked by onActionClicked for tile
        /// actions of type "action", with this cell's Item and the clicked model.
        /// </summary>
        public OnItemTileActionClickedHandler OnTileActionClicked;
        public OnItemDeletedDelegate OnItemDeleted { get; set; }
        public event OnActionTakenDelegate OnActionTaken;
        /// <summary>
        /// Raised after a plus step or a unit cycle, and before the decrement in minusMethod; a
        /// delete raises OnItemDeleted and OnActionTaken instead.
        /// </summary>
        public OnItemModifiedHandler OnItemModified { get; set; }
        public delegate void OnItemModifiedHandler(ItemViewCellModel viewCellModel);

        // Text Values
        private ParameterReader parameteReader = null;
        /// <summary>
        /// Caches for HtmlDetail1 to HtmlDetail5. An empty string means "not built yet", so the
        /// matching getter runs its template again on the next read.
        /// </summary>
        private String htmlDetail1 = "";
        private String htmlDetail2 = "";
        private String htmlDetail3 = "";
        private String htmlDetail4 = "";
        private String htmlDetail5 = "";

        // HTML Values
        private String htmlDisplay = null;
        /// <summary>
        /// The htmlDisplay cache is shared by HtmlDetail, HtmlPartialDetail and HtmlComplexDetail,
        /// so whichever of them is read first after a reset fills it, and the other two return that
        /// same string until it is cleared; the square layout has its own cache here.
        /// </summary>
        private String htmlSquareDisplay = null;

        // Html Value Reset Method
        public void RebuildHtml()
        {
            // Only clears the caches; nothing is rebuilt here, because each getter rebuilds its
            // string when it finds its cache empty.
            htmlDisplay = "";
            htmlDetail1 = "";
            htmlDetail2 = "";
            htmlDetail3 = "";
            htmlDetail4 = "";
            htmlDetail5 = "";
            htmlSquareDisplay = "";
        }

        public double ItemTileHeight
        {
            get
            {
                // The constructor always assigns a reader, so the 140 fallback applies only if the
                // field is cleared later.
                if (parameteReader != null)
                {
                    return parameteReader.TileHeight;
                }
                return 140;
            }
        }

        public bool HasMoreOptions
        {
            get
            {
                // Reading this creates the Actions helper if it does not exist yet.
                return Actions.HasNonUOMButtons;
            }
        }

        public Rectangle DisplayViewBounds
        {
            get
            {
                return new Rectangle(68, 18, 1, 1);
            }
        }

        public Thickness ViewCellActionBounds
        {
            get
            {
                // The right margin equals TileQuantityWidth, the same width that
                // QuantityDisplayBounds gives the quantity area.
                var qtyWidth = parameteReader.TileQuantityWidth;
                return new Thickness(64, 0, qtyWidth, 36);
            }
        }

        public Rectangle DetailDisplayArea
        {
            get
            {
                // With a thumbnail the detail area starts at the same offset as DisplayViewBounds
                // (68); without one it moves left to 4.
                if (Image.HasThumbnail)
                    return new Rectangle(68, 18, 1, 1);
                else
                    return new Rectangle(4, 18, 1, 1);
            }
        }

        public Rectangle QuantityDisplayBounds
        {
            get
            {
                var qtyWidth = parameteReader.TileQuantityWidth;
                return new Rectangle(1, .5, qtyWidth, 1);
            }
        }

        public Color QuantityBoxColor
        {
            get
            {
                // Colours come from the order's parameters; an item with no order gets the fixed
                // defaults.
                if (Item.Order != null)
                {
                    return Item.Order.ParameterReader.QuantityBoxColor;
                }
                return Color.WhiteSmoke;
            }
        }

        public Color QuantityMinusColor
        {
            get
            {
                if (Item.Order != null)
                {
                    return Item.Order.ParameterReader.QuantityMinusColor;
                }
                return Color.LightGray;
            }
        }

        public Rectangle ItemAreaBounds
        {
            get
            {
                return new Rectangle(4, 1, 1, 56);
            }
        }

        public Rectangle FlagAreaBounds
        {
            get
            {
                return new Rectangle(4, 1, 1, 36);
            }

        }

        public double TileQuantityFontSize
        {
            get
            {
                return parameteReader.TileQuantityFontSize;
            }
        }

        public double HtmlFontSize
        {
            get
            {
                // -1 marks "no custom size", so a missing Details or a HtmlFontSize of 0 or less
                // both fall back to 11.
                double customSize = -1.0;
                if (Item.Details != null)
                {
                    customSize = Item.Details.HtmlFontSize;
                }
                if (customSize > 0)
                {
                    return customSize;
                }
                return 11;
            }
        }

        public String HtmlComplexDetail
        {
            get
            {
                // Uses the HtmlDisplay template with editForOs false; a null template becomes "",
                // which leaves the cache empty and makes later reads run again.
                if (String.IsNullOrEmpty(htmlDisplay) && Item.Details != null)
                {
                    string output = applyItemDataToHtmlString(Item.Details.HtmlDisplay ?? "", false);
                    htmlDisplay = output;
                }
                return htmlDisplay;
            }
        }

        public String HtmlDetail
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDisplay) && Item.Details != null)
                {
                    string htmlDetails = "";
                    if (!string.IsNullOrEmpty(Item.Details.HtmlDisplay))
                    {
                        htmlDetails = applyItemDataToHtmlString(Item.Details.HtmlDisplay);
                    }
                    else
                    {
                        // Detail indexes are read in pairs, one line at a time, giving two
                        // columns: 0 beside 4, 1 beside 5, 2 beside 6 and 3 beside 7.
                        int[] printOrder = { 0, 4, 1, 5, 2, 6, 3, 7 };
                        for (int i = 0; i < printOrder.Length; i++)
                        {
                            int detailIndex = printOrder[i];
                            var view = new DisplayView(Item, detailIndex);
                            if (view.Visible)
                            {
                                if (view.HexColor != "#000000")
                                {
                                    htmlDetails += "<span style=\"color: " + view.HexColor + "\">";
                                }
                                var label = view.Label;
                                // Labels keep their last 10 characters and values their first 10,
                                // so each cell is at most 20 characters wide.
                                if (label.Length > 10)
                                    label = label.Substring(label.Length - 10, 10);
                                var value = view.Value;
                                if (value.Length > 10)
                                    value = value.Substring(0, 10);

                                // For example, label "Pack" becomes six &nbsp; then "Pack" in
                                // bold, which right-aligns labels, while a value "12" is followed
                                // by eight &nbsp;.
                                htmlDetails += "<b>" + label.PadLeft(10, ' ').Replace(" ", "&nbsp;") + "</b>";
                                htmlDetails += value.PadRight(10, ' ').Replace(" ", "&nbsp;"); ;

                                if (view.HexColor != "#000000")
                                {
                                    htmlDetails += "</span>";
                                }
                            }
                            // The line break follows every odd position, even when that detail is
                            // hidden, so the two-column grid keeps its shape.
                            if ((i & 1) != 0)
                            {
                                htmlDetails += "<br/>";
                            }
                        }
                    }
                    htmlDisplay = htmlDetails;
                }
                return htmlDisplay;
            }
        }

        public String HtmlDetail1
        {
            get
            {
                // Nothing is built when the item has no HtmlDetail1 template; the getter then
                // returns "".
                if (String.IsNullOrEmpty(htmlDetail1) && Item.Details != null && !string.IsNullOrEmpty(Item.Details.HtmlDetail1))
                {
                    htmlDetail1 = applyItemDataToHtmlString(Item.Details.HtmlDetail1, true);
                }
                return htmlDetail1;
            }
        }
        public String HtmlDetail2
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDetail2) && Item.Details != null && !string.IsNullOrEmpty(Item.Details.HtmlDetail2))
                {
                    htmlDetail2 = applyItemDataToHtmlString(Item.Details.HtmlDetail2, true);
                }
                return htmlDetail2;
            }
        }
        public String HtmlDetail3
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDetail3) && Item.Details != null && !string.IsNullOrEmpty(Item.Details.HtmlDetail3))
                {
                    htmlDetail3 = applyItemDataToHtmlString(Item.Details.HtmlDetail3, true);
                }
                return htmlDetail3;
            }
        }
        public String HtmlDetail4
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDetail4) && Item.Details != null && !string.IsNullOrEmpty(Item.Details.HtmlDetail4))
                {
                    htmlDetail4 = applyItemDataToHtmlString(Item.Details.HtmlDetail4, true);
                }
                return htmlDetail4;
            }
        }
        public String HtmlDetail5
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDetail5) && Item.Details != null && !string.IsNullOrEmpty(Item.Details.HtmlDetail5))
                {
                    htmlDetail5 = applyItemDataToHtmlString(Item.Details.HtmlDetail5, true);
                }
                return htmlDetail5;
            }
        }

        


        public String HtmlPartialDetail
        {
            get
            {
                if (String.IsNullOrEmpty(htmlDisplay) && Item.Details != null)
                {
                    string htmlDetail = "";
                    if (!string.IsNullOrEmpty(Item.Details.HtmlDisplay))
                    {
                        htmlDetail = applyItemDataToHtmlString(Item.Details.HtmlDisplay, true);
                    }
                    else
                    {
                        // Only detail indexes 0 to 3 are used, one per line.
                        int[] printOrder = { 0, 1, 2, 3 };
                        foreach (int detailIndex in printOrder)
                        {
                            var view = new DisplayView(Item, detailIndex);
                            if (view.Visible)
                            {
                                if (view.HexColor != "#000000")
                                {
                                    htmlDetail += "<span style=\"color: " + view.HexColor + "\">";
                                }
                                var label = view.Label;
                                if (label.Length > 10)
                                    label = label.Substring(label.Length - 10, 10);
                                var value = view.Value;
                                if (value.Length > 10)
                                    value = value.Substring(0, 10);

                                htmlDetail += "<b>" + label.PadLeft(10, ' ').Replace(" ", "&nbsp;") + "</b>";
                                htmlDetail += value.PadRight(10, ' ').Replace(" ", "&nbsp;"); ;

                                if (view.HexColor != "#000000")
                                {
                                    htmlDetail += "</span>";
                                }
                            }
                            // The break is added even for hidden details, so each index keeps its
                            // own line.
                            htmlDetail += "<br/>";
                        }
                    }
                    htmlDisplay = htmlDetail;
                }
                return htmlDisplay;
            }
        }

        public String HtmlSquareDetail
        {
            get
            {
                if (String.IsNullOrEmpty(htmlSquareDisplay) && Item.Details != null)
                {
                    string htmlSquareDetails = "";
                    // At most the first two SquareDisplayFields entries are shown; extra entries
                    // are ignored.
                    if (Item.Details.SquareDisplayFields.Length > 0)
                    {
                        var viewList = new List<DisplayView>();
                        var firstDetailIndex = Item.Details.SquareDisplayFields[0];
                        viewList.Add(new DisplayView(Item, firstDetailIndex));
                        if (Item.Details.SquareDisplayFields.Length > 1)
                        {
                            var secondDetailIndex = Item.Details.SquareDisplayFields[1];
                            viewList.Add(new DisplayView(Item, secondDetailIndex));
                        }
                        foreach(var view in viewList)
                        {
                            if (view.Visible)
                            {
                                if (view.HexColor != "#000000")
                                {
                                    htmlSquareDetails += "<span style=\"color: " + view.HexColor + "\">";
                                }
                                var label = view.Label;
                                // Only a label longer than 10 characters is cut, to its last 5; a
                                // label of 6 to 10 characters stays whole and is not padded
                                // further.
                                if (label.Length > 10)
                                    label = label.Substring(label.Length - 5, 5);
                                var value = view.Value;
                                if (value.Length > 10)
                                    value = value.Substring(0, 10);

                                htmlSquareDetails += "<b>" + label.PadLeft(5, ' ').Replace(" ", "&nbsp;") + "</b>";
                                htmlSquareDetails += value.PadRight(10, ' ').Replace(" ", "&nbsp;"); ;

                                if (view.HexColor != "#000000")
                                {
                                    htmlSquareDetails += "</span>";
                                }
                                // Unlike the other layouts, a hidden view adds no line break here,
                                // so the visible details close up.
                                htmlSquareDetails += "<br/>";
                            }
                        }
                    }

                    htmlSquareDisplay = htmlSquareDetails;
                }
                return htmlSquareDisplay;
            }
        }


        private string applyItemDataToHtmlString(string html, bool editForOs = true)
        {
            string output = html;

            // The justified placeholders are replaced before replaceVariables runs; otherwise that
            // generic pass would consume them as unknown variable names and remove them. Prices
            // are shown as "$" plus two decimals, for example 4.5 becomes "$4.50".
            output = replaceStringLeftJustified(output, "{cost}", "$" + Item.Pricing.Cost.ToString("F2"));
            output = replaceStringLeftJustified(output, "{cst}", "$" + Item.Pricing.Cost.ToString("F2"));
            output = replaceStringRightJustified(output, "{cst-r}", "$" + Item.Pricing.Cost.ToString("F2"));
            output = replaceStringLeftJustified(output, "{srp}", "$" + Item.Pricing.SRP.ToString("F2"));
            output = replaceStringRightJustified(output, "{srp-r}", "$" + Item.Pricing.SRP.ToString("F2"));
            output = replaceStringLeftJustified(output, "{margin}", "$" + Item.Pricing.Margin.ToString("F2"));
            output = replaceStringLeftJustified(output, "{mgn}", "$" + Item.Pricing.Margin.ToString("F2"));
            output = replaceStringRightJustified(output, "{mgn-r}", "$" + Item.Pricing.Margin.ToString("F2"));
            // Quantity is rounded to a whole number by the "F0" format, for example 2.6 becomes
            // "3".
            output = replaceStringLeftJustified(output, "{qty}", Item.Qty.ToString("F0"));
            output = replaceStringRightJustified(output, "{qty-r}", Item.Qty.ToString("F0"));

            // Fills any remaining {name} placeholders from the item's data.
            output = replaceVariables(output);

            // Runs last so the spaces added by padding become &nbsp; and are not collapsed by the
            // HTML renderer.
            return adjustHtmlString(output);
        }
     
        /// <summary>
        /// Repeatedly takes the first '{' and the first '}' after it, resolves the text between
        /// them as a variable of Item, and substitutes the result. It stops when no '{' remains or
        /// none has a closing '}'.
        /// </summary>
        private String replaceVariables(String output)
        {
            string reduced = output;
            int index = reduced.IndexOf('{');
            int cutStart = -1;
            if (index > -1)
            {
                cutStart = reduced.IndexOf('}', index);
            }
            while (index > -1 && cutStart > -1)
            {
                // For "Size {Pack} ea" this cuts out "{Pack}" and the variable name "Pack".
                string toReplace = reduced.Substring(index, cutStart - index + 1);
                string variable = toReplace.Substring(1, toReplace.Length - 2);

                object value = null;
                string result = "";
                // A name that cannot be resolved, or that resolves to null, is replaced by an
                // empty string, so the placeholder simply disappears.
                if (Property.TryGetVariableValue(variable, Item, out value))
                {
                    result = value?.ToString() ?? "";
                }
                // String.Replace changes every occurrence of the same placeholder at once, so
                // repeated placeholders are resolved a single time.
                reduced = reduced.Replace(toReplace, result);

                index = reduced.IndexOf('{');
                if (index > -1)
                {
                    cutStart = reduced.IndexOf('}', index);
                }
                else
                {
                    cutStart = -1;
                }
            }
            return reduced;
        }

        private void applyTesting(string html)
        {
            string regex = @"<(?'tag'\w+?).*>(?'text'.*?)</\k'tag'>";
            string completePattern = Regex.Match(html, regex).Value;
        }

        private String applyConditionsToHtmlString(String html)
        {
            string reduced = html;
            int index = -1;
            while ((index = reduced.IndexOf("<if=")) > -1)
            {
                int cutStart = reduced.IndexOf(">", index);
                string condition = reduced.Substring(index + 4, cutStart - (index + 4));
                bool invert = false;
                if (condition.StartsWith("!"))
                {
                    invert = true;
                    condition = condition.Substring(1);
                }
                object value = null;
                Property.TryGetVariableValue(condition, Item, out value);

                int cutEnd = reduced.IndexOf("</if>", cutStart);
                string middle = reduced.Substring(cutStart + 1, cutEnd - cutStart - 1);
                if (invert)
                {
                    reduced = reduced.Substring(0, index) + reduced.Substring(cutEnd + 5);
                }
            }
            return reduced;
        }

        private String adjustHtmlString(String input)
        {
            String result = input;
            // A null or empty input returns "".
            if (String.IsNullOrEmpty(result))
            {
                return "";
            }

            // Counts the nesting of '<' and '>', so a space is converted only when it lies outside
            // every tag.
            int tagCount = 0;
            StringBuilder fixedString = new StringBuilder();
            foreach (char c in result)
            {
                string converted = c.ToString();
                if (c == '<')
                {
                    tagCount++;
                }
                else if (c == '>')
                {
                    tagCount--;
                }
                // For example "<span style=\"a: b\">x y</span>" keeps the space inside the tag and
                // gives "x&nbsp;y" in the text.
                if (converted == " " && tagCount == 0)
                {
                    converted = "&nbsp;";
                }
                fixedString.Append(converted);
            }
            return fixedString.ToString();
        }

        /// <summary>
        /// Replaces each occurrence of tag with value, left-aligned in a field that spans the tag
        /// plus any spaces right after it, so the template's spacing sets the column width.
        /// </summary>
        private String replaceStringLeftJustified(String input, String tag, String value)
        {
            string result = input;
            int index = result.IndexOf(tag);
            while (index > -1)
            {

                // start begins on the tag's closing '}' and moves right over each following space.
                int start = index + tag.Length - 1;
                while (start < result.Length - 1 && result[start + 1] == ' ')
                {
                    start++;
                }
                int end = start;

                string lower = result.Substring(0, index);
                // Example: "{qty}   x" has the tag at 0 and start ends at 7, so "12" is padded to
                // 8 characters and the result is "12      x". A longer value is not truncated and
                // pushes the text after it to the right.
                string upper = value.PadRight((end + 1 - index), ' ');
                string following = result.Substring(end + 1);
                result = lower + upper + following;

                index = result.IndexOf(tag);
            }

            return result;
        }

        /// <summary>
        /// Replaces each occurrence of tag with value, right-aligned in a field that spans the tag
        /// plus any spaces just before it.
        /// </summary>
        private String replaceStringRightJustified(String input, String tag, String value)
        {
            string result = input;
            int index = result.IndexOf(tag);
            while (index > -1)
            {

                int start = index + tag.Length;
                int end = index;
                // Moves left over the spaces before the tag but stops at index 1, so the character
                // at index 0 is never absorbed into the field.
                while (end > 1 && result[end - 1] == ' ')
                {
                    end--;
                }
                index = end;

                string lower = result.Substring(0, index);
                // Example: "x   {qty-r}" gives end 1 and start 11, so "12" is padded on the left
                // to 10 characters and the result is "x        12", the same length as the
                // template.
                string upper = value.PadLeft((start - index), ' ');
                string following = result.Substring(start);
                result = lower + upper + following;

                index = result.IndexOf(tag);
            }
            return result;
        }



        #region views

        public Shared.Ordering.Elements.Item Item { get; private set; }
        /// <summary>
        /// Null until the item's details are loaded; Queued and Description depend on this.
        /// </summary>
        private ItemDetail details { get { return Item.Details; } }

        #region watermark
        /// <summary>
        /// Created from Item on first access; subclasses may override it.
        /// </summary>
        public virtual WatermarkHelperV2 Watermark
        {
            get
            {
                if (watermark == null)
                {
                    watermark = new WatermarkHelperV2(Item);
                }
                return watermark;
            }
        }

        protected WatermarkHelperV2 watermark = null;
        #endregion watermark

        #region animation
        public Color FlashColor
        {
            get
            {
                return flashColor;
            }
            set
            {
                // FlashIsVisible is derived from the colour's alpha, so both properties are raised
                // together.
                flashColor = value;
                NotifyPropertyChanged("FlashColor");
                NotifyPropertyChanged("FlashIsVisible");
            }
        }
        private Color flashColor = Color.Transparent;
        public bool FlashIsVisible
        {
            get
            {
                // Any non-zero alpha counts as visible; the fade loop runs until this becomes
                // false.
                if (flashColor.A > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion animation

        #region action column
        public FlagHelper Flag
        {
            get
            {
                // Created on first access with the AllowActionFlags value current at that moment.
                if (flag == null)
                {
                    flag = new FlagHelper(Item, AllowActionFlags);
                    flag.OnFlagClicked = onFlagClicked;
                }
                return flag;
            }
        }
        private FlagHelper flag = null;

        public ActionHelper Actions
        {
            get
            {
                if (actions == null)
                {
                    // Tile action clicks from the helper are routed to onActionClicked in this
                    // class.
                    actions = new ActionHelper(Item, AllowActionFlags)
                    {
                        OnTileActionClicked = onActionClicked
                    };
                }
                return actions;
            }
        }
        private ActionHelper actions = null;

        public TileActionViewModel TileAction1
        {
            get
            {
                // Each TileActionN property returns slot N-1 of ActionModels, or a new empty model
                // when the slot is missing or null, so bindings never receive null.
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 0 && Actions.ActionModels[0] != null)
                {
                    return Actions.ActionModels[0];
                }
                return new TileActionViewModel();
            }
        }
        public TileActionViewModel TileAction2
        {
            get
            {
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 1 && Actions.ActionModels[1] != null)
                {
                    return Actions.ActionModels[1];
                }
                return new TileActionViewModel();
            }
        }
        public TileActionViewModel TileAction3
        {
            get
            {
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 2 && Actions.ActionModels[2] != null)
                {
                    return Actions.ActionModels[2];
                }
                return new TileActionViewModel();
            }
        }
        public TileActionViewModel TileAction4
        {
            get
            {
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 3 && Actions.ActionModels[3] != null)
                {
                    return Actions.ActionModels[3];
                }
                return new TileActionViewModel();
            }
        }
        public TileActionViewModel TileAction5
        {
            get
            {
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 4 && Actions.ActionModels[4] != null)
                {
                    return Actions.ActionModels[4];
                }
                return new TileActionViewModel();
            }
        }
        public TileActionViewModel TileAction6
        {
            get
            {
                if (Actions.ActionModels != null && Actions.ActionModels.Count > 5 && Actions.ActionModels[5] != null)
                {
                    return Actions.ActionModels[5];
                }
                return new TileActionViewModel();
            }
        }
        #endregion


        #region image column
        private bool onActionClicked(TileActionViewModel model)
        {
            // Dispatches on the action type; only a completed unit cycle returns true, while the
            // history, prebook, component and "action" branches return false even when they run.
            // Both the tile helper and the item menu popup use this method.
            if (model.ActionType == "uom")
            {
                if (uomCanExecute())
                {
                    uomMethod();
                    return true;
                }
            }
            else if (model.ActionType == "history")
            {
                if (HistoryCommand.CanExecute(null))
                {
                    HistoryCommand.Execute(null);
                }
            }
            else if (model.ActionType == "prebook")
            {
                if (PrebookCommand.CanExecute(null))
                {
                    PrebookCommand.Execute(null);
                }
            }
            else if (model.ActionType == "component")
            {
                if (ComponentCommand.CanExecute(null))
                {
                    ComponentCommand.Execute(null);
                }
            }
            else if (model.ActionType == "action")
            {
                // Forwards to the external handler given to the constructor.
                OnTileActionClicked?.Invoke(Item, model);
            }
            return false;
        }

        private void onFlagClicked(TileFlagButtonModel model)
        {

        }

        public ImageHelper Image
        {
            get
            {
                // Created from Item on first access; DetailDisplayArea reads its HasThumbnail.
                if (image == null)
                {
                    image = new ImageHelper(Item);
                }
                return image;
            }
        }
        private ImageHelper image = null;
        #endregion image column

        #region Item information
        /// <summary>
        /// An item counts as queued while its details are not loaded; Description is then empty.
        /// </summary>
        public bool Queued { get { if (details == null) { return true; } return false; } }
        public bool Unqueued { get { return !Queued; } }
        public string Number { get { return Item.Number; } }

        public virtual string Description
        {
            get
            {
                if (Queued)
                {
                    return "";
                }
                return details.Description;
            }
        }

        public string Quantity
        {
            get
            {
                // Blank for items not on the order and for negative quantities.
                if (!IsOnOrder)
                {
                    return "";
                }
                if (Item.Qty < 0)
                {
                    return "";
                }
                return Item.Qty.ToString() ?? "";
            }
        }

        public bool IsOnOrder
        {
            get
            {
                // An item is on the order only when it has a positive ID and is not marked
                // deleted.
                if (Item.ID <= 0)
                {
                    return false;
                }

                if (Item.Deleted)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsQuantityVisible
        {
            get
            {
                // The quantity is hidden on temporary orders, for items that are not orderable,
                // and for items that have a substitute.
                if (Item.Order != null && Item.Order.Temporary)
                {
                    return false;
                }

                if (!Item.Orderable)
                {
                    return false;
                }

                if (Item.Details != null && Item.Details.HasSubstitute)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion item information

        // Alert Column
        public bool HasAlert
        {
            get
            {
                // An alert needs loaded details and either more than one ItemDetails entry or an
                // incomplete item.
                if (Item.Details != null)
                {
                    if (Item.ItemDetails.Count > 1)
                    {
                        return true;
                    }
                    if (Item.Incomplete)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public double AlertColumnWidth
        {
            get
            {
                // The alert column takes 20 units when there is an alert and collapses to 0
                // otherwise.
                if (HasAlert)
                {
                    return 20;
                }
                return 0;
            }
        }

        #region Order Information Access
        public string CounterString { get; set; } = null;

        public string GroupID
        {
            get { return Item?.Details?.GroupId; }
        }

        public string GroupDescription
        {
            get { return Item?.Details?.GroupDescription; }
        }

        /// <summary>
        /// A locked or sent order blocks the unit, minus, plus and swipe actions.
        /// </summary>
        protected bool IsOnLockedOrder
        {
            get
            {
                if (Item.Order != null)
                {
                    if (Item.Order.Locked)
                    {
                        return true;
                    }
                    if (Item.Order.Sent)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool QtyInputEnabled
        {
            get
            {
                // Mirrors OrderAllowsQuantityEdit; EnableQtyPassthrough below is always its
                // opposite.
                if (!OrderAllowsQuantityEdit)
                {
                    return false;
                }

                return true;
            }
        }

        public bool EnableQtyPassthrough
        {
            get
            {
                if (!OrderAllowsQuantityEdit)
                {
                    return true;
                }
                return false;
            }
        }

        protected bool OrderAllowsQuantityEdit
        {
            // Needs the item to belong to an order and the order's parameters to allow quantity
            // editing.
            get => Item.Order != null && parameteReader.AllowQtyEdit;
        }

        public virtual bool ShowMinusButton
        {
            get
            {
                // Shown only when the quantity is visible, the order is not locked, and
                // minusCanExecute passes, which also requires the item to be on the order.
                if (!IsQuantityVisible)
                {
                    return false;
                }

                if (IsOnLockedOrder)
                {
                    return false;
                }
                return minusCanExecute();
            }
        }
        public virtual bool PlusButtonVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool ShowPlusButton
        {
            get
            {
                if (!OrderAllowsQuantityEdit)
                {
                    return false;
                }

                if (IsOnLockedOrder)
                {
                    return false;
                }
                // Once the item is on the order the plus button hides, so it only serves to add an
                // item that is not yet on the order.
                if (IsOnOrder)
                {
                    return false;
                }
                return true;
            }
           
        }
        #endregion DisplayBounds

        public Color BackColor
        {
            get { return Color.Transparent; }
        }
        #endregion Views

        #region commands

        // disable command for taps
        public Command TapPassthroughBlocker { get; set; } = null;

        // tile commands
        public Shared.Commands.TapCommand ItemTappedCommand { get; set; } = null;
        public Shared.Commands.TapCommand SwipeRightCommand { get; set; } = null;
        public Shared.Commands.TapCommand ItemHoldCommand { get; set; } = null;

        // action column
        public Command PlusCommand { get; set; } = null;
        public Command MinusCommand { get; set; } = null;
        public Shared.Commands.TapCommand UOMCommand { get; set; } = null;
        public Shared.Commands.TapCommand HistoryCommand { get; set; } = null;
        public Shared.Commands.TapCommand PrebookCommand { get; set; } = null;
        public Shared.Commands.TapCommand ComponentCommand { get; set; } = null;

        // image column
        public Shared.Commands.TapCommand ImageCommand { get; set; } = null;

        public Shared.Commands.TapCommand MoreCommand { get; set; } = null;

        // prompts
        protected virtual bool displayDeletePrompt { get { return ShowDeletePrompt; } }
        /// <summary>
        /// Read through the virtual displayDeletePrompt, which subclasses may override.
        /// </summary>
        public bool ShowDeletePrompt = true;
        public virtual bool AllowRightSwipe { get; set; } = true;

        #endregion commands

        #endregion Properties
        /// <summary>
        /// Unit choices 1 to 3 that uomMethod cycles through, in that order.
        /// </summary>
        private List<UnitModel> units = new List<UnitModel>();

        public ItemViewCellModel(Item item, OnItemTileActionClickedHandler flagClicked)
        {
            Item = item;
            // Changes raised by the item are forwarded to bindings through Item_PropertyUpdated.
            Item.PropertyUpdated += Item_PropertyUpdated;

            if (Item.Order != null)
            {
                // Without an order the reader is created with no parameters.
                parameteReader = new ParameterReader(Item.Order.Parameters);
            }
            else
            {
                parameteReader = new ParameterReader();
            }

            TapPassthroughBlocker = new Command(doNothing);
            PlusCommand = new Command(plusMethod, plusCanExecute);
            MinusCommand = new Command(minusMethod, minusCanExecute);
            SwipeRightCommand = new TapCommand(swipeRightMethod);
            ItemHoldCommand = new TapCommand(itemHoldMethod);
            // The unit command is the only tap command built with a can-execute check and a
            // tapBlockDelay of 0.
            UOMCommand = new TapCommand(uomMethod, uomCanExecute, tapBlockDelay: 0);
            MoreCommand = new TapCommand(moreMethod);
            HistoryCommand = new TapCommand(historyMethod);
            PrebookCommand = new TapCommand(prebookMethod);
            ComponentCommand = new TapCommand(componentMethod);
            ImageCommand = new TapCommand(imageMethod);

            OnTileActionClicked = flagClicked;

            if (units.Count == 0)
            {
                // The list is always empty at this point, so all three units are added on every
                // construction.
                units.Add(new UnitModel(item, 1));
                units.Add(new UnitModel(item, 2));
                units.Add(new UnitModel(item, 3));
            }
        }

        protected virtual void Item_PropertyUpdated(string propertyName)
        {
            // A null or empty name means the whole item changed, so every HTML cache is cleared
            // before the change is forwarded.
            if (string.IsNullOrEmpty(propertyName))
            {
                htmlDisplay = "";
                htmlSquareDisplay = "";
                RebuildHtml();
            }

            // The name is passed on unchanged; by the INotifyPropertyChanged convention, null or
            // empty tells bindings to re-read all properties.
            NotifyPropertyChanged(propertyName);
        }

        #region commandMethods
        private void doNothing()
        {
        }

        protected virtual void moreMethod()
        {
            // The menu receives onActionClicked, so its choices take the same path as tile
            // actions.
            var popup = new ItemMenuPopup(this, onActionClicked);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        protected virtual void historyMethod()
        {
            var popup = new ItemHistoryPopup(Item);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        protected virtual void prebookMethod()
        {
            var popup = new ItemPrebookPopup(Item);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        protected virtual void componentMethod()
        {
            var popup = new ItemComponentPopup(Item);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        protected virtual void imageMethod()
        {
            // The image popup opens only when details are loaded and an image exists.
            if (Item.Details == null)
            {
                return;
            }

            if (!Item.Details.ImageExists)
            {
                return;
            }

            var popup = new ItemImagePopup(Item);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }


        protected virtual bool uomCanExecute()
        {
            if (IsOnLockedOrder)
            {
                return false;
            }
            return true;
        }
        protected virtual void uomMethod()
        {

            // If the current UOM is not one of the three units, the method returns early without
            // raising OnItemModified.
            var current = units.FirstOrDefault(x => x.Number == Item.UOM);
            int index = units.IndexOf(current);
            if (current == null || index < 0)
            {
                return;
            }
            bool trying = true;
            while (trying)
            {
                // Steps forward with wrap-around to the next enabled unit. Example: with UOM 1,
                // unit 2 disabled and unit 3 enabled, the item moves to 3. Coming back to the
                // current unit ends the loop with no change.
                index++;
                if (index >= units.Count)
                {
                    index = 0;
                }
                var unit = units[index];
                if (unit == current)
                {
                    trying = false;
                }
                else if (unit.Enabled)
                {
                    Item.UOM = unit.Number;
                    Item.Save(true);
                    trying = false;
                    NotifyInputPropertiesChanged();
                }
            }

            // Raised even when no other unit was enabled and nothing changed.
            OnItemModified?.Invoke(this);
        }

        protected virtual bool plusCanExecute(object obj)
        {
            if (IsOnLockedOrder)
            {
                return false;
            }

            if (!OrderAllowsQuantityEdit)
            {
                return false;
            }


            return true;
        }

        protected virtual void plusMethod(object obj)
        {
            // An item with no positive ID is only saved; its quantity is not touched.
            if (Item.ID > 0)
            {
                Item.Qty = Item.Qty + 1;
                // The increment is clamped to maximumQuantity. Example: with MaximumQty 0 the
                // limit is 9999, so 9999 + 1 stays 9999. With no details the limit is 0, so the
                // quantity becomes 0.
                double max = maximumQuantity();
                if (Item.Qty > max)
                {
                    Item.Qty = max;
                }

                // Re-adding a deleted item restores it and replaces the incremented quantity with
                // the item's DefaultQty.
                if (Item.Deleted)
                {
                    Item.Deleted = false;
                    if (Item.Details != null)
                    {
                        Item.Qty = Item.Details.DefaultQty;
                    }
                }
            }
            // Saving, then the callback, then the notifications, so observers see the saved state
            // and the refreshed HTML.
            Item.Save(true);

            OnItemModified?.Invoke(this);

            NotifyInputPropertiesChanged();
        }

        protected virtual bool minusCanExecute()
        {
            if (IsOnLockedOrder)
            {
                return false;
            }

            if (!OrderAllowsQuantityEdit)
            {
                return false;
            }

            return IsOnOrder;
        }

        protected virtual async void minusMethod()
        {
            // The floor depends on the current unit. Example: with UOM 1, MinimumQty1 2 and Qty 2,
            // the quantity is not above the floor, so the delete path runs instead of a decrement.
            if (Item.Qty > minimumQuantity())
            {
                // In this branch the callback fires before the quantity changes.
                OnItemModified?.Invoke(this);
                Item.Qty = Item.Qty - 1;
                Item.Save(true);
            }
            else
            {
                // Awaited so that the notifications below run only after the prompt is answered.
                await handleDelete();
            }
            NotifyInputPropertiesChanged();
        }

        protected virtual async void swipeRightMethod()
        {

            // Subclasses can disable swipe deletion through AllowRightSwipe.
            if (!AllowRightSwipe)
            {
                return;
            }

            if (IsOnLockedOrder)
            {
                return;
            }

            await handleDelete();
        }

        protected virtual async void itemHoldMethod()
        {
            // A long press takes the same path as a right swipe, including its checks.
            swipeRightMethod();
        }

        protected virtual async Task handleDelete()
        {
            bool delete = false;
            // When a prompt is shown, deletion waits for the user's answer from the main page's
            // alert.
            if (!displayDeletePrompt)
            {
                delete = true;
            }
            else
            {
                delete = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this item?", "Yes", "No");
            }

            if (delete)
            {
                // A delete marks the item deleted and zeroes its quantity, rather than removing
                // it, then saves and notifies OnItemDeleted before OnActionTaken("deleted").
                Item.Deleted = true;
                Item.Qty = 0;
                Item.Save(true);

                OnItemDeleted?.Invoke(Item);
                OnActionTaken?.Invoke("deleted");
            }
        }
        #endregion commandMethods

        #region utility

        private double minimumQuantity()
        {
            // With no details loaded, the floor is 0.
            if (Item.Details == null)
            {
                return 0;
            }
            var uom = Item.UOM;
            double minimum = 0;
            // A unit other than 1, 2 or 3 keeps the default floor of 0.
            switch (uom)
            {
                case 1:
                    minimum = Item.Details.MinimumQty1;
                    break;
                case 2:
                    minimum = Item.Details.MinimumQty2;
                    break;
                case 3:
                    minimum = Item.Details.MinimumQty3;
                    break;
            }
            return minimum;
        }

        private double maximumQuantity()
        {
            if (Item.Details == null)
            {
                return 0;
            }
            double max = Item.Details.MaximumQty;
            // A MaximumQty of 0 or less means no configured limit and is replaced by 9999.
            if (max <= 0)
            {
                return 9999;
            }
            return max;
        }

        public virtual void NotifyInputPropertiesChanged()
        {
            NotifyPropertyChanged("Quantity");
            NotifyPropertyChanged("IsOnOrder");
            NotifyPropertyChanged("IsQuantityVisible");

            // The caches are cleared first, so the HTML properties raised next are rebuilt from
            // the new quantity and unit.
            RebuildHtml();
            NotifyPropertyChanged("HtmlDetail");
            NotifyPropertyChanged("HtmlDetail1");
            NotifyPropertyChanged("HtmlDetail2");
            NotifyPropertyChanged("HtmlDetail3");
            NotifyPropertyChanged("HtmlDetail4");
            NotifyPropertyChanged("HtmlDetail5");
            NotifyPropertyChanged("HtmlPartialDetail");
            NotifyPropertyChanged("HtmlSquareDetail");
            NotifyPropertyChanged("HtmlComplexDetail");

            NotifyPropertyChanged("ShowMinusButton");
            NotifyPropertyChanged("ShowPlusButton");
            NotifyPropertyChanged("Watermark");
            NotifyPropertyChanged("HasAlert");
            NotifyPropertyChanged("AlertColumnWidth");
            NotifyPropertyChanged("Flag");

            // This also creates the Actions helper if it does not exist yet.
            Actions.NotifyInputChanged();
        }

        public void Flash()
        {
            // Notes whether a flash is already running before the colour is reset to full yellow.
            bool showFlash = false;
            if (FlashColor.A > 0)
            {
                showFlash = true;
            }
            FlashColor = Color.Yellow;
            // A fade loop is started only when none is running; otherwise the running loop simply
            // continues from full yellow.
            if (!showFlash)
            {
                reduceFlashToZero();
            }
        }

        private async void reduceFlashToZero()
        {
            while (FlashIsVisible)
            {
                double r = FlashColor.R;
                double g = FlashColor.G;
                double b = FlashColor.B;
                // Alpha drops by 0.1 every 50 ms, so a full yellow fades out in about ten steps,
                // roughly half a second.
                double a = FlashColor.A - .1;
                FlashColor = new Color(r, g, b, a);
                await Task.Delay(50);
            }
        }

        public void NotifyPropertyChanged(string property = null)
        {
            // Raising these names clears all HTML caches first, because their getters rebuild only
            // from an empty cache; without this the binding would re-read the stale string.
            if (property == "HtmlDetail" || property == "HtmlDetail1" || property == "HtmlDetail2" || property == "HtmlDetail3" || property == "HtmlDetail4" || property == "HtmlDetail5")
            {
                RebuildHtml();
            }

            // Exceptions thrown by PropertyChanged handlers are caught and dropped here, so they
            // never reach the code that raised the change.
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
            catch (Exception)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion utility
    }
}
