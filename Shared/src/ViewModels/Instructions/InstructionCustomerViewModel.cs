/*
 * Lets the user pick several customers from the instruction's items, shown in a Syncfusion list.
 * Each item is wrapped in a CustomerMetaViewCellModel, which starts selected when the item's
 * Abbrev is in the instruction's ValueSet. A tap toggles one row and SelectAll marks every row.
 * Nothing is written back until okayMethod rebuilds ValueSet from the selected rows, puts a count
 * summary into Value and saves the header. Each cell model raises notices for its colour and group
 * text whenever Selected changes, so the rows can regroup and recolour.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Instructions.Base;
using Shared.Commands;
using System.Collections.ObjectModel;
using System.Linq;
using Shared.ViewCells.Customers;
using Syncfusion.ListView.XForms;
using Shared.Resources;
using System.ComponentModel;

namespace Shared.ViewModels.Instructions
{
    public class InstructionCustomerViewModel : BaseInstructionViewModel
    {
        /// <summary>
        /// Any height of zero or below falls back to 80; for example, 0 gives 80 and 120 gives 120.
        /// </summary>
        public double RowHeight
        {
            get
            {
                if (instruction.InstructionParameter.HtmlItemHeight > 0)
                    return instruction.InstructionParameter.HtmlItemHeight;
                return 80;
            }
        }

        DataTemplate customerCellTemplate;
        public DataTemplate CustomerCellTemplate
        {
            get
            {
                // Created lazily on the first read and then reused, so every read returns the same
                // template instance.
                if (customerCellTemplate == null)
                    customerCellTemplate = new DataTemplate(() => new CustomerMetaViewCell());
                return customerCellTemplate;
            }
        }

        public TapCommand CustomerTappedCommand { get; set; }
        public TapCommand SelectAllCommand { get; set; }

        public ObservableCollection<CustomerMetaViewCellModel> Customers { get; set; } = new ObservableCollection<CustomerMetaViewCellModel>();
        
        public InstructionCustomerViewModel(
            INavigation navigation, 
            Header header, 
            Instruction instruction,
            bool keepAliveOnDone) : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            foreach (var item in this.instruction.Items)
            {
                this.Customers.Add(new CustomerMetaViewCellModel(instruction, item));
                // Customers.Last() is the model just added, so the preselection lands on the
                // current item.
                if (instruction.ValueSet != null)
                    if (instruction.ValueSet.Contains(item.Abbrev))
                        this.Customers.Last().Selected = true;
            }

            CustomerTappedCommand = new TapCommand(customerTappedMethod, 0);
            SelectAllCommand = new TapCommand(selectAllMethod);
        }
      
        private void customerTappedMethod(object obj)
        {
            // Expects Syncfusion's ItemTappedEventArgs as the command parameter and reads the
            // tapped cell model from its ItemData.
            var args = obj as Syncfusion.ListView.XForms.ItemTappedEventArgs;
            var data = args.ItemData as CustomerMetaViewCellModel;

            data.Selected = !data.Selected;
        }

        private void selectAllMethod(object obj)
        {
            foreach (var item in Customers)
                item.Selected = true;
        }

        protected override void okayMethod()
        {
            // ValueSet is replaced, not merged, so customers deselected here drop out. The entries
            // are the items' Abbrev values, the same key the constructor matches against.
            instruction.ValueSet = new List<string>();
            foreach(var item in Customers)
                if (item.Selected)
                    instruction.ValueSet.Add(item.Number);

            // Value holds a summary such as "3 Customers" when three rows are selected, or null
            // when none are.
            if (instruction.ValueSet.Count > 0)
                instruction.Value = $"{instruction.ValueSet.Count.ToString()} Customers";
            else
                instruction.Value = null;

            header.Save(true);

            base.okayMethod();
        }
    }

    /// <summary>
    /// Wraps one instruction item as a bindable customer row; Number and HtmlTileDisplay pass
    /// through the item's Abbrev and Description.
    /// </summary>
    public class CustomerMetaViewCellModel : INotifyPropertyChanged
    {
        bool selected = false;
        public bool Selected 
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
                // Raises notices for every property derived from Selected so that the bound
                // colours and grouping refresh together. The notices fire even when the value did
                // not change.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Backcolor)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IconColor)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GroupOrderText)));
            }
        }
       
        Instruction instruction;
        InstructionItem item;
        public string Number => item.Abbrev;
        public bool Active { get; set; }

        /// <summary>
        /// The group a row belongs to switches with its selection state.
        /// </summary>
        public string GroupOrderText
        {
            get 
            {
                if (this.Selected)
                    return "Selected Customers";
                else
                    return "Available Customers";
            }
        }
        
        public string HtmlTileDisplay => this.item.Description;
        /// <summary>
        /// Selected takes precedence over Active. A row that is both uses SelectedBackcolor, an
        /// Active-only row uses ActiveBackcolor, and a row that is neither uses DefaultBackcolor.
        /// If the chosen hex string is null or empty, the row is light gray.
        /// </summary>
        public Color Backcolor
        {
            get
            {
                string clr = "";

                if (this.Active)
                    clr = instruction.InstructionParameter.ActiveBackcolor;

                if (this.Selected)
                    clr = instruction.InstructionParameter.SelectedBackcolor;

                if (!Active && !Selected)
                    clr = instruction.InstructionParameter.DefaultBackcolor;

                if (!string.IsNullOrEmpty(clr))
                    return Color.FromHex(clr);
                return Color.LightGray;
            }
        }

        public Color IconColor
        {
            get 
            {
                if (Selected)
                    return ResourceContainer.Get<Color>("colorBackgroundLight");
                else
                    return Color.DimGray;
            }
        }

        public double HtmlFontSize => this.instruction.InstructionParameter.HtmlFontSize;
       
        public event PropertyChangedEventHandler PropertyChanged;

        public CustomerMetaViewCellModel(Instruction instruction, InstructionItem item)
        {
            this.instruction = instruction;
            this.item = item;
        }
    }
}
