/*
 * Defines the contract for an on-screen keypad: it exposes its view and an AllowDismiss switch,
 * and raises events for a typed value, a delete, a dismiss, an accept and a request to change
 * keyboards.
 */
using Xamarin.Forms;

namespace Shared.Controls.Keyboards
{
    public delegate void OnKeypadValueEnteredHandler(string value);
    public delegate void OnKeypadDeleteHandler();
    public delegate void OnKeypadDismissedHandler();
    public delegate void OnKeypadAcceptedHandler();
    /// <summary>
    /// Carries the keyboard sequence and the name of the keyboard to show.
    /// </summary>
    public delegate void OnKeypadChangedHandler(string[] keyboardSequence, string keyboardToShow);

    public interface IKeyboard
    {
        event OnKeypadValueEnteredHandler OnKeypadValueEntered;
        event OnKeypadDeleteHandler OnKeypadDelete;
        event OnKeypadDismissedHandler OnKeypadDismissed;
        event OnKeypadAcceptedHandler OnKeypadAccepted;
        event OnKeypadChangedHandler OnKeypadChanged;

        View View { get; }
        
        bool AllowDismiss { get; set; }
    }
}
