using System.Threading.Tasks;
using Shared.Audio;
using Shared.Connectivity;
using Shared.General;
using Shared.Helpers.Printing;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Elements.Handlers.Options;
using Shared.Ordering.Elements.Helpers;
using Shared.Ordering.Headers;
using Shared.Serializers;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.Ordering.Elements.Handlers.Lookup
{
    /// <summary>
    /// Looks an item up against the web service straight away, following substitutes, merging
    /// duplicates, showing popups and optionally printing a label.
    /// </summary>
    public class InstantLookupHandler : ILookupHandler
    {
        private INavigation navigation;
        private Order order;
        private Settings settings;
        private AudioPlayer audioPlayer;

        public bool BlockPopups;

        public InstantLookupHandler(INavigation navigation, Order order, Settings settings)
        {
            this.navigation = navigation;
            this.order = order;
            this.settings = settings;

            audioPlayer = new AudioPlayer(settings, order.ParameterReader);
        }

        /// <summary>
        /// Drops the item locally, flags it deleted with zero quantity and saves it, then tells the
        /// user why the lookup gave nothing.
        /// </summary>
        private async Task reportFailure(Item item, bool serviceFailure)
        {
            // non-service failure, e.g. no results, or revert to new scan based on setting.

            this.order.Remove(item);        // Remove from the list.  Deletion will be sent to HOST in next batch
            item.Deleted = true;            // Mark as deleted.  Will be sent on next batch.
            item.Qty = 0;
            // Saved before the alert so a restart before the next batch does not bring the item
            // back.
            item.Save();                    // Save the default qty and deleted flag so it doesn't re-appear in list if left before next batch sync.
            order.NotifyItemDeleted(item);  // let the parent know... they need this event to update markpoints/chart when an item is removed

            if (!serviceFailure)
            {
                if (!string.IsNullOrEmpty(this.order.ParameterReader.NoResultsMessage))
                {
                    // NoResultsMessage is "title|message|button" with {term} replaced by the item
                    // number; any other part count falls back to the generic text.
                    string[] parts = this.order.ParameterReader.NoResultsMessage.Replace("{term}", item.Number).Split('|');
                    if (parts.Length == 3)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(parts[0], parts[1], parts[2]);
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Results", "Sorry, but the response contained no data.  This is likely due to a server-side configuration error.", "Okay");
                    }
                }
                else if (settings.IsOffline)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Data", "Sorry, but there seems to be an issue with your offline configuration. No results were returned.", "Okay");
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Results", "Sorry, but the response contained no data.  This is likely due to a server-side configuration error.", "Okay");
                }
            }
            else
            {
                await ConnectionV2.AssessAndAlert(false, true, false);
            }
        }
        /// <summary>
        /// Returns true only when option popups were opened, so the caller knows navigation is now
        /// driven by the popup handler.
        /// </summary>
        public async Task<bool> Lookup(Item item, double milliseconds)
        {
            await LoadingPage.Show("retrieving item details...");

            WebApiItem api = new WebApiItem(settings);
            AirServices.DTO.Responses.ItemDetailResponseRev response = await api.Lookup(settings.User, order, item, milliseconds);

            // Follows a chain of single-result substitutes, looking up each replacement in turn
            // until a result has no substitute.
            while (response.HasDetails && response.ItemDetails.Count == 1 && response.ItemDetails[0].HasSubstitute)
            {
                // We have a substitute
                item.SubstitutionChain += response.ItemDetails[0].Number + ",";

                // The chain records every number visited, so reaching one again stops the loop
                // instead of cycling forever.
                if (("," + item.SubstitutionChain).Contains("," + response.ItemDetails[0].Substitute + ","))
                {
                    break;                  // Sub from AirCheck may create a circular reference... so break out
                }

                bool isChecked = true;
                if (response.ItemDetails[0].SubstitutePrompt)
                {
                    isChecked = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Substitute", response.ItemDetails[0].SubstituteMessage, "Use Substitute", "Use Original Item");
                }
                if (!isChecked)
                {
                    // Clearing the substitute keeps the original item's details from being shown
                    // as a substitute.
                    response.ItemDetails[0].Substitute = null;
                    break;        // Don't do the redo if the user doesn't want the substitute
                }

                item.OriginalItem = response.ItemDetails[0].Number;
                item.OriginalDescription = response.ItemDetails[0].Description;
                item.Number = response.ItemDetails[0].Substitute;

                // Follow-up lookups pass zero milliseconds, unlike the first call.
                response = await api.Lookup(settings.User, order, item, 0);
            }
            item.SubstitutionChain = "";      // we're only using this to squash circular references, so can go to empty at this point

            if (!response.HasDetails)
            {
                // We failed to gain any detail on this item...
                await reportFailure(item, response.ServiceFailureEncountered);

                await LoadingPage.Hide();
                return false;
            }

            bool popupDisplayed = false;

            // See if this product merges with another entry's details already captured.
            Shared.Ordering.Elements.Helpers.MergeHelper mergeHelper = new MergeHelper(this.order, item);
            Item mergeItem = null;
            // Merging is only tried for a single result; multiple results are always kept as a
            // separate item.
            if (response.ItemDetails.Count == 1) { mergeItem = mergeHelper.ItemToMergeWith(response.ItemDetails[0]); }
            if (mergeItem != null)
            {
                // MERGER DETECTED... so handle the merge operation
                mergeHelper.Merge(mergeItem);

                await LoadingPage.Hide();
            }

            // NONMERGE - it wasn't merged, so handle all the UI operations to ensure it's displayed properly...
            else if (response.ItemDetails.Count > 0)
            {
                item.ApplyDetails(response.ItemDetails);

                item.Save();

                // See if there are popups...
                OptionPopupHandler popups = new OptionPopupHandler(this.navigation, order, item);

                if (!string.IsNullOrEmpty(item.Details.Audio))
                {
                    audioPlayer.Play(item.Details.Audio);
                }

                await LoadingPage.Hide();

                // Popups open only for a single result; with several results the user must pick
                // first.
                if (popups.HasPopups && response.ItemDetails.Count == 1)
                {
                    popups.Show();
                    popupDisplayed = true;
                }
            }

            // Determine if we are configured to print all items as they are selected... perform that task...
            if (this.settings.Bluetooth.PrintOnDemand)
            {
                if (this.settings.Bluetooth.LabelFormat != null)
                {
                    PrintHelper helper = new PrintHelper(item);
                    if (helper.CanPrintTag())
                    {
                        await LoadingPage.Show("printing tag...");

                        int iDelay = 800;
                        // Keeps 800 ms when the parameters cannot be read.
                        try { iDelay = new ParameterReader(order.Parameters).PrintingDelayMillis; }  catch { }
                        
                        string sData = this.settings.Bluetooth.LabelFormat.Construct(item);
                        await DependencyService.Get<IBluetooth>().SendData(settings.Bluetooth.PrinterName, sData, iDelay);

                        item.PrintedLabel = this.settings.Bluetooth.LabelFormat.Name;
                        item.Printed = true;
                        item.Save();
                        
                        await LoadingPage.Hide();
                    }
                }
            }
            return popupDisplayed;
        }
        /// <summary>
        /// Decides whether an item warrants an audio alert: popups, multiple results, a substitute,
        /// quantity breaks or its own audio clip.
        /// </summary>
        private bool playAudioAlert(Item item, bool hasPopups)
        {
            if (hasPopups) { return true; }                                                 // There are popups, we need to play a sound...
            if (item.ItemDetails.Count > 1) { return true; }                                // Got multiple results... we need attention...
            if (!string.IsNullOrEmpty(item.OriginalItem)) { return true; }                  // Substitute Item
            if (item.Details.QuantityBreakList.Count > 0) { return true; }                  // Product has quantity breaks
            if (!string.IsNullOrEmpty(item.Details.Audio)) { return true; }                 // Product assigned audio

            return false;
        }
    }
}
