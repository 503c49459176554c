using Xamarin.Forms;

namespace Shared.Controls.Views
{
	/// <summary>
	/// The help pages' web view off iOS. Its platform renderer hosts the page with script enabled;
	/// in Forms it is a plain WebView.
	/// </summary>
	public class HybridWebView : WebView
	{
	}
}
