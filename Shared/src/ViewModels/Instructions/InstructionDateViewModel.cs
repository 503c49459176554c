/*
 * Backs a date-picker instruction. The picked date is held in Value, seeded from the instruction's
 * stored string, or from today when that string is empty. The picker is bounded by the parameter's
 * MinDate and MaxDate. okayMethod writes the date back as a string and saves the header.
 */
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using System;
using Shared.Ordering.Elements;

namespace Shared.ViewModels.Instructions
{
    public class InstructionDateViewModel : BaseInstructionViewModel
    {
        public DateTime Value { get; set; }

        public DateTime MinimumDate
        {
            get
            {
                if (this.instruction.InstructionParameter != null)
                    if (this.instruction.InstructionParameter.MinDate != null)
                        return (DateTime)this.instruction.InstructionParameter.MinDate;
                // With no parameter or no MinDate, the range opens ten years before now;
                // MaximumDate likewise ends ten years after now.
                return DateTime.Now.AddYears(-10);
            }
        }

        public DateTime MaximumDate
        {
            get
            {
                if (this.instruction.InstructionParameter != null)
                    if (this.instruction.InstructionParameter.MaxDate != null)
                        return (DateTime)this.instruction.InstructionParameter.MaxDate;
                return DateTime.Now.AddYears(10);
            }
        }

        public InstructionDateViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            if (string.IsNullOrEmpty(instruction.Value))
            {
                Value = DateTime.Now;
            }
            else
            {
                // Parses with the current culture, matching the Value.ToString() format that
                // okayMethod writes. A stored string that is not a valid date makes DateTime.Parse
                // throw here.
                Value = DateTime.Parse(instruction.Value);
            }
        }

        protected override void okayMethod()
        {
            this.instruction.Value = Value.ToString();
            header.Save(true);
            base.okayMethod();
        }
    }
}
