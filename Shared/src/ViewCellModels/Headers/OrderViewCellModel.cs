/*
 * Cell model for an Order header that adds incomplete-state reporting to the base header cell and
 * owns a PassiveTotalModel built from the same order. An order counts as incomplete when the order
 * itself, or any element returned by Order.All(), is incomplete. That result feeds AllowSelect,
 * the red background, the status badge and the status text. Status precedence is Sent, then
 * Locked, then incomplete, then the default. The constructor wires an option command that opens an
 * OrderHeaderPopup and a swipe command that confirms and then deletes the order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Shared.Commands;
using Shared.Data.Repositories;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ViewModels.Ordering.Submodels;
using Shared.ViewPopups.Headers;

using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace Shared.ViewCellModels.Headers
{
    public class OrderViewCellModel : HeaderViewCellModel
    {
        public Order Order { get; private set; }

        /// <summary>
        /// The order's own flag is checked first, and the elements are scanned only when that flag
        /// is false. An order with the flag clear and no incomplete elements is complete, which
        /// lets AllowSelect return true.
        /// </summary>
        public override bool Incomplete
        {
            get
            {
                if (Order.Incomplete)
                    return true;

                if (Order.All().Any(x => x.Incomplete))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Shows the first customer's extra label and value; label "PO#" with value "123" gives
        /// "PO# 123". With no customer or an empty label the result is an empty string, even if the
        /// value is set.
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
        public PassiveTotalModel TotalModel { get; set; }

        /// <summary>
        /// Sent takes precedence over Locked, and Locked over incomplete. The orange and red tints
        /// are reduced to a quarter of their alpha.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                if (Order.Sent)
                {
                    return Color.LightGray;
                }
                else if (Order.Locked)
                {
                    Color color = Color.Orange;
                    return color.MultiplyAlpha(.25F);
                }
                else if (this.Incomplete)
                {
                    Color color = Color.Red;
                    return color.MultiplyAlpha(.25F);
                }
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Repeats the two Incomplete checks inline instead of reading the property, so either
        /// source makes the badge red.
        /// </summary>
        public Color StatusBackgroundColor
        {
            get
            {
                if (Order.Sent)
                {
                    return Color.Green;
                }
                else if (Order.Locked)
                {
                    return Color.Orange;
                }
                else if (Order.Incomplete)
                {
                    return Color.Red;
                }
                else if (Order.All().Any(x => x.Incomplete))
                {
                    return Color.Red;
                }
                return Color.DimGray;
            }
        }

        public Color StatusForegroundColor
        {
            get
            {
                if (Order.Locked)
                {
                    return Color.Black;
                }

                return Color.White;
            }
        }

        /// <summary>
        /// An incomplete order is reported as missing instruction requirements. This takes
        /// precedence over incomplete elements, which are reported as missing item requirements.
        /// </summary>
        public virtual string StatusText
        {
            get
            {
                if (Order.Sent)
                {
                    return "TAP TO OPEN (SENT " + Order.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + Order.ConfirmationNumber + ")";
                }
                else if (Order.Locked)
                {
                    return "LOCKED - SEND OR TAP TO VIEW";
                }
                else if (Order.Incomplete)
                {
                    return "MISSING INSTRUCTION REQUIREMENTS";
                }
                else if (Order.All().Any(x => x.Incomplete))
                {
                    return "MISSING ITEM REQUIREMENTS";
                }

                return "TAP TO OPEN (not yet sent)";
            }
        }

        public TapCommand SwipeRightCommand { get; set; }
        public TapCommand OptionCommand { get; set; }


        /// <summary>
        /// TotalModel is built once here from the same order object that the base header and Order
        /// refer to.
        /// </summary>
        public OrderViewCellModel(Order order) : base(order)
        {
            Order = order;
            TotalModel = new PassiveTotalModel(order);

            SwipeRightCommand = new TapCommand(swipeRightMethod, 1000);
            OptionCommand = new TapCommand(optionMethod, 1000);
        }

        async void optionMethod()
        {
            OrderHeaderPopup orderHeaderPopup = new OrderHeaderPopup(Order);
            orderHeaderPopup.OnHeaderDeleted = OnHeaderDeleted;
            await PopupNavigation.Instance.PushAsync(orderHeaderPopup);
        }

        protected virtual async void swipeRightMethod()
        {
            await promptForDelete();
        }

        /// <summary>
        /// Choosing No does nothing. A sent order is removed from storage: its Item rows first,
        /// matched by ParentID, then the order. An unsent order is only marked Deleted and saved.
        /// OnHeaderDeleted fires in both cases after Yes.
        /// </summary>
        async Task promptForDelete()
        {
            //ask if the user really wants to delete
            if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire order?", "Yes", "No"))
            {
                bool sent = Order.Sent;
                if (sent)
                {
                    //delete the items, and then the header
                    Repository<Item> repository1 = new Repository<Item>();
                    repository1.Delete(x => x.ParentID == Order.ID);
                    
                    Repository<Order> repository2 = new Repository<Order>();
                    repository2.Delete(Order);
                }
                else
                {
                    Order.Deleted = true;
                    Order.Save(true);
                }

                OnHeaderDeleted?.Invoke(Order);
            }
        }
    }
}
