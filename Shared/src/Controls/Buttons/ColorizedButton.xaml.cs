/*
 * Code-behind for an image button whose visuals come from the bindable properties below, with
 * Button_Tapped as the only path to Command. The command always receives a null parameter, and a
 * disabled button ignores taps even when the command could run.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// An image button: BackImage drawn in BackColor, with ForeImage and Text over it while
    /// ForegroundVisible. A tap runs Command.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorizedButton : Grid
    {
        public static readonly BindableProperty BackColorProperty = BindableProperty.Create("BackColor", typeof(Color), typeof(ColorizedButton), Color.Transparent);
        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public static readonly BindableProperty BackImageProperty = BindableProperty.Create("BackImage", typeof(ImageSource), typeof(ColorizedButton), null);
        public ImageSource BackImage
        {
            get { return (ImageSource)GetValue(BackImageProperty); }
            set { SetValue(BackImageProperty, value); }
        }

        public static readonly BindableProperty ForeImageProperty = BindableProperty.Create("ForeImage", typeof(ImageSource), typeof(ColorizedButton), null);
        public ImageSource ForeImage
        {
            get { return (ImageSource)GetValue(ForeImageProperty); }
            set { SetValue(ForeImageProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ColorizedButton), "");
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// TileQuantityColumn sets this to false so that only the tinted BackImage shows, with no
        /// image or text over it.
        /// </summary>
        public static readonly BindableProperty ForegroundVisibleProperty = BindableProperty.Create("ForegroundVisible", typeof(bool), typeof(ColorizedButton), true);
        public bool ForegroundVisible
        {
            get { return (bool)GetValue(ForegroundVisibleProperty); }
            set { SetValue(ForegroundVisibleProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(ColorizedButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ColorizedButton()
        {
            // Builds the XAML-defined children, which must exist before any of them is used.
            InitializeComponent();
        }

        void Button_Tapped(object sender, EventArgs e)
        {
            // Returning here keeps a disabled button from running its command even when the tap
            // itself arrives.
            if (!IsEnabled)
            {
                return;
            }
            // CanExecute is asked with the same null that Execute receives, so a command that
            // rejects a null parameter never runs from this button.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }
}
