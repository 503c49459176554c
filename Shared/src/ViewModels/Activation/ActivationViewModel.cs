/*
 * Base for the activation pages: it holds the activation API client, shows response errors, picks
 * the page for the next prompt and submits pending settings. sendSubmission calls Activate. A
 * successful response that still carries a prompt leads to that prompt's page, while one without a
 * prompt ends activation. Ending clears caches and local files, fetches the configuration and
 * merges its user info into the settings. It downloads assets, saves the settings, then restarts
 * or disables the app based on a status check.
 */
using Shared.ViewModels.Base;
using AirServices.DTO.Responses;
using Shared.Controls.Pages;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.WebApi;
using System.Threading.Tasks;
using Xamarin.Forms;
using Shared.Views.Activation;
using Shared.Legacy.Objects;
using Shared.WebApi.Cache;
using Shared.Helpers.Assets;
using Shared.Helpers.Connectivity;
using Shared.Data;
using Shared.Ordering.Containers;
using Shared.ServiceInterfaces;
using System.Linq;
using FFImageLoading;

namespace Shared.ViewModels.Activation
{
    public class ActivationViewModel : BaseViewModel
    {
        protected WebApiActivate api = new WebApiActivate();

        public ActivationViewModel(INavigation navigation) : base(navigation)
        {
        }

        public override string SecondaryHeaderDisplayString {
            get {
                return "ACTIVATION";
            }
        }

		protected async Task displayErrorMessage(ActivateResponseRev response)
		{
			// A result message is shown under the title Sorry!; otherwise the top-level response
			// message is shown under Error.
			if (response.Result != null)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Sorry!", response.Result.Message, "Okay");
			}
			else
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", response.Message, "Okay");
			}
		}

		protected MOBIContentPage getNextActivationPage(ActivateResponseRev response, Settings settings)
		{
			ActivatePrompt prompt = response.Prompt;
			// No prompt means there are no further questions; sendSubmission treats null as the
			// end of prompting.
			if (prompt == null)
			{
				return null;
			}

            MOBIContentPage page = null;
            switch (prompt.Type.ToLower())
            {
                case "list":
                    page = new ActivateListView (settings, prompt);
                    break;
                case "checkbox":
                    page = new ActivateCheckBoxView (settings, prompt);
                    break;
                case "user":
                    page = new ActivateUserView (settings, prompt);
                    break;
                case "message":
                    page = new ActivateMessageView (settings, prompt);
                    break;
                case "pdf":
                    page = new ActivatePDFView (settings, prompt);
                    break;
                case "html":
                    page = new ActivateHtmlView (settings, prompt);
                    break;
                // Any type not listed above, including the email, phone and pass types that the
                // text view model handles, uses the text entry page.
                default:
                    page = new ActivateTextView(settings, prompt);
                    break;
            }

			return page;
		}

		protected async Task sendSubmission(Settings newSettings)
		{
            await this.ShowWaitScreen("submitting...");

            ActivateResponseRev response = await api.Activate(newSettings.User);
			ActivateResult result = response.Result;
			bool isSuccessful = false;

			if (result != null)
			{
				isSuccessful = result.IsSuccessful;
			}

			// Success needs a result marked successful and a status of 1; a missing result counts
			// as failure.
			if (!isSuccessful || response.Status != 1)
			{
                await HideWaitScreen();
				await displayErrorMessage(response);
				return;
			}

			var page = getNextActivationPage(response, newSettings);
			await HideWaitScreen();
			if (page != null)
			{
				await navigation.PushAsync(page, false);
			}
			else
			{
                await ShowWaitScreen("configuring...");

				//KILL TEMP CONTENT
				HeaderContainer.Clear();
				ServiceCacheContainer.Clear();

				try
				{
					string temp = DependencyService.Get<IFileSystem>().Path + "/temp";
					DependencyService.Get<IFileSystem>().DeleteFolder(temp);
				}
				catch { }

				string databaseFile = DependencyService.Get<IFileSystem>().Path + "/mobiair.db";
				DependencyService.Get<IFileSystem>().Delete(databaseFile);

				string settingsFile = DependencyService.Get<IFileSystem>().Path + "/settings.xml";
				DependencyService.Get<IFileSystem>().Delete(settingsFile);

				response = await api.Configuration(newSettings.User);

				try {
					//Immediately check whether the lead supplier changed before proceeding
					Shared.Setup.Config.Properties.Info SupplierInfo = response.Configuration.UserInfo.FirstOrDefault(x => x.Key.ToLower() == "supplier");
					// A supplier value ending in dev, or one that differs from the current code
					// (compared case-insensitively), switches the user to that supplier and
					// fetches the configuration again. Any error here, such as a missing supplier
					// entry, keeps the first response.
					bool SwitchToSupplier = SupplierInfo.Value.ToLower().EndsWith ("dev") || SupplierInfo.Value.ToLower () != newSettings.User.SupplierCode.ToLower ();
					if(SwitchToSupplier){
						newSettings.User.SupplierCode = SupplierInfo.Value;
						response = await api.Configuration(newSettings.User);
					}
				} catch {
				}

				if (response.Status == 1)
				{
					foreach (Shared.Setup.Config.Properties.Info userInfo in response.Configuration.UserInfo)
					{
						// Configuration values overwrite user properties that have the same key,
						// and values with new keys are appended.
						UserProperty property = newSettings.User.Properties.FirstOrDefault(x => x.Key == userInfo.Key);
						if (property != null)
						{
							property.Value = userInfo.Value;
						}
						else
						{
							newSettings.User.Properties.Add(new UserProperty { Key = userInfo.Key, Value = userInfo.Value });
						}
					}
					Flags.Reset();
					newSettings.Configuration = response.Configuration;
					// settings is assigned before the asset download and the save, so both use the
					// new configuration.
					settings = newSettings;
					Database.Kill();

					AssetHelper helper = new AssetHelper(settings);
					await helper.Download();
					settings.Save();

					try
					{
						var fileSystem = DependencyService.Get<IFileSystem>();
						// The Offline folder is emptied, deleted and created again; errors here
						// are ignored.
						var directory = fileSystem.Path + "/Offline";
						foreach (var file in fileSystem.GetFiles(directory))
						{
							fileSystem.Delete(file);
						}
						fileSystem.DeleteFolder(directory);
						fileSystem.CreateFolder(directory);
					}
					catch{}

					WebApiPing ping = new WebApiPing(settings);
					StatusResponse statusResponse = await ping.CheckStatus(settings.User);

					await HideWaitScreen();
					// The device is disabled only when the status reports Disabled and LocallySet
					// is false; in every other case the app restarts with the new settings.
					if (!statusResponse.LocallySet && statusResponse.Disabled)
					{
						DisableHelper disableHelper = new DisableHelper();
						disableHelper.DisableDevice();
					}
					else
					{
						RestartApplication();
					}
				}
				else
				{
					await HideWaitScreen();
					await displayErrorMessage(response);
				}
			}
		}

	}
}
