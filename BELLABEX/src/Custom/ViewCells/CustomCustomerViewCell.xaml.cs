/*
 * Code-behind for a Xamarin.Forms list cell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLABEX.Custom.ViewCells

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCustomerViewCell : ViewCell
    {
        public CustomCustomerViewCell()
        {
            // Builds the views declared in the XAML into this cell.
            InitializeComponent();
        }
    }
}
