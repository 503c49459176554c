/*
 * Shows a PDF for an item set and turns taps on links inside it into item navigation. The document
 * path comes from the ItemSetDisplay, and a change notice refreshes the binding once loading
 * completes. On first appearance, an optional message is shown per category until a flag records
 * the user's choice not to see it again. PDFLinkTapped normalises the link value, then either runs
 * a category or item-set search and pushes the result list, or opens a detail view for a single
 * item. Done and Back both call onDone with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Helpers.Search;
using Shared.ViewModels.Base;
using Shared.Views.Items;
using Shared.Ordering.Documents;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Shared.Ordering.Auxiliary;
using Shared.Commands;
using Shared.Delegates;
using Shared.Views.Ordering.Details;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;

namespace Shared.ViewModels.Items
{
    public class ItemPDFViewModel : BaseViewModel
    {
        public DocumentViewer Document { get; set; }

        private Order order;
        private Delegates.Delegates.OnDoneDelegate onDone;

        private List<ItemDetail> items;
        private ItemSetDisplay itemSetDisplay;
        private Category category = null;

        private bool allowDismissal;
        private string dismissalFlagValue = "";

        /// <summary>
        /// Reserves a 40-unit row only when a total model exists. The constructor always creates
        /// one, so this stays 40 unless TotalModel is later set to null.
        /// </summary>
        public double TotalRowHeight
        {
            get
            {
                if (TotalModel != null)
                    return 40;
                else
                    return 0;
            }
        }

        public Ordering.Submodels.TotalModel TotalModel { get; set; }
        public bool ShowDismissOption
        {
            get
            {
                return allowDismissal;
            }
        }
        public bool DoNotShow { get; set; }
        public virtual ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_next.png");
            }
        }

        public TapCommand DoneCommand { get; set; }
        public TapCommand DismissCommand { get; set; }


        public ItemPDFViewModel(
            INavigation navigation, 
            Category category,
            Order order, 
            List<ItemDetail> itemDetails,
            ItemSetDisplay itemSetDisplay,
            Delegates.Delegates.OnDoneDelegate onDone,
            bool allowDismissal,
            string dismissalFlagValue) : base(navigation)
        {
            this.order = order;
            this.onDone = onDone;
            this.items = itemDetails;
            this.category = category;
            this.allowDismissal = allowDismissal;
            this.dismissalFlagValue = dismissalFlagValue;

            this.itemSetDisplay = itemSetDisplay;

            // The null-conditional passes a null path when itemSetDisplay is null, instead of
            // throwing here.
            Document = new DocumentViewer(this.itemSetDisplay?.DocumentPath);
            Document.OnLoadComplete += Document_OnLoadComplete;

            TotalModel = new Ordering.Submodels.LiveTotalModel(order);

            DoneCommand = new TapCommand(BackMethod);
            DismissCommand = new TapCommand(dismissMethod);
        }

        public async override void ViewAppearing(bool firstApperance)
        {
            if (firstApperance)
            {
                var ttl = itemSetDisplay.OnShowTitle;
                var msg = itemSetDisplay.OnShowMessage;

                if (string.IsNullOrEmpty(ttl))
                    ttl = "You Should Know...";

                if (!string.IsNullOrEmpty(msg))
                {
                    // The flag is keyed by category ID, so turning the note off for one category
                    // leaves other categories showing theirs.
                    var flag = $"pdflist_{this.category.ID}";
                    // The flag is set only when DisplayAlert returns false; once it is set, the
                    // message is skipped on later first appearances.
                    if (!Data.Flags.Has(flag))
                        if(!await DisplayAlert(ttl, msg, "Okay", "Don't show again"))
                            Data.Flags.Set(flag);
                }
            }

            base.ViewAppearing(firstApperance);
        }

        private void Document_OnLoadComplete(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Document));
        }

        public async void PDFLinkTapped(string value)
        {
            // The wait screen stays up through the search or lookup and the page push, and is
            // hidden at the end of the method.
            await ShowWaitScreen("Loading item(s)...");

            // Turns a "CELL:" prefix into bracket form; for example, "CELL:A12" becomes
            // "CELL[A12]".
            if (value.Contains("CELL:"))
                value = value.Replace("CELL:", "CELL[") + "]";
            // Drops everything up to and including the first colon; for example, "abc:123" becomes
            // "123".
            if (value.Contains(":"))
            {
                int pos = value.IndexOf(":");
                value = value.Substring(pos + 1);
            }
            // Cuts everything from the first dot onward; for example, "123.pdf" becomes "123".
            // Slashes are then removed.
            if (value.Contains("."))
                value = value.Substring(0, value.IndexOf("."));

            value = value.Replace("/", "");

            // CELL is matched case-insensitively, while the CAT branch below needs upper case.
            if (value.ToUpper().StartsWith("CELL"))
            {
                // Takes the text after '[' minus the final character; for example, "CELL[A12]"
                // gives "A12". This relies on the value ending in ']'.
                string cell = value.Substring(value.IndexOf('[') + 1);
                cell = cell.Substring(0, cell.Length - 1);

                Filter filter = new Filter();
                // The filter pairs a fixed PDF category with the extracted ID, and the list view
                // is built around the first, fixed category.
                filter.Categories.Add(new Category { ID = "PDFCAT", Description = "PDF RESULTS" });
                filter.Categories.Add(new Category() { ID = cell });
                var itemController = new WebApiItem(settings);
                var searchResponse = await itemController.Search(settings.User, order, filter, "");

                var view = ItemListViewFactory.Category(order, filter.Categories.First(), filter, searchResponse.ItemSetDisplay, searchResponse.ItemDetails, null, null, true, false, false);
                await navigation.PushAsync(view, false);
            }
            else if (value.StartsWith("CAT"))
            {
                // Extracts the bracketed ID the same way as the CELL branch.
                string cell = value.Substring(value.IndexOf('[') + 1);
                cell = cell.Substring(0, cell.Length - 1);

                Filter filter = new Filter();
                filter.Categories.Add(new Category { ID = "PDFCAT", Description = "PDF RESULTS" });
                filter.Categories.Add(new Category() { ID = cell });
                var itemController = new WebApiItem(settings);
                var searchResponse = await itemController.Search(settings.User, order, filter, "");

                var view = ItemListViewFactory.Category(order, filter.Categories.First(), filter, searchResponse.ItemSetDisplay, searchResponse.ItemDetails, null, null, true, false, false);
                await navigation.PushAsync(view, false);
            }
            else if (value.Contains(",") || value.Contains("|"))
            {
                var filter = new Filter();
                filter.Categories.Add(new Category { ID = "PDFSET", Description = "PDF RESULTS" });
                filter.Categories.Add(new Category { ID = value.Replace('|', ',') });

                var itemController = new WebApiItem(settings);
                var searchResponse = await itemController.Search(settings.User, order, filter, "");

                var view = ItemListViewFactory.Category(order, filter.Categories.First(), filter, searchResponse.ItemSetDisplay, searchResponse.ItemDetails, null, null, true, false, false);
                await navigation.PushAsync(view, false);
            }
            else
            {
                // Any other value is a single item key. An existing order line is reused.
                // Otherwise a new item is created: a matching passed detail fills it without
                // adding it to the order, and with no match it is added to the order and looked up
                // remotely.
                var item = order.Find(value);
                if (item == null)
                {
                    var helper = new ItemSearchHelper();
                    var itemDetail = items.FirstOrDefault(x => helper.IsMatch(x, value));

                    item = new Item(order, value);
                    if (itemDetail == null)
                    {
                        order.Add(item);
                        var instantLookupHandler = new Shared.Ordering.Elements.Handlers.Lookup.InstantLookupHandler(navigation, order, settings);
                        await instantLookupHandler.Lookup(item, 0);
                    }
                    else
                    {
                        item.ApplyDetails(itemDetail);
                    }
                }

                var view = new DetailView(order, item, false);
                await navigation.PushAsync(view, false);
            }

            await HideWaitScreen();
        }

        private void dismissMethod()
        {
            // Does nothing unless dismissal was allowed at construction.
            if (!ShowDismissOption)
                return;

            // Flips the don't-show state and mirrors it into the flag store under
            // dismissalFlagValue.
            DoNotShow = !DoNotShow;
            NotifyPropertyChanged(nameof(DoNotShow));
            
            if (DoNotShow)
                Data.Flags.Set(dismissalFlagValue);
            else
                Data.Flags.Remove(dismissalFlagValue);
        }

        public override void BackMethod()
        {
            // onDone receives null before the base navigates back; DoneCommand also routes here.
            onDone?.Invoke(null);
            
            base.BackMethod();
        }
    }
}
