/*
 * Code-behind for a number pad that forwards its button clicks to three bindable commands through
 * one static execute helper. The helper checks CanExecute with the same parameter it then passes
 * to Execute. Digit keys share Key_Clicked, so their parameter is the clicked Button's Text, while
 * delete and hide send null.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.Keyboards
{
    /// <summary>
    /// The in-app number pad: a digit key runs KeyPressedCommand with that digit ("0" to "9"), DEL
    /// runs DeleteCommand and HIDE runs DismissedCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericKeyboard : Grid
    {
        public static readonly BindableProperty KeyPressedCommandProperty = BindableProperty.Create("KeyPressedCommand", typeof(ICommand), typeof(NumericKeyboard), null);
        public ICommand KeyPressedCommand
        {
            get { return (ICommand)GetValue(KeyPressedCommandProperty); }
            set { SetValue(KeyPressedCommandProperty, value); }
        }

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create("DeleteCommand", typeof(ICommand), typeof(NumericKeyboard), null);
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        public static readonly BindableProperty DismissedCommandProperty = BindableProperty.Create("DismissedCommand", typeof(ICommand), typeof(NumericKeyboard), null);
        public ICommand DismissedCommand
        {
            get { return (ICommand)GetValue(DismissedCommandProperty); }
            set { SetValue(DismissedCommandProperty, value); }
        }

        public NumericKeyboard()
        {
            InitializeComponent();
        }

        void Key_Clicked(object sender, EventArgs e)
        {
            // The sender is cast to Button, and the command receives that button's text as a
            // string, so a key's caption is also its value.
            execute(KeyPressedCommand, ((Button)sender).Text);
        }

        void Delete_Clicked(object sender, EventArgs e)
        {
            execute(DeleteCommand, null);
        }

        void Dismiss_Clicked(object sender, EventArgs e)
        {
            execute(DismissedCommand, null);
        }

        /// <summary>
        /// Static because it reads nothing from the instance; a null command makes the key do
        /// nothing.
        /// </summary>
        private static void execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
