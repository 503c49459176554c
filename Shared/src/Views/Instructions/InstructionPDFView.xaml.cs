/*
 * Builds a view model from the header, instruction and keep-alive flag, binds it to the page, and
 * relays its back and done callbacks to whoever set this page's delegates.
 */
using Shared.Controls.Pages;
using static Shared.Delegates.Delegates;
using Shared.ServiceInterfaces;
using Shared.Ordering.Auxiliary;
using Shared.Views.Instructions.Interfaces;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Instructions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionPDFView : MOBIContentPage, IInstructionView
    {
        #region Properties
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }
        public ContentPage Page => this;
        #endregion Properties

        #region Constructors
        public InstructionPDFView(Header header, Instruction instruction, bool keepAliveOnDone)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Removes the viewer control from the grid on devices reporting an SDK below 21,
            // before the grid is handed to the view model.
            if (DependencyService.Get<IDevice>().SDK < 21)
                gridView.Children.Remove(pdfViewerControl);

            //Instantiate the ViewModel
            InstructionPDFViewModel viewModel = new InstructionPDFViewModel(Navigation, header, instruction, gridView, keepAliveOnDone);
            BindingContext = viewModel;

            //Setup delegates
            viewModel.OnBack = new OnBackDelegate(() => OnBack?.Invoke());
            // The lambdas read OnBack and OnDone when invoked, so handlers assigned after
            // construction still receive calls, and unset ones are skipped.
            viewModel.OnDone = new OnDoneDelegate((object obj) => OnDone?.Invoke(obj));
        }
        #endregion Constructors
    }
}
