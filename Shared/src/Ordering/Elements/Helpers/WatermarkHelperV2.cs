/*
 * Chooses the watermark drawn over an item's cell and exposes its text, colours, size, padding,
 * alignment and font style as overrides of WatermarkHelper. Properties walks the item's state and
 * returns the first watermark that matches, taken from the order's ParameterReader or from the
 * item itself. shown discards a result marked Ignore, and each display property reads shown and
 * falls back to a fixed default when nothing applies. Every read recomputes the choice.
 */
using System;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Favorites.Helpers;
using Shared.Serializers;
using Xamarin.Forms;

namespace Shared.Ordering.Elements.Helpers
{
    /// <summary>
    /// Watermark over an item's cell taken from the order's watermark parameters (see
    /// ParameterReader.Watermark*), with the item's own watermark winning where it has one. The
    /// state checks run in the same order as WatermarkHelper.
    /// </summary>
    public class WatermarkHelperV2 : WatermarkHelper
    {
        protected ParameterReader reader;

        public WatermarkHelperV2(Item item) : base(item)
        {
            // An item with no order reads a newly created ParameterReader.
            reader = item.Order != null ? item.Order.ParameterReader : new ParameterReader();
        }

        /// <summary>
        /// The watermark for the item's current state, or null when none applies.
        /// </summary>
        protected virtual WatermarkProperties Properties
        {
            get
            {
                // The first matching check wins. An item still without Details gets the queued
                // watermark, and one with several item details gets the multiple watermark before
                // any of its own data is read.
                if (item.Details == null) return reader.WatermarkQueued;
                if (item.ItemDetails.Count > 1) return reader.WatermarkMultiple;
                WatermarkProperties own = itemWatermark;
                // For an unorderable item, its own watermark replaces the unorderable one. For an
                // orderable item, its own watermark yields to substitute and missing but beats
                // prebook, favourite and touched.
                if (!item.Orderable) return own ?? reader.WatermarkUnorderable;
                if (item.Details.HasSubstitute) return reader.WatermarkSubstitute;
                if (ItemHasAlert) return reader.WatermarkMissing;
                if (own != null) return own;
                if (item.Details.ForceOutList.Count > 0) return reader.WatermarkPrebook;
                if (new FavoriteHelper(item).IsFavorite) return reader.WatermarkFavorite;
                if (item.Touched) return reader.WatermarkTouched;
                return null;
            }
        }

        private WatermarkProperties itemWatermark
        {
            get
            {
                if (!string.IsNullOrEmpty(item.Details.Watermark))
                {
                    // Malformed JSON is swallowed, and the text fields are tried next.
                    try { return JSON.Deserialize<WatermarkProperties>(item.Details.Watermark); } catch { }
                }
                if (!string.IsNullOrEmpty(item.Details.WatermarkText))
                {
                    // The background colour comes from the item's Color field.
                    return new WatermarkProperties { Text = item.Details.WatermarkText, TextColor = item.Details.WatermarkColor, BackColor = item.Details.Color };
                }
                return null;
            }
        }

        private WatermarkProperties shown
        {
            get
            {
                WatermarkProperties p = Properties;
                // A watermark marked Ignore counts as none, so every display value takes its
                // default.
                return (p == null || p.Ignore) ? null : p;
            }
        }

        /// <summary>
        /// Visibility depends only on text, so a watermark with colours but empty text is hidden.
        /// </summary>
        public override bool Visible => !string.IsNullOrEmpty(Text);

        public override string Text => shown?.Text ?? "";

        public override Color BackColor
        {
            get
            {
                if (!string.IsNullOrEmpty(TempBackcolor))
                {
                    // A set TempBackcolor overrides the chosen background and has its alpha scaled
                    // by BackcolorOpacity.
                    return ((Color)new ColorTypeConverter().ConvertFromInvariantString(TempBackcolor)).MultiplyAlpha(BackcolorOpacity);
                }
                return shown?.BackColorValue ?? Color.Transparent;
            }
        }

        public override Color FontColor => shown?.TextColorValue ?? Color.Transparent;

        /// <summary>
        /// With no watermark, the defaults are size 36, zero padding and centred text on both axes.
        /// </summary>
        public override double FontSize => shown?.FontSizeValue ?? 36;

        public override Thickness Padding => shown?.PaddingValue ?? new Thickness(0);

        public override TextAlignment HorizontalAlignment => shown?.HorizontalAlignmentValue ?? TextAlignment.Center;

        public override TextAlignment VerticalAlignment => shown?.VerticalAlignmentValue ?? TextAlignment.Center;

        /// <summary>
        /// "bold", "italic" or both, e.g. "bold,italic"; anything else is plain.
        /// </summary>
        public virtual FontAttributes FontAttributes
        {
            get
            {
                // Values are matched as substrings after lower-casing, so "Bold" sets bold and
                // "BOLDITALIC" sets both.
                string value = (shown?.FontAttributes ?? "").ToLower();
                FontAttributes attributes = FontAttributes.None;
                if (value.Contains("bold")) attributes |= FontAttributes.Bold;
                if (value.Contains("italic")) attributes |= FontAttributes.Italic;
                return attributes;
            }
        }
    }
}
