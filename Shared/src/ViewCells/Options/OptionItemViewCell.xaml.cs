using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Options
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OptionItemViewCell : ViewCell
	{
		/// <summary>
		/// Row of height 50 showing an option item's description.
		/// </summary>
		public OptionItemViewCell()
		{
			InitializeComponent();
		}
	}
}
