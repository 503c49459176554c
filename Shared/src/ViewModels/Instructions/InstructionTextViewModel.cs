/*
 * Edits a free-text instruction whose parameter Type chooses the formatting and the keyboard.
 * Every assignment to InstructionText goes through the entry formatter for that type. The starting
 * text is the saved value, or else the parameter's default. Okay stores the current text, saves
 * the header and finishes through the base.
 */
using Shared.Helpers.Entry;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using System;
using Xamarin.Forms;

namespace Shared.ViewModels.Instructions
{
    public class InstructionTextViewModel : BaseInstructionViewModel
    {
        public string InstructionText
        {
            get { return instructionText; }
            set
            {

                // Formatting runs in the setter, so typed input and the constructor's starting
                // values are both formatted.
                string formattedValue = EntryFormatters.FormatAs(value, instruction.InstructionParameter.Type.ToLower());
                instructionText = formattedValue;

                NotifyPropertyChanged(nameof(InstructionText));
            }
        }

        public Xamarin.Forms.Keyboard KeyboardType
        {
            get
            {
                // "numeric" and "price", in any letter case, use the numeric keyboard.
                if (instruction.InstructionParameter.Type.ToLower() == "numeric" || instruction.InstructionParameter.Type.ToLower() == "price") return Keyboard.Numeric;

                return Keyboard.Default;
            }
        }

        public int MaximumLength
        {
            get
            {
                if (instruction.InstructionParameter != null)
                {
                    if (instruction.InstructionParameter.MaxLength > 0)
                    {
                        return instruction.InstructionParameter.MaxLength;
                    }
                }
                // A missing parameter or a MaxLength of zero or less gives int.MaxValue, which is
                // effectively no limit.
                return int.MaxValue;
            }
        }

        private string instructionText = "";

        public InstructionTextViewModel(INavigation navigation, Shared.Ordering.Headers.Base.Header header, Instruction instruction, bool keepAliveOnDone)
            : base(header, instruction, navigation)
        {

            KeepAliveOnDone = keepAliveOnDone;

            // A saved value takes priority. If it is empty, or formats to an empty string, the
            // parameter's default value is used instead.
            if (!string.IsNullOrEmpty(instruction.Value))
            {
                this.InstructionText = instruction.Value ?? "";
            }
            if (string.IsNullOrEmpty(this.InstructionText))
            {
                this.InstructionText = instruction.InstructionParameter.Value;
            }
        }

        protected override void backMethod()
        {
            base.backMethod();
        }

        protected override void okayMethod()
        {
            instruction.Value = InstructionText;
            header.Save();

            base.okayMethod();
        }
    }
}
