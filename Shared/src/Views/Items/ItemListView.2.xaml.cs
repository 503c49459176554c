/*
 * Code-behind for an item list page. The constructor builds the XAML tree, adjusts margins and
 * button icons, gives the list a footer factory, and caches the page's binding context as the view
 * model. OnAppearing then copies the model's header string into the page title. A PDF viewer
 * hyperlink handler opens the clicked link through the device.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels;

namespace Shared.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemListView : MOBIContentPage
    {
        #region properties
        /// <summary>
        /// Assigned once, at the end of the constructor, and read by OnAppearing.
        /// </summary>
        public ItemListViewModel bmodel;
        #endregion

        #region ctor
        public ItemListView()
        {            
            // Must run before the named elements below are used, since InitializeComponent is what
            // assigns them.
            InitializeComponent();
            SetWhiteDefaultColor = false;
            gridItemDisplayArea.Margin = new Thickness(Constants.Sizes.ThicknessLarge, 0);

            gridMain = (Grid) this.FindByName("gridMain");
            // The template calls CreateFooterLayout each time a footer is created, so each footer
            // gets its own Grid.
            lstItems.FooterTemplate = new DataTemplate(() => CreateFooterLayout());
            btnCamera.ForeImage = ImageResource.GetImageSource(Icons.QRImage);
            btnSearch.ForeImage = ImageResource.GetImageSource(Icons.SearchImage);

            // The cast uses whatever BindingContext holds after InitializeComponent; if it is
            // null, bmodel stays null and OnAppearing fails when it reads the header.
            bmodel = (ItemListViewModel)BindingContext;            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Title = bmodel.PrimaryHeaderDisplayString;
        }

        #endregion

        #region eventhandlers
        private void pdfviewer_HyperlinkClicked(object sender, Syncfusion.SfPdfViewer.XForms.HyperlinkClickedEventArgs e)
        {
            // A malformed or relative link string makes the Uri constructor throw, so OpenUri is
            // never reached.
            var uri = new Uri(e.HyperlinkString);
            Device.OpenUri(uri);
        }
        #endregion

        #region helpers
        private object CreateFooterLayout()
        {
            Grid footer = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10, 3),
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        },
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                            new RowDefinition() { Height = new GridLength(1, GridUnitType.Star)},
                        },
            };

            // The arguments 0, 2, 0, 1 place the label in row 0 and span both columns; the second
            // row stays empty.
            footer.Children.Add(new Label() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, Text = GlobalResources.GetString("ListFooterNote"), FontSize = 13, TextColor = Colors.Light }, 0, 2, 0, 1) ;
            
            return footer;
        }
        #endregion
    }
}
