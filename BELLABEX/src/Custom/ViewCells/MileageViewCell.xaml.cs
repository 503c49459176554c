/*
 * A Xamarin.Forms list cell whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLABEX.Custom.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MileageViewCell : ViewCell
    {
        /// <summary>
        /// InitializeComponent builds the cell's XAML-defined view when the cell is constructed.
        /// </summary>
        public MileageViewCell() { InitializeComponent(); }
    }
}
