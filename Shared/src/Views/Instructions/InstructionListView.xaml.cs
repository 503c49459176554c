/*
 * Hosts an InstructionListViewModel for one instruction of a header. It hides the navigation bar,
 * binds the view model and relays the view model's back and done events to OnBack and OnDone,
 * which do nothing until the opener sets them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Instructions;
using Shared.Views.Instructions.Interfaces;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionListView : MOBIContentPage, IInstructionView
    {
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }
        /// <summary>
        /// Returns this page, so code typed against IInstructionView reaches the ContentPage
        /// itself.
        /// </summary>
        public ContentPage Page => this;

        public InstructionListView(Header header, Instruction instruction, bool keepAliveOnDone)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            InstructionListViewModel vm = new InstructionListViewModel(Navigation, header, instruction, keepAliveOnDone);
            BindingContext = vm;
            // Read when the view model calls back, so handlers set by the opener after
            // construction are still used.
            vm.OnBack = () => OnBack?.Invoke();
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
        }
    }
}
