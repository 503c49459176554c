/*
 * Defines a base for persisted order elements and several view models built from result rows and
 * item details. Element.Save does nothing while Locked is true. Otherwise it writes through the
 * inherited database writer, if one is attached, and then syncs. Complement and Component copy
 * named columns from a row as text and expose flags and Xamarin.Forms colours derived from that
 * text. DisplayView combines one entry of an item's display list with the first option bound to
 * the same slot index, so an option that has a value replaces the static label, value and colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.Base;
using Shared.Ordering.Elements.Helpers;
using Shared.Resources;
using Shared.Serializers;
using SQLite;
using SQLitePCL;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Shared.Ordering.Elements.Base
{
    /// <summary>
    /// Base for persisted order elements; saving writes through the database writer and optionally
    /// flags the element for synchronization.
    /// </summary>
    public class Element : SendableEntity
    {
        [JsonIgnore] // not currently needed in JSON serialization, but results in the following exception "Type Shared.Element is not supported".
        [Indexed(Name = "ParentID")]
        public long ParentID { get; set; }

        /// <summary>
        /// Virtual so a derived type can block Save; the base value false lets every save through.
        /// </summary>
        public virtual bool Locked { get { return false; } }

        public Element() {}

        public virtual void Save(bool flagToSynchronize = true)
        {
            // A locked element is never written or synced.
            if (Locked)
            {
                return;
            }
            // The same flag is handed to the writer, so the writer and this method make the same
            // synchronization choice.
            if (this.databaseWriter != null) { this.databaseWriter.Save(flagToSynchronize);}
            // Sync runs even when no database writer is attached.
            if (flagToSynchronize) { Sync(); }
        }
    }
}

namespace Shared.Ordering.Elements.Auxiliary
{
    public class Complement
    {
        public Complement() { }

        /// <summary>
        /// Builds from a result row keyed by lower-case column names; all values are read as
        /// strings.
        /// </summary>
        public Complement(Dictionary<string, object> row)
        {
            ItemNumber = Shared.Converters.Change.ToString(row, "item");
            Description = Shared.Converters.Change.ToString(row, "description");
            Thumbnail = Shared.Converters.Change.ToString(row, "thumbnail");
            // Cost is kept as text, so any number formatting comes from the row, not from this
            // class.
            Cost = Shared.Converters.Change.ToString(row, "cost");
        }

        public string ItemNumber { get; set; }
        public string Description { get; set; }
        public string Cost { get; set; }
        public string Thumbnail { get; set; }
        /// <summary>
        /// True for any non-empty text, including whitespace; the code does not check that an image
        /// exists behind the name.
        /// </summary>
        public bool ThumbnailExists
        {
            get
            {
                if (string.IsNullOrEmpty(Thumbnail)) { return false; }
                return true;
        }
        }
    }
}

namespace Shared.Ordering.Elements.Auxiliary
{
    public class Component
    {
        public Component() { }

        public Component(Dictionary<string, object> row)
        {
            ItemNumber = Shared.Converters.Change.ToString(row, "item");
            Description = Shared.Converters.Change.ToString(row, "description");
            Value1 = Shared.Converters.Change.ToString(row, "value1");
            Value2 = Shared.Converters.Change.ToString(row, "value2");
            Value3 = Shared.Converters.Change.ToString(row, "value3");

            // The three watermark fields are read from the row under lower-case keys, like the
            // fields above them.
            WatermarkText = Shared.Converters.Change.ToString(row, "watermarktext");
            WatermarkForecolor = Shared.Converters.Change.ToString(row, "watermarkforecolor");
            WatermarkBackcolor = Shared.Converters.Change.ToString(row, "watermarkbackcolor");
        }

        public string ItemNumber { get; set; }
        public string Description { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        public string WatermarkText { get; set; }
        public string WatermarkForecolor { get; set; }
        public string WatermarkBackcolor { get; set; }
        /// <summary>
        /// The constructor reads neither flag field from the row, so FlagText and FlagForecolor
        /// stay null unless set afterwards.
        /// </summary>
        public string FlagText { get; set; }
        public string FlagForecolor { get; set; }
        /// <summary>
        /// Always true, whatever the watermark fields hold.
        /// </summary>
        public bool HasWatermark
        {
            get { return true; }
        }
        /// <summary>
        /// An unset watermark colour falls back to Transparent, whereas an unset flag colour below
        /// falls back to Black.
        /// </summary>
        public Color WatermarkForecolorValue
        {
            get
            {
                if (!string.IsNullOrEmpty(WatermarkForecolor))
                {
                    // Color.FromHex parses the stored text directly, with no check beyond it being
                    // non-empty.
                    return Color.FromHex(WatermarkForecolor);
                }
                else
                {
                    return Color.Transparent;
                }
            }
        }
        public Color WatermarkBackcolorValue
        {
            get
            {
                if (!string.IsNullOrEmpty(WatermarkBackcolor))
                {
                    return Color.FromHex(WatermarkBackcolor);
                }
                else
                {
                    return Color.Transparent;
                }
            }
        }
        public Color FlagForecolorValue
        {
            get
            {
                if (!string.IsNullOrEmpty(FlagForecolor))
                {
                    return Color.FromHex(FlagForecolor);
                }
                else
                {
                    return Color.Black;
                }
            }
        }
    }
}

namespace Shared.Ordering.Elements.Auxiliary
{
    public class Display
    {
        private string runtimeValue = null;

        public Display(){}

        public Display(string field, string value, string color)
        {
            this.Field = field;
            this.Value = value;
            this.Color = color;
        }

        public string Field { get; set; }
        public string Value { get; set; }
        public string Color { get; set; }

        /// <summary>
        /// Ignore stops SQLite-net from mapping a column for this derived value, and JsonIgnore
        /// keeps it out of JSON; it is rebuilt from Color on every read.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Color ForegroundColor
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Color))
                {
                    // ColorTypeConverter accepts the same colour text as XAML, such as a colour
                    // name or a hex string, not only hex like Component's colour properties.
                    ColorTypeConverter converter = new ColorTypeConverter();
                    return (Color)converter.ConvertFromInvariantString(this.Color);
                }
                return Xamarin.Forms.Color.Black;
            }
        }
    }
     
    /// <summary>
    /// Pairs a display slot at a given index with an option bound to that slot; an option with a
    /// value overrides the static display entry.
    /// </summary>
    public class DisplayView
    {
        private Item item;
        private Display display;
        private int index;
        /// <summary>
        /// The option whose OptionParameter.DisplayField equals index; it stays null when none
        /// matches or when Details is null.
        /// </summary>
        private Option option;

        public DisplayView(Item item, int index)
        {
            this.item = item;
            this.index = index;

            // When Details is null, both display and option stay null, so Label and Value are
            // empty and Visible is false.
            if (item.Details != null)
            {
                // An index past the end leaves display null, which Label and Value turn into empty
                // strings.
                if (index < item.Details.DisplayList.Count)
                {
                    display = item.Details.DisplayList[index];
                }

                List<Option> list = item.Details.OptionList;
                for (int i = 0; i < list.Count; i++)
                {
                    Option x = list[i];
                    // The first option bound to this slot wins; later ones are ignored.
                    if ((x.OptionParameter != null) && (x.OptionParameter.DisplayField == index))
                    {
                        option = x;
                        break;
                    }
                }
            }
        }

        public string Label
        {
            get
            {
                // A matched option counts only when it has a value; an option with an empty value
                // falls back to the display entry.
                if ((option != null) && (!string.IsNullOrEmpty(option.Value)))
                {
                    // When an option applies, the label comes from the option parameter while the
                    // value comes from the option itself.
                    return option.OptionParameter.DisplayLabel;
                }
                else
                {
                    if (display == null) { return ""; }
                    return display.Field;
                }
            }
        }
        public string Value
        {
            get
            {
                if ((option != null) && (!string.IsNullOrEmpty(option.Value)))
                {
                    return option.Value;
                }
                else
                {
                    if (display == null)
                    {
                        return "";
                    }
                    // The display value is used as is unless it is exactly one of the three
                    // placeholders below.
                    string value = display.Value;
                    if (string.IsNullOrEmpty(value))
                    {
                        return "";
                    }
                    if (value.Contains("{"))
                    {
                        // Only an exact placeholder is replaced; text that merely contains one,
                        // like "Cost {cost}", is returned unchanged.
                        switch (value)
                        {
                            // Formatted to two decimals, e.g. 3.5 becomes "3.50".
                            case "{cost}": value = value.Replace("{cost}", item.Pricing.Cost.ToString("F2")); break;
                            // Pricing is read only when a placeholder matches, so a slot with
                            // plain text never touches item.Pricing.
                            case "{srp}": value = value.Replace("{srp}", item.Pricing.SRP.ToString("F2")); break;
                            case "{margin}": value = value.Replace("{margin}", item.Pricing.Margin.ToString("F2")); break;
                        }
                    }
                    return value;
                }
            }
        }
        public bool Visible
        {
            get
            {
                // The slot is hidden only when both texts are empty; a label with no value still
                // shows.
                if (string.IsNullOrEmpty(Label) && string.IsNullOrEmpty(Value)) { return false; }
                return true;
            }
        }
        public Color Color
        {
            get
            {
                // Same precedence as Label and Value: the option colour first, but only if the
                // option has a value and its parameter names a colour, then the display colour,
                // then black.
                if ((option != null) && (!string.IsNullOrEmpty(option.Value)) && (!string.IsNullOrEmpty(option.OptionParameter.DisplayColor)))
                {
                    ColorTypeConverter converter = new ColorTypeConverter();
                    return (Color)converter.ConvertFromInvariantString(option.OptionParameter.DisplayColor);
                }
                else if ((display != null) && (!string.IsNullOrEmpty(display.Color)))
                {
                    ColorTypeConverter converter = new ColorTypeConverter();
                    return (Color)converter.ConvertFromInvariantString(display.Color);
                }
                else
                {
                    return Color.Black;
                }
            }
        }

        public string HexColor
        {
            get
            {
                // Black is used when neither the option nor the display entry names a colour.
                string sColor = "#000000";
                if ((option != null) && (!string.IsNullOrEmpty(option.Value)) && (!string.IsNullOrEmpty(option.OptionParameter.DisplayColor)))
                {
                    sColor = option.OptionParameter.DisplayColor;
                }
                // As in Color, the option colour takes precedence over the display colour.
                else if ((display != null) && (!string.IsNullOrEmpty(display.Color)))
                {
                    sColor = display.Color;
                }

                sColor = sColor.Replace("#", "");
                // Keeps the last six hex digits so an alpha prefix is dropped, e.g. "#80FF0000"
                // becomes "#ff0000".
                if (sColor.Length > 6)
                {
                    // Text of six characters or fewer is kept whole, e.g. "#FFF" becomes "#fff".
                    sColor = sColor.Substring(sColor.Length - 6, 6);
                }
                // Lower-cased so the output is uniform, e.g. "#FFAA00" becomes "#ffaa00".
                sColor = "#" + sColor.ToLower();
                return sColor;
            }
        }
    }
}
