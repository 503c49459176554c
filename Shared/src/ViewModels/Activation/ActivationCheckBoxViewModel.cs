/*
 * Shows one activation prompt as a check box and submits its state as the string "1" or "0". The
 * state lives in value: it is read from the shared settings when the view appears and flipped by
 * ToggleCommand. Each change raises both IsChecked and IsUnchecked so bound controls stay
 * opposite. Next writes value under the prompt's key into newSettings and passes them to the
 * inherited sendSubmission.
 */
using System;
using System.Linq;

using Shared;
using Shared.Commands;

using Xamarin.Forms;

using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ViewModels.Base; 

namespace Shared.ViewModels.Activation
{ 
  public class ActivationCheckBoxViewModel : ActivationViewModel
  { 
    /* PRIVATE VARIABLES */
    private string value = "0"; 

    private ActivatePrompt prompt; 

    /* PUBLIC PROPERTIES */
    public string Message 
    {
      get { return prompt.Description; }
      set { message = value; }
    }

    public bool IsChecked
    { 
      get
      { 
        if (value == "1")
        {
          return true; 
        }

        return false; 
      }
    }

    public bool IsUnchecked
    { 
      get
      { 
        if (value == "1")
        {
          return false; 
        }

        return true; 
      }
    }

    /* PUBLIC COMMANDS */
    public TapCommand BackCommand { get; set; }
    public TapCommand NextCommand { get; set; }
    public TapCommand ToggleCommand { get; set; }

    /* PRIVATE VARIABLES */
    private string message; 
    private Settings newSettings;

    public ActivationCheckBoxViewModel(Settings newSettings, ActivatePrompt prompt, INavigation navigation)
      : base(navigation)
    { 
      this.newSettings = newSettings;
      this.prompt = prompt;

      BackCommand = new TapCommand(new Action(backMethod), new Func<Boolean>(backCanExecute), 1000);
      NextCommand = new TapCommand(new Action(nextMethod), new Func<Boolean>(nextCanExecute), 1000);
      ToggleCommand = new TapCommand(new Action(toggleMethod), 1000);
    }

    /// <summary>
    /// Any value other than "1", including null, becomes "1", so the first tap after a missing
    /// property checks the box.
    /// </summary>
    private void toggleMethod()
    { 
      if (value == "1")
      { 
        value = "0"; 
      }
      else 
      { 
        value = "1"; 
      }

      NotifyPropertyChanged("IsChecked"); 
      NotifyPropertyChanged("IsUnchecked"); 
    }

    public override void ViewAppearing(bool firstApperance)
    { 
      base.ViewAppearing(firstApperance);

      if (settings != null)
      { 
        // With no property for the prompt's key, value becomes null, which shows as unchecked and
        // is what gets submitted unless the box is toggled first.
        UserProperty prop = settings.User.Properties.FirstOrDefault(x => x.Key == prompt.Key);
        value = prop?.Value; 
        NotifyPropertyChanged("IsChecked"); 
        NotifyPropertyChanged("IsUnchecked"); 
      }
    }

    private void backMethod()
    { 
      navigation.PopAsync(false);
    }

    private Boolean backCanExecute()
    { 
      return true; 
    }

    private void nextMethod()
    { 
      submit();
    }

    private Boolean nextCanExecute()
    { 
      return true;
    }

    private async void submit()
    { 
      // Reads its starting state from the shared settings but writes to the newSettings object
      // given to the constructor.
      newSettings.User.SetProperty(prompt.Description, prompt.Key, value);     
      await sendSubmission(newSettings);
    }
  }
}
