/*
 * Builds the page header from bindable properties and, on a menu tap, assembles a popup from
 * MenuOptions and pushes it through the Rg.Plugins.Popup navigation service. The popup is rebuilt
 * from the collection on each opening, so lines added or removed since then show the next time it
 * opens. A line's tap first pops the popup, then passes a key to SlideoutCommand. The header label
 * and the lines take their colours from dynamic resources, so they follow the current theme.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Panels
{
    /// <summary>
    /// The page header: two lines of title, the offline mark and, when SettingsEnabled, the menu
    /// button. Its colours and offline text come from the page's view model (HeaderBackColor,
    /// HeaderFontColor, HeaderForeColor, HeaderOfflineText, OfflineHeaderFontColor). The menu
    /// slides out over the page as a popup listing MenuOptions under HamburgerHeader.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderPanel : Grid
    {
        /// <summary>
        /// Defaults to false, so the menu button does nothing until a page turns it on; Menu_Tapped
        /// checks it again on every tap.
        /// </summary>
        public static readonly BindableProperty SettingsEnabledProperty = BindableProperty.Create("SettingsEnabled", typeof(bool), typeof(HeaderPanel), false);
        public bool SettingsEnabled
        {
            get { return (bool)GetValue(SettingsEnabledProperty); }
            set { SetValue(SettingsEnabledProperty, value); }
        }

        public static readonly BindableProperty TopLineProperty = BindableProperty.Create("TopLine", typeof(string), typeof(HeaderPanel), "");
        public string TopLine
        {
            get { return (string)GetValue(TopLineProperty); }
            set { SetValue(TopLineProperty, value); }
        }

        public static readonly BindableProperty BottomLineProperty = BindableProperty.Create("BottomLine", typeof(string), typeof(HeaderPanel), "");
        public string BottomLine
        {
            get { return (string)GetValue(BottomLineProperty); }
            set { SetValue(BottomLineProperty, value); }
        }

        /// <summary>
        /// Used as the popup's header label when the page binds no other text.
        /// </summary>
        public static readonly BindableProperty HamburgerHeaderProperty = BindableProperty.Create("HamburgerHeader", typeof(string), typeof(HeaderPanel), "OPTIONS");
        public string HamburgerHeader
        {
            get { return (string)GetValue(HamburgerHeaderProperty); }
            set { SetValue(HamburgerHeaderProperty, value); }
        }

        /// <summary>
        /// While this is null a tap opens nothing; an empty collection still opens a popup with
        /// only the header.
        /// </summary>
        public static readonly BindableProperty MenuOptionsProperty = BindableProperty.Create("MenuOptions", typeof(ObservableCollection<HamburgerMenuItem>), typeof(HeaderPanel), null);
        public ObservableCollection<HamburgerMenuItem> MenuOptions
        {
            get { return (ObservableCollection<HamburgerMenuItem>)GetValue(MenuOptionsProperty); }
            set { SetValue(MenuOptionsProperty, value); }
        }

        /// <summary>
        /// Runs with the key of the menu line tapped, or its Text where it has none.
        /// </summary>
        public static readonly BindableProperty SlideoutCommandProperty = BindableProperty.Create("SlideoutCommand", typeof(ICommand), typeof(HeaderPanel), null);
        public ICommand SlideoutCommand
        {
            get { return (ICommand)GetValue(SlideoutCommandProperty); }
            set { SetValue(SlideoutCommandProperty, value); }
        }

        public HeaderPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns before building anything when the menu is disabled or has no options, so no
        /// popup is pushed.
        /// </summary>
        private async void Menu_Tapped(object sender, EventArgs e)
        {
            if (!SettingsEnabled || MenuOptions == null)
            {
                return;
            }

            // Black at 0.4 alpha dims the page underneath while the panel is open.
            var popup = new PopupPage { BackgroundColor = Color.FromRgba(0, 0, 0, 0.4) };

            var lines = new StackLayout { Spacing = 0 };
            var header = new Label
            {
                Text = HamburgerHeader,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 50,
                Padding = new Thickness(12, 0),
                VerticalTextAlignment = TextAlignment.Center
            };
            header.SetDynamicResource(Label.TextColorProperty, "fontLight");
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "colorBackgroundDark");
            lines.Children.Add(header);
            // Lines are built from the collection as it stands at the tap; a change made while the
            // menu is open does not reach the open panel.
            foreach (var item in MenuOptions)
            {
                lines.Children.Add(createLine(item));
            }

            // A tap beside the panel closes the menu without an action.
            var outside = new BoxView { Color = Color.Transparent };
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += async (s, a) => await PopupNavigation.Instance.PopAsync(false);
            outside.GestureRecognizers.Add(closeTap);

            // Both children sit in the grid's single cell: the transparent box fills the popup and
            // the 260-wide panel is drawn over it at the right edge, so taps on the panel reach
            // its lines and taps anywhere else reach the close gesture.
            popup.Content = new Grid
            {
                Children =
                {
                    outside,
                    new ScrollView
                    {
                        Content = lines,
                        BackgroundColor = Color.White,
                        WidthRequest = 260,
                        HorizontalOptions = LayoutOptions.End
                    }
                }
            };

            // Passing false pushes the popup without an animation, matching the unanimated pops
            // that close it.
            await PopupNavigation.Instance.PushAsync(popup, false);
        }

        /// <summary>
        /// Returns a spacer or a 44-high line. Only text lines get a tap gesture, so a gap does
        /// nothing when touched.
        /// </summary>
        private View createLine(HamburgerMenuItem item)
        {
            if (string.IsNullOrEmpty(item.Text))
            {
                return new BoxView { HeightRequest = 12, Color = Color.Transparent };
            }

            // The star column gives the text all remaining width; the fixed 24-wide column keeps
            // the mark aligned on every line.
            var line = new Grid
            {
                HeightRequest = 44,
                Padding = new Thickness(12, 0),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = 24 } }
            };
            var text = new Label { Text = item.Text, FontSize = 14, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
            text.SetDynamicResource(Label.TextColorProperty, "fontDark");
            line.Children.Add(text);

            // The same marks the order screen uses: an alert outranks a warning.
            if (item.Alert || item.Warning)
            {
                string mark = item.Alert ? "circle_alert.png" : "circle_warning.png";
                var image = new Image { Source = ImageSource.FromResource("Shared.Resources.Images." + mark, typeof(HeaderPanel).Assembly), HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
                // Places the mark in column 1, row 0, beside the text.
                line.Children.Add(image, 1, 0);
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, a) =>
            {
                // The menu closes before the action runs, as the action may open another page.
                await PopupNavigation.Instance.PopAsync(false);
                // A line's key goes on where it has one; an image file name there is its icon, not a key.
                string key = string.IsNullOrEmpty(item.Icon) || item.Icon.EndsWith(".png") ? item.Text : item.Icon;
                // Read when the line is tapped, not when the menu was built, so the command bound
                // at that moment runs. For example, Text "Help" with Icon "instructions" sends
                // "instructions", while Icon "vhome_icon.png" sends "Help".
                var command = SlideoutCommand;
                // When the command is missing or refuses the key, the menu is already closed and
                // nothing else happens.
                if (command != null && command.CanExecute(key))
                {
                    command.Execute(key);
                }
            };
            line.GestureRecognizers.Add(tap);
            return line;
        }
    }
}
