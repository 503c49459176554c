/*
 * Holds one sort option's text, whether it is chosen, and its direction; SortText builds the
 * string handed on when filters are applied. The state changes only through SetAscending,
 * SetDescending and Clear. Each of these sets both fields and notifies all four dependent
 * properties.
 */
using System.ComponentModel;

namespace Shared.ViewPopups.Filtering
{
    public class SortViewCellModel : INotifyPropertyChanged
    {
        private bool selected;
        /// <summary>
        /// Positive means ascending, negative descending and zero neither. A new instance starts at
        /// -1, so IsDescending reads true while Selected is still false.
        /// </summary>
        private int direction = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This property is read-only; only the three methods below change it.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
        }

        public bool IsAscending
        {
            get
            {
                if (direction > 0)
                    return true;

                return false;
            }
        }

        public bool IsDescending
        {
            get
            {
                if (direction < 0)
                    return true;

                return false;
            }
        }

        public void SetAscending()
        {
            direction = 1;
            selected = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAscending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsDescending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SortText"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
        }

        public void SetDescending()
        {
            direction = -1;
            selected = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAscending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsDescending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SortText"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
        }

        /// <summary>
        /// Direction 0 makes both IsAscending and IsDescending false.
        /// </summary>
        public void Clear()
        {
            direction = 0;
            selected = false;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAscending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsDescending"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SortText"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
        }

        public string Text { get; set; }

        /// <summary>
        /// The direction is appended only while selected: Text "Price" gives "Price ASC", "Price
        /// DESC", or plain "Price" when not selected.
        /// </summary>
        public string SortText
        {
            get
            {
                if (Selected && IsAscending)
                    return Text + " ASC";
                if (Selected && IsDescending)
                    return Text + " DESC";
                return Text;
            }
        }
    }
}
