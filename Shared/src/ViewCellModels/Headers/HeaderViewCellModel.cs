/*
 * Base cell model for an order-like header. It exposes the first three type descriptions and the
 * first customer's number and name as strings, each empty when its list is too short. Selection is
 * the only stored state that raises change notifications. Each change fires both Selected and
 * Unselected so bindings to either stay in step. Derived cells override Incomplete, which drives
 * AllowSelect, and share the OnHeaderDeleted callback that their delete paths invoke.
 */
using System.ComponentModel;

using Shared.Commands;
using Shared.Delegates;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;

namespace Shared.ViewCellModels.Headers
{
    public class HeaderViewCellModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Public field holding the callback that the delete flows invoke with the removed header.
        /// While it is null, nothing is notified.
        /// </summary>
        public Delegates.Delegates.OnHeaderDeletedDelegate OnHeaderDeleted;

        public bool Sent
        {
            get
            {
                return Header.Sent;
            }
        }
        /// <summary>
        /// The base header is never incomplete, so AllowSelect stays true unless a subclass
        /// overrides this property.
        /// </summary>
        public virtual bool Incomplete
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Header.Types is read by position: index 0 gives OrderType, 1 gives Subheader1 and 2
        /// gives Subheader2. With only two types, Subheader2 is empty.
        /// </summary>
        public string OrderType
        {
            get
            {
                if (Header.Types.Count > 0)
                    return Header.Types[0].Description;

                return "";
            }
        }
        public string Subheader1
        {
            get
            {
                if (Header.Types.Count > 1)
                    return Header.Types[1].Description;

                return "";
            }
        }
        public string Subheader2
        {
            get
            {
                if (Header.Types.Count > 2)
                    return Header.Types[2].Description;

                return "";
            }
        }
        public string CustomerNumber
        {
            get
            {
                if (Header.Customers.Count > 0)
                    return Header.Customers[0].Number;

                return "";
            }
        }
        public string CustomerName
        {
            get
            {
                if (Header.Customers.Count > 0)
                    return Header.Customers[0].Name;

                return "";
            }
        }
        public bool AllowSelect
        {
            get
            {
                return !Incomplete;
            }
        }
        public bool Unselected
        {
            get
            {
                return !Selected;
            }
        }
        private bool selected = false;
        /// <summary>
        /// The equality guard skips notifications when the value is unchanged.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    NotifyPropertyChanged("Selected");
                    NotifyPropertyChanged("Unselected");
                }
            }
        }
        public TapCommand ItemTappedCommand { get; set; }

        public HeaderViewCellModel(Header header)
        {
            Header = header;
        }
        public Header Header { get; private set; }

        /// <summary>
        /// The default null property name tells listeners that all properties may have changed.
        /// </summary>
        public void NotifyPropertyChanged(string property = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
