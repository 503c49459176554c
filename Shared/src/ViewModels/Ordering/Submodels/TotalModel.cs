using System.Collections.ObjectModel;
using System.ComponentModel;
using Shared.Ordering.Headers;
using Shared.Ordering.Helpers;

namespace Shared.ViewModels.Ordering.Submodels
{
    /// <summary>
    /// Base for the totals shown in a total panel: a fixed number of label and value slots, filled
    /// by the subclasses from the order's "general" totals.
    /// </summary>
    public class TotalModel : INotifyPropertyChanged
    {
        const int slotCount = 4;

        protected Order order;
        protected OrderTotalHelper totalHelper;

        public ObservableCollection<string> Labels { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> Values { get; } = new ObservableCollection<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public TotalModel(Order order)
        {
            this.order = order;
            totalHelper = new OrderTotalHelper(order, "general");

            for (int i = 0; i < slotCount; i++)
            {
                Labels.Add("");
                Values.Add("");
            }
        }

        protected void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
