/*
 * Builds the item list for an HTML-tile instruction. Each of the instruction's items is wrapped
 * once, at construction, in an InstructionHtmlItemViewCellModel, and the resulting list is bound
 * through Items. The filtering switch and the row height come from the instruction's parameter,
 * with false and 80 as fallbacks. The search-text and item-tap commands are created here for the
 * view to bind.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using Shared.ViewCells.Customers;
using Syncfusion.ListView.XForms;
using Shared.Resources;
using Shared.ViewCellModels.Instrucitons;

namespace Shared.ViewModels.Instructions
{
    public class InstructionHtmlListViewModel : BaseInstructionViewModel
    {
		/// <summary>
		/// A second reference to the constructor's instruction, assigned first in the constructor;
		/// HtmlItemHeight reads through it.
		/// </summary>
		Instruction Instruction;

		public bool EnableFiltering
		{
			get
			{
				// A missing instruction or parameter turns filtering off rather than throwing.
				if (this.instruction == null)
					return false;
				else if (this.instruction.InstructionParameter == null)
					return false;
				
				return this.instruction.InstructionParameter.EnableFiltering;
			}
		}

		public double HtmlItemHeight
		{
			get
			{
				// Starts at -1 so that a missing parameter and a non-positive height both end at
				// the default of 80; for example, a height of 0 yields 80.
				double height = -1;
				if (Instruction.InstructionParameter != null)
					height = Instruction.InstructionParameter.HtmlItemHeight;
				if (height <= 0)
					height = 80;
				return height;
			}
		}

		public List<InstructionHtmlItemViewCellModel> Items { get; set; }
        public Command SearchTextChangedCommand { get; set; }

        public TapCommand InstructionItemTapped { get; set; }
        
        public InstructionHtmlListViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            this.Instruction = instruction;
            KeepAliveOnDone = keepAliveOnDone;
            this.Items = new List<InstructionHtmlItemViewCellModel>();
            foreach (var item in instruction.Items)
            {
                this.Items.Add(new InstructionHtmlItemViewCellModel(instruction, item));
            }

            SearchTextChangedCommand = new Command(searchTextChangedMethod);
            InstructionItemTapped = new TapCommand(instructionItemTappedMethod);
        }

        void searchTextChangedMethod(object obj)
        {
        }

        void instructionItemTappedMethod(object obj)
        {

        }
    }
}
