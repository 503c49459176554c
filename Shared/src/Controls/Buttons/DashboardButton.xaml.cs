using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Buttons
{
    /// <summary>
    /// A standard dashboard tile, drawn from its binding context (a dashboard view cell model):
    /// Height, BackColor, the icon Source in ForeColor, Text in TextColor at FontSize, and the
    /// ItemCountString badge while HasItems. A tap runs Command with that model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardButton : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(DashboardButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public DashboardButton()
        {
            InitializeComponent();
        }

        void Button_Tapped(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (Command != null && Command.CanExecute(BindingContext))
            {
                Command.Execute(BindingContext);
            }
        }
    }
}
