/*
 * Backs a popup for one AR record. The constructor wraps the record in a cell model and a
 * parameter reader, then binds three tap commands. Send closes the popup and pushes a selection
 * page with every unsent header plus this record. Delete asks for confirmation, closes the popup,
 * removes or flags the record, and raises OnHeaderDeleted. IsSendVisible reads the record's Sent
 * flag on every get.
 */
using Shared.Commands;
using Shared.Data.Repositories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.ViewCellModels.Headers;
using Shared.Views.Sending;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Headers
{
    public class ARHeaderPopupViewModel
    {
        private AR ar;
        private ParameterReader parameterReader;
        /// <summary>
        /// Raised with the record only after a confirmed delete has been carried out; when nothing
        /// is subscribed it is skipped.
        /// </summary>
        public OnHeaderDeletedDelegate OnHeaderDeleted;

        public ARViewCellModel ARModel { get; set; }
        public bool IsSendVisible
        {
            get
            {
                if (ar.Sent) return false;
                return true;
            }
        }

        public TapCommand SendCommand { get; set; }
        public TapCommand DeleteCommand { get; set; }
        public TapCommand CloseCommand { get; set; }

        public ARHeaderPopupViewModel(AR ar)
        {
            this.ar = ar;
            this.parameterReader = new ParameterReader(ar.Parameters);
            this.ARModel = new ARViewCellModel(ar);

            this.SendCommand = new TapCommand(sendMethod);
            this.DeleteCommand = new TapCommand(deleteMethod);
            this.CloseCommand = new TapCommand(closeMethod);
        }

        private async void sendMethod()
        {
            await PopupNavigation.Instance.PopAsync(true);

            // The pop is awaited first, so the popup is gone before SelectView is pushed. The
            // filter passes every header whose Sent flag is false.
            await Application.Current.MainPage.Navigation.PushAsync(new SelectView(HeaderContainer.All.FindAll(x => !x.Sent), this.ar), false);
        }

        private async void deleteMethod()
        {
            if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire AR set?", "Yes", "No"))
            {
                this.closeMethod();

                // Sent records are removed from storage together with their payments, which are
                // matched by ParentID. Unsent records are only flagged Deleted and saved, so they
                // stay in the repository.
                if (ar.Sent)
                {
                    Repository<Payment> paymentRepository = new();
                    paymentRepository.Delete(x => x.ParentID == ar.ID);

                    Repository<AR> arRepository = new();
                    arRepository.Delete(this.ar);
                }
                else
                {
                    ar.Deleted = true;
                    ar.Save();
                }

                this.OnHeaderDeleted?.Invoke(this.ar);
            }
        }

        private void closeMethod()
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
