using System.Collections.ObjectModel;
using System.Linq;

using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ViewModels.Base;

using Xamarin.Forms;

namespace BELLABEX.Custom.ViewModels
{
    /// <summary>
    /// Mileage log of one order: one row per item, plus an empty row at the end for the next
    /// entry while the order can be edited. A new row's item joins the order once a value is
    /// entered.
    /// </summary>
    public class CustomMileageReportViewModel : BaseViewModel
    {
        private Order order;

        public ObservableCollection<MileageEntryViewCellModel> Entries { get; } = new ObservableCollection<MileageEntryViewCellModel>();

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                // The first customer's name, or the base header text when there is none.
                if (order.Customers.Count > 0)
                    return order.Customers[0].DisplayName;
                return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString => "MILEAGE REPORT";

        /// <summary>
        /// Sum of the rows' distances; rows missing a reading count as 0.
        /// </summary>
        public string TotalMileage => Entries.Sum(x => x.TotalMileageValue).ToString();

        public bool IsEditable => !order.Temporary;

        public TapCommand AddCommand { get; set; }

        public CustomMileageReportViewModel(INavigation navigation, Order order) : base(navigation)
        {
            this.order = order;

            foreach (Item item in order.All().Where(x => !x.Deleted))
            {
                var entry = new MileageEntryViewCellModel(order, item, navigation, onActionTapped);
                entry.OnModified = onModified;
                Entries.Add(entry);
            }

            AddCommand = new TapCommand(addMethod);
            addMethod();
        }

        /// <summary>
        /// Adds an empty row unless the order is read-only or the last row is still empty.
        /// </summary>
        void addMethod()
        {
            if (!IsEditable) return;

            var last = Entries.LastOrDefault();
            if (last != null && !last.HasEnteredValues()) return;

            var entry = new MileageEntryViewCellModel(order, navigation, onActionTapped);
            entry.OnModified = onModified;
            Entries.Add(entry);
        }

        void onModified(MileageEntryViewCellModel viewCell, Item item)
        {
            // A row's item is stored with the order on its first entered value.
            if (item.ID <= 0 && viewCell.HasEnteredValues())
            {
                order.Add(item);
                item.Save(true);
            }

            addMethod();
            NotifyPropertyChanged(nameof(TotalMileage));
        }

        async void onActionTapped(MileageEntryViewCellModel viewCell, Item item)
        {
            if (!await DisplayAlert("Delete?", "Are you sure you want to delete this mileage entry?", "Yes", "No"))
                return;

            // Only a stored row has anything to delete; an unsaved row is just dropped.
            if (item.ID > 0)
            {
                item.Deleted = true;
                item.Qty = 0;
                item.Save(true);
            }

            Entries.Remove(viewCell);
            addMethod();
            NotifyPropertyChanged(nameof(TotalMileage));
        }
    }
}
