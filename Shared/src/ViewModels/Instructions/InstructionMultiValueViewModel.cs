/*
 * Edits an instruction that holds a list of strings. The constructor loads the instruction's
 * ValueSet into row models, and gives each row a delete command that removes it. Add puts the
 * typed text at the top and clears the entry. Okay writes the rows back into ValueSet in display
 * order, sets Value to the first one, saves the header and finishes through the base.
 */
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Shared.ViewModels.Instructions
{
    public class InstructionMultiValueViewModel : BaseInstructionViewModel
    {
        public string InstructionText { get; set; }

        public TapCommand InstructionItemTapped { get; set; }

        public TapCommand AddCommand { get; set; }

        public TapCommand DeleteRowCommand { get; set; }

        public ObservableCollection<InstructionMultiItemViewModel> Values { get; set; } = new();

        public InstructionMultiValueViewModel(INavigation navigation, Shared.Ordering.Headers.Base.Header header, Instruction instruction, bool keepAliveOnDone)
            : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;

            foreach (string value in instruction.ValueSet)
            {
                Values.Add(new InstructionMultiItemViewModel(value));
                // Each row carries its own delete command, which receives the row as its
                // parameter.
                Values.Last().DeleteRowCommand = new TapCommand(deleteRowMethod);
            }
            InstructionText = "";
            AddCommand = new TapCommand(addMethod);
        }

        private void addMethod(object obj)
        {
            string s_value = InstructionText;

            // Empty input adds nothing; duplicate values are allowed.
            if (string.IsNullOrEmpty(s_value)) return;

            var c_value = new InstructionMultiItemViewModel(s_value);
            c_value.DeleteRowCommand = new TapCommand(deleteRowMethod);

            // New values go to index 0. The newest entry is therefore shown first and becomes
            // Value on Okay.
            Values.Insert(0, c_value);

            InstructionText = "";
            NotifyPropertyChanged(nameof(InstructionText));
            NotifyPropertyChanged(nameof(Values));
        }

        private void deleteRowMethod(object obj)
        {
            if (obj == null) return;
            Values.Remove(obj as InstructionMultiItemViewModel);
            NotifyPropertyChanged(nameof(Values));
        }

        private void instructionItemTappedMethod(object obj)
        {
        }

        protected override void okayMethod()
        {
            instruction.ValueSet.Clear();

            foreach (var value in Values)
            {
                instruction.ValueSet.Add(value.Text);
            }

            // With no rows, ValueSet is left empty and Value keeps its previous content.
            if (instruction.ValueSet.Count > 0)
            {
                instruction.Value = instruction.ValueSet.FirstOrDefault();
            }

            header.Save();
            base.okayMethod();
        }

        /// <summary>
        /// One row of the list. Its text is fixed at creation, and its delete command is set by the
        /// parent view model.
        /// </summary>
        public class InstructionMultiItemViewModel
        {
            public string Text { get; private set; }

            public TapCommand DeleteRowCommand { get; set; }

            public InstructionMultiItemViewModel(string text)
            {
                Text = text;
            }
        }
    }
}
