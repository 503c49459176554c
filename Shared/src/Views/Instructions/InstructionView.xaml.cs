/*
 * A full-screen page for one order header's instructions: it builds an InstructionViewModel with
 * this page's navigation and the header, binds it, and passes the view model's completion result
 * on to OnDone.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Instructions;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionView : MOBIContentPage
    {
        /// <summary>
        /// If this is left null, a completion from the view model is dropped without error.
        /// </summary>
        public OnDoneDelegate OnDone { get; set; }

        public InstructionView(Header header)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            InstructionViewModel vm = new InstructionViewModel(Navigation, header);
            // Read when the view model calls back, so a handler set after construction is used.
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
            BindingContext = vm;
        }
    }
}
