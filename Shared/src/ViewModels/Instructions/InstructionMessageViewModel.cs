/*
 * Shows a message instruction that the user accepts, with a don't-show-again toggle that works
 * only when the instruction allows dismissal. Okay sets the skip flag if the toggle is on, marks
 * the instruction accepted, saves the header and finishes through the base.
 */
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Instructions
{
    public class InstructionMessageViewModel : BaseInstructionViewModel
    {
        public bool AllowDismissal => instruction.InstructionParameter.AllowDismissal;
        public bool DoNotShow { get; set; }

        public Command DoNotShowCommand { get; set; }

        public InstructionMessageViewModel(INavigation navigation, Shared.Ordering.Headers.Base.Header header, Instruction instruction, bool keepAliveOnDone)
            : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;

            if (!instruction.InstructionParameter.AllowDismissal)
            {
                DoNotShow = false;
            }

            DoNotShowCommand = new Command(doNotShowMethod);
        }

        private void doNotShowMethod()
        {
            // The toggle is ignored when dismissal is not allowed, so DoNotShow stays false.
            if (!AllowDismissal) return;
            DoNotShow = !DoNotShow;
            NotifyPropertyChanged(nameof(DoNotShow));
        }

        protected override void okayMethod()
        {

            if (DoNotShow)
            {
                // The flag key is the instruction key with a skip_meta_ prefix; for example, key
                // "terms" gives "skip_meta_terms".
                Data.Flags.Set("skip_meta_" + instruction.Key);
            }

            instruction.Value = "accepted";
            header.Save();

            base.okayMethod();
        }
    }
}
