/*
 * Backs a checkbox instruction whose state is kept as the string "1" for checked and anything else
 * for unchecked. Toggling changes only a local copy and raises change notices for both the
 * IsChecked and IsUnchecked bindings. The instruction itself is written, and the header saved,
 * only when okayMethod runs.
 */
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using Shared.ViewCells.Customers;
using Syncfusion.ListView.XForms;
using Shared.Resources;

namespace Shared.ViewModels.Instructions
{
    public class InstructionCheckBoxViewModel : BaseInstructionViewModel
    {
        string value = "";
        public bool IsChecked
        {
            get
            {
                // Null, empty and "0" all read as unchecked; only an exact "1" is checked.
                if (this.value == "1")
                    return true;
                return false;
            }
        }

        public bool IsUnchecked
        {
            get
            {
                if (value == "1")
                    return false;
                return true;
            }
        }

        public TapCommand ToggleCommand { get; set; }
        
        public InstructionCheckBoxViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            this.value = instruction.Value;
            this.ToggleCommand = new TapCommand(toggleMethod);
        }

        private void toggleMethod()
        {
            // Any value other than "1", including null from an unset instruction, toggles to "1".
            if (value == "1")
                value = "0";
            else
                value = "1";

            NotifyPropertyChanged("IsChecked");
            NotifyPropertyChanged("IsUnchecked");
        }

        protected override void okayMethod()
        {
            instruction.Value = value;
            header.Save(true);
            base.okayMethod();
        }
    }
}
