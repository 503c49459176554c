/*
 * WebView subclass whose Navigating handler sets Cancel to false, letting navigations proceed.
 */
using Xamarin.Forms;

namespace Shared.Controls.Views
{
	public class ActionWebView : WebView
	{
		public ActionWebView()
		{
			Navigating += HybridWebView_Navigating;
		}

		private void HybridWebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			e.Cancel = false;
		}
	}
}
