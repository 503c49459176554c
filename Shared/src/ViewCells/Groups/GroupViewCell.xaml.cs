using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Groups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupViewCell : ViewCell
	{
		/// <summary>
		/// Row of height 50 showing a customer group's description.
		/// </summary>
		public GroupViewCell()
		{
			InitializeComponent();
		}
	}
}
