using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Shared.Controls.Buttons;
using Shared.Ordering.Headers;
using Shared.Setup.Config;

namespace Shared.Controls.Views
{
	/// <summary>
	/// The built-in camera scanner laid over a page. It leaves the page's top rows (the header,
	/// TopBufferHeight, and the search bar, MiddleBufferHeight) free and shows the camera window
	/// under them, as high as the order's ScanConfiguration says. The camera itself belongs to the
	/// platform: it hands each code read, while ScannerEnabled and not Paused, to
	/// ValueScannedCommand as a CameraScan.ScanResult. The close button runs CloseCameraCommand.
	/// </summary>
	public class CameraScanner : Grid, IDisposable
	{
		public static readonly BindableProperty MiddleBufferHeightProperty = BindableProperty.Create("MiddleBufferHeight", typeof(double), typeof(CameraScanner), 0.0,
			propertyChanged: (b, o, n) => ((CameraScanner)b).RowDefinitions[1].Height = (double)n);
		public double MiddleBufferHeight
		{
			get { return (double)GetValue(MiddleBufferHeightProperty); }
			set { SetValue(MiddleBufferHeightProperty, value); }
		}

		public static readonly BindableProperty ScannerEnabledProperty = BindableProperty.Create("ScannerEnabled", typeof(bool), typeof(CameraScanner), false,
			propertyChanged: (b, o, n) => ((CameraScanner)b).showState());
		public bool ScannerEnabled
		{
			get { return (bool)GetValue(ScannerEnabledProperty); }
			set { SetValue(ScannerEnabledProperty, value); }
		}

		public static readonly BindableProperty PausedProperty = BindableProperty.Create("Paused", typeof(bool), typeof(CameraScanner), false,
			propertyChanged: (b, o, n) => ((CameraScanner)b).showState());
		public bool Paused
		{
			get { return (bool)GetValue(PausedProperty); }
			set { SetValue(PausedProperty, value); }
		}

		public static readonly BindableProperty ValueScannedCommandProperty = BindableProperty.Create("ValueScannedCommand", typeof(ICommand), typeof(CameraScanner), null);
		public ICommand ValueScannedCommand
		{
			get { return (ICommand)GetValue(ValueScannedCommandProperty); }
			set { SetValue(ValueScannedCommandProperty, value); }
		}

		public static readonly BindableProperty InactiveCommandProperty = BindableProperty.Create("InactiveCommand", typeof(ICommand), typeof(CameraScanner), null);
		public ICommand InactiveCommand
		{
			get { return (ICommand)GetValue(InactiveCommandProperty); }
			set { SetValue(InactiveCommandProperty, value); }
		}

		public static readonly BindableProperty CloseCameraCommandProperty = BindableProperty.Create("CloseCameraCommand", typeof(ICommand), typeof(CameraScanner), null);
		public ICommand CloseCameraCommand
		{
			get { return (ICommand)GetValue(CloseCameraCommandProperty); }
			set { SetValue(CloseCameraCommandProperty, value); }
		}

		public double TopBufferHeight
		{
			get { return RowDefinitions[0].Height.Value; }
			set { RowDefinitions[0].Height = value; }
		}

		private readonly BoxView shade;
		private bool stopped;

		public CameraScanner(Order order)
		{
			// Only the camera window takes touches; the page shows through around it.
			InputTransparent = true;
			CascadeInputTransparent = false;
			RowSpacing = 0;

			ScanConfiguration configuration = ScanConfiguration.Get(order);
			bool sized = configuration.ScannerWindowHeight > 0;
			RowDefinitions.Add(new RowDefinition { Height = 0 });
			RowDefinitions.Add(new RowDefinition { Height = 0 });
			RowDefinitions.Add(new RowDefinition { Height = sized ? new GridLength(configuration.ScannerWindowHeight) : GridLength.Star });
			RowDefinitions.Add(new RowDefinition { Height = sized ? GridLength.Star : new GridLength(0) });

			var window = new Grid { BackgroundColor = Color.Black };
			shade = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.6), InputTransparent = true };
			window.Children.Add(shade);

			var close = new CircleButton
			{
				ForeImage = ImageSource.FromResource("Shared.Resources.Images.circle_cancel.png", typeof(CameraScanner).GetTypeInfo().Assembly),
				WidthRequest = 40,
				HeightRequest = 40,
				Margin = new Thickness(6),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start
			};
			close.SetBinding(ColorizedButton.CommandProperty, new Binding("CloseCameraCommand", source: this));
			window.Children.Add(close);

			Children.Add(window, 0, 2);
			showState();
		}

		/// <summary>
		/// The window is shaded while the scanner is off, paused or stopped.
		/// </summary>
		private void showState()
		{
			if (shade != null)
			{
				shade.IsVisible = stopped || !ScannerEnabled || Paused;
			}
		}

		/// <summary>
		/// Stops the camera for good; the page then removes and disposes the scanner.
		/// </summary>
		public Task Stop()
		{
			stopped = true;
			showState();
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			Children.Clear();
		}
	}
}
