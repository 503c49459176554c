/*
 * Code-behind for a bar button made of a named icon and label inside this Grid. Arrange builds the
 * two columns and places both children; it runs in the constructor after InitializeComponent,
 * because icon and label exist only from then on, and again whenever IconAlignment changes. A size
 * handler keeps the icon's width equal to the button's height, and Button_Tapped passes
 * CommandParameter to Command unless the button is disabled.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// A bar button of the page's bottom row: an icon beside a text, the icon at the start or the
    /// end (IconAlignment). A tap runs Command with CommandParameter.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationButton : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(NavigationButton), "");
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty BackColorProperty = BindableProperty.Create("BackColor", typeof(Color), typeof(NavigationButton), Color.Transparent);
        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public static readonly BindableProperty ImageIconProperty = BindableProperty.Create("ImageIcon", typeof(ImageSource), typeof(NavigationButton), null);
        public ImageSource ImageIcon
        {
            get { return (ImageSource)GetValue(ImageIconProperty); }
            set { SetValue(ImageIconProperty, value); }
        }

        /// <summary>
        /// Both paddings default to zero on every side, and the text defaults to centered.
        /// </summary>
        public static readonly BindableProperty TextPaddingProperty = BindableProperty.Create("TextPadding", typeof(Thickness), typeof(NavigationButton), default(Thickness));
        public Thickness TextPadding
        {
            get { return (Thickness)GetValue(TextPaddingProperty); }
            set { SetValue(TextPaddingProperty, value); }
        }

        public static readonly BindableProperty ImagePaddingProperty = BindableProperty.Create("ImagePadding", typeof(Thickness), typeof(NavigationButton), default(Thickness));
        public Thickness ImagePadding
        {
            get { return (Thickness)GetValue(ImagePaddingProperty); }
            set { SetValue(ImagePaddingProperty, value); }
        }

        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(NavigationButton), TextAlignment.Center);
        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// The callback fires only when the value really changes, so the default Start layout comes
        /// from the constructor's own call to Arrange; any value other than End, Center included,
        /// lays out as Start.
        /// </summary>
        public static readonly BindableProperty IconAlignmentProperty = BindableProperty.Create("IconAlignment", typeof(TextAlignment), typeof(NavigationButton), TextAlignment.Start,
            propertyChanged: (b, o, n) => ((NavigationButton)b).Arrange());
        public TextAlignment IconAlignment
        {
            get { return (TextAlignment)GetValue(IconAlignmentProperty); }
            set { SetValue(IconAlignmentProperty, value); }
        }

        /// <summary>
        /// The default is written 16.0 because a BindableProperty's default value must have the
        /// property's type, double here, not int.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(NavigationButton), 16.0);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(NavigationButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(NavigationButton), null);
        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public NavigationButton()
        {
            InitializeComponent();
            Arrange();
            // The icon is kept square, as wide as the button is high.
            SizeChanged += (s, e) => icon.WidthRequest = Height;
        }

        /// <summary>
        /// Places the icon and the text side by side, the icon first for Start and last for End.
        /// </summary>
        protected virtual void Arrange()
        {
            // Clearing first makes every call start from no columns, so repeated calls never leave
            // more than two; an override of this virtual method runs from the base constructor,
            // before a derived constructor's body.
            ColumnDefinitions.Clear();
            bool iconLast = IconAlignment == TextAlignment.End;
            // The icon's column is always Auto and the label's always Star: for End the label sits
            // in column 0 and takes all spare width, the icon in column 1.
            ColumnDefinitions.Add(new ColumnDefinition { Width = iconLast ? GridLength.Star : GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = iconLast ? GridLength.Auto : GridLength.Star });
            SetColumn(icon, iconLast ? 1 : 0);
            SetColumn(label, iconLast ? 0 : 1);
        }

        void Button_Tapped(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {
                return;
            }
            // The same CommandParameter goes to CanExecute and Execute, so the check and the run
            // see one value.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
