/*
 * Builds a fixed-size quantity column in code: a caption on top, a plus button with the quantity
 * number laid over it and a minus button under it, each bound to this control's own properties
 * with source: this. The layout's own tap recognizer instead binds to TapPassthroughBlocker on the
 * inherited binding context. Where children overlap, the order in which they are added decides
 * which one receives a tap.
 */
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

using Shared.Controls.Buttons;

namespace Shared.Controls.ItemTiles
{
	/// <summary>
	/// One quantity column of the par tiles, laid out as MultipleQtyTile's columns: a caption, the
	/// plus button with the quantity on it (drawn in Backcolor) and the minus button below it.
	/// Its 60-unit buttons sit at the column's left edge; taps elsewhere in the column run the
	/// item's TapPassthroughBlocker instead of reaching the tile.
	/// </summary>
	public class TileQuantityColumn : AbsoluteLayout
	{
		public static readonly BindableProperty LabelProperty = BindableProperty.Create("Label", typeof(string), typeof(TileQuantityColumn), "");
		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public static readonly BindableProperty QuantityProperty = BindableProperty.Create("Quantity", typeof(string), typeof(TileQuantityColumn), "");
		public string Quantity
		{
			get { return (string)GetValue(QuantityProperty); }
			set { SetValue(QuantityProperty, value); }
		}

		public static readonly BindableProperty BackcolorProperty = BindableProperty.Create("Backcolor", typeof(Color), typeof(TileQuantityColumn), Color.White);
		public Color Backcolor
		{
			get { return (Color)GetValue(BackcolorProperty); }
			set { SetValue(BackcolorProperty, value); }
		}

		public static readonly BindableProperty QuantityVisibleProperty = BindableProperty.Create("QuantityVisible", typeof(bool), typeof(TileQuantityColumn), true);
		public bool QuantityVisible
		{
			get { return (bool)GetValue(QuantityVisibleProperty); }
			set { SetValue(QuantityVisibleProperty, value); }
		}

		public static readonly BindableProperty ShowMinusButtonProperty = BindableProperty.Create("ShowMinusButton", typeof(bool), typeof(TileQuantityColumn), false);
		public bool ShowMinusButton
		{
			get { return (bool)GetValue(ShowMinusButtonProperty); }
			set { SetValue(ShowMinusButtonProperty, value); }
		}

		public static readonly BindableProperty PlusCommandProperty = BindableProperty.Create("PlusCommand", typeof(ICommand), typeof(TileQuantityColumn), null);
		public ICommand PlusCommand
		{
			get { return (ICommand)GetValue(PlusCommandProperty); }
			set { SetValue(PlusCommandProperty, value); }
		}

		public static readonly BindableProperty MinusCommandProperty = BindableProperty.Create("MinusCommand", typeof(ICommand), typeof(TileQuantityColumn), null);
		public ICommand MinusCommand
		{
			get { return (ICommand)GetValue(MinusCommandProperty); }
			set { SetValue(MinusCommandProperty, value); }
		}

		public TileQuantityColumn()
		{
			BackgroundColor = Color.Transparent;
			var blocker = new TapGestureRecognizer();
			// This path resolves against the column's binding context, unlike every other binding
			// here, which names this control as its source; if the context has no such property
			// the recognizer gets no command.
			blocker.SetBinding(TapGestureRecognizer.CommandProperty, "TapPassthroughBlocker");
			GestureRecognizers.Add(blocker);

			var caption = new Xamarin.Forms.Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 10,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			caption.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("Label", source: this));
			// A dynamic resource, so the caption colour follows fontDark if that resource is
			// replaced while the app runs.
			caption.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "fontDark");
			// The caption is 56 wide because each button is 60 wide with a right margin of 4, so
			// the caption lines up with the button faces.
			Children.Add(caption, new Rectangle(0, 0, 56, 18));

			// The plus button (y 18 to 78) is added after the minus button (y 61 to 121), so it wins
			// taps where they overlap.
			var minus = new ColorizedButton { ForegroundVisible = false, Margin = new Thickness(0, 0, 4, 0) };
			// Images load as embedded resources from this control's assembly. The minus button is
			// hidden by default, since ShowMinusButton defaults to false, and takes the shared
			// colorBackgroundLight colour rather than Backcolor.
			minus.BackImage = ImageSource.FromResource("Shared.Resources.Images.tile_qty_minus.png", typeof(TileQuantityColumn).GetTypeInfo().Assembly);
			minus.SetDynamicResource(ColorizedButton.BackColorProperty, "colorBackgroundLight");
			minus.SetBinding(ColorizedButton.CommandProperty, new Binding("MinusCommand", source: this));
			minus.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMinusButton", source: this));
			// The minus button spans y 61 to 121 and the plus button y 18 to 78, so the two share
			// the 17 units from 61 to 78.
			Children.Add(minus, new Rectangle(0, 61, 60, 60));

			var plus = new ColorizedButton { ForegroundVisible = false, Margin = new Thickness(0, 0, 4, 0) };
			plus.BackImage = ImageSource.FromResource("Shared.Resources.Images.tile_qty_plus.png", typeof(TileQuantityColumn).GetTypeInfo().Assembly);
			plus.SetBinding(ColorizedButton.BackColorProperty, new Binding("Backcolor", source: this));
			plus.SetBinding(ColorizedButton.CommandProperty, new Binding("PlusCommand", source: this));
			// Plus button and number share QuantityVisible, so hiding the quantity also removes
			// the plus button and leaves only the caption and any minus button.
			plus.SetBinding(VisualElement.IsVisibleProperty, new Binding("QuantityVisible", source: this));
			Children.Add(plus, new Rectangle(0, 18, 60, 60));

			// Input-transparent, so a tap on the number reaches the plus button under it.
			var quantity = new Xamarin.Forms.Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				InputTransparent = true,
				Margin = new Thickness(0, 0, 4, 10)
			};
			quantity.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("Quantity", source: this));
			quantity.SetBinding(VisualElement.IsVisibleProperty, new Binding("QuantityVisible", source: this));
			quantity.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "fontDark");
			// Same rectangle as the plus button and added last, so it draws on top; the bottom
			// margin of 10 shifts the number's centre 5 units up.
			Children.Add(quantity, new Rectangle(0, 18, 60, 60));
		}
	}
}
