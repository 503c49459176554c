/*
 * Presents one AR header as a list cell and derives its background, status colors and status text
 * from the AR's Sent and Locked flags, with Sent taking precedence. The constructor builds two tap
 * commands. The option command opens an ARHeaderPopup that is handed this cell's OnHeaderDeleted
 * callback. The swipe command asks for confirmation and then deletes the AR. Collected and Applied
 * expose money totals as two-decimal strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using Shared.Commands;
using Shared.Data.Repositories;
using Shared.Delegates;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ViewModels.Ordering.Submodels;
using Shared.ViewPopups.Headers;

using Rg.Plugins.Popup.Services;

namespace Shared.ViewCellModels.Headers
{
    public class ARViewCellModel : HeaderViewCellModel
    {
        public AR AR { get; private set; }

        /// <summary>
        /// Sent is checked before Locked, so an AR that is both sent and locked shows light gray.
        /// The locked tint is orange at a quarter of its alpha.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                if (AR.Sent)
                {
                    return Color.LightGray;
                }
                else if (AR.Locked)
                {
                    Color color = Color.Orange;
                    return color.MultiplyAlpha(.25F);
                }
                return Color.Transparent;
            }
        }

        public Color StatusBackgroundColor
        {
            get
            {
                if (AR.Sent)
                {
                    return Color.Green;
                }
                else if (AR.Locked)
                {
                    return Color.Orange;
                }
                return Color.DimGray;
            }
        }

        /// <summary>
        /// Only Locked decides the text color. An AR that is both sent and locked therefore gets
        /// black text on the green badge.
        /// </summary>
        public Color StatusForegroundColor
        {
            get
            {
                if (AR.Locked)
                {
                    return Color.Black;
                }
                return Color.White;
            }
        }

        /// <summary>
        /// This is virtual so derived cells can supply their own text. The sent form gives the send
        /// time as month/day/two-digit year with 12-hour time, followed by the confirmation number.
        /// </summary>
        public virtual string StatusText
        {
            get
            {
                if (AR.Sent)
                {
                    return "TAP TO OPEN (SENT " + AR.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + AR.ConfirmationNumber + ")";
                }
                else if (AR.Locked)
                {
                    return "LOCKED - SEND OR TAP TO VIEW";
                }
                return "TAP TO OPEN (not yet sent)";
            }
        }

        /// <summary>
        /// Collected adds the check and cash amounts; for check 10 and cash 5.5 it reads "15.50".
        /// Applied sums Paid over every entry returned by AR.All().
        /// </summary>
        public string Collected => (AR.Check + AR.Cash).ToString("F2");
        public string Applied => AR.All().Sum(x => x.Paid).ToString("F2");

        public TapCommand SwipeRightCommand { get; set; }
        public TapCommand OptionCommand { get; set; }


        /// <summary>
        /// Passes the AR to the base so the shared header properties read from the same object.
        /// </summary>
        public ARViewCellModel(AR ar) : base(ar)
        {
            AR = ar;

            SwipeRightCommand = new TapCommand(swipeRightMethod, 1000);
            OptionCommand = new TapCommand(optionMethod, 1000);
        }

        /// <summary>
        /// The popup receives whatever OnHeaderDeleted holds at tap time, so the callback must be
        /// assigned before the user taps.
        /// </summary>
        async void optionMethod()
        {
            ARHeaderPopup arHeaderPopup = new ARHeaderPopup(AR);
            arHeaderPopup.OnHeaderDeleted = OnHeaderDeleted;
            await PopupNavigation.Instance.PushAsync(arHeaderPopup);
        }

        protected virtual async void swipeRightMethod()
        {
            await promptForDelete();
        }

        /// <summary>
        /// Choosing No does nothing. A sent AR is removed from storage: its payments first, matched
        /// by ParentID, then the header. An unsent AR is only flagged Deleted and saved. In both
        /// cases OnHeaderDeleted is raised afterwards so listeners learn of the removal.
        /// </summary>
        async Task promptForDelete()
        {
            //ask if the user really wants to delete
            if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire AR set?", "Yes", "No"))
            {
                bool sent = AR.Sent;
                if (sent)
                {
                    //delete the items, and then the header
                    Repository<Payment> repository1 = new Repository<Payment>();
                    repository1.Delete(x => x.ParentID == AR.ID);
                    
                    Repository<AR> repository2 = new Repository<AR>();
                    repository2.Delete(AR);
                }
                else
                {
                    AR.Deleted = true;
                    AR.Save(true);
                }

                OnHeaderDeleted?.Invoke(AR);
            }
        }
    }
}
