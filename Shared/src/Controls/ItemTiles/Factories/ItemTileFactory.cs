/*
 * Builds the Xamarin.Forms view used as an item tile, choosing between a customizer-supplied tile,
 * a fixed tile class or a tile assembled from parameters. Create checks App.Customizer first, then
 * the reader's TypeOfTile and TypeOfHeader, and returns the first match. For a custom tile, every
 * parameter whose key starts with "custom tile " has its value deserialized from JSON into a
 * CustomTileObjectParameters. The key prefix picks a construct method, which turns those
 * parameters into one child of an AbsoluteLayout, placed by its Bounds and Flags. The views only
 * bind to property names such as Quantity, PlusCommand or Flag.ShowHistory, so they show data only
 * once a binding context with those properties is set on the tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Shared.Serializers;

using Color = Xamarin.Forms.Color;

using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Ordering.Enums;

using Shared.Controls.Frames;
using Shared.Controls.Buttons;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Resources;

namespace Shared.Controls.ItemTiles.Factories
{
    public class ItemTileFactory
    {
        Order order = null;
        /// <summary>
        /// Set by both constructors; Create and constructCustomTile read TypeOfTile, TypeOfHeader
        /// and Parameters from it. It is never null-checked, so a null reader makes Create throw.
        /// </summary>
        ParameterReader reader = null;

        /// <summary>
        /// Maps a quantity Field name to the binding-property names a quantity area uses. "par",
        /// "onhand", "uom1" and "uom2" match case-insensitively and select prefixed names; any
        /// other value, including empty, selects the plain names. For example "OnHand" yields
        /// OnHandQuantity, OnHandPlusCommand and ShowOnHandMinusButton, while "" yields Quantity,
        /// PlusCommand and ShowMinusButton.
        /// </summary>
        public class QuantityBindingHelper
        {
            /// <summary>
            /// Never null after construction, because the constructor replaces null with "". The
            /// getters can therefore call ToLower without a null check.
            /// </summary>
            private string field = "";

            /// <summary>
            /// Name of the property that shows or hides the whole value and plus area in quantity
            /// area A. For example "uom2" gives "UOM2Visible"; an unknown field gives
            /// "IsQuantityVisible".
            /// </summary>
            public string IsVisiblePropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ParVisible";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "OnHandVisible";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "UOM1Visible";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "UOM2Visible";
                    }

                    return "IsQuantityVisible";
                }
            }

            /// <summary>
            /// Name of the property the quantity label's text binds to. For example "par" gives
            /// "ParQuantity"; any other unmatched field gives "Quantity".
            /// </summary>
            public string ValuePropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ParQuantity";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "OnHandQuantity";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "UOM1Quantity";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "UOM2Quantity";
                    }

                    return "Quantity";
                }
            }

            /// <summary>
            /// Name of the property that controls only the "+" glyph. The value itself stays under
            /// IsVisiblePropertyName, so a tile can show a quantity with its plus marker hidden.
            /// </summary>
            public string PlusCommandVisiblePropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ShowParPlusButton";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "ShowOnHandPlusButton";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "ShowUOM1PlusButton";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "ShowUOM2PlusButton";
                    }

                    return "ShowPlusButton";
                }
            }

            /// <summary>
            /// Command bound to taps on the value and plus area. For example "onhand" gives
            /// "OnHandPlusCommand".
            /// </summary>
            public string PlusCommandPropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ParPlusCommand";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "OnHandPlusCommand";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "UOM1PlusCommand";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "UOM2PlusCommand";
                    }

                    return "PlusCommand";
                }
            }

            /// <summary>
            /// Controls the visibility of the whole minus strip in quantity area A, which includes
            /// its tap target.
            /// </summary>
            public string MinusCommandVisiblePropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ShowParMinusButton";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "ShowOnHandMinusButton";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "ShowUOM1MinusButton";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "ShowUOM2MinusButton";
                    }

                    return "ShowMinusButton";
                }
            }

            /// <summary>
            /// Command bound to taps on the minus strip. For example "uom1" gives
            /// "UOM1MinusCommand".
            /// </summary>
            public string MinusCommandPropertyName
            {
                get
                {
                    if (field.ToLower() == "par")
                    {
                        return "ParMinusCommand";
                    }
                    else if (field.ToLower() == "onhand")
                    {
                        return "OnHandMinusCommand";
                    }
                    else if (field.ToLower() == "uom1")
                    {
                        return "UOM1MinusCommand";
                    }
                    else if (field.ToLower() == "uom2")
                    {
                        return "UOM2MinusCommand";
                    }

                    return "MinusCommand";
                }
            }

            /// <summary>
            /// Accepts null so callers can pass a CustomTileObjectParameters.Field that was missing
            /// from the JSON; null then behaves like an unknown field.
            /// </summary>
            public QuantityBindingHelper(string field)
            {
                this.field = field;
                if (this.field == null)
                {
                    this.field = "";
                }
            }
        }

        /// <summary>
        /// Takes its parameters from the order, so the order must be non-null. The order itself is
        /// kept in the order field.
        /// </summary>
        public ItemTileFactory(Order order)
        {
            this.order = order;
            reader = new ParameterReader(order.Parameters);
        }

        /// <summary>
        /// Uses a ready parameter reader. The order field stays null with this constructor.
        /// </summary>
        public ItemTileFactory(ParameterReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Precedence runs: customizer tile, then TypeOfTile "custom", then the header types, then
        /// the other TypeOfTile values, and finally StandardTile. Because header types are checked
        /// before "standard no image", a TypeOfTile of "Standard No Image" with a Par header still
        /// yields a ParTile. TypeOfTile is lowercased without a null check, so it must not be null.
        /// </summary>
        public View Create()
        {
            // A customizer whose GetItemTile returns null does not end the search; the normal
            // selection below still runs.
            if (App.Customizer != null)
            {
                View tile = App.Customizer.GetItemTile();
                if (tile != null)
                {
                    return tile;
                }
            }

            if (reader.TypeOfTile.ToLower() == "custom")
            {
                return constructCustomTile();
            }
            else if (reader.TypeOfHeader == TypeOfHeader.ParMultipleQty)
            {
                return new ParMultipleTile();
            }
            else if (reader.TypeOfHeader == TypeOfHeader.MultipleQty)
            {
                return new MultipleQtyTile();
            }
            else if (reader.TypeOfHeader == TypeOfHeader.Par)
            {
                return new ParTile();
            }
            else if (reader.TypeOfHeader == TypeOfHeader.ParPercent)
            {
                return new ParPercentTile();
            }
            else if (reader.TypeOfTile.ToLower() == "standard no image")
            {
                return new StandardTileNoImage();
            }
            else if (reader.TypeOfTile.ToLower() == "standard large image")
            {
                return new StandardTileLargeImage();
            }

            return new StandardTile();
        }

        /// <summary>
        /// The layout fills its parent through bounds (0,0,1,1) with fully proportional flags.
        /// Children are added in parameter order, and AbsoluteLayout draws later children on top.
        /// An element listed after a gesture area therefore covers it, unless that element is
        /// input-transparent.
        /// </summary>
        private View constructCustomTile()
        {
            AbsoluteLayout layout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            layout.VerticalOptions = LayoutOptions.Fill;
            layout.HorizontalOptions = LayoutOptions.Fill;

            // Added first, so every custom element draws above it. It is input-transparent so taps
            // reach the views beneath. All of its appearance comes from the Watermark object on
            // the binding context.
            Label watermark = new Label();
            watermark.SetBinding(Label.IsVisibleProperty, "Watermark.Visible");
            watermark.SetBinding(Label.TextProperty, "Watermark.Text");
            watermark.SetBinding(Label.TextColorProperty, "Watermark.FontColor");
            watermark.SetBinding(Label.FontAttributesProperty, "Watermark.FontAttributes");
            watermark.SetBinding(Label.HorizontalTextAlignmentProperty, "Watermark.HorizontalAlignment");
            watermark.SetBinding(Label.VerticalTextAlignmentProperty, "Watermark.VerticalAlignment");
            watermark.SetBinding(Label.FontSizeProperty, "Watermark.FontSize");
            watermark.SetBinding(Label.PaddingProperty, "Watermark.Padding");
            watermark.HorizontalOptions = LayoutOptions.Fill;
            watermark.VerticalOptions = LayoutOptions.Fill;
            watermark.InputTransparent = true;

            Rectangle bounds = new Rectangle(0, 0, 1, 1);
            AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.All;
            AbsoluteLayout.SetLayoutBounds(watermark, bounds);
            AbsoluteLayout.SetLayoutFlags(watermark, flags);

            layout.Children.Add(watermark);

            // The prefix includes the trailing space and is compared after lowercasing. "Custom
            // Tile Label 1" qualifies; "customtile label" does not. List order is kept and sets
            // the z-order.
            List<Parameter> customParameters = reader.Parameters.FindAll(x => x.Key.ToLower().StartsWith("custom tile "));
            foreach (Parameter parameter in customParameters)
            {
                string key = parameter.Key.ToLower();
                string value = parameter.Value;
                // Null or empty values create nothing, so a parameter can be switched off by
                // clearing its value.
                if (!string.IsNullOrEmpty(value))
                {
                    // Dynamically create tiles to add to custom tile.
                    // Utilizing a try/catch block, just in case something fails on the custom tile parameter objects. The rest of the tile will construct, though custom tile items will not appear for the offending control(s).
                    try
                    {
                        // Matching uses prefixes, so several keys of one kind, such as "custom
                        // tile label 1" and "custom tile label 2", each add their own view. A key
                        // that matches no branch adds nothing. The child is added only after its
                        // construct method returns, so an element that throws while being built is
                        // left out entirely.
                        if (key.StartsWith("custom tile gesture"))
                        {
                            layout.Children.Add(constructGestureArea(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile box"))
                        {
                            layout.Children.Add(constructBoxArea(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile label"))
                        {
                            layout.Children.Add(constructLabelArea(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile image"))
                        {
                            layout.Children.Add(constructThumbnailArea(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile qty a"))
                        {
                            layout.Children.Add(constructQuantityArea_A(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile qty b"))
                        {
                            layout.Children.Add(constructQuantityArea_B(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile qty c"))
                        {
                            layout.Children.Add(constructQuantityArea_C(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile html"))
                        {
                            layout.Children.Add(constructHtmlLabel(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile flags"))
                        {
                            layout.Children.Add(constructFlagArea_Horizontal(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile button"))
                        {
                            layout.Children.Add(constructActionButton(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile actions"))
                        {
                            layout.Children.Add(constructActionArea_Horizontal(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                        else if (key.StartsWith("custom tile more"))
                        {
                            layout.Children.Add(constructMoreButton(JSON.Deserialize<CustomTileObjectParameters>(value)));
                        }
                    }
                    catch
                    {
                        // Swallow exceptions.
                        // If one custom tile object arguments are invalid, other objects will still construct.
                    }
                }
            }

            return layout;
        }

        public class CustomTileObjectParameters
        {
            // Common
            public string ReadOnly { get; set; }
            /// <summary>
            /// A missing or empty ReadOnly means editable (false). Any other text is handed to the
            /// legacy converter.
            /// </summary>
            public bool GetReadOnly()
            {
                if (string.IsNullOrEmpty(ReadOnly))
                {
                    return false;
                }

                return Shared.Legacy.Objects.Convert.ToBool(ReadOnly);
            }

            public string Bounds { get; set; } // Similar to a Rectangle - Example: "0, 0, 1, 1"
            /// <summary>
            /// Parses "x, y, width, height" with the invariant culture, so decimals use a dot.
            /// Fewer than four parts gives the full area (0,0,1,1), and parts after the fourth are
            /// ignored. For example "0, 0.5, 1, 0.25" with the default All flags covers the full
            /// width and a quarter of the height, aligned to the middle.
            /// </summary>
            public Xamarin.Forms.Rect GetBounds()
            {
                if (string.IsNullOrEmpty(Bounds))
                {
                    return new Xamarin.Forms.Rect(0, 0, 1, 1);
                }

                string[] temp = Bounds.Split(',');
                if (temp.Length < 4)
                {
                    return new Xamarin.Forms.Rect(0, 0, 1, 1);
                }

                System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
                return new Xamarin.Forms.Rect(System.Convert.ToDouble(temp[0], inv), System.Convert.ToDouble(temp[1], inv), System.Convert.ToDouble(temp[2], inv), System.Convert.ToDouble(temp[3], inv));
            }

            public string Margin { get; set; } // Similar to a Thickness - Example: "0, 0, 0, 0"
            /// <summary>
            /// Uses the same comma parsing as GetBounds, in Thickness order left, top, right,
            /// bottom. An empty value or fewer than four parts gives zero on all sides. A single
            /// value such as "4" is not expanded to all sides; it yields 0.
            /// </summary>
            public Thickness GetMargin()
            {
                if (string.IsNullOrEmpty(Margin))
                {
                    return new Thickness(0);
                }

                string[] temp = Margin.Split(',');
                if (temp.Length < 4)
                {
                    return new Thickness(0);
                }

                System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
                return new Thickness(System.Convert.ToDouble(temp[0], inv), System.Convert.ToDouble(temp[1], inv), System.Convert.ToDouble(temp[2], inv), System.Convert.ToDouble(temp[3], inv));
            }

            public string Padding { get; set; } // Similar to a Thickness - Example: "0, 0, 0, 0"
            /// <summary>
            /// Parsed exactly like GetMargin. Empty or short input gives zero padding.
            /// </summary>
            public Thickness GetPadding()
            {
                if (string.IsNullOrEmpty(Padding))
                {
                    return new Thickness(0);
                }

                string[] temp = Padding.Split(',');
                if (temp.Length < 4)
                {
                    return new Thickness(0);
                }

                System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
                return new Thickness(System.Convert.ToDouble(temp[0], inv), System.Convert.ToDouble(temp[1], inv), System.Convert.ToDouble(temp[2], inv), System.Convert.ToDouble(temp[3], inv));
            }

            public string Flags { get; set; } // Similar to an AbsoluteLayout flags - Example: "XProportional, YProportional, WidthProportional, HeightProportional"
            /// <summary>
            /// An empty value gives All, so bounds are proportional by default. Otherwise the
            /// result starts from None and ORs in each listed name. For example "XProportional,
            /// YProportional" makes position proportional while width and height stay in device
            /// units. Enum.Parse is case-sensitive and throws on an unknown name.
            /// </summary>
            public AbsoluteLayoutFlags GetFlags()
            {
                if (string.IsNullOrEmpty(Flags))
                {
                    return AbsoluteLayoutFlags.All;
                }

                AbsoluteLayoutFlags absoluteLayoutFlags = AbsoluteLayoutFlags.None;
                string[] temp = Flags.Split(',');
                foreach (string flag in temp)
                {
                    AbsoluteLayoutFlags newFlag = (AbsoluteLayoutFlags)Enum.Parse(typeof(AbsoluteLayoutFlags), flag);
                    absoluteLayoutFlags |= newFlag;
                }

                return absoluteLayoutFlags;
            }

            /// <summary>
            /// Case-insensitive substring filter used by the flag area. An empty value shows every
            /// flag.
            /// </summary>
            public string AllowedFlags { get; set; } // Which flags are allowed to view. Only used on Flags

            // Label
            public string Text { get; set; }

            // Quantity Area
            public string Field { get; set; }
            public string PlusColor { get; set; }
            /// <summary>
            /// Defaults to white when no hex value is given. It colours the plus area in quantity
            /// areas A, B and C.
            /// </summary>
            public Xamarin.Forms.Color GetPlusColor()
            {
                if (string.IsNullOrEmpty(PlusColor))
                {
                    return Color.White;
                }

                return Color.FromHex(PlusColor);
            }
            public string MinusColor { get; set; }
            /// <summary>
            /// Defaults to red. It colours the minus strip in area A and the minus button in areas
            /// B and C.
            /// </summary>
            public Xamarin.Forms.Color GetMinusColor()
            {
                if (string.IsNullOrEmpty(MinusColor))
                {
                    return Color.Red;
                }

                return Color.FromHex(MinusColor);
            }

            // Common
            public string CornerRadius { get; set; } = "0";
            /// <summary>
            /// Parsed with the current culture, unlike the width-percent getters below. A null or
            /// unparsable value gives 0.
            /// </summary>
            public double GetCornerRadius()
            {
                double radius = 0;
                if (!double.TryParse(CornerRadius, out radius))
                {
                    radius = 0;
                }
                return radius;
            }

            // Quantity Area Type B / C
            public string PlusCornerRadius { get; set; } = "3";
            /// <summary>
            /// Falls back to 3 when the text does not parse. It sets the corner of the plus button
            /// in quantity areas B and C.
            /// </summary>
            public double GetPlusCornerRadius()
            {
                double radius = 3;
                if (!double.TryParse(PlusCornerRadius, out radius))
                {
                    radius = 3;
                }
                return radius;
            }

            public string MinusCornerRadius { get; set; } = "3";
            /// <summary>
            /// Reads MinusCornerRadius and falls back to 3. It sets the corner of the minus button
            /// in quantity areas B and C.
            /// </summary>
            public double GetPlusMinusRadius()
            {
                double radius = 3;
                if (!double.TryParse(MinusCornerRadius, out radius))
                {
                    radius = 3;
                }
                return radius;
            }

            public string PlusWidthPercent { get; set; } = "0.33";
            /// <summary>
            /// Proportional width of the plus button, parsed with the invariant culture. The
            /// defaults 0.33, 0.33 and 0.34 for plus, minus and value add up to exactly 1.
            /// </summary>
            public double GetPlusWidthPercent()
            {
                double percent = 0.33;
                if (!double.TryParse(PlusWidthPercent, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out percent))
                {
                    percent = 0.33;
                }
                return percent;
            }

            public string MinusWidthPercent { get; set; } = "0.33";
            public double GetMinusWidthPercent()
            {
                double percent = 0.33;
                if (!double.TryParse(MinusWidthPercent, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out percent))
                {
                    percent = 0.33;
                }
                return percent;
            }

            /// <summary>
            /// Proportional width of the centred value frame in quantity areas B and C.
            /// </summary>
            public string QtyWidthPercent { get; set; } = "0.34";
            public double GetQtyWidthPercent()
            {
                double percent = 0.34;
                if (!double.TryParse(QtyWidthPercent, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out percent))
                {
                    percent = 0.34;
                }
                return percent;
            }

            public string BackColor { get; set; } // Hex Color, i.e. #FFFFFF
            /// <summary>
            /// Transparent when empty, so an element without BackColor shows what lies beneath it.
            /// </summary>
            public Xamarin.Forms.Color GetBackColor()
            {
                if (string.IsNullOrEmpty(BackColor))
                {
                    return Color.Transparent;
                }

                return Color.FromHex(BackColor);
            }

            public string BorderColor { get; set; } // Hex Color, i.e. #FFFFFF
            public Xamarin.Forms.Color GetBorderColor()
            {
                if (string.IsNullOrEmpty(BorderColor))
                {
                    return Color.Transparent;
                }

                return Color.FromHex(BorderColor);
            }

            public string FontColor { get; set; } // Hex Color, i.e. #FFFFFF
            /// <summary>
            /// Black when empty. It colours label text and the quantity value.
            /// </summary>
            public Xamarin.Forms.Color GetFontColor()
            {
                if (string.IsNullOrEmpty(FontColor))
                {
                    return Color.Black;
                }

                return Color.FromHex(FontColor);
            }

            /// <summary>
            /// The construct methods assign FontFamily only when it is non-empty. An explicit "" in
            /// the JSON therefore keeps the control's own font.
            /// </summary>
            public string FontFamily { get; set; } = "Times New Roman";

            /// <summary>
            /// Used directly with no fallback. A JSON value of 0 is applied as is.
            /// </summary>
            public double FontSize { get; set; } = 12;

            public double LineHeight { get; set; } = 1;

            public string FontAttributes { get; set; } // Similar to a FontAttributes - Example: "Bold" or "Italic", etc
            /// <summary>
            /// An empty value gives None. Otherwise it ORs each comma-separated name, for example
            /// "Bold, Italic". Names must match the enum's casing, or Enum.Parse throws.
            /// </summary>
            public FontAttributes GetFontAttributes()
            {
                FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None;

                if (string.IsNullOrEmpty(FontAttributes))
                {
                    return fontAttributes;
                }

                string[] temp = FontAttributes.Split(',');
                foreach (string flag in temp)
                {
                    FontAttributes newFlag = (FontAttributes)Enum.Parse(typeof(FontAttributes), flag);
                    fontAttributes |= newFlag;
                }

                return fontAttributes;
            }

            public double TextAngle { get; set; } = 0;

            public string HorizontalTextAlign { get; set; } // Similar to the Xamarin Enum "TextAlignment" with Values "Start", "Center", "End"
            /// <summary>
            /// Center when empty. Otherwise the value must exactly match Start, Center or End,
            /// because Enum.Parse is called without ignoring case.
            /// </summary>
            public TextAlignment GetHorizontalTextAlign()
            {
                Xamarin.Forms.TextAlignment horizontal = TextAlignment.Center;
                if (string.IsNullOrEmpty(HorizontalTextAlign))
                {
                    return horizontal;
                }

                return (Xamarin.Forms.TextAlignment) Enum.Parse(typeof(Xamarin.Forms.TextAlignment), HorizontalTextAlign);
            }

            public string VerticalTextAlign { get; set; } // Similar to the Xamarin Enum "TextAlignment" with Values "Start", "Center", "End"
            public TextAlignment GetVerticalTextAlign()
            {
                Xamarin.Forms.TextAlignment vertical = TextAlignment.Center;
                if (string.IsNullOrEmpty(VerticalTextAlign))
                {
                    return vertical;
                }

                return (Xamarin.Forms.TextAlignment)Enum.Parse(typeof(Xamarin.Forms.TextAlignment), VerticalTextAlign);
            }

            // Action Area
            public int MaxActions { get; set; } = 4;
        }

        /// <summary>
        /// A non-empty Field is used as a binding path and takes priority; Text is used only when
        /// Field is empty. The label is input-transparent so taps reach elements beneath it, such
        /// as a gesture area.
        /// </summary>
        private View constructLabelArea(CustomTileObjectParameters p)
        {
            Label label = new Label();
            if (!string.IsNullOrEmpty(p.Field))
            {
                label.SetBinding(Label.TextProperty, p.Field);
            }
            else
            {
                label.Text = p.Text;
            }
            label.FontAttributes = p.GetFontAttributes();
            if (!string.IsNullOrEmpty(p.FontFamily))
            {
                label.FontFamily = p.FontFamily;
            }
            label.FontSize = p.FontSize;
            label.TextColor = p.GetFontColor();
            label.LineHeight = p.LineHeight;
            label.HorizontalTextAlignment = p.GetHorizontalTextAlign();
            label.VerticalTextAlignment = p.GetVerticalTextAlign();
            label.Rotation = p.TextAngle;
            label.BackgroundColor = p.GetBackColor();
            label.Margin = p.GetMargin();
            label.Padding = p.GetPadding();
            label.InputTransparent = true;

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(label, bounds);
            AbsoluteLayout.SetLayoutFlags(label, flags);

            return label;
        }

        /// <summary>
        /// Shown only when Image.HasThumbnail is true, with its source bound to
        /// Image.ThumbnailLink. CacheType None turns off FFImageLoading's caching for this image.
        /// DownsampleToViewSize decodes the image at the view's size. Unlike the labels and boxes,
        /// the image is not input-transparent, so taps on it run ImageCommand instead of reaching a
        /// gesture area below.
        /// </summary>
        private Xamarin.Forms.View constructThumbnailArea(CustomTileObjectParameters p)
        {
            FFImageLoading.Forms.CachedImage image = new FFImageLoading.Forms.CachedImage();
            image.SetBinding(VisualElement.IsVisibleProperty, "Image.HasThumbnail");
            image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Image.ThumbnailLink");
            image.Aspect = Xamarin.Forms.Aspect.AspectFit;
            image.HorizontalOptions = LayoutOptions.Fill;
            image.VerticalOptions = LayoutOptions.Fill;
            image.DownsampleToViewSize = true;
            image.CacheType = FFImageLoading.Cache.CacheType.None;

            TapGestureRecognizer t1 = new TapGestureRecognizer();
            t1.SetBinding(TapGestureRecognizer.CommandProperty, "ImageCommand");
            image.GestureRecognizers.Add(t1);

            image.BackgroundColor = p.GetBackColor();
            image.Margin = p.GetMargin();

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(image, bounds);
            AbsoluteLayout.SetLayoutFlags(image, flags);

            return image;
        }

        /// <summary>
        /// Draws a shadowless coloured or bordered rectangle behind other elements. It is
        /// input-transparent, so it never blocks taps.
        /// </summary>
        private View constructBoxArea(CustomTileObjectParameters p)
        {
            Frame frame = new Frame();
            frame.HasShadow = false;
            frame.BackgroundColor = p.GetBackColor();
            frame.BorderColor = p.GetBorderColor();
            frame.Margin = p.GetMargin();
            frame.Padding = p.GetPadding();
            frame.InputTransparent = true;
            frame.CornerRadius = (float)p.GetCornerRadius();
            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(frame, bounds);
            AbsoluteLayout.SetLayoutFlags(frame, flags);

            return frame;
        }

        /// <summary>
        /// Text comes only from the Field binding; Text, FontAttributes and alignment are not
        /// applied here. An empty Field leaves the label blank.
        /// </summary>
        private View constructHtmlLabel(CustomTileObjectParameters p)
        {
            View view = null;
            
            // On iOS the HTML goes through Forms9Patch's HtmlText property. Other platforms use
            // the built-in Label with TextType.Html. Both branches share the colour, margin and
            // placement set below.
            if (Device.RuntimePlatform == "iOS")
            {
                Forms9Patch.Label label = new Forms9Patch.Label();
                if (!string.IsNullOrEmpty(p.Field))
                {
                    label.SetBinding(Forms9Patch.Label.HtmlTextProperty, p.Field);
                }
                label.TextColor = p.GetFontColor();
                label.FontSize = p.FontSize;
                if (!string.IsNullOrEmpty(p.FontFamily))
                {
                    label.FontFamily = p.FontFamily;
                }
                label.LineHeight = p.LineHeight;
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.Padding = p.GetPadding();
                view = label;
            }
            else
            {
                Label label = new Label();
                if (!string.IsNullOrEmpty(p.Field))
                {
                    label.SetBinding(Label.TextProperty, p.Field);
                }
                label.TextType = TextType.Html;
                label.LineHeight = p.LineHeight;
                if (!string.IsNullOrEmpty(p.FontFamily))
                {
                    label.FontFamily = p.FontFamily;
                }
                label.FontSize = p.FontSize;
                label.TextColor = p.GetFontColor();
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.Padding = p.GetPadding();
                view = label;
            }

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();

            view.BackgroundColor = p.GetBackColor();
            view.Margin = p.GetMargin();
            view.InputTransparent = true;

            AbsoluteLayout.SetLayoutBounds(view, bounds);
            AbsoluteLayout.SetLayoutFlags(view, flags);

            return view;
        }

        /// <summary>
        /// Builds a layered quantity control inside its own AbsoluteLayout. The layers are a
        /// highlight frame, a minus strip along the bottom 40%, and a value-and-plus area over the
        /// top 65%. With a 100-unit-high area, the minus strip sits at y = (100 - 40) × 1 = 60 and
        /// runs to 100, while the plus area runs from 0 to 65. The plus area is added later, so it
        /// owns the overlap from 60 to 65.
        /// </summary>
        private View constructQuantityArea_A(CustomTileObjectParameters p)
        {
            QuantityBindingHelper h = new QuantityBindingHelper(p.Field);

            AbsoluteLayout stack = new AbsoluteLayout();

            // Selection highlight that reaches 2 units past each edge through the negative margin.
            // It is drawn under every other layer.
            Frame bg = new Frame();
            bg.BackgroundColor = Color.LimeGreen;
            bg.Opacity = 0.75;
            bg.Margin = new Thickness(-2);
            bg.CornerRadius = 6;
            string selectedPropertyName = "";
            // Field is lowercased with null treated as "". Unknown values bind to QtySelected,
            // matching the helper's fallback to the plain property names.
            switch ((p.Field ?? "").ToLower())
            {
                case "par":
                    selectedPropertyName = "PARSelected";
                    break;
                case "onhand":
                    selectedPropertyName = "OnHandSelected";
                    break;
                case "uom1":
                    selectedPropertyName = "UOM1Selected";
                    break;
                case "uom2":
                    selectedPropertyName = "UOM2Selected";
                    break;
                default:
                    selectedPropertyName = "QtySelected";
                    break;
            }
            bg.SetBinding(VisualElement.IsVisibleProperty, selectedPropertyName);
            AbsoluteLayout.SetLayoutBounds(bg, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(bg, AbsoluteLayoutFlags.All);
            stack.Children.Add(bg);

            Frame frame = null;
            Label label = null;

            // In read-only mode the minus strip is never created, and the "+" glyph and plus tap
            // below are also skipped. Only the highlight and the value remain.
            if (!p.GetReadOnly())
            {
                AbsoluteLayout minus = new AbsoluteLayout();
                minus.SetBinding(VisualElement.IsVisibleProperty, h.MinusCommandVisiblePropertyName);
                AbsoluteLayout.SetLayoutBounds(minus, new Rectangle(0, 1, 1, 0.4));
                AbsoluteLayout.SetLayoutFlags(minus, AbsoluteLayoutFlags.All);
                minus.BackgroundColor = Color.Transparent;

                frame = new Frame();
                frame.BackgroundColor = p.GetMinusColor();
                frame.HorizontalOptions = LayoutOptions.Fill;
                frame.VerticalOptions = LayoutOptions.Fill;
                frame.Margin = new Thickness(0);
                frame.Padding = new Thickness(0);
                frame.HasShadow = false;
                // The coloured frame and the "-" label are input-transparent. Taps therefore fall
                // through to the minus layout, which carries the command.
                frame.InputTransparent = true;
                frame.CornerRadius = 6;
                AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.All);
                minus.Children.Add(frame);

                label = new Label();
                label.Text = "-";
                label.BackgroundColor = Color.Transparent;
                label.HorizontalOptions = LayoutOptions.Fill;
                label.VerticalOptions = LayoutOptions.Fill;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.TextColor = Color.Black;
                label.FontAttributes = FontAttributes.Bold;
                label.FontSize = 32;
                label.InputTransparent = true;
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
                minus.Children.Add(label);

                stack.Children.Add(minus);

                TapGestureRecognizer t2 = new TapGestureRecognizer();
                t2.SetBinding(TapGestureRecognizer.CommandProperty, h.MinusCommandPropertyName);
                minus.GestureRecognizers.Add(t2);
            }

            // Visibility of this whole area, which includes the value label, follows the field's
            // visible property, not the plus-button property.
            AbsoluteLayout stackPlus = new AbsoluteLayout();
            stackPlus.SetBinding(VisualElement.IsVisibleProperty, h.IsVisiblePropertyName);
            AbsoluteLayout.SetLayoutBounds(stackPlus, new Rectangle(0, 0, 1, 0.65));
            AbsoluteLayout.SetLayoutFlags(stackPlus, AbsoluteLayoutFlags.All);
            stackPlus.BackgroundColor = Color.Transparent;

            // Reuses the frame variable. The minus frame was already added to its parent, so
            // reassigning the variable does not affect it.
            frame = new Frame();
            frame.BackgroundColor = p.GetPlusColor();
            frame.HorizontalOptions = LayoutOptions.Fill;
            frame.VerticalOptions = LayoutOptions.Fill;
            frame.Margin = new Thickness(0);
            frame.Padding = new Thickness(0);
            frame.HasShadow = false;
            frame.InputTransparent = true;
            frame.CornerRadius = 6;
            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.All);
            stackPlus.Children.Add(frame);

            // Shows the field's value; for example "par" binds to ParQuantity.
            label = new Label();
            label.SetBinding(Label.TextProperty, h.ValuePropertyName);
            label.BackgroundColor = Color.Transparent;
            label.HorizontalOptions = LayoutOptions.Fill;
            label.VerticalOptions = LayoutOptions.Fill;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.TextColor = p.GetFontColor();
            label.FontAttributes = FontAttributes.Bold;
            label.FontSize = p.FontSize;
            label.InputTransparent = true;
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
            stackPlus.Children.Add(label);

            if (!p.GetReadOnly())
            {
                // A small, half-transparent "+" in the top-right corner. The margin (0,-3,6,0)
                // raises it 3 units and keeps it 6 units from the right edge.
                label = new Label();
                label.Text = "+";
                label.SetBinding(VisualElement.IsVisibleProperty, h.PlusCommandVisiblePropertyName);
                label.BackgroundColor = Color.Transparent;
                label.HorizontalOptions = LayoutOptions.Fill;
                label.VerticalOptions = LayoutOptions.Fill;
                label.HorizontalTextAlignment = TextAlignment.End;
                label.VerticalTextAlignment = TextAlignment.Start;
                label.TextColor = Color.Black;
                label.FontAttributes = FontAttributes.Bold;
                label.FontSize = 24;
                label.Opacity = 0.5;
                label.InputTransparent = true;
                label.Margin = new Thickness(0, -3, 6, 0);
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
                stackPlus.Children.Add(label);

                // Attached to the whole area, so a tap on the displayed value also runs the plus
                // command.
                TapGestureRecognizer t1 = new TapGestureRecognizer();
                t1.SetBinding(TapGestureRecognizer.CommandProperty, h.PlusCommandPropertyName);
                stackPlus.GestureRecognizers.Add(t1);
            }

            stack.Children.Add(stackPlus);

            // The outer layout carries the element's own colour, margin, padding and placement.
            // The inner layers use fixed bounds relative to it.
            stack.BackgroundColor = p.GetBackColor();
            stack.Margin = p.GetMargin();
            stack.Padding = p.GetPadding();
            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(stack, bounds);
            AbsoluteLayout.SetLayoutFlags(stack, flags);

            return stack;
        }

        /// <summary>
        /// Always binds to the plain Quantity, PlusCommand and MinusCommand properties; the Field
        /// parameter and QuantityBindingHelper are not used here. Two transparent half-width frames
        /// take taps. The value frame sits in the centre, and the coloured plus and minus buttons
        /// are drawn on top as input-transparent overlays.
        /// </summary>
        private View constructQuantityArea_B(CustomTileObjectParameters p, bool flipQuantityButtons = false)
        {
            AbsoluteLayout stack = new AbsoluteLayout();

            Frame frameMinus = new Frame();
            frameMinus.BackgroundColor = Color.Transparent;
            frameMinus.HorizontalOptions = LayoutOptions.Fill;
            frameMinus.VerticalOptions = LayoutOptions.Fill;
            frameMinus.Margin = new Thickness(0);
            frameMinus.HasShadow = false;
            // Unflipped, frameMinus covers the left half (X = 0) and framePlus the right half (X =
            // 1). A flip swaps the two halves.
            if (flipQuantityButtons)
            {
                AbsoluteLayout.SetLayoutBounds(frameMinus, new Rectangle(1, 0, 0.5, 1));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(frameMinus, new Rectangle(0, 0, 0.5, 1));
            }
            AbsoluteLayout.SetLayoutFlags(frameMinus, AbsoluteLayoutFlags.All);
            stack.Children.Add(frameMinus);

            Frame framePlus = new Frame();
            framePlus.BackgroundColor = Color.Transparent;
            framePlus.HorizontalOptions = LayoutOptions.Fill;
            framePlus.VerticalOptions = LayoutOptions.Fill;
            framePlus.Margin = new Thickness(0);
            framePlus.HasShadow = false;
            if (flipQuantityButtons)
            {
                AbsoluteLayout.SetLayoutBounds(framePlus, new Rectangle(0, 0, 0.5, 1));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(framePlus, new Rectangle(1, 0, 0.5, 1));
            }
            AbsoluteLayout.SetLayoutFlags(framePlus, AbsoluteLayoutFlags.All);

            // The commands follow where the buttons are drawn, not the frame names. Unflipped,
            // plusFrame is drawn on the left, so the left half (frameMinus) gets PlusCommand and
            // the right half (framePlus) gets MinusCommand. Read-only mode attaches neither
            // command.
            if (!p.GetReadOnly())
            {
                TapGestureRecognizer tapRecognizerMinus = new TapGestureRecognizer();
                tapRecognizerMinus.SetBinding(TapGestureRecognizer.CommandProperty, "MinusCommand");
                framePlus.GestureRecognizers.Add(tapRecognizerMinus);

                TapGestureRecognizer tapRecognizerPlus = new TapGestureRecognizer();
                tapRecognizerPlus.SetBinding(TapGestureRecognizer.CommandProperty, "PlusCommand");
                frameMinus.GestureRecognizers.Add(tapRecognizerPlus);
            }

            Frame plusFrame = new Frame();
            plusFrame.BackgroundColor = p.GetPlusColor();
            plusFrame.HorizontalOptions = LayoutOptions.Fill;
            plusFrame.VerticalOptions = LayoutOptions.Fill;
            plusFrame.Margin = new Thickness(0);
            plusFrame.Padding = new Thickness(0);
            plusFrame.HasShadow = false;
            plusFrame.InputTransparent = true;
            plusFrame.CornerRadius = (float)p.GetPlusCornerRadius();
            // Unflipped, the plus button is aligned left. With the default width 0.33 on a
            // 300-wide area it spans 0 to 99.
            if (flipQuantityButtons)
            {
                AbsoluteLayout.SetLayoutBounds(plusFrame, new Rectangle(1, 0, p.GetPlusWidthPercent(), 1));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(plusFrame, new Rectangle(0, 0, p.GetPlusWidthPercent(), 1));
            }
            AbsoluteLayout.SetLayoutFlags(plusFrame, AbsoluteLayoutFlags.All);

            Frame valueFrame = new Frame();
            valueFrame.BackgroundColor = p.GetBackColor();
            valueFrame.BorderColor = p.GetBorderColor();
            // The radius is truncated to a whole number before use, so "4.7" gives 4.
            valueFrame.CornerRadius = (float)((int)p.GetCornerRadius());
            valueFrame.HorizontalOptions = LayoutOptions.Fill;
            valueFrame.VerticalOptions = LayoutOptions.Fill;
            valueFrame.Margin = new Thickness(0);
            valueFrame.Padding = new Thickness(0);
            valueFrame.HasShadow = false;

            Label valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, "Quantity");
            valueLabel.BackgroundColor = Color.Transparent;
            valueLabel.HorizontalOptions = LayoutOptions.Fill;
            valueLabel.VerticalOptions = LayoutOptions.Fill;
            valueLabel.HorizontalTextAlignment = TextAlignment.Center;
            valueLabel.VerticalTextAlignment = TextAlignment.Center;
            valueLabel.TextColor = p.GetFontColor();
            valueLabel.FontAttributes = FontAttributes.Bold;
            valueLabel.FontSize = p.FontSize;
            valueLabel.InputTransparent = true;
            valueFrame.Content = valueLabel;
            // X = 0.5 centres the frame. With width 0.34 on a 300-wide area it is 102 wide and
            // starts at (300 - 102) × 0.5 = 99.
            AbsoluteLayout.SetLayoutBounds(valueFrame, new Rectangle(0.5, 0, p.GetQtyWidthPercent(), 1));
            AbsoluteLayout.SetLayoutFlags(valueFrame, AbsoluteLayoutFlags.All);
            stack.Children.Add(valueFrame);

            // Added after the value frame, so the right tap half lies above the value. The left
            // half was added before it and lies below.
            stack.Children.Add(framePlus);

            Label plusLabel = new Label();
            plusLabel.Text = "+";
            plusLabel.BackgroundColor = Color.Transparent;
            plusLabel.HorizontalOptions = LayoutOptions.Fill;
            plusLabel.VerticalOptions = LayoutOptions.Fill;
            plusLabel.HorizontalTextAlignment = TextAlignment.Center;
            plusLabel.VerticalTextAlignment = TextAlignment.Center;
            plusLabel.TextColor = Color.Black;
            plusLabel.FontAttributes = FontAttributes.Bold;
            plusLabel.FontSize = p.FontSize;
            plusLabel.InputTransparent = true;
            plusLabel.Margin = new Thickness(0, 0, 0, 0);
            AbsoluteLayout.SetLayoutBounds(plusLabel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(plusLabel, AbsoluteLayoutFlags.All);
            plusFrame.Content = plusLabel;

            // Read-only mode leaves out the plus and minus buttons and shows only the value.
            if (!p.GetReadOnly())
            {
                stack.Children.Add(plusFrame);
            }

            Frame minusFrame = new Frame();
            minusFrame.BackgroundColor = p.GetMinusColor();
            minusFrame.HorizontalOptions = LayoutOptions.Fill;
            minusFrame.VerticalOptions = LayoutOptions.Fill;
            minusFrame.Margin = new Thickness(0);
            minusFrame.Padding = new Thickness(0);
            minusFrame.HasShadow = false;
            minusFrame.InputTransparent = true;
            minusFrame.CornerRadius = (float)p.GetPlusMinusRadius();
            // Mirrors the plus placement. Unflipped, the minus button is aligned to the right edge
            // (X = 1).
            if (flipQuantityButtons)
            {
                AbsoluteLayout.SetLayoutBounds(minusFrame, new Rectangle(0, 0, p.GetMinusWidthPercent(), 1));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(minusFrame, new Rectangle(1, 0, p.GetMinusWidthPercent(), 1));
            }
            AbsoluteLayout.SetLayoutFlags(minusFrame, AbsoluteLayoutFlags.All);

            // The plusLabel variable is reused for the "-" glyph. The "+" label already belongs to
            // plusFrame, so reassigning the variable does not affect it.
            plusLabel = new Label();
            plusLabel.Text = "-";
            plusLabel.BackgroundColor = Color.Transparent;
            plusLabel.HorizontalOptions = LayoutOptions.Fill;
            plusLabel.VerticalOptions = LayoutOptions.Fill;
            plusLabel.HorizontalTextAlignment = TextAlignment.Center;
            plusLabel.VerticalTextAlignment = TextAlignment.Center;
            plusLabel.TextColor = Color.Black;
            plusLabel.FontAttributes = FontAttributes.Bold;
            plusLabel.FontSize = p.FontSize;
            plusLabel.Margin = new Thickness(0, 0, 0, 0);
            plusLabel.InputTransparent = true;
            AbsoluteLayout.SetLayoutBounds(plusLabel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(plusLabel, AbsoluteLayoutFlags.All);
            minusFrame.Content = plusLabel;

            if (!p.GetReadOnly())
            {
                stack.Children.Add(minusFrame);
            }

            stack.Margin = p.GetMargin();
            stack.Padding = p.GetPadding();

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(stack, bounds);
            AbsoluteLayout.SetLayoutFlags(stack, flags);

            return stack;
        }

        /// <summary>
        /// Quantity area B with the buttons swapped: plus on the right, minus on the left, and the
        /// tap halves swapped with them.
        /// </summary>
        private View constructQuantityArea_C(CustomTileObjectParameters p)
        {
            View view = constructQuantityArea_B(p, true);
            return view;
        }

        /// <summary>
        /// Each of BackColor, BorderColor and Text is either a fixed value from the parameters or,
        /// when empty, a binding to the same-named property on the binding context. The label
        /// inherits the frame's binding context, so its Text binding resolves against the same
        /// object.
        /// </summary>
        private View constructActionButton(CustomTileObjectParameters p)
        {
            Frame frame = new Frame();
            frame.Padding = new Thickness(0);
            frame.HasShadow = false;

            if (string.IsNullOrEmpty(p.BackColor))
            {
                frame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            }
            else
            {
                frame.BackgroundColor = p.GetBackColor();
            }

            if (string.IsNullOrEmpty(p.BorderColor))
            {
                frame.SetBinding(Frame.BorderColorProperty, "BorderColor");
            }
            else
            {
                frame.BorderColor = p.GetBorderColor();
            }

            frame.CornerRadius = (float)p.GetCornerRadius();

            Label label = new Label();
            if (string.IsNullOrEmpty(p.Text))
            {
                label.SetBinding(Label.TextProperty, "Text");
            }
            else
            {
                label.Text = p.Text;
            }
            label.Rotation = p.TextAngle;
            label.FontAttributes = p.GetFontAttributes();
            if (!string.IsNullOrEmpty(p.FontFamily))
            {
                label.FontFamily = p.FontFamily;
            }
            label.FontSize = p.FontSize;
            label.TextColor = p.GetFontColor();
            label.LineHeight = p.LineHeight;
            label.HorizontalOptions = LayoutOptions.Fill;
            label.VerticalOptions = LayoutOptions.Fill;
            label.HorizontalTextAlignment = p.GetHorizontalTextAlign();
            label.VerticalTextAlignment = p.GetVerticalTextAlign();
            label.BackgroundColor = Color.Transparent;
            label.InputTransparent = true;
            frame.Content = label;

            // With a Field, the frame's BindingContext is bound to that path on the parent's
            // context. All of the frame's bindings, including ActionCommand and IsVisible, then
            // resolve against that sub-object. Without a Field, no IsVisible binding is set and
            // the button is always shown.
            if (p.Field != null)
            {
                frame.SetBinding(BindableObject.BindingContextProperty, p.Field);
                frame.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            }

            TapGestureRecognizer t1 = new TapGestureRecognizer();
            t1.SetBinding(TapGestureRecognizer.CommandProperty, "ActionCommand");
            frame.GestureRecognizers.Add(t1);

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            frame.Margin = p.GetMargin();
            // Replaces the zero padding set when the frame was created. With no Padding parameter
            // it is still 0.
            frame.Padding = p.GetPadding();
            AbsoluteLayout.SetLayoutBounds(frame, bounds);
            AbsoluteLayout.SetLayoutFlags(frame, flags);

            return frame;
        }

        /// <summary>
        /// A horizontal row with a fixed number of TileActionButton slots, hidden as a whole when
        /// Actions.HasActions is false.
        /// </summary>
        private View constructActionArea_Horizontal(CustomTileObjectParameters p)
        {
            StackLayout action = new StackLayout();
            action.SetBinding(VisualElement.IsVisibleProperty, "Actions.HasActions");
            action.Orientation = StackOrientation.Horizontal;
            action.Spacing = 2;
            action.Padding = new Thickness(2, 2, 6, 2);

            for (int i = 0; i < p.MaxActions; i++)
            {
                TileActionButton button = new TileActionButton();
                button.VerticalOptions = LayoutOptions.Fill;
                // Each slot binds its context to one entry by index. With MaxActions 4 these are
                // Actions.ActionModels[0] to [3], and each slot shows only when its model's
                // IsVisible is true.
                button.SetBinding(BindableObject.BindingContextProperty, "Actions.ActionModels[" + i.ToString() + "]");
                button.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                action.Children.Add(button);
            }

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            action.BackgroundColor = p.GetBackColor();
            action.Margin = p.GetMargin();
            // Replaces the (2,2,6,2) padding set above; with no Padding parameter the row ends up
            // with zero padding.
            action.Padding = p.GetPadding();
            AbsoluteLayout.SetLayoutBounds(action, bounds);
            AbsoluteLayout.SetLayoutFlags(action, flags);

            return action;
        }

        /// <summary>
        /// A horizontal row of fixed flag labels: HST, SUB, G, QB, CP and a user-action label. Each
        /// one is shown only while its Flag.* property on the binding context is true. AllowedFlags
        /// decides which labels are added at all. The test is a case-insensitive substring check,
        /// so "HST,QB" adds only HST and QB. The G label is added whenever AllowedFlags contains
        /// the letter g anywhere.
        /// </summary>
        private View constructFlagArea_Horizontal(CustomTileObjectParameters p)
        {
            StackLayout flagStack = new StackLayout();
            flagStack.Orientation = StackOrientation.Horizontal;
            flagStack.Spacing = 2;
            flagStack.Padding = new Thickness(1);
            flagStack.InputTransparent = true;

            // This local hides the factory's reader field. It reads application settings and
            // supplies only the history label's background colour.
            SettingsReader reader = new SettingsReader(Settings.Instance);

            Label flagHST = new Label();
            flagHST.Text = "HST";
            flagHST.SetBinding(Label.IsVisibleProperty, "Flag.ShowHistory");
            flagHST.HorizontalTextAlignment = TextAlignment.Center;
            flagHST.VerticalTextAlignment = TextAlignment.Center;
            flagHST.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagHST.BackgroundColor = reader.HistoryBackcolor.Value;
            // Only the history label has a fixed width; the other flags set a minimum width and
            // can grow with their text.
            flagHST.WidthRequest = 32;
            flagHST.FontSize = p.FontSize;
            flagHST.FontAttributes = FontAttributes.Bold;
            flagHST.VerticalOptions = LayoutOptions.Fill;
            flagHST.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagHST.Padding = new Thickness(1, 0, 1, 0);
            flagHST.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains(flagHST.Text.ToLower()))
            {
                flagStack.Children.Add(flagHST);
            }

            Label flagSUB = new Label();
            flagSUB.Text = "SUB";
            flagSUB.SetBinding(Label.IsVisibleProperty, "Flag.ShowSubstitute");
            flagSUB.HorizontalTextAlignment = TextAlignment.Center;
            flagSUB.VerticalTextAlignment = TextAlignment.Center;
            flagSUB.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagSUB.BackgroundColor = Xamarin.Forms.Color.FromHex("#ffe933");
            flagSUB.MinimumWidthRequest = 32;
            flagSUB.FontSize = p.FontSize;
            flagSUB.FontAttributes = FontAttributes.Bold;
            flagSUB.VerticalOptions = LayoutOptions.Fill;
            flagSUB.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagSUB.Padding = new Thickness(1, 0, 1, 0);
            flagSUB.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains(flagSUB.Text.ToLower()))
            {
                flagStack.Children.Add(flagSUB);
            }

            Label flagGTY = new Label();
            flagGTY.Text = "G";
            flagGTY.SetBinding(Label.IsVisibleProperty, "Flag.ShowGuarantee");
            flagGTY.HorizontalTextAlignment = TextAlignment.Center;
            flagGTY.VerticalTextAlignment = TextAlignment.Center;
            flagGTY.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagGTY.BackgroundColor = Xamarin.Forms.Color.FromHex("#add950");
            flagGTY.MinimumWidthRequest = 18;
            flagGTY.FontSize = p.FontSize;
            flagGTY.FontAttributes = FontAttributes.Bold;
            flagGTY.VerticalOptions = LayoutOptions.Fill;
            flagGTY.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagGTY.Padding = new Thickness(1, 0, 1, 0);
            flagGTY.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains(flagGTY.Text.ToLower()))
            {
                flagStack.Children.Add(flagGTY);
            }

            Label flagQB = new Label();
            flagQB.Text = "QB";
            flagQB.SetBinding(Label.IsVisibleProperty, "Flag.ShowQuantityBreak");
            flagQB.HorizontalTextAlignment = TextAlignment.Center;
            flagQB.VerticalTextAlignment = TextAlignment.Center;
            flagQB.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagQB.BackgroundColor = Xamarin.Forms.Color.FromHex("#50c1d9");
            flagQB.MinimumWidthRequest = 20;
            flagQB.FontSize = p.FontSize;
            flagQB.FontAttributes = FontAttributes.Bold;
            flagQB.VerticalOptions = LayoutOptions.Fill;
            flagQB.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagQB.Padding = new Thickness(1, 0, 1, 0);
            flagQB.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains(flagQB.Text.ToLower()))
            {
                flagStack.Children.Add(flagQB);
            }

            Label flagCP = new Label();
            flagCP.Text = "CP";
            flagCP.SetBinding(Label.IsVisibleProperty, "Flag.ShowComplement");
            flagCP.HorizontalTextAlignment = TextAlignment.Center;
            flagCP.VerticalTextAlignment = TextAlignment.Center;
            flagCP.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagCP.BackgroundColor = Xamarin.Forms.Color.FromHex("#50c1d9");
            flagCP.MinimumWidthRequest = 20;
            flagCP.FontSize = p.FontSize;
            flagCP.FontAttributes = FontAttributes.Bold;
            flagCP.VerticalOptions = LayoutOptions.Fill;
            flagCP.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagCP.Padding = new Thickness(1, 0, 1, 0);
            flagCP.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains(flagCP.Text.ToLower()))
            {
                flagStack.Children.Add(flagCP);
            }

            // Text and background colour both come from the binding context. The filter below
            // therefore checks the fixed token "ua" instead of the label's text.
            Label flagUA = new Label();
            flagUA.SetBinding(Label.TextProperty, "Flag.UserActionText");
            flagUA.SetBinding(Label.IsVisibleProperty, "Flag.ShowUserAction");
            flagUA.SetBinding(Label.BackgroundColorProperty, "Flag.UserActionColor");
            flagUA.HorizontalTextAlignment = TextAlignment.Center;
            flagUA.VerticalTextAlignment = TextAlignment.Center;
            flagUA.TextColor = ResourceContainer.Get<Xamarin.Forms.Color>("fontDark");
            flagUA.MinimumWidthRequest = 18;
            flagUA.FontSize = p.FontSize;
            flagUA.FontAttributes = FontAttributes.Bold;
            flagUA.VerticalOptions = LayoutOptions.Fill;
            flagUA.HorizontalOptions = LayoutOptions.StartAndExpand;
            flagUA.Padding = new Thickness(1, 0, 1, 0);
            flagUA.InputTransparent = true;
            if (string.IsNullOrEmpty(p.AllowedFlags) || p.AllowedFlags.ToLower().Contains("ua"))
            {
                flagStack.Children.Add(flagUA);
            }

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            flagStack.BackgroundColor = p.GetBackColor();
            flagStack.Margin = p.GetMargin();
            flagStack.Padding = p.GetPadding();
            AbsoluteLayout.SetLayoutBounds(flagStack, bounds);
            AbsoluteLayout.SetLayoutFlags(flagStack, flags);

            return flagStack;
        }

        /// <summary>
        /// Shown only while HasMoreOptions is true. Its text is always the literal Text parameter,
        /// with no binding, and a tap runs MoreCommand.
        /// </summary>
        private View constructMoreButton(CustomTileObjectParameters p)
        {
            Frame frame = new Frame();
            frame.SetBinding(VisualElement.IsVisibleProperty, "HasMoreOptions");
            frame.Padding = new Thickness(0);
            frame.HasShadow = false;
            frame.BackgroundColor = p.GetBackColor();
            frame.CornerRadius = (float)p.GetCornerRadius();

            Label label = new Label();
            label.Text = p.Text;
            label.InputTransparent = true;
            label.FontAttributes = p.GetFontAttributes();
            label.FontSize = p.FontSize;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.TextColor = p.GetFontColor();
            label.VerticalOptions = LayoutOptions.Fill;
            label.HorizontalOptions = LayoutOptions.Fill;
            frame.Content = label;

            TapGestureRecognizer t1 = new TapGestureRecognizer();
            t1.SetBinding(TapGestureRecognizer.CommandProperty, "MoreCommand");
            frame.GestureRecognizers.Add(t1);

            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            frame.Margin = p.GetMargin();
            frame.Padding = p.GetPadding();
            AbsoluteLayout.SetLayoutBounds(frame, bounds);
            AbsoluteLayout.SetLayoutFlags(frame, flags);

            return frame;
        }

        /// <summary>
        /// Routes taps, right swipes and long presses on its area to ItemTappedCommand,
        /// SwipeRightCommand and ItemHoldCommand on the binding context. It is not
        /// input-transparent, so an element listed after it covers it only where that element
        /// itself handles taps, like images and buttons; labels, boxes, HTML and flags let taps
        /// through.
        /// </summary>
        private View constructGestureArea(CustomTileObjectParameters p)
        {
            GestureFrame frame = new GestureFrame();
            frame.SetBinding(GestureFrame.TapCommandProperty, "ItemTappedCommand");
            frame.SetBinding(GestureFrame.SwipeRightCommandProperty, "SwipeRightCommand");
            frame.SetBinding(GestureFrame.LongPressCommandProperty, "ItemHoldCommand");

            frame.BackgroundColor = p.GetBackColor();
            frame.Margin = p.GetMargin();
            frame.Padding = p.GetPadding();
            Rectangle bounds = (Rectangle)p.GetBounds();
            AbsoluteLayoutFlags flags = p.GetFlags();
            AbsoluteLayout.SetLayoutBounds(frame, bounds);
            AbsoluteLayout.SetLayoutFlags(frame, flags);

            return frame;
        }
    }
}
