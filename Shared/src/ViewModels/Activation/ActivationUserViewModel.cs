/*
 * Collects a list of user IDs for an activation prompt, checking each one with the activation
 * service before it is listed. IDs restored from saved settings or added here each get a delete
 * command bound to this view model. Next needs at least one ID. submit stores the IDs on the
 * pending settings both as one comma-joined value and as the list itself, then calls
 * sendSubmission.
 */
using System.Collections.ObjectModel;
using Shared.Commands;
using Shared.Controls.Pages;
using AirServices.DTO.Responses;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Activation
{
	public class ActivationUserViewModel : ActivationViewModel
	{
		private ActivatePrompt prompt;
		private string text;
		private string message;
		private Settings newSettings;

		public string Text { get => text; set => text = value; }
		public string Message { get => prompt.Description; set => message = value; }
		public ObservableCollection<ActivationUser> Users { get; set; } = new ObservableCollection<ActivationUser>();
		public TapCommand AddCommand { get; set; }
		public TapCommand BackCommand { get; set; }
		public TapCommand NextCommand { get; set; }


        public ActivationUserViewModel(Settings newSettings,ActivatePrompt prompt, INavigation navigation) : base (navigation)
		{
			this.newSettings = newSettings;
			this.prompt = prompt;

			this.AddCommand = new TapCommand(addMethod, addCanExecute);
			this.BackCommand = new TapCommand(backMethod, backCanExecute);
			this.NextCommand = new TapCommand(nextMethod, nextCanExecute);
		}

		public override void ViewAppearing(bool firstApperance)
		{
			base.ViewAppearing(firstApperance);

			if (settings != null)
			{
				UserProperty property = settings.User.Properties.FirstOrDefault(x => x.Key == prompt.Key);
				if (property != null)
				{
					// Replaces the whole collection, so Users is re-raised below; restored rows
					// get delete commands wired to this instance.
					this.Users = new ObservableCollection<ActivationUser>(property.UserIds);
					foreach(ActivationUser user in Users)
					{
						user.DeleteRowCommand = new TapCommand(deleteRowCommand);
					}
				}
				this.NotifyPropertyChanged("Users");
			}
		}

		private void deleteRowCommand(object obj)
		{
			if (obj == null)
            {
				return;
			}

			ActivationUser user = (obj as ActivationUser);
			this.Users.Remove(user);
			this.NotifyPropertyChanged("Users");
		}

		private async void addMethod()
		{
			string id = this.Text;

			// Duplicates are rejected by exact, case-sensitive comparison with the listed IDs,
			// before any service call is made.
			if (Users.Any (x => x.Id == id)) {
				await DisplayAlert("Duplicate", "Sorry, but this ID has already been entered.", "Okay");
				return;
			}

			await this.ShowWaitScreen("getting user info...");

			ActivateResponseRev response = await api.GetIDDescription(newSettings.User, id);
			string description = response.Description;

			// An empty description counts as failure. The response message is shown, or a fixed
			// text when the response has none, and nothing is added.
			if (string.IsNullOrEmpty(description))
			{
				string errorMessage = response.Message;
				if (string.IsNullOrEmpty(errorMessage))
				{
					errorMessage = "We were unable to receive a response from the activation services.";
				}

				await DisplayAlert("Error", errorMessage, "Okay");
				await HideWaitScreen();
				return;
			}

			// New IDs go to the top of the list, and the entry box is cleared only after a
			// successful add.
			this.Users.Insert(0, new ActivationUser { Id = id, Description = description, DeleteRowCommand = new TapCommand(deleteRowCommand) });
			this.NotifyPropertyChanged("Users");

			await HideWaitScreen();

			this.Text = "";
			this.NotifyPropertyChanged("Text");
		}

		private bool addCanExecute()
		{
			return true;
		}

		private void backMethod()
		{
			navigation.PopAsync(false);
		}

		private bool backCanExecute()
		{
			return true;
		}

		private void nextMethod()
		{
			submit();
		}

		private bool nextCanExecute()
		{
			if (this.Users.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private async void submit()
		{
			// Joins the IDs in list order; for example, rows A1 then B2 give A1,B2, and a single
			// row gives just its ID.
			string ids = "";
			foreach (ActivationUser user in this.Users)
			{
				if (!string.IsNullOrEmpty(ids))
				{
					ids += ",";
				}
				ids += user.Id;
			}

			UserProperty userIds = this.newSettings.User.SetProperty(prompt.Description, prompt.Key, ids);
			userIds.UserIds = new List<ActivationUser>(this.Users);

			await this.sendSubmission(this.newSettings);
		}
	}
}
