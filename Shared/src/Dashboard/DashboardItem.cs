/*
 * Holds one dashboard tile read from a string-keyed row: its text, action, colours, grid row and
 * column with spans, and a JSON text of extra settings. That text is parsed lazily into a
 * DashboardParameter, which adds action and message fields to VisualParameters. VisualParameters
 * keeps styling as raw strings and numbers and converts them on demand. Each Get method parses the
 * stored text into a Xamarin.Forms Thickness, Color, FontAttributes, LayoutOptions or
 * TextAlignment, with a fallback for empty input. Where a matching ...Property getter exists, it
 * calls the Get method again on every read.
 */
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Serializers;
using SQLite;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Shared.Dashboard
{
	public class DashboardItem
	{
		public class DashboardParameter : VisualParameters
		{
			public string Url { get; set; }
			public string MetaKey { get; set; }
			/// <summary>
			/// This is a public field rather than a property. It starts as an empty array, so it
			/// stays non-null unless something assigns null.
			/// </summary>
			public string[] Category = new string[0];
			public bool TriggerOnStart { get; set; }
			public string Id { get; set; }
			public string ParentId { get; set; }
			public string MessageTitle { get; set; }
			public string MessageBody { get; set; }
			public string MessageOkay { get; set; }
			public string MessageCancel { get; set; }
			public bool MessageDismiss { get; set; }
		}

		public class VisualParameters
		{
			public string Text { get; set; }
			public string Display { get; set; } = "";
			public string Margin { get; set; }
			public Thickness GetMargin(int extra = 0)
			{
				if (string.IsNullOrEmpty(Margin)) return new Thickness(extra);
				string[] parts = Margin.Split(',');
				if (parts.Length < 4) return new Thickness(extra);
				return new Thickness
				{
					Left = System.Convert.ToDouble(parts[0]) + extra,
					Top = System.Convert.ToDouble(parts[1]) + extra,
					Right = System.Convert.ToDouble(parts[2]) + extra,
					Bottom = System.Convert.ToDouble(parts[3]) + extra
				};
			}

			public Thickness MarginProperty { get { return GetMargin(); } }
			public string Padding { get; set; }
			/// <summary>
			/// Same four-part format as the margin but with no extra, falling back to zero on every
			/// side.
			/// </summary>
			public Thickness GetPadding()
			{
				if (string.IsNullOrEmpty(Padding)) return new Thickness(0);
				string[] parts = Padding.Split(',');
				if (parts.Length < 4) return new Thickness(0);
				return new Thickness
				{
					Left = System.Convert.ToDouble(parts[0]),
					Top = System.Convert.ToDouble(parts[1]),
					Right = System.Convert.ToDouble(parts[2]),
					Bottom = System.Convert.ToDouble(parts[3])
				};
			}
			public Thickness PaddingProperty { get { return GetPadding(); } }
			/// <summary>
			/// Height 20, corner radius 3, Times New Roman at size 12 and line height 1 are the
			/// values kept when nothing sets them.
			/// </summary>
			public double Height { get; set; } = 20;
			public double CornerRadius { get; set; } = 3;
			public string BorderColor { get; set; }
			/// <summary>
			/// Empty text gives Transparent; any other text goes to Color.FromHex.
			/// </summary>
			public Color GetBorderColor()
			{
				if (string.IsNullOrEmpty(BorderColor)) return Color.Transparent;
				return Color.FromHex(BorderColor);
			}
			public Color BorderColorProperty { get { return GetBorderColor(); } }
			public double BorderThickness { get; set; }
			public string BackColor { get; set; }
			public Color GetBackColor()
			{
				if (string.IsNullOrEmpty(BackColor)) return Color.Transparent;
				return Color.FromHex(BackColor);
			}
			public Color BackColorProperty { get { return GetBackColor(); } }
			public string FontColor { get; set; }
			/// <summary>
			/// Unlike the border and back colours, an empty font colour falls back to black and an
			/// empty icon colour to white.
			/// </summary>
			public Color GetFontColor()
			{
				if (string.IsNullOrEmpty(FontColor)) return Color.Black;
				return Color.FromHex(FontColor);
			}
			public Color FontColorProperty { get { return GetFontColor(); } }
			public string FontFamily { get; set; } = "Times New Roman";
			public double FontSize { get; set; } = 12;
			public string IconColor { get; set; }
			public Color GetIconColor()
			{
				if (string.IsNullOrEmpty(IconColor)) return Color.White;
				return Color.FromHex(IconColor);
			}
			public double IconWidth { get; set; }
			public double IconHeight { get; set; }
			public string FontAttributes { get; set; }
			/// <summary>
			/// Reads a comma list of enum names and ORs them together, so "Bold,Italic" gives Bold
			/// | Italic. Enum.Parse matches names case-sensitively, and an unknown name throws
			/// ArgumentException.
			/// </summary>
			public Xamarin.Forms.FontAttributes GetFontAttributes()
			{
				Xamarin.Forms.FontAttributes attributes = Xamarin.Forms.FontAttributes.None;
				if (string.IsNullOrEmpty(FontAttributes)) return attributes;

				string[] parts = FontAttributes.Split(',');
				foreach (string part in parts)
				{
					Xamarin.Forms.FontAttributes fa = (Xamarin.Forms.FontAttributes)System.Enum.Parse(typeof(Xamarin.Forms.FontAttributes), part);
					attributes |= fa;
				}
				return attributes;
			}
			public Xamarin.Forms.FontAttributes FontAttributesProperty { get { return GetFontAttributes(); } }
			public double LineHeight { get; set; } = 1;
			public string HorizontalIconAlign { get; set; }
			/// <summary>
			/// "end", "start" or "fill" in any case pick that option; anything else, including
			/// empty text, gives Center.
			/// </summary>
			public LayoutOptions GetHorizontalIconAlign()
			{
				LayoutOptions layoutAlignment = LayoutOptions.Center;
				if (!string.IsNullOrEmpty(HorizontalIconAlign))
				{
					if (HorizontalIconAlign.ToLower() == "end") return LayoutOptions.End;
					else if (HorizontalIconAlign.ToLower() == "start") return LayoutOptions.Start;
					else if (HorizontalIconAlign.ToLower() == "fill") return LayoutOptions.Fill;
				}
				return LayoutOptions.Center;
			}
			public string VerticalIconAlign { get; set; }
			/// <summary>
			/// Same mapping as the horizontal icon alignment.
			/// </summary>
			public LayoutOptions GetVerticalIconAlign()
			{
				LayoutOptions layoutAlignment = LayoutOptions.Center;
				if (!string.IsNullOrEmpty(VerticalIconAlign))
				{
					if (VerticalIconAlign.ToLower() == "end") return LayoutOptions.End;
					else if (VerticalIconAlign.ToLower() == "start") return LayoutOptions.Start;
					else if (VerticalIconAlign.ToLower() == "fill") return LayoutOptions.Fill;
				}
				return LayoutOptions.Center;
			}
			public string HorizontalTextAlign { get; set; }
			/// <summary>
			/// Empty text gives Center. Otherwise the text must be a TextAlignment name in its
			/// exact case, such as "Start" or "End", or Enum.Parse throws.
			/// </summary>
			public TextAlignment GetHorizontalTextAlign()
			{
				TextAlignment alignment = TextAlignment.Center;
				if (string.IsNullOrEmpty(HorizontalTextAlign)) return alignment;
				return (TextAlignment)System.Enum.Parse(typeof(TextAlignment), HorizontalTextAlign);
			}
			public TextAlignment HorizontalTextAlignProperty { get { return GetHorizontalTextAlign(); } }
			public string VerticalTextAlign { get; set; }
			public TextAlignment GetVerticalTextAlign()
			{
				TextAlignment alignment = TextAlignment.Center;
				if (string.IsNullOrEmpty(VerticalTextAlign)) return alignment;
				return (TextAlignment)System.Enum.Parse(typeof(TextAlignment), VerticalTextAlign);
			}
			public TextAlignment VerticalTextAlignProperty { get { return GetVerticalTextAlign(); } }
		}

		public DashboardItem()
		{
		}

		/// <summary>
		/// Keys are lower-case names looked up with the row's own comparer. Missing text fields
		/// become "", missing numbers -1, and present but unparsable numbers 0.
		/// </summary>
		public DashboardItem(Dictionary<string, object> row)
		{
			Text = Change.ToString(row, "text");
			Action = Change.ToString(row, "action");
			Backcolor = Change.ToString(row, "backcolor");
			Forecolor = Change.ToString(row, "forecolor");
			Section = Change.ToString(row, "section");
			Row = Change.ToInt32(row, "row");
			RowSpan = Change.ToInt32(row, "rowspan");
			Column = Change.ToInt32(row, "column");
			ColumnSpan = Change.ToInt32(row, "columnspan");
			Icon = Change.ToString(row, "icon");
			Parameters = Change.ToString(row, "parameters");
			Height = Change.ToDouble(row, "height");
			FontSize = Change.ToDouble(row, "fontsize");
			HelpUrl = Change.ToString(row, "helpurl");
		}

		public string Text { get; set; }
		public string Action { get; set; }
		public string Backcolor { get; set; }
		public string Forecolor { get; set; }
		public string Section { get; set; }
		public int Row { get; set; }
		public int RowSpan { get; set; }
		public int Column { get; set; }
		public int ColumnSpan { get; set; }
		public string Icon { get; set; }
		public string Parameters { get; set; }
		public double Height { get; set; }
		public double FontSize { get; set; }
		public string HelpUrl { get; set; }

		DashboardParameter dashboardParameters;

		/// <summary>
		/// Kept out of the SQLite table and the JSON output because it is derived from Parameters.
		/// </summary>
		[Ignore][JsonIgnore]
		public DashboardParameter DashboardParameters
		{
			get
			{
				// The text is parsed at most once, because the first result is cached in the field
				// and later changes to Parameters are not picked up. Bad JSON is swallowed and,
				// like empty Parameters, leaves a default DashboardParameter, so this getter never
				// returns null.
				if (dashboardParameters == null && !string.IsNullOrEmpty(Parameters))
				{
					try { dashboardParameters = JSON.Deserialize<DashboardParameter>(Parameters); }
					catch { }
				}
				if (dashboardParameters == null) dashboardParameters = new DashboardParameter();
				return dashboardParameters;
			}
		}
	}
}
