/*
 * Holds one filter option's text and a selected flag for a list cell, and notifies listeners when
 * the flag changes.
 */
using System.ComponentModel;

namespace Shared.ViewPopups.Filtering
{
    public class FilterViewCellModel : INotifyPropertyChanged
    {
        private bool selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Selected
        {
            get {
                return selected;
            }
            set {
                // Only a real change raises the notification, so assigning the current value again
                // does nothing.
                if (selected != value) {
                    selected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        public string Text { get; set; }
    }
}
