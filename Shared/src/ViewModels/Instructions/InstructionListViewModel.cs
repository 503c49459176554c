/*
 * Backs a single-choice list instruction whose answer is an item's Abbrev, stored in the
 * instruction's Value. Search narrows Items by a case-insensitive match on Description against the
 * full instruction list. Tapping an item stores its Abbrev, saves unless BlockSave is set, moves
 * the Selected mark to that item and confirms at once through okayMethod. Items refers to the
 * instruction's own list until a search replaces it with a filtered copy, so Selected flags set
 * here live on the instruction's items.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using System.Linq;
using Shared.ViewCells.Customers;
using Syncfusion.ListView.XForms;
using Shared.Resources;

namespace Shared.ViewModels.Instructions
{
    public class InstructionListViewModel : BaseInstructionViewModel
    {
		public bool EnableFiltering
		{
			get
			{
				if (this.instruction == null)
					return false;
				else if (this.instruction.InstructionParameter == null)
					return false;
				
				return this.instruction.InstructionParameter.EnableFiltering;
			}
		}

		public List<InstructionItem> Items { get; set; }
        public Command SearchTextChangedCommand { get; set; }

        public TapCommand InstructionItemTapped { get; set; }
        
        public InstructionListViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            this.Items = instruction.Items;
            // When Value is empty, any Selected flags already on the items are left as they are.
            if (!string.IsNullOrEmpty(instruction.Value))
            {
                this.Items.ForEach(x => x.Selected = false);
                // The saved Value is matched against each item's Abbrev. Every other item is cleared
                // first, so at most one is marked.
                var match = this.Items.FirstOrDefault(x => x.Abbrev == instruction.Value);
                if (match != null)
                    match.Selected = true;
            }

            SearchTextChangedCommand = new Command(searchTextChangedMethod);
            InstructionItemTapped = new TapCommand(instructionItemTappedMethod);
        }

        void searchTextChangedMethod(object obj)
        {
            // A null parameter leaves Items unchanged.
            if (obj != null)
            {
                string searchText = obj as string;
                // An empty string restores the full list. Otherwise, "ab", for example, keeps
                // every item whose lower-cased Description contains "ab".
                if (searchText == "")
                    Items = instruction.Items;
                else
                    Items = instruction.Items.Where(x => x.Description.ToLower().Contains(searchText.ToLower())).ToList();
                NotifyPropertyChanged("Items");
            }
        }

        void instructionItemTappedMethod(object obj)
        {
            var item = obj as InstructionItem;
            instruction.Value = item.Abbrev;
            if (!instruction.BlockSave)
                header.Save(true);
            // Only the currently shown Items are cleared, and after a search that may be a
            // filtered subset.
            Items.ForEach(x => x.Selected = false);
            item.Selected = true;
            NotifyPropertyChanged("Items");
            // Confirms straight away, so a single tap both answers the instruction and finishes
            // the step.
            okayMethod();
        }
    }
}
