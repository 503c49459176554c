/*
 * Shows an activation prompt's description as a read-only message. Back pops the page without
 * animation. Next stores "Acknowledged" under the prompt's key in newSettings and hands them to
 * the inherited sendSubmission, so the answer records only that the message was seen.
 */
using System; 

using Xamarin.Forms;

using Shared;
using Shared.Commands;

using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.ViewModels.Base; 

namespace Shared.ViewModels.Activation
{ 
  public class ActivationMessageViewModel : ActivationViewModel
  { 
    /* PRIVATE VARIABLES */
    private ActivatePrompt prompt; 

    /* PUBLIC PROPERTIES */
    public string Message 
    {
      get { return prompt.Description; }
      set { message = value; }
    }

    /* PUBLIC COMMANDS */
    public TapCommand BackCommand { get; set; }
    public TapCommand NextCommand { get; set; }

    /* PRIVATE VARIABLES */
    private string message; 
    private Settings newSettings;

    public ActivationMessageViewModel(Settings newSettings, ActivatePrompt prompt, INavigation navigation)
      : base(navigation)
    { 
      this.newSettings = newSettings;
      this.prompt = prompt;

      BackCommand = new TapCommand(new Action(backMethod), new Func<Boolean>(backCanExecute), 1000);
      NextCommand = new TapCommand(new Action(nextMethod), new Func<Boolean>(nextCanExecute), 1000);
    }

    public override void ViewAppearing(bool firstApperance)
    { 
      base.ViewAppearing(firstApperance);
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

    /// <summary>
    /// As async void, nextMethod does not wait for the submission, and exceptions from it are not
    /// returned to the caller.
    /// </summary>
    private async void submit()
    { 
      newSettings.User.SetProperty(prompt.Description, prompt.Key, "Acknowledged");     
      await sendSubmission(newSettings);
    }
  }
}
