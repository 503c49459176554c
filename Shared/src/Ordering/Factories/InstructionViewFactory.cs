/*
 * Maps an instruction's type string to the view that edits it, passing the header, the instruction
 * and the keep-alive flag unchanged to every view. Some names share a view: multivalue and
 * multiitem get the multi-value view, and text and memo get the text view.
 */
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;
using Shared.Views.Instructions;
using Shared.Views.Instructions.Interfaces;

namespace Shared.Ordering.Factories
{
    /// <summary>
    /// Builds the editor page for one instruction, chosen by the instruction's type (compared in
    /// lower case). Types without a page, such as "stripe", give null.
    /// </summary>
    public class InstructionViewFactory
    {
        /// <summary>
        /// keepAliveOnDone defaults to false and is handed through untouched to whichever view is
        /// built.
        /// </summary>
        public IInstructionView Create(Header header, Instruction instruction, bool keepAliveOnDone = false)
        {
            // "CheckBox" selects the check-box view just as "checkbox" does; a null Type throws
            // NullReferenceException before any match.
            switch (instruction.Type.ToLower())
            {
                case "button": return new InstructionButtonView(header, instruction, keepAliveOnDone);
                case "checkbox": return new InstructionCheckBoxView(header, instruction, keepAliveOnDone);
                case "customers": return new InstructionCustomerView(header, instruction, keepAliveOnDone);
                case "date": return new InstructionDateView(header, instruction, keepAliveOnDone);
                case "htmllist": return new InstructionHtmlListView(header, instruction, keepAliveOnDone);
                case "list": return new InstructionListView(header, instruction, keepAliveOnDone);
                case "listtext": return new InstructionListTextView(header, instruction, keepAliveOnDone);
                case "multivalue":
                case "multiitem": return new InstructionMultiValueView(header, instruction, keepAliveOnDone);
                case "text":
                case "memo": return new InstructionTextView(header, instruction, keepAliveOnDone);
                case "viewpdf": return new InstructionPDFView(header, instruction, keepAliveOnDone);
                case "message": return new InstructionMessageView(header, instruction, keepAliveOnDone);
                case "signature": return new InstructionSignatureView(header, instruction, keepAliveOnDone);
                // Unknown types produce no view rather than an error, so every caller must test
                // the result for null.
                default: return null;
            }
        }
    }
}
