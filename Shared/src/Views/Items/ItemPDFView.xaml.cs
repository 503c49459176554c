/*
 * Shows a PDF in a Syncfusion viewer on a page without a navigation bar, passing all constructor
 * inputs to an ItemPDFViewModel that becomes the binding context. Hyperlink taps in the viewer go
 * to that view model's PDFLinkTapped.
 */
using System;
using System.Collections.Generic;
using Shared.ViewModels.Items;
using Shared.Delegates;
using Shared.Ordering.Headers;
using Shared.Setup;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Controls.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfPdfViewer.XForms;
using Shared.WebApi.Objects;
namespace Shared.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemPDFView : MOBIContentPage
    {
        public Delegates.Delegates.OnDoneDelegate OnDone;
        SettingsReader settingsReader;
        Order order;

        public ItemPDFView(Category category, Order order, List<ItemDetail> itemDetails, ItemSetDisplay itemSetDisplay, Delegates.Delegates.OnDoneDelegate onDone, bool allowDismissal, string dismissalFlagValue)
        {
            this.order = order;

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            ItemPDFViewModel viewModel = new ItemPDFViewModel(Navigation, category, order, itemDetails, itemSetDisplay, onDone, allowDismissal, dismissalFlagValue);
            // The hyperlink handler casts BindingContext back to ItemPDFViewModel, so it must keep
            // this type.
            BindingContext = viewModel;
        }

        private void pdfviewer_HyperlinkClicked(object sender, HyperlinkClickedEventArgs args)
        {
            string uri = args.Uri;

            ((ItemPDFViewModel)BindingContext).PDFLinkTapped(uri);

            // Marking the event handled stops the viewer from acting on the link itself, leaving
            // it to the view model.
            args.Handled = true;
        }
    }
}
