/*
 * Takes the supplier code that starts activation, checks it with the activation service and moves
 * on to the first prompt page. The code is pre-filled from saved settings or forced from the app
 * brand. With a brand code, the entry box is replaced by a label and the check runs automatically
 * when the page first appears. submit calls Supplier and then Activate with the same user, and
 * passes a new Settings holding that user and supplier to the page chosen by
 * getNextActivationPage.
 */
using Shared.Commands;
using Shared.Controls.Pages;
using AirServices.DTO.Responses;
using Xamarin.Forms;
using Shared.Data;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.Helpers.Connectivity;
using Shared.WebApi;
using Shared.WebApi.Cache;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Activation
{
    public class ActivationSupplierViewModel : ActivationViewModel
    {
        private string supplierCode;
		private bool advanceAsBranded = false;

        public string SupplierCode { get => supplierCode; set => supplierCode = value; }
		public TapCommand NextCommand { get; set; }
		public bool CodeLabelVisible { get; set; } = false;
		public bool TextBoxVisible { get; set; } = true;

		public ActivationSupplierViewModel(INavigation navigation) : base(navigation)
		{
			supplierCode = settings.User.SupplierCode;

			this.NextCommand = new TapCommand(nextMethod, nextCanExecute);

			string BrandCode = App.Brand.SupplierCode;
			if (!string.IsNullOrEmpty (BrandCode)) {
				supplierCode = BrandCode;
				advanceAsBranded = true;
				this.SupplierCode = supplierCode;
				CodeLabelVisible = true;
				TextBoxVisible = false;
			}
		}

		public async override void ViewAppearing(bool firstApperance)
		{
			// The automatic submit happens only on the first appearance, so returning to this page
			// does not submit again.
			if (firstApperance && advanceAsBranded) {
				nextMethod ();
			}

			base.ViewAppearing(firstApperance);
		}

		public override bool BackCanExecute()
		{
			return base.BackCanExecute();
		}

		private void nextMethod()
		{
			submit();
		}

		private bool nextCanExecute()
		{
			return !string.IsNullOrEmpty(this.SupplierCode);
		}

		private async void submit()
		{
            await ShowWaitScreen("checking supplier code...");

			// An existing device id is carried into the new user when saved settings have one.
			string deviceId = "";
			if (settings != null && settings.User != null) {
				deviceId = settings.User.DeviceId;
			}

			User user = new User();
			if (!string.IsNullOrEmpty(deviceId)) {
				user.DeviceId = deviceId;
			}
			user.SupplierCode = this.SupplierCode;

			ActivateResponseRev responseSupplier = await api.Supplier(user);
			// Any status other than 1 stops activation here and shows the response's error.
			if (responseSupplier.Status != 1)
			{
                await HideWaitScreen();
				await displayErrorMessage(responseSupplier);
				return;
			}

			Settings newSettings = new Settings();
			newSettings.User = user;
			newSettings.Supplier = responseSupplier.Supplier;

			ActivateResponseRev response = await api.Activate(user);
			if (response.Status != 1)
			{
                await HideWaitScreen();
				await displayErrorMessage(response);
				return;
			}

			MOBIContentPage page = getNextActivationPage(response, newSettings);
			await HideWaitScreen();
			if (page != null)
				await navigation.PushAsync(page, false);
		}
	}
}
