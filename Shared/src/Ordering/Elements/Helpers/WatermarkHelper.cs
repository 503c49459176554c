/*
 * Works out the watermark drawn over an ordered item: its text, background color, text color and
 * layout. The helper has no cache, so every read checks the item's current details, result count,
 * orderable flag, touch state and favorite status. FontColor chooses by the string that Text
 * returns. BackColor follows a matching order of checks, and a caller can override it with
 * TempBackcolor. WatermarkProperties holds a watermark description read from JSON, along with
 * preset instances. Its string fields become cached font size, color, padding and alignment values
 * the first time they are read.
 */
using System;
using Shared.Ordering.Factories;
using Shared.Ordering.Favorites.Helpers;
using Shared.Resources;
using Shared.Serializers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Ordering.Elements.Helpers
{
    public class WatermarkHelper
    {
        /// <summary>
        /// Every property reads this item; it is protected so that subclasses overriding the
        /// virtual members can use it.
        /// </summary>
        protected Item item;
        /// <summary>
        /// Built once per helper. Text asks it last, so an item is shown as a favorite only when no
        /// other watermark applies.
        /// </summary>
        private FavoriteHelper favoriteHelper;
        /// <summary>
        /// Set only when Details.Watermark is non-empty; otherwise it stays null.
        /// </summary>
        private WatermarkProperties properties;
        /// <summary>
        /// Scales the alpha of TempBackcolor only. For example, 0.5 turns an opaque override into
        /// alpha 0.5, and the other background branches ignore it.
        /// </summary>
        public float BackcolorOpacity = 1.0f;
        /// <summary>
        /// Any color string ColorTypeConverter accepts; while non-empty it wins over every other
        /// background rule.
        /// </summary>
        public string TempBackcolor = "";

        public WatermarkHelper(Item item)
        {
            this.item = item;

            this.favoriteHelper = new FavoriteHelper(item);

            if (item.Details != null && !string.IsNullOrEmpty(item.Details.Watermark))
            {
                this.properties = Serializers.JSON.Deserialize<WatermarkProperties>(item.Details.Watermark);
            }
        }

        /// <summary>
        /// False whenever Details is null. Otherwise true when the lookup returned more than one
        /// result or the item is marked incomplete.
        /// </summary>
        public bool ItemHasAlert
        {
            get
            {
                if (item.Details != null)
                {
                    if (item.ItemDetails.Count > 1) { return true; }
                    if (item.Incomplete) { return true; }
                }
                return false;
            }
        }

        // VISIBLE

        public virtual bool Visible
        {
            // Because Text returns "QUEUED" when there are no details, an item still waiting for
            // details always shows a watermark.
            get
            {
                if (!string.IsNullOrEmpty(Text)) { return true; }
                return false;
            }
        }

        // TEXT

        public virtual string Text
        {
            get
            {
                // No details at all is shown as queued, ahead of every other check.
                if (item.Details == null) { return "QUEUED"; }
                if (item.ItemDetails.Count > 1) { return "MULTIPLE"; }
                // For an unorderable item, custom WatermarkText wins over the default; the inner
                // repeated test always holds, so this branch always returns.
                if (!item.Orderable) { if (!string.IsNullOrEmpty(item.Details.WatermarkText)) { return item.Details.WatermarkText; } if (!item.Orderable) { return "UNORDERABLE"; } }
                else
                {
                    // For an orderable item, substitute comes first, then missing requirements,
                    // then custom text. If none applies, the code falls through to the shared
                    // checks below.
                    if (item.Details.HasSubstitute) { return "SUBSTITUTE"; }
                    if (item.ItemDetails.Count > 1) { return "MULTIPLE\r\nRESULTS"; }
                    if (ItemHasAlert) { return "MISSING REQUIREMENTS"; }
                    if (!string.IsNullOrEmpty(item.Details.WatermarkText)) { return item.Details.WatermarkText; }
                }

                if (item.Details.HasSubstitute) { return "SUBSTITUTE"; }
                // Only orderable items reach this point. Prebook/reserve wins over favorite, and
                // an empty string makes Visible false.
                if (item.Details.ForceOutList.Count > 0) { return "PREBOOK/RESERVE"; }
                if (favoriteHelper.IsFavorite) { return "FAVORITE"; }
                return "";
            }
        }

        public virtual Color BackColor
        {
            get
            {
                if (!string.IsNullOrEmpty(TempBackcolor))
                {
                    // Example: an override with alpha 1.0 and a BackcolorOpacity of 0.5 gives
                    // alpha 0.5.
                    return ((Color)new ColorTypeConverter().ConvertFromInvariantString(TempBackcolor)).MultiplyAlpha(BackcolorOpacity);
                }
                // The order of checks matches Text: no details, then multiple results, then the
                // orderable split.
                if (item.Details == null) { return new Color(0.75, 0.75, 0.75, 1.0); }
                if (item.ItemDetails.Count > 1) { return new Color(0.94, 0.00, 0.00, 0.40); }
                // An unorderable item uses Details.Color when set, otherwise a fixed opaque
                // fallback; either way this branch returns.
                if (!item.Orderable) { if (!string.IsNullOrEmpty(item.Details.Color)) { return (Color)new ColorTypeConverter().ConvertFromInvariantString(item.Details.Color); } if (!item.Orderable) { return new Color(0.55, 0.55, 0.55, 1.0); } }
                else
                {
                    if (item.Details.HasSubstitute) { return new Color(0.94, 0.82, 0.15, 1.00); }
                    if (ItemHasAlert) { return new Color(0.94, 0.00, 0.00, 0.40); }
                    // The touched color applies only when the item has an order and the configured
                    // color's alpha is above zero, so a fully transparent setting falls through to
                    // Details.Color.
                    if (item.Order != null && item.Touched) { if (item.Order.ParameterReader.ColorOnTouched.A > 0) { return item.Order.ParameterReader.ColorOnTouched; } }
                    if (!string.IsNullOrEmpty(item.Details.Color)) { return (Color)new ColorTypeConverter().ConvertFromInvariantString(item.Details.Color); }
                }

                if (item.Details.HasSubstitute) { return new Color(0.94, 0.82, 0.15, 1.00); }
                
                // Prebook items keep the theme's dark resource color but get alpha 0.40.
                if (item.Details.ForceOutList.Count > 0)
                {
                    Color clr = ResourceContainer.Get<Color>("colorBackgroundDark");
                    clr = new Color(clr.R, clr.G, clr.B, 0.40);
                    return clr;
                }

                // Anything left, favorites included, gets no background.
                return Color.Transparent;
            }
        }

        public virtual Color FontColor
        {
            get
            {
                // Only a starting value; every switch branch below replaces it.
                Color clrFore = Color.Black;
                ColorTypeConverter converter = new ColorTypeConverter();
                // A per-item WatermarkColor wins over the text-based colors.
                if (item.Details != null && !string.IsNullOrEmpty(item.Details.WatermarkColor)) { return (Color)converter.ConvertFromInvariantString(item.Details.WatermarkColor); }
                // This reads Text again, which runs its whole chain of checks. Custom
                // WatermarkText and empty text match no case and fall to the default, black at
                // alpha 0.35.
                switch (Text)
                {
                    case "QUEUED": clrFore = (Color)converter.ConvertFromInvariantString("#55000000"); break;
                    case "UNORDERABLE": clrFore = (Color)converter.ConvertFromInvariantString("#55ffffff"); break;
                    case "FAVORITE": clrFore = (Color)converter.ConvertFromInvariantString("#77e5db39"); break;
                    case "MISSING REQUIREMENTS": clrFore = (Color)converter.ConvertFromInvariantString("#77ff0000"); break;
                    case "MULTIPLE": clrFore = (Color)converter.ConvertFromInvariantString("#77ff0000"); break;
                    case "MULTIPLE\r\nRESULTS": clrFore = (Color)converter.ConvertFromInvariantString("#77ff0000"); break;
                    case "PREBOOK/RESERVE": clrFore = (Color)converter.ConvertFromInvariantString("#55ffffff"); break;
                    case "SUBSTITUTE": clrFore = (Color)converter.ConvertFromInvariantString("#55000000"); break;
                    default: clrFore = new Color(0.0, 0.0, 0.0, 0.35); break;
                }
                return clrFore;
            }
        }

        public virtual double FontSize
        {
            get
            {
                // Fixed at 36, the same as WatermarkProperties' fallback; subclasses can override
                // this and the layout members below.
                return 36;
            }
        }

        public virtual Thickness Padding
        {
            get
            {
                return new Thickness(0, 0, 0, 0);
            }
        }

        public virtual TextAlignment HorizontalAlignment
        {
            get
            {
                return TextAlignment.Center;
            }
        }

        public virtual TextAlignment VerticalAlignment
        {
            get
            {
                return TextAlignment.Center;
            }
        }
    }

    /// <summary>
    /// Watermark description in the shape stored as JSON. Each string field is raw, and its
    /// matching Value property parses it on first read and caches the result.
    /// </summary>
    public class WatermarkProperties
    {
        // Default Values
        public static WatermarkProperties DefaultQueued = new WatermarkProperties()
        {
            Text = "QUEUED",
            BackColor = "#ffaaaaaa",
            TextColor = "#55000000",
            Horizontal = "center",
            Vertical = "center"
        };

        /// <summary>
        /// One preset per watermark text that Text can return, each with background and text colors
        /// and centered alignment. These are shared static objects, so changing a field affects
        /// every user.
        /// </summary>
        public static WatermarkProperties DefaultUnorderable = new WatermarkProperties()
        {
            Text = "UNORDERABLE",
            BackColor = "#558b8b8b",
            TextColor = "#55ffffff",
            Horizontal = "center",
            Vertical = "center"
        };

        public static WatermarkProperties DefaultFavorite = new WatermarkProperties()
        {
            Text = "FAVORITE",
            BackColor = "#00ffffff",
            TextColor = "#77e5db39",
            Horizontal = "center",
            Vertical = "center"
        };

        public static WatermarkProperties DefaultMultiple = new WatermarkProperties()
        {
            Text = "MULTIPLE\r\nRESULTS",
            BackColor = "#77f50000",
            TextColor = "#55000000",
            Horizontal = "center",
            Vertical = "center"
        };

        public static WatermarkProperties DefaultMissing = new WatermarkProperties()
        {
            Text = "MISSING REQUIREMENTS",
            BackColor = "#f77f50000",
            TextColor = "#55000000",
            Horizontal = "center",
            Vertical = "center"
        };

        public static WatermarkProperties DefaultPrebook = new WatermarkProperties()
        {
            Text = "PREBOOK/RESERVE",
            BackColor = "#fff58d2f",
            TextColor = "#55ffffff",
            Horizontal = "center",
            Vertical = "center"
        }; 
        
        public static WatermarkProperties DefaultSubstitute = new WatermarkProperties()
        {
            Text = "SUBSTITUTE",
            BackColor = "#ffe7e021",
            TextColor = "#55000000",
            Horizontal = "center",
            Vertical = "center"
        };

        /// <summary>
        /// Sets only Ignore and leaves every string null, so all its Value properties return their
        /// defaults.
        /// </summary>
        public static WatermarkProperties DefaultTouched = new WatermarkProperties()
        {
            Ignore = true
        };

        // Properties
        public bool Ignore;
        public string Text { get; set; }
        public string FontSize { get; set; }
        /// <summary>
        /// The value -1 means not yet parsed; any negative value is treated the same way.
        /// </summary>
        private double fontSizeValue = -1.0;
        public double FontSizeValue
        {
            get
            {
                if (fontSizeValue < 0)
                {
                    double dWork = 0;
                    // Parsed once. For example, "24" gives 24, while null, empty or "large" gives
                    // 36; later changes to FontSize are not seen.
                    if (double.TryParse(FontSize, out dWork))
                    {
                        fontSizeValue = dWork;
                    }
                    else
                    {
                        fontSizeValue = 36;
                    }
                }
                return fontSizeValue;
            }
        }
        public string FontAttributes { get; set; }
        public string TextColor { get; set; }

        /// <summary>
        /// Null until TextColorValue is first read; after that, changes to TextColor are ignored.
        /// </summary>
        private Color? textColorValue;
        public Color TextColorValue
        {
            get
            {
                if (!textColorValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(TextColor))
                    {
                        // Parsed as hex; an empty TextColor gives black.
                        textColorValue = Color.FromHex(TextColor);
                    }
                    else
                    {
                        textColorValue = Color.Black;
                    }
                }
                return textColorValue.Value;
            }
        }

        public string BackColor { get; set; }

        /// <summary>
        /// Cached after the first read in the same way as the text color; an empty BackColor gives
        /// transparent.
        /// </summary>
        private Color? backColorValue;
        public Color BackColorValue
        {
            get
            {
                if (!backColorValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(BackColor))
                    {
                        backColorValue = Color.FromHex(BackColor);
                    }
                    else
                    {
                        backColorValue = Color.Transparent;
                    }
                }
                return backColorValue.Value;
            }
        }

        public string Padding { get; set; }

        private Thickness? paddingValue;
        public Thickness PaddingValue
        {
            get
            {
                if (!paddingValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(Padding))
                    {
                        // Needs exactly four comma-separated numbers in Thickness order (left,
                        // top, right, bottom); for example, "4,8,4,8". Any other count leaves the
                        // value unset, and the code below then uses zero.
                        string[] parts = Padding.Split(',');
                        if (parts.Length == 4)
                        {
                            paddingValue = new Thickness(Convert.ToDouble(parts[0]), Convert.ToDouble(parts[1]), Convert.ToDouble(parts[2]), Convert.ToDouble(parts[3]));
                        }
                    }
                    if (!paddingValue.HasValue)
                    {
                        paddingValue = new Thickness(0, 0, 0, 0);
                    }
                }
                return paddingValue.Value;
            }
        }

        public string Horizontal { get; set; }
        private TextAlignment? horizontalAlignmentValue;
        public TextAlignment HorizontalAlignmentValue
        {
            get
            {
                if (!horizontalAlignmentValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(Horizontal))
                    {
                        // Case does not matter, and "middle" and "center" both give Center. An
                        // unknown word leaves the cache empty, so the line below sets Center.
                        switch (Horizontal.ToLower())
                        {
                            case "left": horizontalAlignmentValue = TextAlignment.Start; break;
                            case "middle": horizontalAlignmentValue = TextAlignment.Center; break;
                            case "center": horizontalAlignmentValue = TextAlignment.Center; break;
                            case "right": horizontalAlignmentValue = TextAlignment.End; break;
                        }
                    }
                    if (!horizontalAlignmentValue.HasValue) { horizontalAlignmentValue = TextAlignment.Center; }
                }
                return horizontalAlignmentValue.Value;
            }
        }

        public string Vertical { get; set; }
        private TextAlignment? verticalAlignmentValue;
        public TextAlignment VerticalAlignmentValue
        {
            get
            {
                if (!verticalAlignmentValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(Vertical))
                    {
                        // The same mapping as horizontal, with top giving Start and bottom giving
                        // End; anything else gives Center.
                        switch (Vertical.ToLower())
                        {
                            case "top": verticalAlignmentValue = TextAlignment.Start; break;
                            case "middle": verticalAlignmentValue = TextAlignment.Center; break;
                            case "center": verticalAlignmentValue = TextAlignment.Center; break;
                            case "bottom": verticalAlignmentValue = TextAlignment.End; break;
                        }
                    }
                    if (!verticalAlignmentValue.HasValue) { verticalAlignmentValue = TextAlignment.Center; }
                }
                return verticalAlignmentValue.Value;
            }
        }
    }
}
