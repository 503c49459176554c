/*
 * Captures a signature for an instruction. Okay ignores a blank pad; otherwise it reads the pad as
 * a PNG, stores it Base64-encoded as the instruction's value, saves the header and finishes
 * through the base.
 */
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using SignaturePad.Forms;
using System;
using Xamarin.Forms;

namespace Shared.ViewModels.Instructions
{
    public class InstructionSignatureViewModel : BaseInstructionViewModel
    {
        private SignaturePadView signaturePad;

        public InstructionSignatureViewModel(INavigation navigation, Shared.Ordering.Headers.Base.Header header, Instruction instruction, SignaturePadView signaturePad, bool keepAliveOnDone)
           : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;

            this.signaturePad = signaturePad;
        }

        protected override async void okayMethod()
        {
            if (signaturePad.IsBlank) return;

            var image_stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png);
            // The buffer is sized to the whole stream so the PNG lands in one array before
            // encoding.
            var buffer = new byte[image_stream.Length];

            image_stream.Read(buffer, 0, buffer.Length);

            instruction.Value = Convert.ToBase64String(buffer);
            header.Save();

            base.okayMethod();
        }
    }
}
