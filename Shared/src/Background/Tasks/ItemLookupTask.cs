/*
 * Looks an item up on the server and applies the result to the local item in one of three ways:
 * merging it into an existing order line, switching it to a substitute, or storing the details,
 * printing a label and playing a sound. All the work happens inside Process, and Complete does
 * nothing. High priority puts a fresh lookup at the front of the queue, but a failed one returns
 * to the back as the same instance, so its attempt count and timeout grow. A substitute switch
 * returns false, so the handler requeues the task to look up the new number.
 */
using System;
using Shared.Background.Abstracts;
using Shared.Setup;
using System.Threading.Tasks;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Shared.Ordering.Elements;
using Shared.Extensions;
using Shared.Background.Enums;
using AirServices.DTO.Responses;
using Shared.WebApi;
using Shared.Helpers.Printing;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels;
using Shared.ServiceInterfaces;
using Shared.Ordering.Headers;
using Shared.Audio;
using Shared.Ordering.Elements.Helpers;

namespace Shared.Background.Tasks
{
	public class ItemLookupTask : BackgroundTask
    {
		Settings settings;
		Order order;
        Item item;
        MergeHelper mergeHelper;
        /// <summary>
        /// This value is passed to Lookup on every attempt.
        /// </summary>
        double milliseconds;
		/// <summary>
		/// Counts calls to Process on this instance; the count survives requeueing.
		/// </summary>
		int attempts;

        bool saveOnComplete = true;

        public ItemLookupTask(Settings settings, Order order, Item item, double milliseconds)
        {
			this.settings = settings;
			this.order = order;

			this.item = item;

            this.milliseconds = milliseconds;

			// The merge helper is built once, from the order and item given at construction.
			mergeHelper = new MergeHelper(order, item);
        }

        public override bool ReadyToProcess
        {
            get
            {
                return true;
            }
        }

        public override string Key
        {
            get
            {
                // "IL-" is a different string from the "I-" send and delete keys, so a lookup
                // never replaces an item upload for the same ID.
                return "IL-" + item.ID.ToString();
            }
        }

        public override BackgroundTaskPriority Priority
        {
            get
            {
                return Enums.BackgroundTaskPriority.High;
            }
        }


        public override void Complete()
        {
        }

		public override async Task<bool> Process()
		{
			bool successful = false;

			try
			{
                // A deleted item or order ends the lookup as a success without changing anything.
                if ( item.Deleted || item.OrderDeleted )
                {
                    saveOnComplete = false;
                    return true;
                }

                attempts++;

                WebApiItem webApiItem = new WebApiItem(settings);
                // Example: the first attempt uses 5000, the second 10000 and the third 15000.
                webApiItem.lookupTimeoutOverride = (5000 * attempts);

                ItemDetailResponseRev response = await webApiItem.Lookup(settings.User, order, item, milliseconds);
                
                // A response with no details leaves successful false, and the task is retried.
                if ( response.ItemDetails.Count > 0 )
                {
                    successful = true;

                    Item existingItem = null;
                    // Merging is tried only when exactly one detail came back.
                    if (response.ItemDetails.Count == 1)
                    {
                        existingItem = mergeHelper.ItemToMergeWith(response.ItemDetails[0]);
                    }
                    
                    if (existingItem != null)
                    {
                        mergeHelper.Merge(existingItem);
                    }
                    else if(response.ItemDetails[0].HasSubstitute
                            && response.ItemDetails.Count == 1
                            && !("," + item.SubstitutionChain).Contains("," + response.ItemDetails[0].Substitute + ",")
                           )
                    {
                        // The chain is a comma-ended list of looked-up numbers that stops
                        // substitution loops. Example: with an empty chain and detail "A" naming
                        // substitute "B", ",B," is not in ",", so the chain becomes "A," and the
                        // item is renamed "B". If "B" later names "A" as its substitute, ",A," is
                        // found in ",A,", and the details are applied instead.
                        item.SubstitutionChain += response.ItemDetails[0].Number + ",";
                        // OriginalItem takes the number from before this switch, so after two
                        // switches it holds the middle number, not the first one.
                        item.OriginalItem = item.Number;
                        item.OriginalDescription = response.ItemDetails[0].Description;

                        item.Number = response.ItemDetails[0].Substitute;
                        // Returning false sends the task back through the handler to look up the
                        // new number.
                        successful = false;
                        item.Save(true);
                    }
                    else
                    {
                        item.ApplyDetails(response.ItemDetails);

                        // A label prints only when print-on-demand is on, a label format is set
                        // and the item can take a tag.
                        if ( settings.Bluetooth.PrintOnDemand && settings.Bluetooth.LabelFormat != null )
                        {
                            if ( new PrintHelper(item).CanPrintTag() )
                            {
                                // The 800 ms default stays in place if reading the order
                                // parameters throws.
                                int delayMillis = 800;
                                try
                                {
                                    ParameterReader reader = new ParameterReader(order.Parameters);
                                    delayMillis = reader.PrintingDelayMillis;
                                }
                                catch
                                {

                                }

                                string data = settings.Bluetooth.LabelFormat.Construct(item);
                                
                                IBluetooth service = DependencyService.Get<IBluetooth>();
                                await service.SendData(settings.Bluetooth.PrinterName, data, delayMillis);

                                // The item is marked printed only after SendData returns.
                                item.PrintedLabel = settings.Bluetooth.LabelFormat.Name;
                                item.Printed = true;
                            }
                        }
                            
                        item.Save(true);

                        // A new AudioPlayer is built for each sound, which copies its bundled
                        // files again; the audio value is taken as a file name inside the sound
                        // folder.
                        if ( !string.IsNullOrEmpty(item.Details.Audio) )
                        {
                    		new AudioPlayer(settings, order.ParameterReader).Play(item.Details.Audio);
                        }
                    }
                }
			}
			catch (Exception exc)
			{
				string message = exc.Message;
			}

			return successful;
		}

    }
}
