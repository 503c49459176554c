/*
 * Presents one free-text activation prompt and stores the entered value on the pending settings
 * before submitting it. Keyboard, entry mask and password masking are chosen from the prompt type,
 * compared case-insensitively. When the page appears, the field is pre-filled from the saved
 * property that has the prompt's key. Next passes the updated settings to sendSubmission, which
 * opens the next prompt or finishes activation.
 */
using Shared.Commands;
using Shared.Controls.Pages;
using AirServices.DTO.Responses;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Activation
{
	public class ActivationTextViewModel : ActivationViewModel
	{
		private ActivatePrompt prompt;
		private string text;
		private string message;
		private bool isPassword = false;
		private Settings newSettings;

		public string Text { get => text; set => text = value; }
		public string Message { get => prompt.Description; set => message = value; }
		public Keyboard KeyboardType { get
			{
				if (prompt.Type.ToLower() == "email")
				{
					return Keyboard.Email;
				}
				else if (prompt.Type.ToLower() == "phone")
				{
					return Keyboard.Telephone;
				}
				else
				{
					return Keyboard.Default;
				}
			}
		}
		public string EntryMask
		{
			get
			{
				// Only phone prompts get a mask; email prompts get their own keyboard but no mask.
				if (prompt.Type.ToLower() == "phone")
				{
					return "(XXX)XXX-XXXX";
				}
				else
				{
					return "";
				}
			}
		}
		public bool IsPassword { get {
				if (prompt.Type.ToLower() == "pass")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		public TapCommand BackCommand { get; set; }
		public TapCommand NextCommand { get; set; }
        

        public ActivationTextViewModel(Settings newSettings, ActivatePrompt prompt, INavigation navigation) : base(navigation)
		{
			this.newSettings = newSettings;
			this.prompt = prompt;

			this.BackCommand = new TapCommand(backMethod, backCanExecute);
			this.NextCommand = new TapCommand(nextMethod, nextCanExecute);
		}

		public override void ViewAppearing(bool firstApperance)
		{
			base.ViewAppearing(firstApperance);

			if (settings != null)
			{
				bool setProperty = true;
				// A UserPin prompt is left empty when the saved settings ask for that. Every other
				// prompt gets the saved value, or null when no property has its key.
				if (settings!= null && prompt.Key == "UserPin")
				{
					SettingsReader reader = new SettingsReader(settings);
					if (reader.KeepPinFieldEmpty)
					{
						setProperty = false;
					}
				}

				if (setProperty)
				{
					Text = settings.User.Properties.FirstOrDefault(x => x.Key == prompt.Key)?.Value;
				}
				this.NotifyPropertyChanged("Text");
			}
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
			// Optional prompts can always be continued, even with empty text.
			if (prompt.Required == false)
			{
				return true;
			}

			return !(string.IsNullOrEmpty(Text));
		}

		private async void submit()
		{
			UserProperty printerSetting = this.newSettings.User.SetProperty(prompt.Description, prompt.Key, Text);
			// Values from password-type prompts are flagged hidden on the stored property.
			printerSetting.Hide = this.IsPassword;
			await this.sendSubmission(this.newSettings);

		}
	}
}
