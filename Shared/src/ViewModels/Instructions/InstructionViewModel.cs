/*
 * Lists a header's instructions and handles taps on them. Checkbox and button instructions are
 * changed and saved here. Any other type opens a page from InstructionViewFactory, and the tapped
 * cell is refreshed when that page reports it is done. ShowBackButton, ShowDoneButton and
 * ShowSendButton are virtual, so a subclass such as the survey page can change which buttons
 * appear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

using static Shared.Delegates.Delegates;
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.ViewCellModels.Instrucitons;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers.Base;
using Shared.Controls.Panels;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Instructions
{
    public class InstructionViewModel : BaseViewModel
    {
        /// <summary>
        /// Invoked with null when the user goes back, before the base back navigation runs.
        /// </summary>
        public OnDoneDelegate OnDone;
        protected Header header;
        /// <summary>
        /// The cell tapped last; Instruction_Done refreshes it after the instruction page finishes.
        /// </summary>
        private InstructionViewCellModel viewCell;
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (header.Customers.Count > 0)
                    return header.Customers[0].DisplayName;

                return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return header.ParameterReader.LabelOrderMeta;
            }
        }

        public TapCommand InstructionTappedCommand { get; set; }

        public List<InstructionViewCellModel> Instructions { get; set; } = new List<InstructionViewCellModel>();
        

        public virtual bool ShowBackButton
        {
            get
            {
                return true;
            }
        }
        public virtual bool ShowDoneButton
        {
            get
            {
                return false;
            }
        }

        public virtual bool ShowSendButton
        {
            get
            {
                return false;
            }
        }

        public InstructionViewModel(INavigation navigation, Header header) : base(navigation)
        {
            this.header = header;
            foreach (Instruction instruction in header.Instructions)
            {
                this.Instructions.Add(new InstructionViewCellModel(instruction));
            }

            this.InstructionTappedCommand = new TapCommand(instructionTappedMethod, 1000);
        }

        /// <summary>
        /// Taps are ignored on null input or while the header is locked. Type names are compared
        /// case-insensitively.
        /// </summary>
        private void instructionTappedMethod(object obj)
        {
            if (obj == null)
                return;

            if (header.Locked)
                return;
            viewCell = obj as InstructionViewCellModel;

            Instruction instruction = viewCell.Instruction;

            
            // A checkbox holds "1" when checked. Any other value, including empty, becomes "1" on
            // a tap, and "1" becomes "0". The header is then saved and the cell refreshed; a null
            // property name tells bindings that all of the cell's properties may have changed.
            if (instruction.Type.ToLower() == "checkbox")
            {
                if (instruction.Value == "1")
                {
                    instruction.Value = "0";
                }
                else
                {
                    instruction.Value = "1";
                }

                header.Save(true);
                viewCell.NotifyPropertyChanged(null);
                return;
            }

            // Special HOTFIX to handle "Button Instructions"
            // we need to intervene here and notify and instruct the UI
            // but not send the instruction to a backend to ship to a service worker
            if (instruction.Type.ToLower() == "button")
            {
                // The value becomes the current time as text, recording the press, and then the
                // button's message is shown.
                instruction.Value = DateTime.Now.ToString();
                header.Save(true);

                viewCell.NotifyPropertyChanged(null);
                this.DisplayAlert("Alert", instruction.InstructionParameter.ButtonMessage, "Okay");
                return;
            }

            InstructionViewFactory factory = new InstructionViewFactory();
            Views.Instructions.Interfaces.IInstructionView view = factory.Create(header, instruction, false);
            // When the factory returns no view, the tap does nothing.
            if (view != null)
            {
                view.OnDone = Instruction_Done;
                navigation.PushAsync(view.Page, false);
                return;
            }

        }
        
        private void Instruction_Done(object obj = null)
        {
            if (viewCell != null)
                viewCell.NotifyPropertyChanged(null);
        }

        public override void BackMethod()
        {
            OnDone?.Invoke(null);
            base.BackMethod();
        }

    }
}
