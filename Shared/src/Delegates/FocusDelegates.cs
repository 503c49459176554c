/*
 * Parameterless callback signatures for asking for focus and dismissing it.
 */
namespace Shared.Delegates
{
	public class FocusDelegates
	{
		public delegate void OnFocusRequestedHandler();
		public delegate void OnFocusDismissedHandler();
	}
}
