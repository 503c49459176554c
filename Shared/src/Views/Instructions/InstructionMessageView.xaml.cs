/*
 * Shows a single instruction message as a page without a navigation bar, backed by a view model
 * built from the header, instruction and keep-alive flag, whose back and done callbacks are
 * relayed to delegates that callers set on this view.
 */
#region NAMESPACES

using Shared.Controls.Panels;
using Shared.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Instructions;
using Shared.Views.Instructions.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using static Shared.Delegates.Delegates;

#endregion

namespace Shared.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionMessageView : MOBIContentPage, IInstructionView
    {
        #region CONSTRUCTION

        /// <summary>
        /// Can be assigned after construction, since the relay lambdas read it only when invoked.
        /// </summary>
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }
        public ContentPage Page => this;
        public InstructionMessageView(Header header, Instruction instruction, bool keepAliveOnDone) {

            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);


            InstructionMessageViewModel vm = new InstructionMessageViewModel(Navigation, header, instruction, keepAliveOnDone);
            BindingContext = vm;
            // Lambdas read OnBack and OnDone at call time, so handlers set later still fire, and
            // unset ones are skipped.
            vm.OnBack = () => OnBack?.Invoke();
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
        }
        #endregion
    }
}
