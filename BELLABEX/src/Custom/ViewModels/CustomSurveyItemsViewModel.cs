/*
 * Backs the item list of an htmllist instruction by wrapping each instruction item in a SurveyItem
 * and toggling that item's abbreviation in the instruction's ValueSet when tapped. After each
 * toggle the instruction's Value is rewritten as a progress summary and the order is saved.
 * Leaving the page passes the instruction to the OnDone callback before normal back navigation.
 */
using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.ViewModels.Base;
using Xamarin.Forms;
using Shared.Delegates;
using static Shared.Delegates.Delegates;

namespace BELLABEX.Custom.ViewModels
{
    public class CustomSurveyItemsViewModel : BaseViewModel
    {
        public OnDoneDelegate OnDone;

        private Order order;
        private Instruction instruction;
        public List<SurveyItem> Items { get; set; } = new List<SurveyItem>();

        public double RowHeight
        {
            get
            {
                return instruction.InstructionParameter.HtmlItemHeight;
            }
        }

        /// <summary>
        /// NoItems and HasItems are always opposites, both derived from the Items count.
        /// </summary>
        public bool NoItems
        {
            get
            {
                return Items.Count == 0;
            }
        }

        public bool HasItems
        {
            get
            {
                return Items.Count > 0;
            }
        }

        public Command ItemTappedCommand { get; set; }

        public CustomSurveyItemsViewModel(INavigation navigation, Order currentOrder, Instruction currentInstruction, OnDoneDelegate onDone)
            : base(navigation)
        {
            order = currentOrder;
            instruction = currentInstruction;
            OnDone = onDone;

            ItemTappedCommand = new Command(obj => itemTappedMethod(obj));

            foreach (var item in currentInstruction.Items)
                Items.Add(new SurveyItem(currentInstruction, item));
        }

        private void itemTappedMethod(object obj)
        {
            var item = obj as SurveyItem;

            // Abbrev serves as the item key: a tap adds it if absent and removes it if present.
            if (instruction.ValueSet.Contains(item.Item.Abbrev))
                instruction.ValueSet.Remove(item.Item.Abbrev);
            else
                instruction.ValueSet.Add(item.Item.Abbrev);

            // The summary counts ValueSet entries against all items, e.g. 2 selected out of 5
            // gives "2 of 5 solved".
            instruction.Value = instruction.ValueSet.Count + " of " + instruction.Items.Count + " solved";
            order.Save(true);
            // Only the tapped item is notified, so only its row updates.
            item.NotifyPropertyChanged();
        }

        public override void BackMethod()
        {
            // The callback is skipped when null and runs before the base navigation.
            OnDone?.Invoke(instruction);

            base.BackMethod();
        }
    }
}
