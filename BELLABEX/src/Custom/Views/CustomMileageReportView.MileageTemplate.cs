/*
 * Supplies the mileage report's data template, which builds a mileage cell and gives each cell its
 * own name scope.
 */
using Shared.Controls.Pages;
using Xamarin.Forms;
using BELLABEX.Custom.ViewCells;


namespace BELLABEX.Custom.Views
{
    public partial class CustomMileageReportView : MOBIContentPage
    {
        DataTemplate CreateMileageTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new MileageViewCell();
                // A fresh scope per cell keeps names registered inside one cell separate from
                // other cells and the page.
                Xamarin.Forms.Internals.NameScope.SetNameScope(cell, new Xamarin.Forms.Internals.NameScope());
                return cell;
            });
        }
    }
}
