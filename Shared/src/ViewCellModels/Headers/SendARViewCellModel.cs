/*
 * Cell model shown while AR headers are being sent. Its colors and status text come from state
 * pushed in by the caller, not from the AR flags. The caller reports progress through
 * StatusTextChanged and StatusChanged. Each raises notifications for the properties it affects, so
 * bound views refresh without the cell being re-created. Until StatusChanged is called, the status
 * holds the enum's default value and the text reads waiting to be sent.
 */
using Xamarin.Forms;

using Shared.Enums;
using Shared.Ordering.Headers;

namespace Shared.ViewCellModels.Headers
{
    public class SendARViewCellModel : ARViewCellModel
    {
        public string ConfirmationNumber
        {
            get
            {
                return AR.ConfirmationNumber;
            }
        }
        /// <summary>
        /// These color and text properties are declared without override. Code typed as
        /// ARViewCellModel still reads the base versions driven by the flags.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                // Success and warning use half alpha, while failure uses a quarter. Any other
                // status is transparent.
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
        /// Success and failure get white text on their green or red badges. Warning and every other
        /// status get black.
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

        string statusText = "WAITING TO BE SENT...";

        public string StatusText
        {
            get
            {
                return statusText;
            }
        }

        public SendARViewCellModel(AR ar) : base(ar)
        {
        }

        /// <summary>
        /// Also raises ConfirmationNumber, so views re-read it from the AR whenever the text
        /// changes.
        /// </summary>
        public void StatusTextChanged(string text)
        {
            statusText = text;

            NotifyPropertyChanged("StatusText");
            NotifyPropertyChanged("ConfirmationNumber");
        }

        Status status;
        /// <summary>
        /// Stores the status and notifies all three color properties. StatusText is left untouched,
        /// so callers must update the text separately.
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
