/*
 * Backs a popup of actions for one order: viewing its instructions, sending, printing a receipt or
 * labels over Bluetooth, deleting and closing. The constructor fixes the order, a ParameterReader
 * over its parameters and a cell model, and each command reads them. Navigation commands pop the
 * popup first and then push onto the main page's navigation stack. After a confirmed delete, the
 * OnHeaderDeleted callback, set by whoever opened the popup, lets the list drop the order.
 */
using System;
using System.Linq;
using Shared.Commands;
using Shared.Data.Repositories;
using Shared.Delegates;
using Shared.Helpers.Printing;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ServiceInterfaces;
using Shared.ViewCellModels.Headers;
using Shared.ViewModels.Base;
using Shared.Views.Instructions;
using Shared.Views.Sending;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Headers
{
    public class OrderHeaderPopupViewModel : BasePopupViewModel
    {
        #region attributes

        private Order order;

        /// <summary>
        /// Built once from order.Parameters and used for the visibility flags and print delays;
        /// MetaText reads order.ParameterReader instead.
        /// </summary>
        private ParameterReader parameterReader;

        /// <summary>
        /// Set by the opener; it is null-checked before it is invoked after a delete.
        /// </summary>
        public OnHeaderDeletedDelegate OnHeaderDeleted;
        #endregion

        #region properties

        public OrderViewCellModel OrderModel { get; set; }
        /// <summary>
        /// Send is offered only for orders not yet sent.
        /// </summary>
        public bool IsSendVisible
        {
            get
            {
                if (this.order.Sent)
                {
                    return false;
                }

                return true;
            }
        }
        public bool IsReceiptVisible
        {
            get
            {
                return this.parameterReader.EnableReceiptPrinting;
            }
        }
        public bool IsLabelVisible
        {
            get
            {
                return this.parameterReader.EnableLabelPrinting;
            }
        }
        public string MetaText
        {
            get
            {
                return this.order.ParameterReader.LabelOrderMeta;
            }
        }
        public bool HasMetaWarning
        {
            get
            {
                return this.order.Warnings;
            }
        }
        public bool HasMetaRequirements
        {
            get
            {
                return this.order.Incomplete;
            }
        }

        public TapCommand MetaCommand { get; set; }
        public TapCommand SendCommand { get; set; }
        public TapCommand ReceiptCommand { get; set; }
        public TapCommand LabelsCommand { get; set; }
        public TapCommand DeleteCommand { get; set; }
        public TapCommand CloseCommand { get; set; }

        #endregion

        #region constructors

        public OrderHeaderPopupViewModel(Order order)
        {
            this.order = order;
            this.parameterReader = new ParameterReader(order.Parameters);
            this.OrderModel = new OrderViewCellModel(order);

            this.MetaCommand = new TapCommand(metaMethod, 1000);
            this.SendCommand = new TapCommand(sendMethod, 1000);
            this.ReceiptCommand = new TapCommand(receiptMethod, 1000);
            this.LabelsCommand = new TapCommand(labelsMethod, 1000);
            this.DeleteCommand = new TapCommand(deleteMethod, 1000);
            this.CloseCommand = new TapCommand(closeMethod, 1000);
        }

        #endregion

        #region methods

        /// <summary>
        /// The popup is popped first, because it is not on the main page's navigation stack that
        /// the instruction view is pushed onto.
        /// </summary>
        private async void metaMethod()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            InstructionView instructionView = new InstructionView(this.order);
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(instructionView, false);
        }

        private async void sendMethod()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            // Uses the same unsent list as the home screen, but passes this order as the second
            // argument.
            SelectView selectView = new SelectView(HeaderContainer.All.FindAll(x => x.Sent == false), this.order);
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(selectView, false);
        }

        /// <summary>
        /// Does nothing when no receipt format is configured; otherwise builds the receipt text and
        /// sends it to the named printer with the parameters' receipt delay, behind a wait screen.
        /// </summary>
        private async void receiptMethod()
        {
            if (this.settings.Bluetooth.ReceiptFormat != null)
            {
                await this.ShowWaitScreen("printing receipt...");
                string receipt = this.settings.Bluetooth.ReceiptFormat.Construct(this.order, null);
                await DependencyService.Get<IBluetooth>().SendData(this.settings.Bluetooth.PrinterName, receipt, this.parameterReader.PrintingReceiptDelayMillis);
                await this.HideWaitScreen();
            }
        }

        /// <summary>
        /// Sends one label per item that PrintHelper allows, then records the format name, marks
        /// the item printed and saves it at once, so items printed before a break in the loop stay
        /// marked.
        /// </summary>
        private async void labelsMethod()
        {
            if (this.settings.Bluetooth.LabelFormat != null)
            {
                await this.ShowWaitScreen("printing labels...");
                foreach (var item in this.order.All())
                {
                    PrintHelper printHelper = new PrintHelper(item);
                    if (printHelper.CanPrintTag())
                    {
                        string label = this.settings.Bluetooth.LabelFormat.Construct(item);
                        await DependencyService.Get<IBluetooth>().SendData(this.settings.Bluetooth.PrinterName, label, this.parameterReader.PrintingDelayMillis);
                        item.PrintedLabel = this.settings.Bluetooth.LabelFormat.Name;
                        item.Printed = true;
                        item.Save(true);
                    }
                }

                await this.HideWaitScreen();
            }
        }

        /// <summary>
        /// The popup closes before the data changes. Sent orders are removed from storage, first
        /// their items by ParentID and then the order; unsent ones are only flagged Deleted and
        /// saved, and the home screen's ViewAppearing skips them.
        /// </summary>
        private async void deleteMethod()
        {
            var confirm = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire order?", "Yes", "No");
            if (confirm)
            {
                this.closeMethod();
                if (order.Sent)
                {
                    var itemRepository = new Repository<Item>();
                    itemRepository.Delete(x => x.ParentID == order.ID);

                    var orderRepository = new Repository<Order>();
                    orderRepository.Delete(order);
                }
                else
                {
                    order.Deleted = true;
                    order.Save(true);
                }

                OnHeaderDeleted?.Invoke(this.order);
            }
        }

        private void closeMethod()
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        #endregion
    }
}
