/*
 * Base for pages that show one instruction of a header. It supplies the header titles, the
 * continue button text and the description, and wires the Back and Okay commands. Subclasses
 * override okayMethod to store the instruction's value and save the header, then call this base.
 * The base pops the page unless KeepAliveOnDone is set, then raises OnDone with the instruction.
 */
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Base;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Instructions.Base
{
    public class BaseInstructionViewModel : Shared.ViewModels.Base.BaseViewModel
    {
        /// <summary>
        /// When true, okayMethod raises OnDone without popping the page.
        /// </summary>
        public bool KeepAliveOnDone;
        protected Header header;
        protected Instruction instruction;

        public OnBackDelegate OnBack { get; set; }
        public OnDoneDelegate OnDone { get; set; }

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                // With no customers the title falls back to the base view model's string.
                if (header.Customers.Count > 0)
                {
                    return header.Customers[0].DisplayName;
                }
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

        public string CompleteButtonText
        {
            get
            {
                // A null instruction, a null parameter or an empty OkayText all give the default
                // label.
                if (this.instruction != null && this.instruction.InstructionParameter != null &&
                    !string.IsNullOrEmpty(this.instruction.InstructionParameter.OkayText))
                {
                    return this.instruction.InstructionParameter.OkayText;
                }

                return "CONTINUE";
            }
        }

        public virtual string Description
        {
            get
            {
                return instruction.Description;
            }
        }

        public TapCommand BackCommand { get; set; }
        public TapCommand OkayCommand { get; set; }

        public BaseInstructionViewModel(Header header, Instruction instruction, INavigation navigation)
            : base(navigation)
        {
            this.header = header;
            this.instruction = instruction;

            this.BackCommand = new TapCommand(backMethod);
            this.OkayCommand = new TapCommand(okayMethod);
        }

        protected virtual void backMethod()
        {
            // The page pop is started but not awaited before OnBack runs.
            this.navigation.PopAsync(false);
            OnBack?.Invoke();
        }
        protected virtual void okayMethod()
        {
            if (!KeepAliveOnDone)
            {
                this.navigation.PopAsync(false);
            }
            OnDone?.Invoke(instruction);
        }
    }
}
