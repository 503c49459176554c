/*
 * Cell model for an Order while it is being sent. It combines display fields read directly from
 * the order with a send status and text supplied by the caller. Unlike the base header cell, its
 * type fields show each type's Value rather than its Description. It derives directly from
 * HeaderViewCellModel, so it has none of the incomplete, delete or popup behavior of the ordinary
 * order cell. Status changes only through StatusTextChanged and StatusChanged, which raise
 * notifications for the properties they affect.
 */
using Xamarin.Forms;

using Shared.Enums;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;

namespace Shared.ViewCellModels.Headers
{
    public class SendOrderViewCellModel : HeaderViewCellModel
    {
        public Order Order { get; private set; }

        /// <summary>
        /// Hides the base OrderType, Subheader1 and Subheader2 with versions that return
        /// Types[n].Value. Code typed as HeaderViewCellModel still gets the descriptions.
        /// </summary>
        public string OrderType
        {
            get
            {
                if (Order.Types.Count > 0)
                    return Order.Types[0].Value;

                return "";
            }
        }
        public string Subheader1
        {
            get
            {
                if (Order.Types.Count > 1)
                    return Order.Types[1].Value;

                return "";
            }
        }
        public string Subheader2
        {
            get
            {
                if (Order.Types.Count > 2)
                    return Order.Types[2].Value;

                return "";
            }
        }
        /// <summary>
        /// These repeat the base customer properties against Order. The base Header is the same
        /// object passed to the constructor, so the results match.
        /// </summary>
        public string CustomerNumber
        {
            get
            {
                if (Order.Customers.Count > 0)
                    return Order.Customers[0].Number;

                return "";
            }
        }
        public string CustomerName
        {
            get
            {
                if (Order.Customers.Count > 0)
                    return Order.Customers[0].Name;

                return "";
            }
        }
        /// <summary>
        /// Empty when there is no customer or no label. Otherwise it is the label and the value
        /// joined by one space.
        /// </summary>
        public string ExtraDisplay
        {
            get
            {
                if (Order.Customers.Count == 0)
                    return "";
                
                if (string.IsNullOrEmpty(Order.Customers[0].Extra1Label))
                    return "";

                return Order.Customers[0].Extra1Label + " " + Order.Customers[0].Extra1;
            }
        }
        /// <summary>
        /// Built once from the order in the constructor.
        /// </summary>
        public PassiveTotalModel TotalModel { get; set; }

        public string ConfirmationNumber
        {
            get
            {
                return Order.ConfirmationNumber;
            }
        }
        /// <summary>
        /// Uses the same mapping as the AR send cell. Success (green) and warning (orange) use half
        /// alpha, failure (red) uses a quarter, and anything else is transparent.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                if (status == Status.Success)
                {
                    Color color = Color.Green;
                    return color.MultiplyAlpha(.5);
                }
                else if (status == Status.Failed)
                {
                    Color color = Color.Red;
                    return color.MultiplyAlpha(.25F);
                }
                else if (status == Status.Warning)
                {
                    Color color = Color.Orange;
                    return color.MultiplyAlpha(.5);
                }

                return Color.Transparent;
            }
        }

        public Color StatusBackgroundColor
        {
            get
            {
                if (status == Status.Success)
                {
                    return Color.Green;
                }
                else if (status == Status.Failed)
                {
                    return Color.Red;
                }
                else if (status == Status.Warning)
                {
                    return Color.Orange;
                }

                return Color.LightGray;
            }
        }

        /// <summary>
        /// Only success and failure get white text.
        /// </summary>
        public Color StatusForegroundColor
        {
            get
            {
                if (status == Status.Success)
                {
                    return Color.White;
                }
                else if (status == Status.Failed)
                {
                    return Color.White;
                }
                else
                {
                    return Color.Black;
                }
            }
        }

        /// <summary>
        /// Shown until the caller reports progress through StatusTextChanged.
        /// </summary>
        string statusText = "WAITING TO BE SENT...";

        public string StatusText
        {
            get
            {
                return statusText;
            }
        }

        public SendOrderViewCellModel(Order order) : base(order)
        {
            Order = order;
            TotalModel = new PassiveTotalModel(order);
        }

        /// <summary>
        /// Raises StatusText and ConfirmationNumber together, so the confirmation number read from
        /// the order refreshes with the message.
        /// </summary>
        public void StatusTextChanged(string text)
        {
            statusText = text;

            NotifyPropertyChanged("StatusText");
            NotifyPropertyChanged("ConfirmationNumber");
        }

        Status status;
        /// <summary>
        /// The parameter shadows the field, hence this.status. Only the three color properties are
        /// notified; StatusText is not.
        /// </summary>
        public void StatusChanged(Status status)
        {
            this.status = status;

            NotifyPropertyChanged("BackgroundColor");
            NotifyPropertyChanged("StatusBackgroundColor");
            NotifyPropertyChanged("StatusForegroundColor");
        }
    }
}
