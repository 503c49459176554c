/*
 * Builds an item tile in code, taking its data from binding paths and dynamic resources resolved
 * against the binding context. InitializeComponent adds the watermark, thumbnail, description,
 * detail text, number, a layer of flag badges and two quantity columns, in that order. Children
 * added later draw on top and get taps first, so the columns sit above everything else. Helper
 * methods build the repeated columns, badges and badge labels, and AddTapCommand links taps to
 * bound commands.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared;
using Shared.Controls.Buttons;
using Shared.ViewModels;

namespace Shared.Controls.ItemTiles {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MultipleQtyTile : AbsoluteLayout {

		/// <summary>
		/// This color is shared by both detail views, so the iOS and Android variants look the
		/// same.
		/// </summary>
		private static readonly Color detailTextColor = Color.FromRgb(37, 37, 37);

		private MultipleQtyTile @this;
		private Label lblWatermark;
		private Frame flagUnitOfMeasure;
		private Frame flagGuaranteed;
		private Frame flagQuantityBreak;
		private Frame flagComplement;
		private Frame flagHistory;
		private Frame flagPrebook;
		private Frame flagSub;
		/// <summary>
		/// Holds the 120-wide UOM2 column, and minusHelperPar holds its larger minus hit area.
		/// </summary>
		private AbsoluteLayout tapProtector;
		private BoxView minusHelperPar;
		/// <summary>
		/// Holds the 60-wide UOM1 column, which is added after the UOM2 column and so lies on top
		/// where the two overlap.
		/// </summary>
		private AbsoluteLayout tapProtector2;
		private BoxView minusHelperOnHand;
		
		public MultipleQtyTile() {
			InitializeComponent();
		}

		/// <summary>
		/// The layout flags choose which of x, y, width and height are fractions of the tile. So
		/// the description spans the full width but is only 18 tall, while the number and the flag
		/// layer use y = 1 and hug the bottom edge. The detail view is chosen per platform. iOS
		/// gets a Forms9Patch HTML label and Android a standard label with HTML text type, and both
		/// bind the same text, font size and area.
		/// </summary>
		private void InitializeComponent() {
			@this = this;
			CompressedLayout.SetIsHeadless(this, true);

			lblWatermark = new Label {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			lblWatermark.SetBinding(Label.PaddingProperty, "Watermark.Padding");
			lblWatermark.SetBinding(Label.HorizontalTextAlignmentProperty, "Watermark.HorizontalAlignment");
			lblWatermark.SetBinding(Label.VerticalTextAlignmentProperty, "Watermark.VerticalAlignment");
			lblWatermark.SetBinding(Label.TextProperty, "Watermark.Text");
			lblWatermark.SetBinding(Label.TextColorProperty, "Watermark.FontColor");
			lblWatermark.SetBinding(Label.FontSizeProperty, "Watermark.FontSize");
			lblWatermark.SetBinding(Label.FontAttributesProperty, "Watermark.FontAttributes");
			lblWatermark.SetBinding(VisualElement.IsVisibleProperty, "Watermark.Visible");
			AbsoluteLayout.SetLayoutBounds(lblWatermark, new Rectangle(0.5, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(lblWatermark, AbsoluteLayoutFlags.All);
			Children.Add(lblWatermark);

			var thumbnail = new FFImageLoading.Forms.CachedImage {
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			thumbnail.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Image.ThumbnailLink");
			thumbnail.SetBinding(VisualElement.IsVisibleProperty, "Image.HasThumbnail");
			thumbnail.DownsampleToViewSize = true;
			thumbnail.CacheType = FFImageLoading.Cache.CacheType.None;
			AbsoluteLayout.SetLayoutBounds(thumbnail, new Rectangle(0, 18, 64, 64));
			AbsoluteLayout.SetLayoutFlags(thumbnail, AbsoluteLayoutFlags.None);
			AddTapCommand(thumbnail, "ImageCommand");
			Children.Add(thumbnail);

			var description = new Label {
				InputTransparent = true,
				FontAttributes = FontAttributes.Bold,
				FontSize = 14,
				BackgroundColor = Color.Transparent,
				FontFamily = "CodeNewRomanFontBold"
			};
			description.SetBinding(Label.TextProperty, "Description");
			description.SetDynamicResource(Label.TextColorProperty, "fontDark");
			AbsoluteLayout.SetLayoutBounds(description, new Rectangle(4, 0, 1, 18));
			AbsoluteLayout.SetLayoutFlags(description, AbsoluteLayoutFlags.WidthProportional);
			Children.Add(description);

			var htmlDetail = new Forms9Patch.Label();
			htmlDetail.SetBinding(Forms9Patch.Label.HtmlTextProperty, "HtmlPartialDetail");
			htmlDetail.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "DetailDisplayArea");
			AbsoluteLayout.SetLayoutFlags(htmlDetail, AbsoluteLayoutFlags.SizeProportional);
			htmlDetail.SetValue(Label.TextColorProperty, detailTextColor);
			htmlDetail.SetBinding(Label.FontSizeProperty, "HtmlFontSize");
			htmlDetail.SetValue(Label.FontFamilyProperty, "Shared.Resources.Fonts.CodeNewRoman.otf");

			var textDetail = new Label();
			textDetail.SetBinding(Label.TextProperty, "HtmlPartialDetail");
			textDetail.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "DetailDisplayArea");
			AbsoluteLayout.SetLayoutFlags(textDetail, AbsoluteLayoutFlags.SizeProportional);
			textDetail.TextColor = detailTextColor;
			textDetail.SetBinding(Label.FontSizeProperty, "HtmlFontSize");
			textDetail.TextType = TextType.Html;
			textDetail.Margin = new Thickness(0);
			textDetail.LineHeight = 1.1;
			textDetail.FontFamily = "CodeNewRomanFont";

			var detail = new OnPlatform<View>();
			detail.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = htmlDetail });
			detail.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = textDetail });
			Children.Add(detail);

			var number = new Label {
				InputTransparent = true,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				BackgroundColor = Color.Transparent,
				FontFamily = "CodeNewRomanFontBold",
				VerticalTextAlignment = TextAlignment.Start
			};
			number.SetBinding(Label.TextProperty, "Number");
			number.SetDynamicResource(Label.TextColorProperty, "fontDark");
			AbsoluteLayout.SetLayoutBounds(number, new Rectangle(4, 1, 1, 56));
			AbsoluteLayout.SetLayoutFlags(number, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			Children.Add(number);

			var flags = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(flags, new Rectangle(4, 1, 1, 36));
			AbsoluteLayout.SetLayoutFlags(flags, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

			var unitText = CreateFlagLabel(12);
			unitText.SetBinding(Label.TextProperty, "Flag.UnitText");
			unitText.SetDynamicResource(Label.TextColorProperty, "fontDark");
			flagUnitOfMeasure = CreateFlag("Flag.ShowUnit", new Rectangle(182, 14, 38, 18), false, unitText);
			flagUnitOfMeasure.SetBinding(VisualElement.BackgroundColorProperty, "Flag.UnitColor");
			flags.Children.Add(flagUnitOfMeasure);

			var guaranteedText = CreateFlagLabel(12);
			guaranteedText.Text = "GUAR";
			guaranteedText.SetDynamicResource(Label.TextColorProperty, "fontDark");
			flagGuaranteed = CreateFlag("Flag.ShowGuarantee", new Rectangle(222, 14, 38, 18), false, guaranteedText);
			flagGuaranteed.BackgroundColor = Color.FromRgb(173, 217, 80);
			flags.Children.Add(flagGuaranteed);

			var quantityBreakText = CreateFlagLabel(12);
			quantityBreakText.Text = "QBK";
			quantityBreakText.SetDynamicResource(Label.TextColorProperty, "fontDark");
			flagQuantityBreak = CreateFlag("Flag.ShowQuantityBreak", new Rectangle(262, 14, 38, 18), false, quantityBreakText);
			flagQuantityBreak.BackgroundColor = Color.FromRgb(80, 193, 217);
			flags.Children.Add(flagQuantityBreak);

			var complementText = CreateFlagLabel(12);
			complementText.Text = "COMP";
			complementText.SetDynamicResource(Label.TextColorProperty, "fontDark");
			flagComplement = CreateFlag("Flag.ShowComplement", new Rectangle(302, 14, 38, 18), false, complementText);
			flagComplement.BackgroundColor = Color.FromRgb(80, 193, 217);
			flags.Children.Add(flagComplement);

			var historyText = CreateFlagLabel(8);
			historyText.SetBinding(Label.TextProperty, "Flag.HistoryText");
			historyText.SetDynamicResource(Label.TextColorProperty, "historyForecolor");
			flagHistory = CreateFlag("Flag.ShowHistory", new Rectangle(2, 0, 58, 32), true, historyText);
			flagHistory.SetDynamicResource(VisualElement.BackgroundColorProperty, "historyBackcolor");
			flagHistory.SetDynamicResource(Frame.OutlineColorProperty, "historyBordercolor");
			flagHistory.InputTransparent = false;
			AddTapCommand(flagHistory, "HistoryCommand");
			flags.Children.Add(flagHistory);

			var prebookText = CreateFlagLabel(8);
			prebookText.SetBinding(Label.TextProperty, "Flag.PrebookText");
			prebookText.SetDynamicResource(Label.TextColorProperty, "prebookForecolor");
			flagPrebook = CreateFlag("Flag.ShowPrebook", new Rectangle(62, 0, 58, 32), true, prebookText);
			flagPrebook.SetDynamicResource(VisualElement.BackgroundColorProperty, "prebookBackcolor");
			flagPrebook.SetDynamicResource(Frame.OutlineColorProperty, "prebookBordercolor");
			flagPrebook.InputTransparent = false;
			AddTapCommand(flagPrebook, "PrebookCommand");
			flags.Children.Add(flagPrebook);

			var substituteText = CreateFlagLabel(8);
			substituteText.SetBinding(Label.TextProperty, "Flag.SubstituteText");
			substituteText.TextColor = Color.Black;
			flagSub = CreateFlag("Flag.ShowSubstitute", new Rectangle(122, 0, 58, 32), false, substituteText);
			flagSub.BackgroundColor = Color.FromRgb(255, 233, 51);
			flags.Children.Add(flagSub);

			Children.Add(flags);

			tapProtector = CreateQuantityColumn(120, "UOM2", "ShowUOM2MinusButton", "UOM2Decrement", "UOM2Increment", "UOM2Backcolor", "UOM2Quantity", out minusHelperPar);
			Children.Add(tapProtector);

			tapProtector2 = CreateQuantityColumn(60, "UOM1", "ShowUOM1MinusButton", "UOM1Decrement", "UOM1Increment", "UOM1Backcolor", "UOM1Quantity", out minusHelperOnHand);
			Children.Add(tapProtector2);
		}

		/// <summary>
		/// Builds one quantity column. It is pinned to the tile's right edge, is the given width in
		/// device units, and fills the tile's full height. Inner parts use x = 0 (left edge) or x =
		/// 1 (right edge) proportionally. The 120 column is added before the 60 one. So its left 60
		/// units, where its buttons sit, fall to the left of the UOM1 buttons.
		/// </summary>
		private static AbsoluteLayout CreateQuantityColumn(double width, string unitPath, string minusVisiblePath, string decrementPath, string incrementPath, string backcolorPath, string quantityPath, out BoxView minusHelper) {
			var column = new AbsoluteLayout {
				BackgroundColor = Color.Transparent
			};
			// With x = 1 the column's right edge meets the tile's. On a 400-wide tile a 120 column
			// starts at 280 and a 60 column starts at 340. A proportional height of 1 makes it
			// fill the tile.
			AbsoluteLayout.SetLayoutBounds(column, new Rectangle(1, 0.5, width, 1));
			AbsoluteLayout.SetLayoutFlags(column, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			// Taps on empty parts of the column run this command rather than falling through to
			// the tile beneath.
			AddTapCommand(column, "TapPassthroughBlocker");

			minusHelper = new BoxView {
				BackgroundColor = Color.Transparent
			};
			// A transparent hit area along the column's right edge, 80 tall from y 78, that also
			// runs the decrement. This makes the minus target larger than the 60-unit button.
			AbsoluteLayout.SetLayoutBounds(minusHelper, new Rectangle(1, 78, 70, 80));
			// The 70-wide box is right-aligned. In the 60 column it starts at -10 and reaches 10
			// units past the column's left edge, and in the 120 column it spans 50 to 120.
			AbsoluteLayout.SetLayoutFlags(minusHelper, AbsoluteLayoutFlags.XProportional);
			// Bound to the minus button's visibility path, so the larger target shows and hides
			// with it.
			minusHelper.SetBinding(VisualElement.IsVisibleProperty, minusVisiblePath);
			AddTapCommand(minusHelper, decrementPath);
			column.Children.Add(minusHelper);

			var unit = new Label {
				FontAttributes = FontAttributes.Bold,
				FontSize = 10,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			unit.SetBinding(Label.TextProperty, unitPath);
			unit.SetDynamicResource(Label.TextColorProperty, "fontDark");
			AbsoluteLayout.SetLayoutBounds(unit, new Rectangle(0, 0, 56, 18));
			AbsoluteLayout.SetLayoutFlags(unit, AbsoluteLayoutFlags.XProportional);
			column.Children.Add(unit);

			// The minus button (y 61 to 121) overlaps the plus button (y 18 to 78). The plus
			// button is added after it, so the plus button wins taps in the shared 17 units.
			var minusButton = new ColorizedButton();
			minusButton.SetBinding(VisualElement.IsVisibleProperty, minusVisiblePath);
			minusButton.SetDynamicResource(ColorizedButton.BackColorProperty, "colorBackgroundLight");
			minusButton.BackImage = ResourceImage("Shared.Resources.Images.tile_qty_minus.png");
			minusButton.SetBinding(ColorizedButton.CommandProperty, decrementPath);
			minusButton.SetValue(ColorizedButton.ForegroundVisibleProperty, false);
			minusButton.Margin = new Thickness(0, 0, 4, 0);
			AbsoluteLayout.SetLayoutBounds(minusButton, new Rectangle(0, 61, 60, 60));
			AbsoluteLayout.SetLayoutFlags(minusButton, AbsoluteLayoutFlags.XProportional);
			column.Children.Add(minusButton);

			var plusButton = new ColorizedButton();
			// The button shows only its image, and the quantity label drawn over it carries the
			// number.
			plusButton.SetValue(ColorizedButton.TextProperty, "");
			plusButton.SetBinding(ColorizedButton.BackColorProperty, backcolorPath);
			plusButton.BackImage = ResourceImage("Shared.Resources.Images.tile_qty_plus.png");
			plusButton.SetValue(ColorizedButton.ForegroundVisibleProperty, false);
			plusButton.SetBinding(ColorizedButton.CommandProperty, incrementPath);
			plusButton.Margin = new Thickness(0, 0, 4, 0);
			// Unlike the minus button, the plus button uses one path shared by both columns.
			plusButton.SetBinding(VisualElement.IsVisibleProperty, "IsQuantityVisible");
			AbsoluteLayout.SetLayoutBounds(plusButton, new Rectangle(0, 18, 60, 60));
			AbsoluteLayout.SetLayoutFlags(plusButton, AbsoluteLayoutFlags.XProportional);
			column.Children.Add(plusButton);

			// This label has the same bounds as the plus button. It is input-transparent so taps
			// on the number still reach the button underneath.
			var quantity = new Label {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				InputTransparent = true,
				Margin = new Thickness(0, 0, 4, 10)
			};
			quantity.SetBinding(Label.TextProperty, quantityPath);
			quantity.SetDynamicResource(Label.TextColorProperty, "fontDark");
			// Uses the plus button's path, so the number shows and hides together with that
			// button.
			quantity.SetBinding(VisualElement.IsVisibleProperty, "IsQuantityVisible");
			AbsoluteLayout.SetLayoutBounds(quantity, new Rectangle(0, 18, 60, 60));
			AbsoluteLayout.SetLayoutFlags(quantity, AbsoluteLayoutFlags.XProportional);
			column.Children.Add(quantity);

			return column;
		}

		private static Label CreateFlagLabel(double fontSize) {
			// Callers pass 12 for the small top-row badges and 8 for the 58 by 32 badges.
			return new Label {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = fontSize
			};
		}

		/// <summary>
		/// The bounds are absolute units inside the flags layout. The visibility of each badge
		/// comes only from its bound path.
		/// </summary>
		private static Frame CreateFlag(string visiblePath, Rectangle bounds, bool hasShadow, View content) {
			var frame = new Frame {
				CornerRadius = 3,
				HasShadow = hasShadow,
				Padding = new Thickness(0),
				Content = content
			};
			frame.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
			AbsoluteLayout.SetLayoutBounds(frame, bounds);
			// With no proportional flags, all four bounds values are device units.
			AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.None);
			return frame;
		}

		private static void AddTapCommand(View view, string commandPath) {
			var tap = new TapGestureRecognizer();
			// The path resolves against the binding context, so the command comes from the tile's
			// data.
			tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			view.GestureRecognizers.Add(tap);
		}

		/// <summary>
		/// Loads an embedded resource image by its resource name. It needs no service provider
		/// here.
		/// </summary>
		private static ImageSource ResourceImage(string source) {
			// The non-generic interface returns object, hence the cast.
			return (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = source }).ProvideValue(null);
		}
		
	}
}
