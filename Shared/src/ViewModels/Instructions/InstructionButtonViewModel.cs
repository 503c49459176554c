/*
 * Backs an instruction step shown as a single button. Tapping it stamps the instruction's Value
 * with the current local date and time, saves the owning header and shows an alert. The caption
 * and the alert text come from the instruction's parameter when there is one, and fall back to
 * fixed defaults when there is none.
 */
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using Shared.ViewCells.Customers;
using Syncfusion.ListView.XForms;
using Shared.Resources;
using System;
using Shared.ViewCellModels.Instrucitons;

namespace Shared.ViewModels.Instructions
{
    public class InstructionButtonViewModel : BaseInstructionViewModel
    {
        string value = "";
        public string ButtonText
        {
            get
            {
                if (instruction.InstructionParameter != null)
                    return this.instruction.InstructionParameter.ButtonText;
                return "Tap Here";
            }
        }

        public string ButtonMessage
        {
            get
            {
                if (instruction.InstructionParameter != null)
                    return this.instruction.InstructionParameter.ButtonMessage;
                return "Thank you for tapping this button";
            }
        }

        public TapCommand ButtonCommand { get; set; }
        
        public InstructionButtonViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            value = instruction.Value;
            ButtonCommand = new TapCommand(buttonMethod);
        }

        private void buttonMethod()
        {
            // The stamp is the tap time formatted by DateTime.ToString under the current culture,
            // so a later tap overwrites an earlier one.
            instruction.Value = DateTime.Now.ToString();
            // The value is saved on each tap rather than in okayMethod, so the stamp is kept
            // without pressing Okay.
            header.Save(true);
            this.DisplayAlert("Alert", ButtonMessage, "Okay");
        }

        protected override void okayMethod()
        {
            base.okayMethod();
        }
    }
}
