/*
 * Code-behind for a Xamarin.Forms list cell whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Types
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TypeViewCell : ViewCell
	{
		public TypeViewCell()
		{
			InitializeComponent();
		}
	}
}
