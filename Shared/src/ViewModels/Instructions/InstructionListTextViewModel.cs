/*
 * Backs an instruction that shows editable text next to a list of suggestions. Tapping a
 * suggestion copies its Description into InstructionText, and okayMethod stores that text as the
 * instruction's Value. The text starts from the saved Value, or otherwise from the parameter's
 * Value.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;

namespace Shared.ViewModels.Instructions
{
    public class InstructionListTextViewModel : BaseInstructionViewModel
    {
        public string InstructionText { get; set; }
        public List<InstructionItem> Items { get; set; }
        public TapCommand InstructionItemTapped { get; set; }
        
        public InstructionListTextViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            this.Items = instruction.Items;

            // A non-empty saved Value wins over the parameter default; with neither,
            // InstructionText stays null.
            if (!string.IsNullOrEmpty(instruction.Value))
                this.InstructionText = instruction.Value; 
            else if(instruction.InstructionParameter != null)
                this.InstructionText = instruction.InstructionParameter.Value;

            InstructionItemTapped = new TapCommand(instructionItemTappedMethod);
        }

        private void instructionItemTappedMethod(object obj)
        {
            // The tap parameter must be an InstructionItem; its Description replaces whatever text
            // was there.
            var instructionItem = obj as InstructionItem;
            InstructionText = instructionItem.Description;
            NotifyPropertyChanged(nameof(InstructionText));
        }

        protected override void okayMethod()
        {
            instruction.Value = InstructionText;
            // When BlockSave is set, Value is updated in memory but the header is not saved.
            if (!instruction.BlockSave)
                header.Save(true);
            base.okayMethod();
        }
    }
}
