using System.Windows.Input;
using Xamarin.Forms;

using Shared.General;
using Shared.ViewModels.Base;

namespace Shared.Controls.Pages
{
    /// <summary>
    /// Base of the app's pages. It tells its view model when the page appears and disappears, runs
    /// BackCommand for the hardware back button, keeps a white background unless told otherwise
    /// and covers the first appearance with the wait screen.
    /// </summary>
    public class MOBIContentPage : ContentPage
    {
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create("BackCommand", typeof(ICommand), typeof(MOBIContentPage), null);
        /// <summary>
        /// Run by the hardware back button instead of the plain pop, so the view model decides
        /// what back means. Without it the button pops the page as usual.
        /// </summary>
        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        /// <summary>
        /// True: the page shows white whatever the theme's page style says. Pages with their own
        /// background set it to false.
        /// </summary>
        public bool SetWhiteDefaultColor { get; set; } = true;

        /// <summary>
        /// True: the wait screen covers the page until its first appearance has been laid out.
        /// </summary>
        public bool ShowWaitScreenOnLoad { get; set; } = true;

        private bool firstAppearance = true;

        public MOBIContentPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (SetWhiteDefaultColor)
            {
                BackgroundColor = Color.White;
            }

            bool first = firstAppearance;
            firstAppearance = false;
            if (first && ShowWaitScreenOnLoad)
            {
                // Hidden from the main loop's next turn, after the appearing page has been laid out.
                LoadingPage.Show("loading...");
                Device.BeginInvokeOnMainThread(async () => await LoadingPage.Hide());
            }

            (BindingContext as BaseViewModel)?.ViewAppearing(first);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as BaseViewModel)?.ViewDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (BackCommand == null)
            {
                return base.OnBackButtonPressed();
            }
            if (BackCommand.CanExecute(null))
            {
                BackCommand.Execute(null);
            }
            return true;
        }
    }
}
